using PathologicalGames;
using UnityEngine;

namespace GenieInBottle
{
	/// <summary>
	/// Moves the object it is attached to towards the defined target, at a speed of <see cref="speed"/>. Controls
	/// the GameObject's forward vector so that it mimics movement with some initial acceleration.
	/// </summary>
	public class LightningBall : MonoBehaviour
	{
		const float speed = 16;

		Transform cachedTransform;
		GameObject targetGameObject;
		// When the target is the bottle cap, the cap flashes once it is reached.
		LightningBallTarget lightningBallTarget;

		public static void Create (Vector2 position, LightningBallTarget target)
		{
			GameObject targetGo = null;
			if (target == LightningBallTarget.GasMonster) {
				if (GasMonster.Instances.Count > 0) {
					var index = Random.Range (0, GasMonster.Instances.Count);
					targetGo = GasMonster.Instances [index].gameObject;
				} else {
					return;
				}

			} else if (target == LightningBallTarget.Bottlecap) {
				targetGo = BottleCap.Instance.gameObject;
			}

			var rotation = Quaternion.identity;
			// One time, before spawning, at least for the motion to accelerate with the right forward vector.
			var direction = targetGo.transform.position - (Vector3)position;
			var displacement = direction.normalized * LightningBall.speed * Time.deltaTime;
			if (displacement.magnitude < direction.magnitude) {
				rotation = Quaternion.LookRotation (direction, Vector3.forward) * Quaternion.Euler (-90, 0, 180);
			}

			var spawned = PoolManager.Pools ["CommonPool"].Spawn (
				              "LightningBall",
				              position,
				              rotation);
			var lightningBall = spawned.gameObject.GetComponent<LightningBall> ();
			lightningBall.targetGameObject = targetGo;
			lightningBall.lightningBallTarget = target;
		}

		public new Transform transform {
			get {
				if (cachedTransform == null) {
					cachedTransform = GetComponent<Transform> ();
				}
				return cachedTransform;
			}
		}

		void Update ()
		{
			// Despawned
			if (targetGameObject == null) {
				return;
			}

			var direction = targetGameObject.transform.position - transform.position;	// The distance from where we are to where the target is now
			var displacement = direction.normalized * LightningBall.speed * Time.deltaTime;	// How far we can go toward the target in this frame
			if (displacement.magnitude < direction.magnitude) {
				transform.rotation = Quaternion.LookRotation (direction, Vector3.forward) * Quaternion.Euler (-90, 0, 180);
				transform.position += displacement;
			} else {
				if (lightningBallTarget == LightningBallTarget.Bottlecap) {
					BottleCap.Instance.Flash ();
					LightningBallDebris.Create (transform.position);
				}
				PoolManager.Pools ["CommonPool"].Despawn (transform);
			}
		}

		void OnDespawned ()
		{
			targetGameObject = null;
			lightningBallTarget = LightningBallTarget.None;
		}
	}

}
