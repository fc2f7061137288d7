/*
 * A rune that, on its first hit, switches to its off animation and reveals or hides each
 * configured target, then resets when the genie goes back into the bottle. The animator's current
 * clip is the only state kept: the on clip means it is ready, and the off clip means it has
 * already fired. On reset, targets flagged doNotResetOnRestart are skipped.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.Events;
using TinyPubSub = Milavia.TinyPubSub.TinyPubSub;

namespace GenieInBottle
{
	public class RevealRune : MonoBehaviour
	{
		public Target[] targets;

		public AudioClip genieHitTriggerSound;

		public UnityEvent OnReveal;
		public UnityEvent OnReset;

		tk2dSpriteAnimator spriteAnimator;
		tk2dSpriteAnimationClip onAnimationClip;
		tk2dSpriteAnimationClip offAnimationClip;

		public enum RevealRuneBehavior
		{
			Reveal,
			Hide
		}

		[System.Serializable]
		public class Target
		{
			public GameObject target;
			public RevealRuneBehavior behavior;
			public bool doNotResetOnRestart;
		}

		void Awake ()
		{
			this.spriteAnimator = GetComponent<tk2dSpriteAnimator> ();
			this.onAnimationClip = spriteAnimator.GetClipByName ("RevealRune_On");
			this.offAnimationClip = spriteAnimator.GetClipByName ("RevealRune_Off");
			this.spriteAnimator.Play (onAnimationClip);
		}

		void Start ()
		{
			TinyPubSub.Instance.Subscribe<GenieStateChangedMessage> (this.OnGenieStateChanged);
		}

		void OnDestroy ()
		{
			TinyPubSub.Instance.Unsubscribe (this);
		}

		void OnCollisionEnter2D (Collision2D collision)
		{
			Genie.Instance.PlayAudio (genieHitTriggerSound);

			// Every hit plays the sound, but targets change only while the on clip is playing, so
			// later hits do nothing until a reset.
			if (this.spriteAnimator.CurrentClip == onAnimationClip) {
				OnReveal.Invoke ();
				this.spriteAnimator.Play (offAnimationClip);
				SmokePuff.Create (transform.position);
				// When revealed
				foreach (var i in targets) {
					if (i.target != null) {
						i.target.SetActive (i.behavior == RevealRuneBehavior.Reveal);
					}
				}
			}
		}

		void OnGenieStateChanged (GenieStateChangedMessage msg)
		{
			if (msg.CurrentState == GenieState.InBottle && this.spriteAnimator.CurrentClip == offAnimationClip) {
				OnReset.Invoke ();
				this.spriteAnimator.Play (onAnimationClip);
				// When reset.
				foreach (var i in targets) {
					if (i.target != null && !i.doNotResetOnRestart) {
						// Reset reverses the reveal: Reveal targets are deactivated and Hide
						// targets are activated again.
						i.target.SetActive (i.behavior != RevealRuneBehavior.Reveal);
					}
				}
			}
		}
	}

}
