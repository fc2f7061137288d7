using UnityEngine;

namespace GenieInBottle
{
	/// <summary>
	/// Script to apply to glass ball levels as being hit with the genie.
	/// </summary>
	public class GlassBall : MonoBehaviour
	{
		public AudioClip genieHitSound;
		private Collider2D collider;
		private Renderer renderer;
		private tk2dSpriteAnimator spriteAnimator;

		// Use this for initialization
		void Awake()
		{ 
			collider = GetComponent<Collider2D>();
			renderer = GetComponent<Renderer>();
			spriteAnimator = GetComponent<tk2dSpriteAnimator> ();

			spriteAnimator.AnimationCompleted = (tk2dSpriteAnimator a, tk2dSpriteAnimationClip c) =>
			{
				renderer.enabled = false;
			};
		}

		void OnCollisionEnter2D(Collision2D collision)
		{
			Genie.Instance.PlayAudio (genieHitSound);
			collider.isTrigger = true;
			spriteAnimator.Play ("GlassBall_Break");
		}
	}
}
