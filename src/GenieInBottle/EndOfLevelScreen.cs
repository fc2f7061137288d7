/*
 * Drives the end-of-level panel. Show publishes a UI-state message, sets the win text and lit
 * stars, slides the matching panel down while fading in, and then enables that panel's buttons.
 * The win buttons set ApplicationState.LevelToLoad to the current or next level and load
 * BaseScene, or load scene 0. On a loss, a fully watched rewarded ad slides the lost panel back
 * up, adds five jumps and publishes ShowingNothing. Awake must run before Show, because Awake
 * resolves every child reference and starts everything hidden and disabled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Milavia.TinyPubSub;

namespace GenieInBottle
{
    /// <summary>
    /// Exposes its most recently awakened instance through Instance, so other code can run Show as
    /// a coroutine.
    /// </summary>
    public class EndOfLevelScreen : UIBehaviour
    {
        /// <summary>
        /// Unity Ads placement used both to check readiness and to show the rewarded ad.
        /// </summary>
        private const string AdvertisementPlacementId = "earnExtraJumps";

        public enum SelectedAction
        {
            BackToMenu = 0,
            Replay = 1,
            Next = 2
        }

        /// <summary>
        /// Won values 0 to 3 equal the number of stars lit. Lost switches to the separate lost
        /// panel.
        /// </summary>
        public enum Status
        {
            WonWithNoStars = 0,
            WonWithOneStar = 1,
            WonWithTwoStars = 2,
            WonWithThreeStars = 3,
            Lost = 4
        }

        /// <summary>
        /// Queried with the current scene name to decide whether a next level exists.
        /// </summary>
        public LevelsInformation levelsInformation;
        public string wonWithZeroStarsMessage = "LEVEL COMPLETED";
        public string wonWithOneStarMessage = "GOOD JOB!";
        public string wonWithTwoStarsMessage = "EXELLEN!";
        public string wonWithThreeStarsMessage = "PERFECT!";
        public string lostMessage = "You lost. Play again?";
        public AudioClip slideDownSound;

        private RectTransform background;
        private Button menuButton;
        private Button replayButton;
        private Button nextButton;
        private CanvasGroup stars;
        private Image starOneBackground;
        private Image starOneOn;
        private Image starTwoBackground;
        private Image starTwoOn;
        private Image starThreeBackground;
        private Image starThreeOn;
        private CanvasGroup canvasGroup;

        private RectTransform levelLostBackground;
        private Button levelLostWatchAdButton;
        private Button levelLostReplayButton;
        private Button levelLostBackToMainMenuButton;
        private Text message;
		

        /// <summary>
        /// Set in Awake and cleared in OnDestroy only while it still points at this object, so
        /// destroying an older instance does not wipe out a newer one.
        /// </summary>
        public static EndOfLevelScreen Instance { get; private set; }
		
		/// <summary>
		/// Seconds for both the slide-down and slide-up transitions.
		/// </summary>
		const float TransitionDuration = 0.5f;

        protected override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        protected override void Awake()
        {
            Instance = this;

            // get the references
            canvasGroup = GetComponent<CanvasGroup>();
            // Each lookup throws if its child path is missing, so renaming or moving these
            // children makes Awake fail.
            background = GetComponentAtPath<RectTransform>("Background");
            menuButton = GetComponentAtPath<Button>("Background/MenuButton");
            replayButton = GetComponentAtPath<Button>("Background/ReplayButton");
            nextButton = GetComponentAtPath<Button>("Background/NextButton");
            starOneBackground = GetComponentAtPath<Image>("Background/Stars/StarOne");
            starTwoBackground = GetComponentAtPath<Image>("Background/Stars/StarTwo");
            starThreeBackground = GetComponentAtPath<Image>("Background/Stars/StarThree");
            starOneOn = GetComponentAtPath<Image>("Background/Stars/StarOne/StarOneOn");
            starTwoOn = GetComponentAtPath<Image>("Background/Stars/StarTwo/StarTwoOn");
            starThreeOn = GetComponentAtPath<Image>("Background/Stars/StarThree/StarThreeOn");
            stars = GetComponentAtPath<CanvasGroup>("Background/Stars");
            message = GetComponentAtPath<Text>("Background/Message");

            levelLostBackground = GetComponentAtPath<RectTransform>("LevelLostBackground");
            levelLostWatchAdButton = GetComponentAtPath<Button>("LevelLostBackground/WatchAdButton");
            levelLostReplayButton = GetComponentAtPath<Button>("LevelLostBackground/RestartLevelButton");
            levelLostBackToMainMenuButton = GetComponentAtPath<Button>("LevelLostBackground/ReturnToMainMenuButton");

            // register for events
            menuButton.onClick.AddListener(OnMenuButtonClicked);
            replayButton.onClick.AddListener(OnReplayButtonClicked);
            nextButton.onClick.AddListener(OnNextButtonClicked);
            levelLostWatchAdButton.onClick.AddListener(OnWatchAdButtonClicked);
            // The lost panel's replay and menu buttons reuse the win panel's handlers.
            levelLostReplayButton.onClick.AddListener(OnReplayButtonClicked);
            levelLostBackToMainMenuButton.onClick.AddListener(OnMenuButtonClicked);

            // set inital states
            canvasGroup.alpha = 0;
            // Both panels start 1200 units above their rest position and the group starts
            // transparent. All buttons start disabled, so nothing can be clicked before Show
            // finishes.
            background.anchoredPosition = new Vector2(0, 1200);
            levelLostBackground.anchoredPosition = new Vector2(0, 1200);
            menuButton.interactable = false;
            replayButton.interactable = false;
            nextButton.interactable = false;
            levelLostBackToMainMenuButton.interactable = false;
            levelLostReplayButton.interactable = false;
            levelLostWatchAdButton.interactable = false;
        }

        public IEnumerator Show(Status status)
        {
            // The state is published before the animation starts, so listeners know which screen
            // is coming up.
            var newState = UiState.ShowingWinScreen;
            if (status == Status.Lost)
            {
                newState = UiState.ShowingLostScreen;
            }
            Milavia.TinyPubSub.TinyPubSub.Instance.Publish(new UiStateChangedMessage(newState));

            switch (status)
            {
                // A loss leaves the message, stars and next button unchanged, because only the
                // lost panel is animated in.
                case EndOfLevelScreen.Status.Lost:
                    break;
                case EndOfLevelScreen.Status.WonWithNoStars:
                    message.text = wonWithZeroStarsMessage;
                    stars.alpha = 1;
                    nextButton.gameObject.SetActive(true);
                    // All three On images are set on every call, so no star stays lit from an
                    // earlier result.
                    starOneOn.gameObject.SetActive(false);
                    starTwoOn.gameObject.SetActive(false);
                    starThreeOn.gameObject.SetActive(false);
                    break;
                case EndOfLevelScreen.Status.WonWithOneStar:
                    message.text = wonWithOneStarMessage;
                    stars.alpha = 1;
                    nextButton.gameObject.SetActive(true);
                    starOneOn.gameObject.SetActive(true);
                    starTwoOn.gameObject.SetActive(false);
                    starThreeOn.gameObject.SetActive(false);
                    break;
                case EndOfLevelScreen.Status.WonWithTwoStars:
                    message.text = wonWithTwoStarsMessage;
                    stars.alpha = 1;
                    nextButton.gameObject.SetActive(true);
                    starOneOn.gameObject.SetActive(true);
                    starTwoOn.gameObject.SetActive(true);
                    starThreeOn.gameObject.SetActive(false);
                    break;
                case EndOfLevelScreen.Status.WonWithThreeStars:
                    message.text = wonWithThreeStarsMessage;
                    stars.alpha = 1;
                    nextButton.gameObject.SetActive(true);
                    starOneOn.gameObject.SetActive(true);
                    starTwoOn.gameObject.SetActive(true);
                    starThreeOn.gameObject.SetActive(true);
                    break;
            }

            // Only one panel slides: the win background, or the lost background on a loss. The
            // shared canvas group fades in either case.
            var t = 0.0f;
            RectTransform bg = background;
            if (status == Status.Lost)
            {
                bg = levelLostBackground;
            }

            Genie.Instance.PlayAudio(slideDownSound);
            // t grows by frame time after each end-of-frame wait. For example, at t = 0.25 the
            // alpha is 0.5 and the panel sits at y 600. Mathf.Lerp clamps its fraction, so when t
            // passes 0.5 the last frame lands exactly at alpha 1 and y 0.
            while (t < TransitionDuration)
            {
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
                canvasGroup.alpha = Mathf.Clamp(Mathf.Lerp(0, 1, t / TransitionDuration), 0, 1);
                bg.anchoredPosition = new Vector2(0, Mathf.Lerp(1200, 0, t / TransitionDuration));
            }

            // Buttons become clickable only after the slide has finished.
            if (status == Status.Lost)
            {
                levelLostBackToMainMenuButton.interactable = true;
                levelLostReplayButton.interactable = true;
                // The ad button is enabled only if the placement is ready at this moment.
                levelLostWatchAdButton.interactable = Advertisement.IsReady(AdvertisementPlacementId);
            }
            else
            {
                menuButton.interactable = true;
                replayButton.interactable = true;
                // Next is clickable only when the levels data returns an entry for the level after
                // the current scene.
                nextButton.interactable = levelsInformation.GetNextLevelInformation(Genie.Instance.gameObject.scene.name) != null;
            }
        }

        /// <summary>
        /// Reverses Show for the lost panel after a finished ad. The lost buttons stay disabled as
        /// the click handler left them. Only after the slide ends are five jumps granted and
        /// ShowingNothing published.
        /// </summary>
        private IEnumerator HideLevelLostScreen()
        {
			var t = 0.0f;
            while (t < TransitionDuration)
            {
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
                canvasGroup.alpha = Mathf.Clamp(Mathf.Lerp(1, 0, t / TransitionDuration), 0, 1);
                levelLostBackground.anchoredPosition = new Vector2(0, Mathf.Lerp(0, 1200, t / TransitionDuration));
            }

            JumpsCounter.Instance.JumpsCount += 5;
            TinyPubSub.Instance.Publish(new UiStateChangedMessage(UiState.ShowingNothing));
        }

        /// <summary>
        /// Throws ArgumentException when no child exists at the path. If the child exists but has
        /// no T component, GetComponent returns null and that null is passed back.
        /// </summary>
        private T GetComponentAtPath<T>(string path) where T : Component
        {
            var childTransform = transform.Find(path);
            if (childTransform == null)
            {
                throw new ArgumentException(string.Format("No gameObject at path \"{0}.\"", path));
            }

            return childTransform.GetComponent<T>();
        }

        private void OnMenuButtonClicked()
        {
            Debug.Log("On Menu button clicked.");
            // Loads the scene at build index 0.
            SceneManager.LoadScene(0);
        }

        private void OnReplayButtonClicked()
        {
            // LevelToLoad is set to the name of the scene holding the Genie, the level just
            // played, before BaseScene loads.
            ApplicationState.LevelToLoad = Genie.Instance.gameObject.scene.name;
            SceneManager.LoadScene("BaseScene");
        }

        private void OnNextButtonClicked()
        {
            var nextLevelInfo = levelsInformation.GetNextLevelInformation(Genie.Instance.gameObject.scene.name);
            // If no next level exists at the time of the click, the button is disabled instead of
            // loading anything.
            if (nextLevelInfo != null)
            {
                ApplicationState.LevelToLoad = nextLevelInfo.level.GetSceneName();
                SceneManager.LoadScene("BaseScene");
            }
            else
            {
                nextButton.interactable = false;
            }
        }

        private void OnWatchAdButtonClicked()
        {
            // Readiness is checked again at click time, since it can change after Show enabled the
            // button. All lost buttons stay off until the ad result arrives.
            if (Advertisement.IsReady(AdvertisementPlacementId))
            {
                levelLostWatchAdButton.interactable = false;
                levelLostReplayButton.interactable = false;
                levelLostBackToMainMenuButton.interactable = false;
                var options = new ShowOptions { resultCallback = ShowAdResultCallback };
                Advertisement.Show(AdvertisementPlacementId, options);
            }
            else
            {
                // With no ad ready, only the ad button is disabled and the other two choices are
                // restored.
                levelLostWatchAdButton.interactable = false;
                levelLostReplayButton.interactable = true;
                levelLostBackToMainMenuButton.interactable = true;
            }
        }

        private void ShowAdResultCallback(ShowResult result)
        {
            // Only a Finished result earns the extra jumps. Any other result turns replay and menu
            // back on but leaves the ad button off.
            if (result == ShowResult.Finished)
            {
                StartCoroutine(HideLevelLostScreen());
            }
            else
            {
                levelLostReplayButton.interactable = true;
                levelLostBackToMainMenuButton.interactable = true;
            }
        }
    }


}
