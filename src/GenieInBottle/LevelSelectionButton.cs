/*
 * Sets up a level selection button from the world 0 level at IndexInLevelsInformation: a 1-based
 * number label, up to three stars, and a lock indicator with a matching text color. Clicking an
 * unlocked level plays the button's click sound and waits for it to end. It then stores the scene
 * name in ApplicationState.LevelToLoad and loads BaseScene in place of the current scenes.
 */
using System.Collections;
using Milavia.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GenieInBottle
{
	/// <summary>
	/// This script handles level select button behaviour.
	/// </summary>
	public class LevelSelectionButton : UIBehaviour
	{
		public LevelsInformation levelsInformation;
		public int IndexInLevelsInformation;
		public Color lockedTextColor;
		public Color unlockedTextColor;

		private bool isEnabled;
		private Button button;
		private Text levelNameText;
		private GameObject starOne;
		private GameObject starTwo;
		private GameObject starThree;
		private GameObject levelLockIndicator;
		private AudioSource audioSource;
		private CoroutineEx loadLevelCoroutine;

		private string levelName;
		private bool isLocked;

		public bool Enabled
		{
			get { return isEnabled; }
			// Can be set before Awake while button is still null; Awake then applies the stored
			// value to the button.
			set
			{
				isEnabled = value;
				if (button != null)
					button.interactable = isEnabled;
			}
		}

		// Use this for initialization
		protected override void Awake()
		{
			loadLevelCoroutine = new CoroutineEx (this);
			button = GetComponent<Button> ();
			button.interactable = isEnabled;
			button.onClick.AddListener (OnButtonClicked);

			Transform levelNameTransform = transform.Find ("LevelName");
			levelNameText = levelNameTransform.GetComponent<Text> ();
			// Labels are 1-based, so index 0 shows 1.
			levelNameText.text = (IndexInLevelsInformation + 1).ToString ();

			starOne = transform.Find ("StarOne").gameObject;
			starTwo = transform.Find ("StarTwo").gameObject;
			starThree = transform.Find ("StarThree").gameObject;

			// setting star graphics based on current level data.
			LevelInformation currentLevelInformation = levelsInformation.worlds [0].levels [IndexInLevelsInformation];
			levelName = currentLevelInformation.level.GetSceneName ();

			int starCount = currentLevelInformation.CollectedStarCount;

			// Each star shows once the count reaches its rank; a count of 2 shows the first two.
			starOne.SetActive (starCount >= 1);
			starTwo.SetActive (starCount >= 2);
			starThree.SetActive (starCount >= 3);

			// toggling lock indicator and level number color based on level locked state.
			levelLockIndicator = transform.Find ("LevelLockIndicator").gameObject;
			isLocked = levelsInformation.worlds [0].levels [IndexInLevelsInformation].locked;
			if (isLocked)
			{
				levelLockIndicator.SetActive (true);
				levelNameText.color = lockedTextColor;
			}
			else
			{
				levelLockIndicator.SetActive (false);
				levelNameText.color = unlockedTextColor;
			}

			audioSource = GetComponent<AudioSource> ();
		}

		void OnButtonClicked()
		{
			// If level is not locked - play click sound and load level.
			if (isLocked == false)
			{
				// Disabling the button and checking Running both stop a second click from starting
				// another load.
				button.interactable = false;

				if (loadLevelCoroutine.Running == false)
				{
					loadLevelCoroutine.Start (LoadLevel ());
				}
			}
		}		

		IEnumerator LoadLevel()
		{
			audioSource.Play ();
			// Waits for the click sound to finish, since the Single load below unloads this scene
			// along with its audio source.
			while (audioSource.isPlaying)
			{
				yield return new WaitForEndOfFrame ();
			}

			ApplicationState.LevelToLoad = levelName;
			SceneManager.LoadScene ("BaseScene", LoadSceneMode.Single);
		}
	}
}
