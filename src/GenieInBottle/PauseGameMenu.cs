/*
 * Pause overlay: showing it freezes game time and fades in a CanvasGroup, and its three buttons
 * resume play, restart the current level or return to the main menu. Awake wires up the buttons
 * and starts the group hidden and not blocking raycasts, so nothing can be clicked until Show is
 * called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace GenieInBottle
{
	
	public class PauseGameMenu : UIBehaviour
	{
		public SceneField mainMenuScene;

		CanvasGroup canvasGroup;

		public void Show ()
		{
			StartCoroutine (ShowImpl ());
		}

		IEnumerator ShowImpl ()
		{
			float duration = 0.1f;
			// Raycasts are blocked right away, so taps during the fade cannot reach the game; the
			// buttons stay non-interactable until the fade ends.
			this.canvasGroup.blocksRaycasts = true;
			Time.timeScale = 0f;
			var t = 0f;
			while (t < duration) {
				yield return new WaitForEndOfFrame ();
				// Scaled time is zero at this point, so the fade uses unscaled time; with a
				// duration of 0.1 it completes in about a tenth of a second.
				t += Time.unscaledDeltaTime;
				this.canvasGroup.alpha = Mathf.Clamp01 (t / duration);
			}
			this.canvasGroup.interactable = true;
		}

		protected override void Awake ()
		{
			Button b = GetComponentAtPath<Button> ("ResumePlayButton");
			b.onClick.AddListener (
				() => {
					StartCoroutine (HideImpl ());
				}
			);

			b = GetComponentAtPath<Button> ("RestartLevelButton");
			b.onClick.AddListener (
				() => {
					canvasGroup.alpha = 0f;
					canvasGroup.interactable = false;
					Time.timeScale = 1f;
					// Restart reloads BaseScene after storing the genie's scene name in
					// ApplicationState.LevelToLoad.
					ApplicationState.LevelToLoad = Genie.Instance.gameObject.scene.name;
					SceneManager.LoadScene ("BaseScene", LoadSceneMode.Single);
				}
			);

			b = GetComponentAtPath<Button> ("ReturnToMainMenuButton");
			b.onClick.AddListener (
				() => {
					Time.timeScale = 1f;
					SceneManager.LoadScene (mainMenuScene.GetSceneName ());
				}
			);

			this.canvasGroup = GetComponent<CanvasGroup> ();
			this.canvasGroup.blocksRaycasts = false;
			this.canvasGroup.interactable = false;
			this.canvasGroup.alpha = 0f;
		}

		IEnumerator HideImpl ()
		{
			float duration = 0.1f;
			this.canvasGroup.interactable = false;
			var t = 0f;
			while (t < duration) {
				yield return new WaitForEndOfFrame ();
				t += Time.unscaledDeltaTime;
				this.canvasGroup.alpha = 1f - Mathf.Clamp01 (t / duration);
			}
			Time.timeScale = 1f;
			this.canvasGroup.blocksRaycasts = false;
		}

		T GetComponentAtPath<T> (string path) where T : Component
		{
			var t = transform.Find (path);
			if (t == null) {
				throw new System.ArgumentException (string.Format ("No gameObject at path \"{0}.\"", path));
			}
			return t.GetComponent<T> ();
		}

	}

}
