/*
 * Shows the remaining launch count for the current level as text over a green, orange or red
 * background, or over an infinity background when launches are unlimited. Start looks up the level
 * by the genie's scene name and sets the count, using int.MaxValue to mean unlimited. Each launch
 * out of a jar then decrements the count and plays a horizontal flip. Other code reaches the
 * counter through the static Instance.
 */
using GenieInBottle.Messages;
using Milavia.TinyPubSub;
using Milavia.Unity;
using UnityEngine;

namespace GenieInBottle
{
	/// <summary>
	/// Counter displays a number of jumps that player has left.
	/// It listens to Genie event messages and decreases counter number by one each time Genie is shot out.
	/// </summary>
	[RequireComponent(typeof(tk2dTextMesh))]
	public class JumpsCounter : MonoBehaviour
	{
		public int showGreenWhenJumpCountIsGreaterThan = 10;
		public int showOrangeWhenJumpCountIsGreaterThan = 5;
		public float flipDurationInSeconds = 0.5f;

		public LevelsInformation levelsInformation;

		public GameObject infinityBackground;
		public GameObject greenBackground;
		public GameObject orangeBackground;
		public GameObject redBackground;

		private int jumpsCount;
		private tk2dTextMesh textMesh;
		private CoroutineEx flipCoroutine;

		public static JumpsCounter Instance { get; private set; }

		public int JumpsCount
		{
			get { return jumpsCount; }
			set
			{
				// Once the count is int.MaxValue it never changes, so decrementing an unlimited
				// counter keeps showing infinity; the visuals below refresh on every set, even
				// when the value is unchanged.
				if (jumpsCount != value && jumpsCount != int.MaxValue)
				{
					jumpsCount = value;
				}
				
				if (jumpsCount != int.MaxValue)
				{
					textMesh.text = jumpsCount.ToString ();

					if (infinityBackground.activeSelf)
						infinityBackground.SetActive (false);
					
					// changing background graphics based on remaining attempts
					if (jumpsCount >= showGreenWhenJumpCountIsGreaterThan)
					{
						if (!greenBackground.activeSelf)
							greenBackground.SetActive (true);
						if (orangeBackground.activeSelf)
							orangeBackground.SetActive (false);
						if (redBackground.activeSelf)
							redBackground.SetActive (false);
					}
					else if (jumpsCount >= showOrangeWhenJumpCountIsGreaterThan)
					{
						if (greenBackground.activeSelf)
							greenBackground.SetActive (false);
						if (!orangeBackground.activeSelf)
							orangeBackground.SetActive (true);
						if (redBackground.activeSelf)
							redBackground.SetActive (false);
					}
					else
					{
						if (greenBackground.activeSelf)
							greenBackground.SetActive (false);
						if (orangeBackground.activeSelf)
							orangeBackground.SetActive (false);
						if (!redBackground.activeSelf)
							redBackground.SetActive (true);
					}
				}
				else
				{
					textMesh.text = string.Empty;

					if (!infinityBackground.activeSelf)
						infinityBackground.SetActive (true);
					if (greenBackground.activeSelf)
						greenBackground.SetActive (false);
					if (orangeBackground.activeSelf)
						orangeBackground.SetActive (false);
					if (redBackground.activeSelf)
						redBackground.SetActive (false);
				}
				
				textMesh.Commit ();
			}
		}

		// Use this for initialization
		void Awake()
		{
			if (Instance != null)
			{
				// A second instance only logs an error; Instance keeps pointing at the first one,
				// though this one still caches its components.
				string errorMessage = string.Format ("An instance of {0} already exists in object {1}", GetType ().Name, Instance.gameObject.name);
				Debug.LogError (errorMessage, Instance.gameObject);
			}
			else
			{
				Instance = this;
			}

			textMesh = GetComponent<tk2dTextMesh> ();
			flipCoroutine = new CoroutineEx (this);
		}

		void Start()
		{
			LevelInformation currentLevelInformation = levelsInformation.GetLevelInformation (Genie.Instance.gameObject.scene.name);

			// Runs in Start, after Awake has cached textMesh, which the setter writes to.
			JumpsCount = currentLevelInformation.jumpCountType == JumpCountType.Unlimited ? int.MaxValue : currentLevelInformation.allowedJumpCount;
			TinyPubSub.Instance.Subscribe<GenieStateChangedMessage> (OnGenieStateChanges);
		}

		void OnDestroy()
		{
			// A rejected duplicate must not clear the first instance's reference.
			if (Instance == this)
				Instance = null;

			TinyPubSub.Instance.Unsubscribe (this);
		}

		void OnGenieStateChanges(GenieStateChangedMessage msg)
		{
			// Only launches that leave a jar count as a jump.
			if (msg.Trigger == GenieEvent.Launched && msg.PreviousState == GenieState.InJar)
			{
				--JumpsCount;
				flipCoroutine.Start (Flip ());
			}
		}

		System.Collections.IEnumerator Flip()
		{
//First half of anim
			float t = 0;
			// Scale x shrinks from 1 to 0 over half the duration, then grows back to 1 to give a
			// flip; the final assignment leaves the scale exactly at one.
			while (t < flipDurationInSeconds / 2)
			{
				t += Time.deltaTime;
				yield return new WaitForEndOfFrame ();
				transform.localScale = new Vector3 (Mathf.Lerp (1, 0, t / (flipDurationInSeconds / 2)), 1, 1);
			}
//Second half of anim
			t = 0;
			while (t < flipDurationInSeconds / 2)
			{
				t += Time.deltaTime;
				yield return new WaitForEndOfFrame ();
				transform.localScale = new Vector3 (Mathf.Lerp (0, 1, t / (flipDurationInSeconds / 2)), 1, 1);
			}

			transform.localScale = Vector3.one;
		}
	}
}
