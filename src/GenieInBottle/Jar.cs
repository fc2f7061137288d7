/*
 * Moves a jar between two scene transforms and can rotate it on a timed cycle, while switching its
 * sprite clip to show whether the genie is inside. Trigger enter and exit set the genieInJar flag
 * that the message handlers read. Genie state messages pick the empty, occupied or shooting clip,
 * and power surge messages toggle a child light. Start looks up the clips by name before
 * subscribing, and the completion callback falls back to the occupied or empty clip once the
 * shooting clip ends.
 */
using System.Collections;
using Milavia.TinyPubSub;
using UnityEngine;

namespace GenieInBottle
{
	/// <summary>
	/// Script adds to game object logic on preset movement and rotation for jars in levels.
	/// </summary>
	[RequireComponent(typeof(tk2dSpriteAnimator))]
	public class Jar : MonoBehaviour
	{
		[Header("Movement settings")]
		public JarMovementPattern movementPattern;
		public Transform startPosition;
		public Transform endPosition;
		public float movementDuration = 1.0f;

		[Header("Rotation settings")]
		public JarMovementPattern rotationPattern;
		public float startAngle;
		public float endAngle;
		public float rotationDuration;
		public float durationOfPauseAfterRotation;

		[Header("Animations")]
		public string emptyAnimationClipName;
		public string occupiedAnimationClipName;
		public string shootingAnimationClipName;

		[Header("Sounds")]
		public AudioClip genieEnteredJarSound;
		public AudioClip genieExitedJarSound;
		public AudioClip endOfPauseSound;

		private tk2dSpriteAnimator spriteAnimator;
		private tk2dSpriteAnimationClip emptyAnimationClip;
		private tk2dSpriteAnimationClip occupiedAnimationClip;
		private tk2dSpriteAnimationClip shootingAnimationClip;

		private Renderer powerSurgeLightRenderer;
		private bool genieInJar;

		void Awake()
		{
			spriteAnimator = GetComponent<tk2dSpriteAnimator> ();
			// The jar needs a child named GhostLight; its renderer stays hidden until a power
			// surge starts while the genie is inside.
			powerSurgeLightRenderer = transform.FindChild ("GhostLight").GetComponent<Renderer> ();
			powerSurgeLightRenderer.enabled = false;
		}

		void Start ()
		{
			emptyAnimationClip = spriteAnimator.GetClipByName (emptyAnimationClipName);
			occupiedAnimationClip = spriteAnimator.GetClipByName (occupiedAnimationClipName);
			shootingAnimationClip = spriteAnimator.GetClipByName (shootingAnimationClipName);
			spriteAnimator.Play (emptyAnimationClip);

			TinyPubSub.Instance.Subscribe<GenieStateChangedMessage> (OnGenieStateChange);
			TinyPubSub.Instance.Subscribe<PowerSurgeModeMessage> (OnPowerSurgeModeChange);

			// Only the shooting clip gets a follow-up, and that follow-up depends on whether the
			// genie is still inside when the shot ends.
			spriteAnimator.AnimationCompleted = (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) => 
			{
				if (clip.name == shootingAnimationClip.name)
				{
					if (genieInJar)
					{
						spriteAnimator.Play (occupiedAnimationClip);
					}
					else
					{
						spriteAnimator.Play (emptyAnimationClip);
					}
				}
			};
		}

		void OnDestroy ()
		{
			TinyPubSub.Instance.Unsubscribe (this);
		}

		void OnEnable ()
		{
			if (rotationPattern != JarMovementPattern.None)
				StartCoroutine (RotateJar ());
		}

		void Update ()
		{
			if (movementPattern != JarMovementPattern.None)
			{
				// The cycle index i and fraction t come from global time, so jars with the same
				// duration move in step; with duration 2 at time 5, i is 2 and t is 0.5.
				int i = Mathf.FloorToInt (Time.time / movementDuration);
				float t = Time.time / movementDuration - i;

				// On odd PingPong cycles t runs backwards: at time 3 with duration 2, t is -1.5 +
				// 1 + 1 = 0.5 and falls toward 0. Any other non-None pattern restarts from
				// startPosition each cycle.
				if (movementPattern == JarMovementPattern.PingPong && i % 2 == 1)
				{
					t = -(Time.time / movementDuration) + i + 1;
				}

				transform.position = Vector3.Lerp (startPosition.position, endPosition.position, t);
			}
		}

		void OnTriggerEnter2D(Collider2D collision)
		{
			Genie.Instance.PlayAudio (genieEnteredJarSound);
			genieInJar = true;
		}

		void OnTriggerExit2D(Collider2D collision)
		{
			Genie.Instance.PlayAudio (genieExitedJarSound);
			genieInJar = false;
		}

		IEnumerator RotateJar()
		{
			float t = 0.0f;

			bool isRotatingForward = true;

			while (true)
			{
				yield return new WaitForEndOfFrame ();

				t += Time.deltaTime;

				// One cycle lasts rotationDuration plus the pause; with 1 and 0.5 the angle sweeps
				// for one second and holds for half a second while neither branch runs. Then t
				// resets and the direction flips, which only PingPong uses.
				if (t > rotationDuration + durationOfPauseAfterRotation)
				{
					// playing pause sound
					t = 0.0f;
					isRotatingForward = !isRotatingForward;
					Genie.Instance.PlayAudio (endOfPauseSound);
				}
				else if (t < rotationDuration) // pause is done, rotating with duration
				{
					float angle = Mathf.Lerp (startAngle, endAngle, t / rotationDuration);

					if (rotationPattern == JarMovementPattern.PingPong && !isRotatingForward)
						angle = Mathf.Lerp (endAngle, startAngle, t / rotationDuration);
					
					transform.rotation = Quaternion.Euler (0, 0, angle);
				}
			}
		}

		void OnGenieStateChange(GenieStateChangedMessage msg)
		{
			// If genie got into jar, play a sprite animation.
			// If it got launched - change animation and place ghost trail.
			if (msg.CurrentState == GenieState.InJar && genieInJar)
			{
				spriteAnimator.Play (occupiedAnimationClip);
			}
			else if (msg.Trigger == GenieEvent.Launched && msg.PreviousState == GenieState.InJar && genieInJar)
			{
				ShootingSmoke.Create (transform.position, transform.rotation);
				spriteAnimator.Play (shootingAnimationClip);
				GenieGhostTrail.Create (transform.position, transform.rotation);
			}
			else
			{
				spriteAnimator.Play (emptyAnimationClip);
			}
		}

		void OnPowerSurgeModeChange(PowerSurgeModeMessage msg)
		{
			// Only the jar holding the genie reacts to power surge messages.
			if (genieInJar)
			{
				if (msg.Event == PowerUpEvent.EnteredPowerSurgeMode)
				{
					powerSurgeLightRenderer.enabled = true;
				}
				else if (msg.Event == PowerUpEvent.ExitedPowerSurgeMode)
				{
					powerSurgeLightRenderer.enabled = false;
				}
				else if (msg.Event == PowerUpEvent.LaunchedGhostGenie)
				{
					ShootingSmoke.Create (transform.position, transform.rotation);
					spriteAnimator.Play (shootingAnimationClip);
				}
			}
		}
	}
}
