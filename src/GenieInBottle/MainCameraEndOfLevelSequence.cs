/*
 * Plays the end-of-level camera sequence when the genie's state changes to Won. It pans the
 * shaking camera to the bottle cap, shows the exiting genie and fades out the cap, shakes a while
 * longer, plays the genie while fading the audio, and then runs the matching end screen. The
 * coroutine runs through a CoroutineEx created in Start, and the message subscription is dropped
 * in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using Milavia.Unity;
using TinyPubSub = Milavia.TinyPubSub.TinyPubSub;

namespace GenieInBottle
{

	public class MainCameraEndOfLevelSequence : MonoBehaviour
	{
		public LevelsInformation levelsInformation;
		public float shakeDisplacement = 0.25f;
		public float panToCapDuration = 5f;
		public float capFadeOutDuration = 2f;
		public AudioClip panToCapSound;
		public AudioClip capPopSound;

		CoroutineEx levelEndCoroutine;
		AudioSource audioSource;

		void Start ()
		{
			TinyPubSub.Instance.Subscribe<GenieStateChangedMessage> (this.OnGenieStateChanged);
			levelEndCoroutine = new CoroutineEx (this);
			audioSource = GetComponent<AudioSource> ();
		}

		void OnDestroy ()
		{
			TinyPubSub.Instance.Unsubscribe (this);
		}

		void OnGenieStateChanged (GenieStateChangedMessage msg)
		{
			if (msg.CurrentState == GenieState.Won) {
				levelEndCoroutine.Start (PlayLevelEndSequence (msg.CurrentState));
			}
		}

		IEnumerator PlayLevelEndSequence (GenieState state)
		{
			var endPosition = BottleCap.Instance.transform.position;
			var cameraPosition = transform.position;
			// Constant velocity that covers the distance in panToCapDuration seconds; e.g. a cap
			// 10 units to the right with a duration of 5 gives vx = 2 units per second.
			var vx = (endPosition.x - cameraPosition.x) / panToCapDuration;
			var vy = (endPosition.y - cameraPosition.y) / panToCapDuration;
			var t = 0f;

			audioSource.clip = panToCapSound;
			audioSource.Play ();

			while (t < panToCapDuration) {
				yield return new WaitForEndOfFrame ();
				t += Time.deltaTime;
				cameraPosition = cameraPosition + new Vector3 (vx * Time.deltaTime, vy * Time.deltaTime, 0);
				// The shake is added on top of the unshaken cameraPosition, so the random offsets
				// never build up into drift.
				transform.position = cameraPosition + new Vector3 (Random.Range (-shakeDisplacement, shakeDisplacement), Random.Range (-shakeDisplacement, shakeDisplacement), 0);
			}

			GenieExitingBottle.Instance.Show ();

			BottleCap.Instance.FadeOut (capFadeOutDuration);

			audioSource.PlayOneShot (capPopSound);

			t = 0f;
			while (t < capFadeOutDuration + 2f) {
				yield return new WaitForEndOfFrame ();
				t += Time.deltaTime;
				transform.position = cameraPosition + new Vector3 (Random.Range (-shakeDisplacement, shakeDisplacement), Random.Range (-shakeDisplacement, shakeDisplacement), 0);
			}

			GenieExitingBottle.Instance.Play ();

			t = 0f;
			while (t < 2f) {
				yield return new WaitForEndOfFrame ();
				t += Time.deltaTime;
				// The volume falls from 1 to 0 during the first second and stays at 0 for the rest
				// of the two-second wait.
				audioSource.volume = Mathf.Clamp (1f - t, 0f, 1f);
			}

			IEnumerator endOfLevelScreen = null;

			if (state == GenieState.Lost) {
				endOfLevelScreen = EndOfLevelScreen.Instance.Show (EndOfLevelScreen.Status.Lost);
			} else if (state == GenieState.Won) {
				// The star count comes from the level whose scene name matches the genie's scene;
				// counts 0 to 3 map to the four won statuses.
				var collectedStarsCount = levelsInformation.GetLevelInformation (Genie.Instance.gameObject.scene.name).CollectedStarCount;
				switch (collectedStarsCount) {
				case 0:
					endOfLevelScreen = EndOfLevelScreen.Instance.Show (EndOfLevelScreen.Status.WonWithNoStars);
					break;
				case 1:
					endOfLevelScreen = EndOfLevelScreen.Instance.Show (EndOfLevelScreen.Status.WonWithOneStar);
					break;
				case 2:
					endOfLevelScreen = EndOfLevelScreen.Instance.Show (EndOfLevelScreen.Status.WonWithTwoStars);
					break;
				case 3:
					endOfLevelScreen = EndOfLevelScreen.Instance.Show (EndOfLevelScreen.Status.WonWithThreeStars);
					break;
				}
			}

			// Steps the end screen's enumerator inside this coroutine, so its yields run as part
			// of this sequence.
			while (endOfLevelScreen.MoveNext()) {
				yield return endOfLevelScreen.Current;
			}
		}
	}

}
