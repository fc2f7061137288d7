/*
 * A pooled one-shot sprite effect: Create spawns it from the "CommonPool" pool, each spawn replays
 * its animation, and when that animation completes the object despawns itself.
 */
using Eppy;
using UnityEngine;
using PathologicalGames;

namespace GenieInBottle
{
    [RequireComponent(typeof(tk2dSpriteAnimator))]
    public class GenieGhostTrail : MonoBehaviour
    {
        private tk2dSpriteAnimator spriteAnimator;

        public static void Create(Vector3 position, Quaternion rotation)
        {
            PathologicalGames.PoolManager.Pools["CommonPool"].Spawn("GenieGhostTrail", position, rotation);
        }

        void Awake()
        {
            spriteAnimator = GetComponent<tk2dSpriteAnimator>();
            spriteAnimator.AnimationCompleted = (m, c) => PoolManager.Pools["CommonPool"].Despawn(transform);
        }

        void OnSpawned()
        {
            spriteAnimator.Play();
        }
    }
}
