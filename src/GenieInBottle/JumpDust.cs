/*
 * Plays a pooled dust effect: Create spawns the JumpDust prefab from CommonPool with its up axis
 * turned toward the given normal. OnSpawned replays the animation on each reuse, and the
 * completion callback despawns it back to the pool.
 */
using PathologicalGames;
using UnityEngine;

namespace GenieInBottle
{
	/// <summary>
	/// A class for jump effect.
	/// </summary>
	[RequireComponent(typeof(tk2dSpriteAnimator))]
	public class JumpDust : MonoBehaviour
	{
		private tk2dSpriteAnimator spriteAnimator;

		public static void Create(Vector2 position, Vector2 normal)
		{
			PoolManager.Pools ["CommonPool"].Spawn ("JumpDust", position, Quaternion.FromToRotation (Vector3.up, normal));
		}

		void Awake()
		{
			spriteAnimator = GetComponent<tk2dSpriteAnimator> ();
			spriteAnimator.AnimationCompleted = (a, c) => { PoolManager.Pools ["CommonPool"].Despawn (transform); };
		}

		void OnSpawned()
		{
			spriteAnimator.Play ();
		}
	}
}
