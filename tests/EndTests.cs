/*
 * Drives a level through its endings with a scripted Session and checks what follows: the winning
 * cutscene's sounds, camera moves and cap animation timings, and the end screen's message, stars
 * and buttons. It also covers the lost panel with its rewarded-ad path, the pause menu, and the
 * return to the title after inactivity. Win and Lose put the running level into a finished state
 * and return the same Session, so Do can be chained onto them. Waits are in game seconds, and each
 * assertion depends on the waits before it adding up to the moment the scene reaches that step.
 * ApplicationState.PlayThroughCount and the Advertisement flags are static, so their values carry
 * from one play to the next within a test.
 */
using System.Linq;
using Example;
using GenieInBottle;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The end of a level, pause and inactivity.</summary>
    public class EndTests
    {
        /// <summary>
        /// Lost keeps a trailing slash so child names can be appended; the lost-panel test trims
        /// the slash to address the panel itself.
        /// </summary>
        const string Screen = "Canvas/EndOfLevelScreen/";
        const string Lost = Screen + "LevelLostBackground/";

        /// <summary>
        /// Reads the interactable flag of the Button found at the scene path.
        /// </summary>
        static bool Interactable(Session s, string path) { return s.Get<Button>(path).interactable; }
        /// <summary>Launches, bounces off a wall half way through the given time (a state change that keeps
        /// the inactivity timer from running out), then hits both key runes.</summary>
        static Session Win(Session s, float seconds = 0)
        {
            s.Launch();
            // With seconds = 62 the run waits 31 s, bounces off the wall, then waits 31 s more, so
            // no stretch reaches the 60 s that the inactivity test shows returns to the title,
            // while the timer still passes 62 s.
            if (seconds > 0) s.Do("wait " + seconds / 2, "touch Genie Bottle/LeftWall 1 0", "leave Genie Bottle/LeftWall", "wait " + seconds / 2);
            // Hitting both runes back to back ends the level as a win, with Rune2 touched from the
            // opposite side.
            s.Do("touch Genie Rune1 1 0", "touch Genie Rune2 -1 0");
            return s;
        }

        /// <summary>Out of jumps, the Genie lands in the jar: the lost panel slides in.</summary>
        static Session Lose(Session s)
        {
            s.Launch();
            // Zeroed only after Launch, so the launch itself still works, and the next jar entry
            // finds no jumps left.
            JumpsCounter.Instance.JumpsCount = 0;
            // The 0.6 s wait lets the lost panel finish sliding in; the lost-panel test then
            // expects its anchored y to be 0.
            s.Do("touch Genie Bottle/LeftWall 1 0", "enter Genie Jar", "wait 0.6");
            return s;
        }

        [Fact]
        public void EndSequencePansToTheCapFadesItAndShowsTheScreen()
        {
            using (var s = new Session())
            {
                // Get on the Session returned by Play keeps the cap's animator, so later clip
                // names can be read from the same object.
                var cap = s.Play().Get<tk2dSpriteAnimator>("BottleCap");
                Win(s).Do("wait 0.6");
                Assert.Contains("sound: PanToCap", s.Printed);
                // During the pan the HUD anchor is pushed 200 px up, out of the camera's way.
                Assert.Equal(new Vector2(0, 200), s.Get<tk2dCameraAnchor>("HUD").AnchorOffsetPixels);
                Assert.False(s.Get<MeshRenderer>("GenieExitingBottle").enabled);
                // CapPop comes within 5.2 s of the win (0.6 + 4.6), and the Genie exiting the
                // bottle only becomes visible with it.
                Assert.Contains("sound: CapPop", s.Do("wait 4.6"));
                Assert.True(s.Get<MeshRenderer>("GenieExitingBottle").enabled);
                Assert.Equal("BottleCap_Glow", cap.CurrentClip.name);
                Assert.True(s.Find("BottleCap/RayOne").activeSelf);
                // The camera has followed the pan up to the cap, around y = 7.
                Assert.InRange(s.Find("MainCamera").transform.position.y, 6.7f, 7.3f);
                s.Do("wait 2.05");
                Assert.Equal("BottleCap_WhiteOut", cap.CurrentClip.name);
                s.Do("wait 1.2");
                // Halfway through the white-out, the cap's alpha is between 0.3 and 0.7 and the
                // cap has risen to about y = 8.
                Assert.InRange(cap.GetComponent<tk2dSprite>().color.a, 0.3f, 0.7f);
                Assert.InRange(cap.transform.position.y, 7.9f, 8.2f);
                Assert.Contains("sound: PopOutOfBottle", s.Do("wait 1"));
                // At 9.45 s after the win (0.6 + 4.6 + 2.05 + 1.2 + 1) the end screen is still
                // fully transparent.
                Assert.Equal(0, s.Get<CanvasGroup>("Canvas/EndOfLevelScreen").alpha);
                // The slide-down sound arrives by 11.55 s, and the screen is fully shown by 12.15
                // s, which is why the other tests wait 12 s after Win.
                Assert.Contains("sound: SlideDown", s.Do("wait 2.1"));
                s.Do("wait 0.6");
                Assert.Equal(1, s.Get<CanvasGroup>("Canvas/EndOfLevelScreen").alpha);
                Assert.Equal(Vector2.zero, s.Get<RectTransform>(Screen + "Background").anchoredPosition);
            }
        }

        [Fact]
        public void EndScreenShowsTheBestStarsAndItsButtonsWork()
        {
            using (var s = new Session())
            {
                // Each tuple is (seconds played, message, stars lit). The HUD thresholds in
                // PlayTests are 00:30 for three stars and 01:00 for two, so 62 s earns 1, 32 s
                // earns 2 and 0 s earns 3.
                foreach (var run in new[] { (62f, "GOOD JOB!", 1), (32f, "EXELLEN!", 2), (0f, "PERFECT!", 3) })
                {
                    s.Play();
                    // On these plays an ad runs first, and the 3.1 s wait lets it finish before
                    // the launch, as the ad test in PlayTests does.
                    if (ApplicationState.PlayThroughCount % 3 == 0) s.Do("wait 3.1");
                    Win(s, run.Item1).Do("wait 12");
                    Assert.Equal(run.Item2, s.Get<Text>(Screen + "Background/Message").text);
                    // A star counts as lit when its "On" child object is active.
                    Assert.Equal(run.Item3, new[] { "StarOne", "StarTwo", "StarThree" }.Count(n => s.Find(Screen + "Background/Stars/" + n + "/" + n + "On").activeSelf));
                    Assert.True(Interactable(s, Screen + "Background/NextButton"));
                }
                // Replay reloads the same level and puts the Genie back at its start; Win can then
                // run without another Play.
                s.Do("click " + Screen + "Background/ReplayButton", "wait 0.1");
                Assert.Equal("BaseScene,Level1", Session.Scenes());
                Assert.Equal(GenieState.StartingPosition, Game.GenieState(Genie.Instance));
                // Next moves from Level1 to Level2, and Menu leaves for the title scene.
                Win(s).Do("wait 12", "click " + Screen + "Background/NextButton", "wait 0.1");
                Assert.Equal("BaseScene,Level2", Session.Scenes());
                Win(s).Do("wait 12", "click " + Screen + "Background/MenuButton", "wait 0.1");
                Assert.Equal("TitleScreen", Session.Scenes());
            }
        }

        [Fact]
        public void NextIsOffOnTheLastLevel()
        {
            using (var s = new Session())
            {
                // Three stars plus one make the four that the second section asks for. Level4 is
                // also unlocked in saved settings, and Restart makes the menu read these values.
                Settings.SetStarsCollectedInLevel("Level1", 3);
                Settings.SetStarsCollectedInLevel("Level2", 1);
                Settings.SetLevelLock("Level4", false);
                s.Restart();
                // Dragging by -100 snaps to the second screen, where Level4 sits.
                s.Do("click Canvas/StartButton", "wait 0.3", "drag Canvas/ScrollView -100", "wait 1", "click Canvas/ScrollView/Content/Section1/Level4", "wait 0.3");
                Assert.Equal("BaseScene,Level4", Session.Scenes());
                Win(s).Do("wait 12");
                Assert.True(Interactable(s, Screen + "Background/ReplayButton"));
                // On Level4 Next stays disabled while Replay works.
                Assert.False(Interactable(s, Screen + "Background/NextButton"));
            }
        }

        [Fact]
        public void LostPanelOffersAnAdForFiveJumps()
        {
            using (var s = new Session())
            {
                Lose(s.Play());
                // Anchored y of 0 means the lost panel has slid fully into place.
                Assert.Equal(0, s.Get<RectTransform>(Lost.TrimEnd('/')).anchoredPosition.y);
                Assert.True(Interactable(s, Lost + "WatchAdButton") && Interactable(s, Lost + "RestartLevelButton") && Interactable(s, Lost + "ReturnToMainMenuButton"));
                // Pausing is blocked while the lost panel is up.
                Assert.False(Interactable(s, "Canvas/PauseButton"));
                Assert.Contains("ad shown: earnExtraJumps", s.Do("click " + Lost + "WatchAdButton"));
                // While the ad runs, Restart is disabled, so the level can't be left mid-ad.
                Assert.False(Interactable(s, Lost + "RestartLevelButton"));
                s.Do("wait 3.6");
                // A finished ad restores five jumps, hides the end screen and re-enables pause.
                Assert.Equal(5, JumpsCounter.Instance.JumpsCount);
                Assert.Equal(0, s.Get<CanvasGroup>("Canvas/EndOfLevelScreen").alpha);
                Assert.True(Interactable(s, "Canvas/PauseButton"));
                s.Do("tap");
                // The tap launches straight to Launching, not EnteringLevel, because the Genie is
                // still in the jar where it lost.
                Assert.Equal(GenieState.Launching, Game.GenieState(Genie.Instance));

                Lose(s.Play());
                // With the ad skipped, no jumps are granted and the watch button is disabled,
                // while the other two buttons stay usable.
                Advertisement.SimulatedResult = ShowResult.Skipped;
                s.Do("click " + Lost + "WatchAdButton", "wait 3.1");
                Assert.Equal(0, JumpsCounter.Instance.JumpsCount);
                Assert.False(Interactable(s, Lost + "WatchAdButton"));
                Assert.True(Interactable(s, Lost + "RestartLevelButton") && Interactable(s, Lost + "ReturnToMainMenuButton"));

                // When no ad is ready as the panel appears, the watch button starts disabled.
                Advertisement.SimulatedReady = false;
                Lose(s.Play());
                Assert.False(Interactable(s, Lost + "WatchAdButton"));
                Assert.True(Interactable(s, Lost + "RestartLevelButton"));
                s.Do("click " + Lost + "RestartLevelButton", "wait 0.1");
                Assert.Equal("BaseScene,Level1", Session.Scenes());
                // Restarting the level resets the jumps to five.
                Assert.Equal(5, JumpsCounter.Instance.JumpsCount);

                Advertisement.SimulatedReady = true;
                // No Play is needed, because the restart above already loaded Level1.
                Lose(s);
                Advertisement.SimulatedReady = false;
                // The ad was ready when the panel showed but not at the click, so nothing is shown
                // and the button then disables itself.
                Assert.DoesNotContain("ad shown", s.Do("click " + Lost + "WatchAdButton"));
                Assert.False(Interactable(s, Lost + "WatchAdButton"));
                Assert.True(Interactable(s, Lost + "RestartLevelButton") && Interactable(s, Lost + "ReturnToMainMenuButton"));
                s.Do("click " + Lost + "ReturnToMainMenuButton", "wait 0.1");
                Assert.Equal("TitleScreen", Session.Scenes());
            }
        }

        [Fact]
        public void PauseStopsTimeAndItsMenuResumesRestartsOrLeaves()
        {
            using (var s = new Session())
            {
                s.Play().Launch();
                var genie = s.Find("Genie").transform;
                // The pause menu is hidden at this point, so the Session reports that the click
                // does not reach its button.
                Assert.Contains("does not reach", s.Do("click Canvas/PauseGameMenu/ResumePlayButton"));
                s.Do("click Canvas/PauseButton", "wait 0.2");
                Assert.Equal(0, Time.timeScale);
                Assert.Equal(1, s.Get<CanvasGroup>("Canvas/PauseGameMenu").alpha);
                var y = genie.position.y;
                s.Do("wait 1");
                // With timeScale 0 the launched Genie keeps its height through a whole second.
                Assert.Equal(y, genie.position.y);
                s.Do("click Canvas/PauseGameMenu/ResumePlayButton", "wait 0.2");
                Assert.Equal(1, Time.timeScale);
                Assert.Equal(0, s.Get<CanvasGroup>("Canvas/PauseGameMenu").alpha);
                // After resuming, the Genie, still rising from its launch, is higher than before.
                Assert.True(genie.position.y > y);

                s.Do("click Canvas/PauseButton", "wait 0.2", "click Canvas/PauseGameMenu/RestartLevelButton", "wait 0.1");
                // Restarting from the pause menu sets timeScale back to 1 as well as resetting the
                // level, the Genie and the jumps.
                Assert.Equal(1, Time.timeScale);
                Assert.Equal("BaseScene,Level1", Session.Scenes());
                Assert.Equal(GenieState.StartingPosition, Game.GenieState(Genie.Instance));
                Assert.Equal(5, JumpsCounter.Instance.JumpsCount);

                Win(s);
                // From the win until Replay, through the whole end sequence, pause stays disabled.
                Assert.False(Interactable(s, "Canvas/PauseButton"));
                s.Do("wait 12");
                Assert.False(Interactable(s, "Canvas/PauseButton"));
                s.Do("click " + Screen + "Background/ReplayButton", "wait 0.1");
                Assert.True(Interactable(s, "Canvas/PauseButton"));
                s.Do("click Canvas/PauseButton", "wait 0.2", "click Canvas/PauseGameMenu/ReturnToMainMenuButton", "wait 0.1");
                Assert.Equal("TitleScreen", Session.Scenes());
                // Leaving for the menu from a paused game also restores timeScale to 1.
                Assert.Equal(1, Time.timeScale);
            }
        }

        [Fact]
        public void AMinuteWithoutAGenieStateChangeReturnsToTheTitle()
        {
            using (var s = new Session())
            {
                // The tap moves the Genie from StartingPosition to EnteringLevel. That state
                // change restarts the idle count, so 100 s pass without leaving the level.
                s.Play().Do("wait 50", "tap", "wait 50");
                Assert.Equal("BaseScene,Level1", Session.Scenes());
                // 50 s + 10.1 s after the tap is just past a minute without a state change, and
                // the game goes back to the title.
                s.Do("wait 10.1");
                Assert.Equal("TitleScreen", Session.Scenes());
            }
        }
    }
}
