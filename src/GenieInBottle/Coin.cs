/*
 * A coin waits until the Genie touches it on layer 8 or 13. It then plays the collect sound, gets
 * an upward impulse and spins twice as fast. Update watches the moving coin, and as soon as it
 * starts to fall, it freezes the coin, spawns the collection particle effect at its position and
 * deactivates it. wasHitByGenie links the two steps and ensures the sound and impulse happen only
 * once per coin.
 */
using UnityEngine;

namespace GenieInBottle
{
        /// <summary>
        /// A collectible coin that springs upwards and bursts when the Genie touches it.
        /// </summary>
        public class Coin : MonoBehaviour
        {
				/// <summary>
				/// The sound played when the Genie collects this coin.
				/// </summary>
				public AudioClip genieCollectedCoinSound;
				
                /// <summary>
                /// The factor to scale the upward force by after colliding with the Genie.
                /// </summary>
                public float bounceForce = 5.00f;

                /// <summary>
                /// The Coin's collider component.
                /// </summary>
                private Collider2D collider;

                /// <summary>
                /// The Coin's renderer component.
                /// </summary>
                private Renderer renderer;

                /// <summary>
                /// The Coin's rigidbody component.
                /// </summary>
                private Rigidbody2D rigidbody;

                /// <summary>
                /// Flag to notify if Genie has collided with the Coin.
                /// </summary>
                private bool wasHitByGenie;
				
				/// <summary>
				/// The sprite animator component used to spin the coin overtime.
				/// </summary>
				private tk2dSpriteAnimator spriteAnimator;

                /// <summary>
                /// Called when this script is loaded.
                /// </summary>
                void Awake()
                {
                        // Components are looked up once. Rigidbody2D and tk2dSpriteAnimator must
                        // be present, because the trigger handler and Update use both without null
                        // checks.
                        collider = GetComponent<Collider2D>();
                        renderer = GetComponent<Renderer>();
                        rigidbody = GetComponent<Rigidbody2D>();
						spriteAnimator = GetComponent<tk2dSpriteAnimator>();
                        wasHitByGenie = false;
                }

                void Update()
                {
                        // Nothing happens before the first hit, so the rigidbody stays as the
                        // scene set it.
                        if (wasHitByGenie)
                        {
                                // Negative y velocity marks the top of the bounce. For example,
                                // with mass 1 and bounceForce 5 the impulse gives +5 units/s. At
                                // gravity 9.81 and gravity scale 1, the coin rises for about half
                                // a second before this fires.
                                if (rigidbody.velocity.y < 0.00f)
                                {
                                        // Switching to kinematic and zeroing the velocity stops
                                        // physics from moving the coin before it is hidden.
                                        rigidbody.isKinematic = true;
                                        rigidbody.velocity = Vector2.zero;

                                        CoinCollectionParticleEffect.Create(transform.position);
                                        // Deactivating stops Update. wasHitByGenie stays true, so
                                        // the coin is not collected again.
                                        gameObject.SetActive(false);
                                }
                        }
                }

                /// <summary>
                /// Called when the gameobject this script is attached to has come into contact with a Collider2D.
                /// </summary>
                /// <param name="collision">The Collider2D object this gameobject has come into contact with.</param>
                void OnTriggerEnter2D(Collider2D collision)
                {
                        // Every later contact is ignored once the coin is hit, so overlapping
                        // Genie colliders trigger only one collection.
                        if (!wasHitByGenie) 
                        {
                                if (collision.gameObject.layer == 8 || // 8 == GenieCollider
                                    collision.gameObject.layer == 13) { // 13 == GenieColliderDuringDash
										Genie.Instance.PlayAudio(genieCollectedCoinSound);
                                        wasHitByGenie = true;
                                        // A kinematic body ignores AddForce, so physics is
                                        // switched on before the impulse.
                                        rigidbody.isKinematic = false;
                                        rigidbody.AddForce(Vector2.up * bounceForce, ForceMode2D.Impulse);
										// ClipFps doubles only once per coin, because the flag
										// check above blocks any second hit.
										spriteAnimator.ClipFps *= 2.00f;
                                }
                        }
                }
        }
}
