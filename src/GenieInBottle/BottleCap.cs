/*
 * Drives the bottle cap's tk2d sprite animations and its exit effect, exposing the live cap
 * through a static Instance that Awake sets and OnDestroy clears. Awake resolves the clip-name
 * fields to clips and collects the child sprites once, so a name that does not match the animation
 * library breaks lookup. Start plays the idle clip, and Flash switches to the flash clip on
 * demand. FadeOut runs a three-phase coroutine: a glow while the rays spin for the given duration,
 * a short upward white-out, then a two-second alpha fade of every sprite.
 */
using System.Collections;
using UnityEngine;

namespace GenieInBottle
{
        public class BottleCap : MonoBehaviour
        {
                /// <summary>
                /// Holds the most recently awakened cap. A second cap would replace it, and
                /// destroying either one sets it to null.
                /// </summary>
                public static BottleCap Instance { get; private set; }

                /// <summary>
                /// The rate at which to rotate the god rays in degrees per second.
                /// </summary>
                public float godRaysRotationRate = 10.00f;

                /// <summary>
                /// The name of the bottle cap's idle animation clip.
                /// </summary>
                public string IdleAnimationName = "BottleCap";

                /// <summary>
                /// The name of the bottle cap's flash animation clip.
                /// </summary>
                public string FlashAnimationName = "BottleCap_Flash";

                /// <summary>
                /// The name of the bottle cap's glow animation clip.
                /// </summary>
                public string GlowAnimationName = "BottleCap_Glow";

                /// <summary>
                /// The name of the bottle cap's whiteOut animation clip.
                /// </summary>
                public string WhiteOutAnimationName = "BottleCap_WhiteOut";

                /// <summary>
                /// Gets the Transform component attached to this GameObject.
                public new Transform transform
                {
                        // Fetches the Transform on first use and reuses it afterwards. Code that
                        // goes through a BottleCap reference gets this property instead of
                        // Component.transform.
                        get
                        {
                                if (cachedTransform == null)
                                {
                                        cachedTransform = GetComponent<Transform>();
                                }

                                return cachedTransform;
                        }
                }

                /// <summary>
                /// Cached transform component for faster script access.
                /// </summary>
                private Transform cachedTransform;

                /// <summary>
                /// The bottle cap's sprite animator.
                /// </summary>
                private tk2dSpriteAnimator spriteAnimator;

                /// <summary>
                /// The bottle cap's idle animation clip.
                /// </summary>
                private tk2dSpriteAnimationClip idleAnimationClip;

                /// <summary>
                /// The bottle cap's flash animation clip.
                /// </summary>
                private tk2dSpriteAnimationClip flashAnimationClip;

                /// <summary>
                /// The bottle cap's glow animation clip.
                /// </summary>
                private tk2dSpriteAnimationClip glowAnimationClip;

                /// <summary>
                /// The bottle cap's whiteOut animation clip.
                /// </summary>
                private tk2dSpriteAnimationClip whiteOutAnimationClip;
                
                /// <summary>
                /// The bottle cap sprites.
                /// </summary>
                private tk2dSprite[] godRays;

                /// <summary>
                /// Coroutine used when fading out the bottle cap.
                /// </summary>
                private Milavia.Unity.CoroutineEx fadeOutCoroutine;

                /// <summary>
                /// Starts the flash animation.
                /// </summary>
                public void Flash()
                {
                        // Replaces whatever clip is playing, including idle or glow. Nothing here
                        // switches back to idle afterwards.
                        spriteAnimator.Play(flashAnimationClip);
                }

                /// <summary>
                /// Called when this script has been loaded.
                /// </summary>
                void Awake()
                {
                        Instance = this;
                        spriteAnimator = GetComponent<tk2dSpriteAnimator>();
                        // The names are read only here, so changing the name fields after Awake
                        // has no effect.
                        idleAnimationClip = spriteAnimator.GetClipByName(IdleAnimationName);
                        flashAnimationClip = spriteAnimator.GetClipByName(FlashAnimationName);
                        glowAnimationClip = spriteAnimator.GetClipByName(GlowAnimationName);
                        whiteOutAnimationClip = spriteAnimator.GetClipByName(WhiteOutAnimationName);
                        // Passing true includes inactive children, which matters because the rays
                        // are activated only when the fade starts. The loops below treat index 0
                        // apart from the rest: it is faded but never activated or rotated.
                        godRays = GetComponentsInChildren<tk2dSprite>(true);
                        // A single CoroutineEx bound to this behaviour carries every fade started
                        // through FadeOut.
                        fadeOutCoroutine = new Milavia.Unity.CoroutineEx(this);
                }

                /// <summary>
                /// Called when the game first starts.
                /// </summary>
                void Start()
                {
                        // Runs after Awake has cached the animator and clips, so the idle clip is
                        // ready to play.
                        spriteAnimator.Play(idleAnimationClip);
                }

                /// <summary>
                /// Called when this script is destroyed.
                /// </summary>
                void OnDestroy()
                {
                        Instance = null;
                }

                /// <summary>
                /// Fades out the bottle cap.
                /// </summary>
                /// <param name="duration">The duration of the fade out</param>
                public void FadeOut(float duration)
                {
                        fadeOutCoroutine.Start(FadeOutImpl(duration));
                }

                /// <summary>
                /// Implementation of the fade out coroutine.
                /// </summary>
                private IEnumerator FadeOutImpl(float duration)
                {
                        spriteAnimator.Play(glowAnimationClip);

                        // Activation starts at index 1, so the first sprite in the array keeps its
                        // current state. The rays are shown before the timed loop so they spin
                        // from the first frame.
                        for (int i = 1; i < godRays.Length; i++)
                        {
                                godRays[i].gameObject.SetActive(true);
                        }

                        float t = 0.00f;
                        // Time accumulates from Time.deltaTime after each end-of-frame wait, so
                        // this phase lasts about duration seconds of scaled time. A duration of
                        // zero or less skips the phase and goes straight to the white-out.
                        while (t < duration)
                        {
                                yield return new WaitForEndOfFrame();
                                t += Time.deltaTime;

                                for (int i = 1; i < godRays.Length; i++)
                                {
                                        // Each ray spins about its own z axis at
                                        // godRaysRotationRate degrees per second. For example, 10
                                        // deg/s over a 1.5 s glow turns each ray 15 degrees.
                                        godRays[i].gameObject.transform.Rotate(0.00f, 0.00f, godRaysRotationRate * Time.deltaTime, Space.Self);
                                }
                        }

                        spriteAnimator.Play(whiteOutAnimationClip);

                        t = 0.00f;
                        // The white-out lasts about 0.1 s, while the cap rises at 10 units per
                        // second, about 1 unit in total. The rays keep spinning throughout.
                        while (t < 0.10f)
                        {
                                yield return new WaitForEndOfFrame();
                                t += Time.deltaTime;
                                // Moves the cap in world space through the cached transform
                                // property.
                                transform.position += new Vector3(0.00f, 10.00f * Time.deltaTime, 0.00f);

                                for (int i = 1; i < godRays.Length; i++)
                                {
                                        godRays[i].gameObject.transform.Rotate(0.00f, 0.00f, godRaysRotationRate * Time.deltaTime, Space.Self);
                                }
                        }

                        t = 0.00f;
                        // The final phase takes 2 s. Alpha is 1 - t/2, so at t = 1 every sprite,
                        // index 0 included, is half transparent, and alpha reaches about zero at t
                        // = 2.
                        while (t < 2.00f)
                        {
                                yield return new WaitForEndOfFrame();
                                t += Time.deltaTime;
                                for (int i = 0; i < godRays.Length; i++)
                                {
                                        // Colour is set to white with the new alpha, which
                                        // replaces any earlier tint on these sprites.
                                        godRays[i].color = new Color(1.00f, 1.00f, 1.00f, 1.00f - t / 2.00f);
                                }
                                for (int i = 1; i < godRays.Length; i++)
                                {
                                        godRays[i].gameObject.transform.Rotate(0.00f, 0.00f, godRaysRotationRate * Time.deltaTime, Space.Self);
                                }
                        }
                }
        }
}
