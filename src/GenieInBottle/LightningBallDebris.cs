/*
 * Spawns a pooled debris particle effect at a point, plays it on each spawn and returns it to the
 * "CommonPool" pool once all its particles have died.
 */
using UnityEngine;
using PathologicalGames;

namespace GenieInBottle
{
	public class LightningBallDebris : MonoBehaviour
	{
		public static void Create(Vector3 position)
		{
            PoolManager.Pools["CommonPool"].Spawn("LightningBallDebris", position, Quaternion.identity);
		}

		private void Awake()
		{
			particleSystem = GetComponent<ParticleSystem>();
		}

		private void OnSpawned()
		{
			playStarted = true;
			particleSystem.Play();
		}

		private void Update()
		{
			// playStarted limits the despawn to once per spawn and keeps Update idle until
			// OnSpawned has started playback.
			if(playStarted && particleSystem.IsAlive() == false)
			{
				particleSystem.Stop();
				playStarted = false;
				PoolManager.Pools["CommonPool"].Despawn(transform);
			}
		}

		private ParticleSystem particleSystem;
		private bool playStarted;
	}
}
