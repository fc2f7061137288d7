/*
 * Shows a separate sprite of the Genie popping out of the bottle: it is hidden in Awake, Show
 * reveals it, and Play reveals and animates it with a pop sound played through Genie.Instance's
 * AudioSource.
 */
using UnityEngine;

namespace GenieInBottle
{
    public class GenieExitingBottle : MonoBehaviour
    {
        public static GenieExitingBottle Instance { get; private set; }

        public AudioClip popOutOfBottleSound;

        private Renderer renderer;
        private tk2dSpriteAnimator spriteAnimator;

        public void Show()
        {
            renderer.enabled = true;
        }

        public void Play()
        {
            renderer.enabled = true;
            Genie.Instance.PlayAudio(popOutOfBottleSound);
            spriteAnimator.Play();
        }

        void Awake()
        {
            Instance = this;
            renderer = GetComponent<Renderer>();
            renderer.enabled = false;

            spriteAnimator = GetComponent<tk2dSpriteAnimator>();
        }

        void OnDestroy()
        {
            Instance = null;
        }
    }
}
