using GenieInBottle.Messages;
using Milavia;
using Milavia.TinyPubSub;
using Milavia.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

namespace GenieInBottle
{
	public class LevelController : MonoBehaviour
	{
		enum LevelEvent
		{
			GenieEnteredJar,
			GenieLaunchedFromJar,
			GenieDied,
			AllRunesCollected,
			FinishedPlayingLevelWonSequence,
			FinishedPlayingLevelLostSequence,
		}

		private const string AdvertisementPlacementId = null;

		private TinyStateMachine<LevelState, LevelEvent> stateMachine = new TinyStateMachine<LevelState, LevelEvent> (LevelState.Playing);
		private ScreenTappedMessage screenTappedMessage = new ScreenTappedMessage ();

		private SimpleGestureRecognizer gestureRecognizer;

		private bool isAdShowing;

		// Use this for initialization
		void Awake()
		{
			ApplicationState.PlayThroughCount++;

			Application.targetFrameRate = 60;

			// Initializing state machine with transition rules.
			stateMachine.Tr (LevelState.Playing, LevelEvent.GenieDied, LevelState.PlayingLevelLostSequence)
				.Tr (LevelState.Playing, LevelEvent.AllRunesCollected, LevelState.PlayingLevelWonSequence)
				.Tr (LevelState.PlayingLevelWonSequence, LevelEvent.FinishedPlayingLevelWonSequence, LevelState.LevelWonScreen)
				.Tr (LevelState.PlayingLevelLostSequence, LevelEvent.FinishedPlayingLevelLostSequence, LevelState.LevelLostScreen);

			gestureRecognizer = GetComponent<SimpleGestureRecognizer> ();
			gestureRecognizer.OnTap += GestureRecognizer_OnTap;

			// If level scene is not present in list of loaded scenes, then load it.
			// This prevents game from failing when user taps play in the editor (level is already loaded and Unity returns
			// exception about an attempt to reload a scene at start of the game).
			if (ApplicationState.LevelToLoad != string.Empty)
			{
				Scene scene = SceneManager.GetSceneByName (ApplicationState.LevelToLoad);
				if (!scene.isLoaded)
				{
					if (SceneManager.sceneCount > 1)
					{
						Debug.LogWarning (string.Format ("Too many loaded scene found. Expecting one scene, but found {0}", SceneManager.sceneCount));
						for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
						{
							Scene s = SceneManager.GetSceneAt (i);
							if (string.Compare ("BaseScene", s.name, true) != 0 && 
								string.Compare (ApplicationState.LevelToLoad, "BaseScene", true) != 0)
							{						
								SceneManager.UnloadScene (s);
							}
						}
					}
					
					SceneManager.LoadScene (ApplicationState.LevelToLoad, LoadSceneMode.Additive);
					ApplicationState.LevelToLoad = string.Empty;
				}
			}
			
			var noAdsPackage = Nortavik.IAP.Pro.IAPInventoryManager.GetPackage ("no.ads");
			if (noAdsPackage != null && noAdsPackage.amount == 0 && ApplicationState.PlayThroughCount % 3 == 0 && Advertisement.IsReady (AdvertisementPlacementId))
			{
				isAdShowing = true;
				var options = new ShowOptions { resultCallback = OnAdShowResults };
				Advertisement.Show (AdvertisementPlacementId, options);
			}
		}

		void OnDestroy()
		{
			gestureRecognizer.OnTap -= GestureRecognizer_OnTap;
		}

		// Taps on the screen are handled by the gesture recognizer,
		// This method is for in Unity editor debugging needs and handles input from keyboard.
		private void Update()
		{
			if (Input.GetKeyDown (KeyCode.Space))
			{
				TinyPubSub.Instance.Publish (screenTappedMessage);
			}
		}

		private void GestureRecognizer_OnTap ()
		{
			if (isAdShowing == false)
				TinyPubSub.Instance.Publish (screenTappedMessage);
		}

		private void OnAdShowResults (ShowResult results)
		{
			isAdShowing = false;
		}
	}
}
