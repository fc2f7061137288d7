/*
 * Adds the collider during Awake, before any Start or physics step relies on it. An object that
 * already has a BoxCollider2D gets a second one.
 */
using UnityEngine;

namespace GenieInBottle
{
        /// <summary>
        /// Immediately adds a BoxCollider2D when the script is loaded.
        /// </summary>
        public class AddBoxColliderAtRuntime : MonoBehaviour
        {
                /// <summary>
                /// Invoked when script is loaded.
                /// </summary>
                void Awake()
                {
                        gameObject.AddComponent<BoxCollider2D>();
                }
        }
}
