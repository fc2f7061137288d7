/*
 * Counts the runes attached to a gas monster and drives its tk2d animations. Each detach that
 * leaves runes attached plays the zapped clip, which then returns to idle. The detach that brings
 * the count to zero plays the death clip; when that clip ends, the object is deactivated and a
 * smoke puff is spawned. A static list holds the live monsters: each adds itself in Awake and
 * removes itself in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GenieInBottle
{
    public class GasMonster : MonoBehaviour
    {
        public static List<GasMonster> Instances = new List<GasMonster>(8);

        public AudioClip monsterDisappearingSound;

        private int attachedRunesCount;

        private tk2dSpriteAnimator spriteAnimator;

        private tk2dSpriteAnimationClip deathClip;
        private tk2dSpriteAnimationClip idleClip;
        private tk2dSpriteAnimationClip zappedClip;

        private void Awake()
        {
            GasMonster.Instances.Add(this);

            attachedRunesCount = 0;

            spriteAnimator = GetComponent<tk2dSpriteAnimator>();
            deathClip = spriteAnimator.GetClipByName("GasMonster_Death");
            idleClip = spriteAnimator.GetClipByName("GasMonster_Idle");
            zappedClip = spriteAnimator.GetClipByName("GasMonster_Zapped");

            // Dispatches on which clip finished: death hides the monster and spawns smoke, zapped
            // returns to idle, and any other clip does nothing.
            spriteAnimator.AnimationCompleted = (a, c) =>
            {
                if(c == deathClip)
                {
                    gameObject.SetActive(false);
                    SmokePuff.Create(transform.position);
                }
                else if(c == zappedClip)
                {
                    spriteAnimator.Play(idleClip);
                }
            };
        }

        private void OnDisable()
        {
            GasMonster.Instances.Remove(this);
        }

        public void RuneWasAttached(Rune rune)
        {
            attachedRunesCount++;
        }

        public void RuneWasDetached(Rune rune)
        {
            attachedRunesCount--;

            // Only the detach that reaches exactly zero triggers death; for example, two attaches
            // followed by two detaches give zapped, then death.
            if(attachedRunesCount == 0)
            {
                // Moves the object to layer 0 at once, before the death clip has finished playing.
                gameObject.layer = 0;
                spriteAnimator.Play(deathClip);
                Genie.Instance.PlayAudio(monsterDisappearingSound);
            }
            else
            {
                spriteAnimator.Play(zappedClip);
            }
        }
    }
}
