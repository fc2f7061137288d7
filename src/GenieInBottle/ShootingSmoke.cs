/*
 * Pooled smoke effect. Create spawns it from CommonPool, OnSpawned restarts its animation, and it
 * despawns itself when the animation completes.
 */
using UnityEngine;

namespace GenieInBottle
{
    [RequireComponent(typeof(tk2dSpriteAnimator))]
    public class ShootingSmoke : MonoBehaviour
    {
        private const float LaunchOffset = 0.25f;

        private tk2dSpriteAnimator spriteAnimator;

        public static void Create(Vector3 position, Quaternion rotation)
        {
            // The offset lies along the rotated up axis: with no rotation at the origin, it spawns
            // at (0, 0.25, 0).
            PathologicalGames.PoolManager.Pools["CommonPool"].Spawn("ShootingSmoke", position + rotation * Vector3.up * LaunchOffset, rotation);
        }

        private void Awake()
        {
            spriteAnimator = GetComponent<tk2dSpriteAnimator>();
            // Set once in Awake because pooled instances are reused rather than recreated.
            spriteAnimator.AnimationCompleted = (a, c) =>
            {
                PathologicalGames.PoolManager.Pools["CommonPool"].Despawn(transform);
            };
        }

        private void OnSpawned()
        {
            spriteAnimator.Play();
        }
    }
}
