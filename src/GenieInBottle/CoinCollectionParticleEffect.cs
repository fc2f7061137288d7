/*
 * Plays a pooled coin sparkle at a position and returns it to the shared pool when finished:
 * Create spawns it, OnSpawned starts playback and sets the flag, and Update polls each frame until
 * the particles die, then despawns it.
 */
using PathologicalGames;
using UnityEngine;

namespace GenieInBottle
{
    public class CoinCollectionParticleEffect : MonoBehaviour
    {
        ParticleSystem particleSystem;
        bool playStarted;

        public CoinCollectionParticleEffect()
        {

        }

        public static void Create(Vector3 position)
        {
            PoolManager.Pools["CommonPool"].Spawn("CoinCollectionParticleEffect", position, Quaternion.identity);
        }

        void Awake()
        {
            particleSystem = GetComponent<ParticleSystem>();
        }

        void OnSpawned()
        {
            playStarted = true;
            particleSystem.Play();
        }

        void Update()
        {
            // The flag limits this to one despawn per spawn, since it is only set in OnSpawned.
            if (playStarted && particleSystem.IsAlive() == false)
            {
                particleSystem.Stop();
                playStarted = false;
                PoolManager.Pools["CommonPool"].Despawn(transform);
            }
        }
    }
}
