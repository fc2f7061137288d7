/*
 * Keeps the camera on the genie. Each frame the genie's position is clamped to a rectangle that
 * keeps the whole view inside the level bounds, then added to a position buffer, and the camera
 * moves to the average of the buffered samples, which smooths its motion. A shake coroutine writes
 * an offset that is added on top of that averaged position. A Won state, announced through a
 * pub-sub message, stops tracking and stops any running shake.
 */
using UnityEngine;
using Milavia.Unity;
using Milavia.TinyPubSub;
using System.Collections;

namespace GenieInBottle
{
	public class MainCamera : MonoBehaviour
	{
		public tk2dCamera tk2dCamera { get; private set; }
		public float shakeDisplacement = 0.25f;
		public float shakeDuration = 1.0f;

		public static MainCamera Instance { get; private set; }

		public void ShakeCamera(Vector2 shakeDirection)
		{
			screenShakeCoroutine.Start(ShakeCameraImpl(shakeDirection));
		}

		private void Awake()
		{
			Instance = this;
			tk2dCamera = GetComponent<tk2dCamera>();
			screenShakeCoroutine = new CoroutineEx(this);
			position = transform.position;
			trackPlayerMovement = true;
			cameraStartingPosition = transform.position;

			// A resolution override named "iPhone X" gets a 1.25 zoom factor, set only once here.
			if(string.Compare(tk2dCamera.CurrentResolutionOverride.name, "iPhone X", ignoreCase: true) == 0)
            {
				tk2dCamera.ZoomFactor = 1.25f;
            }
		}

		private void Start()
		{
			TinyPubSub.Instance.Subscribe<GenieStateChangedMessage>(OnGenieStateChanged);
		}

		private void Update()
		{
			if (trackPlayerMovement)
			{
				// ironic, it narrows our camera movement box instead of broadening
				var cameraSize = tk2dCamera.ScreenExtents;
				var xHalf = cameraSize.width / 2;
				var yHalf = cameraSize.height / 2;
				// Without level bounds this rectangle has zero size at the starting point, so both
				// clamps pin the camera there.
				var bounds = new Rect(cameraStartingPosition.x, cameraStartingPosition.y, 0, 0);

				// The bounds shrink by half the view on each side so the view's edges stay inside
				// them. For example, bounds at x 0 with width 40 and a view 10 wide allow centres
				// from 5 to 35.
				if (CameraBoundaries.Instance != null)
					bounds = new Rect(CameraBoundaries.Instance.bounds.x + xHalf,
								CameraBoundaries.Instance.bounds.y + yHalf,
								CameraBoundaries.Instance.bounds.width  - (cameraSize.width),
								CameraBoundaries.Instance.bounds.height - (cameraSize.height));

                float targetX = Mathf.Clamp(Genie.Instance.transform.position.x, bounds.xMin, bounds.xMax);
                float targetY = Mathf.Clamp(Genie.Instance.transform.position.y, bounds.yMin, bounds.yMax);
                float targetZ = Genie.Instance.transform.position.z;

                // Stored samples are clamped again when averaged because the bounds may have
                // changed since they were recorded.
                geniePositions.Add(new Vector2(targetX, targetY));
				var total = Vector2.zero;

				foreach(var pos in geniePositions)
				{
					total.x += Mathf.Clamp(pos.x, bounds.xMin, bounds.xMax);
					total.y += Mathf.Clamp(pos.y, bounds.yMin, bounds.yMax);
				}

				total /= geniePositions.Count;

				position = new Vector3(total.x, total.y, position.z);
				transform.position = position + shakePosition;
			}
		}

		private void OnDestroy()
		{
			TinyPubSub.Instance.Unsubscribe(this);
			if (Instance == this)
			{
				Instance = null;
			}
		}

		private void OnGenieStateChanged(GenieStateChangedMessage msg)
		{
			trackPlayerMovement = (msg.CurrentState != GenieState.Won);
			if(msg.CurrentState == GenieState.Won)
			{
				if(screenShakeCoroutine.Running)
				{
					screenShakeCoroutine.Stop();
				}
			}
		}

		private IEnumerator ShakeCameraImpl(Vector2 shakeDirection)
		{
			var start = Vector3.zero;
			// The shake moves out to shakeDisplacement along the direction in the first 10% of
			// shakeDuration, then springs back over the remaining 90%. With the defaults that is
			// 0.25 units in 0.1 s and back over 0.9 s. A zero direction normalizes to zero, so
			// nothing moves.
			var mid = (Vector3)(shakeDirection.normalized * shakeDisplacement);
			var t = 0.0f;

			// ease out
			var phaseOneDuration = 0.1f * shakeDuration;
			while (t < phaseOneDuration)
			{
				yield return new WaitForEndOfFrame();
				t += Time.deltaTime;
				// t / phaseOneDuration can pass 1 on the last frame, and Lerp clamps it to mid.
				shakePosition = Vector3.Lerp(start, mid, t / phaseOneDuration);
			}

			// elastic out
			t = 0.0f;
			var phaseTwoDuration = 0.9f * shakeDuration;
			while (t < phaseTwoDuration)
			{
				yield return new WaitForEndOfFrame();
				t += Time.deltaTime;
				shakePosition = Tweener.ElasticEaseOut(mid, start, t / phaseTwoDuration, amplitudeMultiplier: 0.5f);
			}
		}

		private CircularBuffer<Vector2> geniePositions = new CircularBuffer<Vector2>(20);
		private CoroutineEx screenShakeCoroutine;
		private Vector3 cameraStartingPosition;
		private Vector3 position;
		private Vector3 shakePosition;
		private bool trackPlayerMovement;
	}
}
