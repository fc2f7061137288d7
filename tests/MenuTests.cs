/*
 * Exercises the title screen, level selection and saved progress through a Session. It covers
 * scene changes after clicks, music that carries across scenes, the mute toggle, the ads and coin
 * store panels, and the demo movie timer. It also covers level buttons with stars and locks,
 * star-gated sections on a paged scroll view, and settings read back from disk. Tests that need
 * saved progress write it through Settings and then call Restart, so scenes read it at startup.
 * Owned lets tests mark products as bought, and each user clears it in a finally block because the
 * dictionary is static and outlives the Session.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using GenieInBottle;
using Nortavik.IAP.Pro;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Menus, level selection and saved progress.</summary>
    public class MenuTests
    {

        [Fact]
        public void StartButtonPlaysClickThenOpensLevelSelection()
        {
            using (var s = new Session())
            {
                // The first click plays the click sound and disables the button, so a second click
                // is reported as not reaching it.
                Assert.Contains("sound: Click", s.Do("click Canvas/StartButton"));
                Assert.False(s.Get<Button>("Canvas/StartButton").interactable);
                Assert.Contains("does not reach", s.Do("click Canvas/StartButton"));
                s.Do("wait 0.1");
                Assert.Equal("TitleScreen", Session.Scenes());
                s.Do("wait 0.2");
                // The scene switch happens between 0.1 s and 0.3 s after the click.
                Assert.Equal("LevelSelectionMenu", Session.Scenes());
            }
        }

        [Fact]
        public void MusicFollowsTheScenesAndASecondPlayerGoesAway()
        {
            using (var s = new Session())
            {
                Settings.SetLevelLock("Level2", false);
                // The printed output's length before the restart marks where to start reading, so
                // only sounds from this run are checked.
                var mark = s.Printed.Length;
                s.Restart();
                s.Do("click Canvas/StartButton", "wait 0.3");
                // Opening level selection does not start the menu music again: exactly one
                // MenuMusic line covers both the title and the selection scene.
                Assert.Single(Sounds(s.Printed.Substring(mark)), "sound: MenuMusic (loop)");
                Assert.Equal("sound: GameMusic (loop)", Sounds(s.Do("click " + Session.Level1Button, "wait 0.3")).Last());
                Assert.Equal("sound: MenuMusic (loop)", Sounds(s.Do("click Canvas/PauseButton", "wait 0.2", "click Canvas/PauseGameMenu/ReturnToMainMenuButton")).Last());
                // After returning from the level, only one MusicPlayer exists at the root, so the
                // second one created by the scene is gone.
                Assert.Single(Host.RootObjects(), o => o.name == "MusicPlayer");
                var level2 = Sounds(s.Do("click Canvas/StartButton", "wait 0.3", "click Canvas/ScrollView/Content/Section0/Level2", "wait 0.3"));
                // Entering Level2 first plays the shared game music and then switches to that
                // level's own track.
                Assert.Equal(new[] { "sound: GameMusic (loop)", "sound: Level2Music (loop)" }, level2.Where(l => l.Contains("Music")));
            }
        }

        /// <summary>
        /// Splits printed output into trimmed lines and keeps those starting with "sound: ", in
        /// their printed order.
        /// </summary>
        static string[] Sounds(string printed) { return printed.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("sound: ")).ToArray(); }

        [Fact]
        public void AudioToggleMutesAndRestoresTheMixer()
        {
            using (var s = new Session())
            {
                // Muting sets the mixer's master volume to -80, and the second click sets it back
                // to 0.
                Assert.Contains("mixer: masterVolume = -80", s.Do("click Canvas/AudioToggle"));
                Assert.Contains("mixer: masterVolume = 0", s.Do("click Canvas/AudioToggle"));
            }
        }

        [Fact]
        public void StoresOpenAndCloseAndRestoreAsksTheBillingService()
        {
            using (var s = new Session())
            {
                s.Do("click Canvas/RemoveAdsButton");
                Assert.True(s.Find("Canvas/AdsStore").activeSelf);
                // Restore asks the billing service and closes the store. The Remove Ads button
                // stays because nothing is owned.
                Assert.Contains("purchase restore asked", s.Do("click Canvas/AdsStore/AdsStoreBackground/RestorePurchasesButton"));
                Assert.False(s.Find("Canvas/AdsStore").activeSelf);
                Assert.True(s.Find("Canvas/RemoveAdsButton").activeSelf);
                s.Do("click Canvas/RemoveAdsButton", "click Canvas/AdsStore/AdsStoreBackground/DoneButton");
                Assert.False(s.Find("Canvas/AdsStore").activeSelf);
                s.Do("click Canvas/CoinsButton");
                Assert.True(s.Find("Canvas/CoinStore").activeSelf);
                s.Do("click Canvas/CoinStore/CoinStoreBackground/DoneButton");
                Assert.False(s.Find("Canvas/CoinStore").activeSelf);
            }
        }

        [Fact]
        public void RemoveAdsButtonHidesOnceNoAdsIsOwned()
        {
            using (var s = new Session())
            {
                // Marked owned before Restore, so the restore finds it and hides the button. The
                // button is still hidden after Restart, so ownership is checked at startup too.
                Owned["no.ads"] = 1;
                try
                {
                    s.Do("click Canvas/RemoveAdsButton", "click Canvas/AdsStore/AdsStoreBackground/RestorePurchasesButton");
                    Assert.False(s.Find("Canvas/RemoveAdsButton").activeSelf);
                    s.Restart();
                    Assert.False(s.Find("Canvas/RemoveAdsButton").activeSelf);
                }
                finally { Owned.Clear(); }
            }
        }

        /// <summary>What the billing stand-in holds as owned; only tests write to it.</summary>
        public static Dictionary<string, int> Owned
        {
            // GetValue(null) reads the static field. The dictionary is a reference type, so writes
            // through this property change the same object the inventory manager holds.
            get { return (Dictionary<string, int>)typeof(IAPInventoryManager).GetField("owned", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        [Fact]
        public void DemoMovieIsCopiedAndPlayedEveryDelay()
        {
            using (var s = new Session())
            {
                // At startup the movie is copied into the Session's data folder.
                var movie = Path.Combine(s.Data, "GenieDemo.mp4");
                Assert.True(File.Exists(movie));
                Assert.DoesNotContain("movie:", s.Do("wait 19.9"));
                // The first showing comes between 19.9 s and 20.1 s after start.
                Assert.Contains("movie: " + movie, s.Do("wait 0.2"));
                // Exactly one more showing comes in the next 20 s, and its path is not reported as
                // missing.
                Assert.DoesNotContain("(missing)", Assert.Single(s.Do("wait 20").Split('\n'), l => l.StartsWith("movie:")));
            }
        }

        [Fact]
        public void TapToStartPulsesAndTheFpsCounterReadsSixty()
        {
            using (var s = new Session())
            {
                var text = s.Get<Text>("Canvas/TapToStart");
                var seen = new HashSet<float>();
                // Sampling the red channel 30 times across one second is enough to see the pulse
                // go above 0.9 and below 0.6.
                for (int i = 0; i < 30; i++) { s.Game.Wait(1f / 30); seen.Add(text.color.r); }
                Assert.True(seen.Max() > 0.9f && seen.Min() < 0.6f);
                s.Play().Do("wait 0.5");
                Assert.Equal("60.00 FPS", s.Get<tk2dTextMesh>("HUD/FPS").text);
            }
        }

        [Fact]
        public void LevelButtonsShowNumberStarsAndLocks()
        {
            using (var s = new Session())
            {
                Settings.SetStarsCollectedInLevel("Level1", 2);
                s.Restart();
                s.Do("click Canvas/StartButton", "wait 0.3");
                const string level1 = Session.Level1Button, level2 = "Canvas/ScrollView/Content/Section0/Level2";
                Assert.Equal("1", s.Get<Text>(level1 + "/LevelName").text);
                // Two stars saved for Level1 light its first two star icons only.
                Assert.Equal(new[] { true, true, false }, new[] { "StarOne", "StarTwo", "StarThree" }.Select(n => s.Find(level1 + "/" + n).activeSelf));
                Assert.False(s.Find(level1 + "/LevelLockIndicator").activeSelf);
                Assert.True(s.Find(level2 + "/LevelLockIndicator").activeSelf);
                Assert.Equal(Color.white.r, s.Get<Text>(level1 + "/LevelName").color.r);
                // An unlocked level's name is white and a locked one's is gray.
                Assert.Equal(Color.gray.r, s.Get<Text>(level2 + "/LevelName").color.r);

                // A locked level gives no click sound and stays on the menu.
                Assert.DoesNotContain("sound: Click", s.Do("click " + level2, "wait 0.5"));
                Assert.Equal("LevelSelectionMenu", Session.Scenes());
                Assert.Contains("sound: Click", s.Do("click " + level1, "wait 0.3"));
                Assert.Equal("BaseScene,Level1", Session.Scenes());
            }
        }

        [Fact]
        public void SectionsNeedEnoughStarsAlsoAfterScrolling()
        {
            using (var s = new Session())
            {
                const string level4 = "Canvas/ScrollView/Content/Section1/Level4";
                s.Do("click Canvas/StartButton", "wait 0.3");
                Assert.StartsWith("Pick a level!", s.Get<TextMeshProUGUI>("Canvas/StatusText").text);
                Assert.Equal("0", s.Get<Text>("Canvas/StarCount").text);
                Assert.True(s.Get<Button>(Session.Level1Button).interactable);
                s.Do("drag Canvas/ScrollView -100", "wait 1");
                // With 0 stars, the second section reports that four more stars are needed, and
                // its Level4 button stays disabled.
                Assert.Contains("You need <color=yellow>4</color> more", s.Get<TextMeshProUGUI>("Canvas/StatusText").text);
                Assert.False(s.Get<Button>(level4).interactable);

                Settings.SetStarsCollectedInLevel("Level1", 3);
                Settings.SetStarsCollectedInLevel("Level2", 1);
                s.Restart();
                s.Do("click Canvas/StartButton", "wait 0.3", "drag Canvas/ScrollView -100", "wait 1");
                Assert.StartsWith("Pick a level!", s.Get<TextMeshProUGUI>("Canvas/StatusText").text);
                // 3 + 1 = 4 saved stars reach that requirement, so the status text goes back to
                // "Pick a level!" and Level4 opens.
                Assert.Equal("4", s.Get<Text>("Canvas/StarCount").text);
                Assert.True(s.Get<Button>(level4).interactable);
            }
        }

        [Fact]
        public void DragsSnapToTheNextScreenAndTheScreenIsRemembered()
        {
            using (var s = new Session())
            {
                s.Do("click Canvas/StartButton", "wait 0.3");
                var scroll = s.Get<ScrollRect>("Canvas/ScrollView");
                s.Do("drag Canvas/ScrollView 100", "wait 1");
                // Dragging right on the first screen snaps back to position 0, and dragging left
                // snaps to the second screen at 1.
                Assert.Equal(0, scroll.horizontalNormalizedPosition);
                s.Do("drag Canvas/ScrollView -100", "wait 1");
                Assert.Equal(1, scroll.horizontalNormalizedPosition);
                Assert.True(s.Get<Toggle>("Canvas/Indicators/Section1").isOn);
                Assert.False(s.Get<Toggle>("Canvas/Indicators/Section0").isOn);
                s.Do("drag Canvas/ScrollView 100", "wait 1");
                Assert.Equal(0, scroll.horizontalNormalizedPosition);
                // Clicking a section's indicator moves to that screen without a drag.
                s.Do("click Canvas/Indicators/Section1", "wait 1");
                Assert.Equal(1, scroll.horizontalNormalizedPosition);

                SceneManager.LoadScene("LevelSelectionMenu");
                s.Do("wait 0.1");
                // Reloading the scene restores the remembered screen and its indicator.
                Assert.Equal(1, s.Get<ScrollRect>("Canvas/ScrollView").horizontalNormalizedPosition);
                Assert.True(s.Get<Toggle>("Canvas/Indicators/Section1").isOn);

                // With NumberOfScreens set to 1, a drag snaps back to position 0 and the first
                // indicator turns on.
                s.Get<SnapScrollRect>("Canvas/ScrollView").NumberOfScreens = 1;
                s.Do("drag Canvas/ScrollView 100", "wait 1");
                Assert.Equal(0, s.Get<ScrollRect>("Canvas/ScrollView").horizontalNormalizedPosition);
                Assert.True(s.Get<Toggle>("Canvas/Indicators/Section0").isOn);
            }
        }

        [Fact]
        public void ProgressSurvivesARestart()
        {
            using (var s = new Session())
            {
                // The sample's quit lines are dropped and one quit is sent on its own, so every
                // other command runs before the session quits.
                s.Do(File.ReadAllLines(Path.Combine(Root, "example", "sample.txt")).Where(l => l != "quit").ToArray());
                s.Do("quit");
                s.Restart();
                // After the restart, the status line reports the three stars the sample earned.
                Assert.EndsWith("stars=3", s.Game.Status());
                s.Do("click Canvas/StartButton", "wait 0.3");
                Assert.False(s.Find("Canvas/ScrollView/Content/Section0/Level2/LevelLockIndicator").activeSelf);
                Assert.True(s.Find("Canvas/ScrollView/Content/Section0/Level3/LevelLockIndicator").activeSelf);
                Assert.True(s.Find(Session.Level1Button + "/StarThree").activeSelf);
            }
        }

        [Fact]
        public void SettingsAreReadBackFromTheSavedFile()
        {
            using (var s = new Session())
            {
                Settings.SetStarsCollectedInLevel("Level1", 3);
                Settings.SetStarsCollectedInLevel("Level2", 2);
                // A later, lower value replaces the earlier one, so the total is 1 + 2 = 3, not 5.
                Settings.SetStarsCollectedInLevel("Level1", 1);
                Settings.SetLevelLock("Level3", false);
                // Host.Reset makes Settings read the values back from the saved file.
                Host.Reset();
                Assert.Equal(3, Settings.TotalStars);
                Assert.Equal(2, Settings.GetStarsCollectedInLevel("Level2"));
                Assert.False(Settings.IsLevelLocked("Level3", true));
                Assert.True(Settings.IsLevelLocked("Level4", true));
                // Level4 has no saved lock, so the second argument is what IsLevelLocked returns
                // for it.
                Assert.False(Settings.IsLevelLocked("Level4", false));
            }
        }

        public static string Root
        {
            get
            {
                // Walks up from the test binaries' folder until it finds the folder holding
                // README.md.
                var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "README.md"))) dir = dir.Parent;
                return dir.FullName;
            }
        }
    }
}
