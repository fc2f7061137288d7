/*
 * Plays a spring's hit clip on every 2D collision and returns to the idle clip when the hit clip
 * completes. The idle clip starts playing in Awake.
 */
using UnityEngine;

namespace GenieInBottle
{
    public class Spring : MonoBehaviour
    {
        [Range(1, 10)]
        public float bounceSpeedMultiplier = 2f;

        private tk2dSpriteAnimator spriteAnimator;
        private tk2dSpriteAnimationClip idleClip;

        private tk2dSpriteAnimationClip hitClip;

        private void Awake()
        {
            spriteAnimator = GetComponent<tk2dSpriteAnimator>();
            idleClip = spriteAnimator.GetClipByName("Spring_Idle");
            hitClip = spriteAnimator.GetClipByName("Spring_Hit");
            // Only completion of the hit clip switches back, so the idle clip's own completions
            // are ignored.
            spriteAnimator.AnimationCompleted = (a, c) =>
            {
                if (c == hitClip)
                {
                    spriteAnimator.Play(idleClip);
                }
            };
            spriteAnimator.Play(idleClip);
        }

        private void OnCollisionEnter2D()
        {
            spriteAnimator.Play(hitClip);
        }
    }
}
