/*
 * A pooled projectile spawned at the Genie's position and rotation during power surge mode; it
 * flies along its local up, is re-aimed at a fixed speed on every bounce, and returns to the pool
 * after a set number of bounces.
 */
using GenieInBottle;
using UnityEngine;
using PathologicalGames;

namespace GenieInBottle
{
    public class GhostGenie : MonoBehaviour
    {
        private Rigidbody2D rigidbody;

        private int bounceCount = 0;
        public float bounceSpeed = 10.0f;
        public int numberOfBouncesBeforeDisappearing = 3;

        public static void Create(Vector2 position, Quaternion rotation)
        {
            PoolManager.Pools["CommonPool"].Spawn("GhostGenie", position, rotation);
        }

        void Awake()
        {
            rigidbody = GetComponent<Rigidbody2D>();
        }

        void OnSpawned()
        {
            Vector3 direction = transform.TransformDirection(0, 1, 0);
            rigidbody.angularVelocity = 0.0f;
            rigidbody.velocity = direction * 16.0f;
            bounceCount = numberOfBouncesBeforeDisappearing;
        }

        void OnCollisionExit2D(Collision2D collision)
        {
            // With the default of 3, the fourth contact exit takes the count below zero and
            // despawns the projectile.
            if (--bounceCount < 0)
            {
                PathologicalGames.PoolManager.Pools["CommonPool"].Despawn(transform);
            }

            rigidbody.velocity = rigidbody.velocity.normalized * bounceSpeed;
            rigidbody.angularVelocity = 0.0f;
            // Turns the projectile so its local up follows its new velocity.
            transform.rotation = Quaternion.LookRotation(rigidbody.velocity, Vector3.forward) * Quaternion.Euler(-90.0f, 0.0f, 180.0f);
        }
    }
}
