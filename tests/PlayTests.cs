/*
 * Plays levels through a Session and checks the Genie's states, jumps, runes, power-ups, props,
 * pooled effects, timer stars and camera. State reads the current Genie state through Game, and
 * Spawned tells whether a pooled effect under CommonPool is active. Level2 gives a Session already
 * playing Level2, where the monster, jars and props used by several tests live. Tests often call
 * Play again in the same Session to start a fresh run, and values such as Settings stars and
 * PlayThroughCount persist between those runs.
 */
using System.Linq;
using Example;
using GenieInBottle;
using Milavia.TinyPubSub;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Playing a level.</summary>
    public class PlayTests
    {
        static GenieState State { get { return Game.GenieState(Genie.Instance); } }

        static Session Level2()
        {
            var s = new Session();
            // The unlock is saved before Restart so the level can be entered. The caller owns and
            // disposes the returned Session.
            Settings.SetLevelLock("Level2", false);
            s.Restart();
            return s.Play("Level2");
        }

        /// <summary>
        /// Find can return null for an effect never taken from the pool; the null-conditional and
        /// ?? then give false.
        /// </summary>
        static bool Spawned(Session s, string effect) { return s.Find("CommonPool/" + effect)?.activeSelf ?? false; }

        [Fact]
        public void TapsAndSpaceReachTheGenie()
        {
            using (var s = new Session())
            {
                Assert.Contains("scenes=BaseScene,Level1 genie=StartingPosition", s.Play().Game.Status());
                s.Do("tap");
                Assert.Equal(GenieState.EnteringLevel, State);
                // Space, like a tap, starts the Genie entering the level.
                s.Play().Do("space");
                Assert.Equal(GenieState.EnteringLevel, State);
            }
        }

        [Fact]
        public void EveryThirdPlayShowsAnAdFirstUnlessNoAdsIsOwned()
        {
            using (var s = new Session())
            {
                Assert.DoesNotContain("ad shown", s.Play().Printed);
                ApplicationState.PlayThroughCount = 2;
                // PlayThroughCount 2 makes the next play show an ad, and 5 is chosen the same way,
                // one below a multiple of three.
                Assert.Contains("ad shown", s.Play().Printed);
                s.Do("tap", "wait 2.5", "tap");
                // Taps during the ad leave the Genie at its start; once the ad has finished, a tap
                // works.
                Assert.Equal(GenieState.StartingPosition, State);
                Assert.Contains("ad result: Finished", s.Do("wait 0.6"));
                s.Do("tap");
                Assert.Equal(GenieState.EnteringLevel, State);

                MenuTests.Owned["no.ads"] = 1;
                try
                {
                    ApplicationState.PlayThroughCount = 5;
                    Assert.DoesNotContain("ad shown", s.Play().Do("tap"));
                    Assert.Equal(GenieState.EnteringLevel, State);
                }
                finally { MenuTests.Owned.Clear(); }
            }
        }

        [Fact]
        public void GenieFallsIntoTheJarLaunchesBouncesAndRollsBackToItsStart()
        {
            using (var s = new Session())
            {
                s.Play();
                var counter = s.Find("HUD/JumpsCounter").transform;
                // The orange counter shows while jumps are full. After launching from the jar the
                // count is 4, it turns red and shrinks, and the launch speed is above 19.
                Assert.True(counter.Find("Orange").gameObject.activeSelf);
                s.Do("tap", "enter Genie Jar");
                Assert.Equal(GenieState.InJar, State);
                Assert.False(s.Get<MeshRenderer>("Genie").enabled);
                s.Do("tap");
                Assert.Equal(GenieState.Launching, State);
                Assert.Equal("4", s.Get<tk2dTextMesh>("HUD/JumpsCounter").text);
                Assert.True(counter.Find("Red").gameObject.activeSelf && !counter.Find("Orange").gameObject.activeSelf);
                Assert.True(counter.localScale.x < 1);
                Assert.True(s.Get<Rigidbody2D>("Genie").velocity.y > 19);

                // A wall bounce spawns dust, a rune hit plays the squash, and landing on the floor
                // rolls the Genie back to (0, -2, 0) within a second.
                s.Do("exit Genie Jar", "wait 0.1", "touch Genie Bottle/LeftWall 1 0");
                Assert.Equal(GenieState.Bouncing, State);
                Assert.True(Spawned(s, "JumpDust"));
                s.Do("leave Genie Bottle/LeftWall", "touch Genie Rune1 1 0");
                Assert.Equal("Genie_Squash", s.Get<tk2dSpriteAnimator>("Genie").CurrentClip.name);
                s.Do("leave Genie Rune1", "wait 2.5", "touch Genie Bottle/Floor", "wait 0.1");
                Assert.Equal("Genie_Roll", s.Get<tk2dSpriteAnimator>("Genie").CurrentClip.name);
                s.Do("wait 1");
                Assert.Equal(GenieState.StartingPosition, State);
                Assert.Equal(new Vector3(0, -2, 0), s.Find("Genie").transform.position);

                s.Play();
                // With this flag set, hitting the bottle sends the Genie straight back to the
                // jar's position.
                Genie.Instance.returnToJarOnCollisionWithBottle = true;
                s.Launch().Do("wait 0.1", "touch Genie Bottle/LeftWall 1 0", "wait 0.1");
                Assert.Equal(GenieState.InJar, State);
                Assert.Equal(s.Find("Jar").transform.position, s.Find("Genie").transform.position);
            }
        }

        [Fact]
        public void OutOfJumpsTheGenieDiesOrLosesInTheJar()
        {
            using (var s = new Session())
            {
                s.Play().Launch();
                JumpsCounter.Instance.JumpsCount = 1;
                // The bounce uses the last jump, so landing on the floor loses the level and the
                // timer stops.
                s.Do("touch Genie Bottle/LeftWall 1 0", "wait 2.5", "touch Genie Bottle/Floor", "wait 1");
                Assert.Equal(GenieState.Lost, State);
                var time = Timer.Instance.Time;
                s.Do("wait 2");
                Assert.Equal(time, Timer.Instance.Time);

                s.Play().Launch();
                JumpsCounter.Instance.JumpsCount = 0;
                // With no jumps, entering the jar still reaches InJar, and the lost panel's
                // restart button becomes usable.
                s.Do("touch Genie Bottle/LeftWall 1 0", "enter Genie Jar", "wait 1");
                Assert.Equal(GenieState.InJar, State);
                Assert.True(s.Get<UnityEngine.UI.Button>("Canvas/EndOfLevelScreen/LevelLostBackground/RestartLevelButton").interactable);
            }
        }

        [Fact]
        public void KeyRunesSendLightningToTheCapAndTheLastOneWins()
        {
            using (var s = new Session())
            {
                s.Play().Launch();
                s.Do("touch Genie Rune1 1 0");
                Assert.Equal(1, Rune.ActiveRunesCount);
                Assert.True(Spawned(s, "LightningBall"));
                s.Do("leave Genie Rune1", "wait 0.3");
                Assert.Equal("BottleCap_Flash", s.Get<tk2dSpriteAnimator>("BottleCap").CurrentClip.name);
                Assert.True(Spawned(s, "LightningBallDebris"));
                // Rune1 stays lit after its lightning reaches the cap, until the win fades it 2 s
                // later.
                Assert.True(s.Get<MeshRenderer>("Rune1").enabled);
                s.Do("touch Genie Rune2 -1 0");
                Assert.Equal(GenieState.Won, State);
                Assert.False(s.Get<MeshRenderer>("Genie").enabled);
                Assert.True(Spawned(s, "SmokePuff"));
                // The win unlocks Level2 in saved settings at once.
                Assert.False(Settings.IsLevelLocked("Level2", true));
                s.Do("wait 2");
                Assert.False(s.Get<MeshRenderer>("Rune1").enabled);
            }
        }

        [Fact]
        public void GasMonsterIsZappedKilledAndHitsTheGenie()
        {
            using (var s = Level2())
            {
                var link = s.Get<LineRenderer>("MonsterRune1");
                Assert.True(link.enabled);
                s.Do("wait 0.5");
                // Point 3 of the six-point link is compared to the straight line at 3/5 = 0.6
                // between the ends. A gap over 0.01 means the lightning is drawn jagged.
                var middle = link.positions[3];
                var straight = Vector3.Lerp(link.positions[0], link.positions[5], 0.6f);
                Assert.True((middle - straight).magnitude > 0.01f);

                var monster = s.Get<tk2dSpriteAnimator>("GasMonster");
                s.Launch().Do("touch Genie MonsterRune1 1 0", "leave Genie MonsterRune1");
                Assert.Equal("GasMonster_Zapped", monster.CurrentClip.name);
                s.Do("wait 1");
                // The zap lasts under a second before the monster idles again.
                Assert.Equal("GasMonster_Idle", monster.CurrentClip.name);
                s.Do("touch Genie FreeRune 1 0", "leave Genie FreeRune");
                Assert.True(Spawned(s, "LightningBall"));
                Assert.Contains("sound: GenieHit", s.Do("touch Genie GasMonster"));
                s.Do("wait 1.1");
                // Hitting the monster sends the Genie back to its start after about a second.
                Assert.Equal(GenieState.StartingPosition, State);
                Assert.Equal(new Vector3(0, -2, 0), s.Find("Genie").transform.position);

                s.Launch().Do("touch Genie MonsterRune2 1 0");
                // MonsterRune2 kills the monster, which is deactivated 0.6 s later with a smoke
                // puff.
                Assert.Equal("GasMonster_Death", monster.CurrentClip.name);
                s.Do("wait 0.6");
                Assert.False(s.Find("GasMonster").activeSelf);
                Assert.True(Spawned(s, "SmokePuff"));
            }
        }

        [Fact]
        public void FullBarInAJarStartsAPowerSurgeWithAGhostGenie()
        {
            using (var s = Level2())
            {
                var events = new System.Collections.Generic.List<PowerUpEvent>();
                TinyPubSub.Instance.Subscribe<PowerSurgeModeMessage>(m => events.Add(m.Event));
                s.Launch().Do("touch Genie FreeRune 1 0", "leave Genie FreeRune");
                // FreeRune fills half the bar and MonsterRune1 fills the rest.
                Assert.Equal(0.5f, JumpBar.Instance.Fill);
                s.Do("touch Genie MonsterRune1 1 0", "leave Genie MonsterRune1");
                Assert.True(JumpBar.Instance.IsFull());
                s.Do("enter Genie Jar");
                Assert.True(s.Get<MeshRenderer>("Jar/GhostLight").enabled);
                s.Do("tap");
                Assert.True(Spawned(s, "GhostGenie"));
                Assert.Equal(GenieState.Launching, State);
                Assert.False(s.Get<MeshRenderer>("Jar/GhostLight").enabled);
                // Entered and exited events are both published by the time the ghost launches.
                Assert.Equal(new[] { PowerUpEvent.EnteredPowerSurgeMode, PowerUpEvent.ExitedPowerSurgeMode }, events);
                for (int i = 0; i < 3; i++) s.Do("touch CommonPool/GhostGenie Bottle/LeftWall 1 0", "leave CommonPool/GhostGenie Bottle/LeftWall");
                Assert.True(Spawned(s, "GhostGenie"));
                // The ghost Genie survives three wall bounces and returns to the pool on the
                // fourth.
                s.Do("touch CommonPool/GhostGenie Bottle/LeftWall 1 0", "leave CommonPool/GhostGenie Bottle/LeftWall");
                Assert.False(Spawned(s, "GhostGenie"));
                s.Do("wait 4.2");
                Assert.True(JumpBar.Instance.IsEmpty());
            }
        }

        [Fact]
        public void JarsPlayTheirClipsSoundsAndMovements()
        {
            using (var s = Level2())
            {
                var jar = s.Get<tk2dSpriteAnimator>("Jar");
                Assert.Contains("sound: GenieEnteredJar", s.Do("tap", "enter Genie Jar"));
                Assert.Equal("Jar_Occupied", jar.CurrentClip.name);
                s.Do("tap");
                Assert.Equal("Jar_Shooting", jar.CurrentClip.name);
                Assert.True(Spawned(s, "ShootingSmoke") && Spawned(s, "GenieGhostTrail"));
                Assert.Contains("sound: GenieExitedJar", s.Do("exit Genie Jar", "wait 1"));
                Assert.Equal("Jar_Empty", jar.CurrentClip.name);

                var moving = s.Find("MovingJar").transform;
                // 40 samples at 0.1 s cover 4 s of the moving jar, which swings between x ≈ -3 and
                // x ≈ -1.
                var xs = Enumerable.Range(0, 40).Select(i => { s.Game.Wait(0.1f); return moving.position.x; }).ToArray();
                Assert.InRange(xs.Min(), -3.01f, -2.9f);
                Assert.InRange(xs.Max(), -1.1f, -0.99f);
                var rotating = s.Find("RotatingJar").transform;
                // eulerAngles.z is in 0–360, so values above 180 are shifted down to read as a
                // ±30° swing.
                var angles = Enumerable.Range(0, 30).Select(i => { s.Game.Wait(0.1f); var z = rotating.eulerAngles.z; return z > 180 ? z - 360 : z; }).ToArray();
                Assert.InRange(angles.Min(), -30.01f, -25);
                Assert.InRange(angles.Max(), 25, 30.01f);
                Assert.Contains("sound: JarEndOfPause", s.Do("wait 1.5"));
                var printed = s.Do("wait 3");
                Assert.Contains("sound: StepOne", printed);
                Assert.Contains("sound: StepTwo", printed);
            }
        }

        [Fact]
        public void PropsReactToTheGenie()
        {
            using (var s = Level2())
            {
                Assert.True(s.Find("Hint").activeSelf);
                s.Launch();
                Assert.False(s.Find("Hint").activeSelf);
                var genie = s.Get<Rigidbody2D>("Genie");

                Assert.Contains("sound: CoinCollected", s.Do("enter Genie Coin"));
                Assert.True(s.Get<Rigidbody2D>("Coin").velocity.y > 0);
                s.Do("wait 0.6");
                Assert.False(s.Find("Coin").activeSelf);
                Assert.True(Spawned(s, "CoinCollectionParticleEffect"));
                s.Do("wait 1");
                Assert.False(Spawned(s, "CoinCollectionParticleEffect"));

                s.Do("touch Genie Spring 1 0");
                Assert.Equal("Spring_Hit", s.Get<tk2dSpriteAnimator>("Spring").CurrentClip.name);
                var speed = genie.velocity.magnitude;
                s.Do("leave Genie Spring");
                // The spring about doubles the Genie's speed.
                Assert.InRange(genie.velocity.magnitude, speed * 1.9f, speed * 2.1f);

                Assert.Contains("sound: GlassBreaking", s.Do("touch Genie GlassBall 1 0", "leave Genie GlassBall"));
                Assert.True(s.Get<BoxCollider2D>("GlassBall").isTrigger);
                s.Do("wait 1");
                Assert.False(s.Get<MeshRenderer>("GlassBall").enabled);

                s.Do("touch Genie RevealRune 1 0", "leave Genie RevealRune");
                Assert.True(s.Find("Secret").activeSelf);
                Assert.False(s.Find("Wall").activeSelf);

                speed = genie.velocity.magnitude;
                s.Do("enter Genie Deflector");
                // The deflector multiplies speed by about 1.5 and turns the Genie's direction to
                // about 135°, so x ≈ -0.707, with the Genie rotated 45°.
                Assert.InRange(genie.velocity.magnitude, speed * 1.45f, speed * 1.55f);
                Assert.InRange(genie.velocity.normalized.x, -0.72f, -0.69f);
                Assert.InRange(s.Find("Genie").transform.eulerAngles.z, 44.9f, 45.1f);

                Assert.Equal(new Vector2(34, 17), s.Get<tk2dTiledSprite>("StaticRune").dimensions);
                Assert.NotNull(s.Get<BoxCollider2D>("StaticRune"));
                Assert.NotNull(s.Get<BoxCollider2D>("Crate"));
                Assert.Equal("MainCamera", s.Find("MainCamera/Overlay").transform.parent.gameObject.name);
                Assert.Equal(new Vector3(0, 0, 10), s.Find("MainCamera/Overlay").transform.localPosition);
                Assert.InRange(s.Get<tk2dSprite>("Background").scale.x, 1.89f, 1.9f);
                Assert.True(s.Find("Group/A").activeSelf && s.Find("Group/B").activeSelf);
            }
        }

        [Fact]
        public void EffectsGoBackToThePoolAndTheGhostLineHidesInJars()
        {
            using (var s = new Session())
            {
                s.Play().Do("tap", "enter Genie Jar");
                // The trail line is hidden while the Genie is in a jar and shown again once it
                // flies.
                Assert.False(s.Get<LineRenderer>("Genie/Trail").enabled);
                s.Do("tap", "exit Genie Jar", "touch Genie Bottle/LeftWall 1 0", "touch Genie Rune1 1 0");
                Assert.True(s.Get<LineRenderer>("Genie/Trail").enabled);
                foreach (var effect in new[] { "ShootingSmoke", "GenieGhostTrail", "JumpDust", "LightningBall" }) Assert.True(Spawned(s, effect), effect);
                s.Do("wait 1.5");
                // After 1.5 s every listed effect, including the lightning debris, has gone back
                // to the pool.
                foreach (var effect in new[] { "ShootingSmoke", "GenieGhostTrail", "JumpDust", "LightningBall", "LightningBallDebris" }) Assert.False(Spawned(s, effect), effect);
                var trail = s.Get<LineRenderer>("Genie/Trail").positions;
                // The trail's newest point is within 1.1 below the Genie, and its oldest point is
                // lower still, so the trail rises toward the Genie.
                Assert.InRange(s.Find("Genie").transform.position.y - trail.Last().y, 0, 1.1f);
                Assert.True(trail.First().y < trail.Last().y);
            }
        }

        [Fact]
        public void TimerCountsWhilePlayingAndTheWinKeepsTheBestStars()
        {
            using (var s = new Session())
            {
                s.Play().Do("wait 2");
                // The timer stays at 0 until launch, and the HUD shows the limits for three stars
                // (00:30) and two stars (01:00).
                Assert.Equal(0, Timer.Instance.Time);
                Assert.Equal("00:30", s.Get<tk2dTextMesh>("HUD/ThreeStars/TimeDisplay").text);
                Assert.Equal("01:00", s.Get<tk2dTextMesh>("HUD/TwoStars/TimeDisplay").text);
                s.Launch().Do("wait 31.5");
                Assert.Equal("00:31", s.Get<tk2dTextMesh>("HUD/Timer/Text").text);
                // Past 30 s the three-star icon dims to half alpha (128/255, two decimals).
                Assert.Equal(128 / 255f, s.Get<tk2dSprite>("HUD/ThreeStars/StarOne").color.a, 2);
                Assert.True(s.Get<MeshRenderer>("HUD/TwoStars").enabled);
                s.Do("touch Genie Rune1 1 0", "touch Genie Rune2 -1 0", "wait 2");
                Assert.Equal(31, Timer.Instance.Time);
                // A 31 s win earns 2 stars.
                Assert.Equal(2, Settings.GetStarsCollectedInLevel("Level1"));

                s.Play().Launch().Do("wait 61", "touch Genie Rune1 1 0", "touch Genie Rune2 -1 0");
                // A 61 s win would earn fewer stars, but the saved 2 stays.
                Assert.Equal(2, Settings.GetStarsCollectedInLevel("Level1"));
                // This is the third play, so an ad runs first and the test waits it out.
                Assert.Contains("ad result", s.Play().Do("wait 3.1"));
                s.Launch().Do("touch Genie Rune1 1 0", "touch Genie Rune2 -1 0");
                // A quick win raises Level1 to 3 stars, and the total is 3.
                Assert.Equal(3, Settings.GetStarsCollectedInLevel("Level1"));
                Assert.Equal(3, Settings.TotalStars);
            }
        }

        [Fact]
        public void CameraFollowsInsideItsBoundsShakesAndStopsOnAWin()
        {
            using (var s = new Session())
            {
                s.Play().Do("wait 0.5");
                var camera = s.Find("MainCamera").transform;
                // At the start the camera rests at its lower bound, y ≈ -1.32, and after launch it
                // follows up to its upper bound, y ≈ 3.32.
                Assert.Equal(-1.32f, camera.position.y, 2);
                s.Launch().Do("wait 0.3");
                Assert.InRange(camera.position.y, -1.2f, 3.3f);
                s.Do("wait 1");
                Assert.Equal(3.32f, camera.position.y, 2);
                Assert.Equal(0, camera.position.x, 3);
                s.Do("touch Genie Bottle/LeftWall 1 0", "wait 0.1");
                // A wall bounce shakes the camera sideways by about 0.1 to 0.26.
                Assert.InRange(camera.position.x, 0.1f, 0.26f);
                s.Do("touch Genie Rune1 1 0", "touch Genie Rune2 -1 0", "wait 5");
                // 5 s into the win sequence, the camera has left its bounds to pan up to the cap.
                Assert.InRange(camera.position.y, 6.7f, 7.3f);
            }
            using (var s = new Session(resolution: "iPhone X"))
            {
                s.Play();
                // The iPhone X resolution zooms the main camera by 1.25.
                Assert.Equal(1.25f, s.Get<tk2dCamera>("MainCamera").ZoomFactor);
            }
        }
    }
}
