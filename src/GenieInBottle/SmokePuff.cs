/*
 * Pooled, unrotated smoke animation spawned from CommonPool that plays on each spawn and despawns
 * itself when the animation completes.
 */
using UnityEngine;

namespace GenieInBottle
{
    [RequireComponent(typeof(tk2dSpriteAnimator))]
    public class SmokePuff : MonoBehaviour
    {
        private tk2dSpriteAnimator spriteAnimator;

        public static void Create(Vector3 position)
        {
            PathologicalGames.PoolManager.Pools["CommonPool"].Spawn("SmokePuff", position, Quaternion.identity);
        }

        private void Awake()
        {
            spriteAnimator = GetComponent<tk2dSpriteAnimator>();
            // Pooled objects are reused, so the callback is set only once here.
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
