using System.Collections;
using GenieInBottle.Messages;
using Milavia.TinyPubSub;
using Milavia.Unity;
using UnityEngine;

namespace GenieInBottle
{
	/// <summary>
	/// This script increases fill of jump bar supplied via inspector as new rune collected (adding percentage of fill
	/// to the fill amount) and starts to drain it when jump bar is full and genie returns to bottle.
	/// </summary>
	public class JumpBar : MonoBehaviour
	{
		public float percentageFilledPerCollectedTrigger = 6.25f;
		public float drainRateInPercentagePerSecond = 25.0f;
		public float fillSpeed = 0.5f;

		private tk2dClippedSprite barSprite;
		private CoroutineEx drainCoroutine;
		private float fill;

		// Use this for initialization
		void Awake()
		{
			Instance = this;
			barSprite = GetComponent<tk2dClippedSprite> ();
			Fill = 0;
			drainCoroutine = new CoroutineEx (this);

			gameObject.layer = 15;
		}

		void Start()
		{
			TinyPubSub.Instance.Subscribe<RuneCollectionMessage> (OnRuneCollected);
			TinyPubSub.Instance.Subscribe<GenieStateChangedMessage> (OnGenieStateChanged);
		}

		void OnDestroy()
		{
			TinyPubSub.Instance.Unsubscribe (this);
			Instance = null;
		}

		void Update()
		{
			if (Mathf.Approximately (barSprite.ClipRect.width, fill) == false)
			{
				if (fill > barSprite.ClipRect.width)
				{
					var diff = Mathf.Min (fill - barSprite.ClipRect.width, Time.deltaTime * fillSpeed);
					barSprite.ClipRect = new Rect (0, 0, barSprite.ClipRect.width + diff, 1);
				}
				else
				{
					var diff = Mathf.Min (barSprite.ClipRect.width - fill, Time.deltaTime * fillSpeed);
					barSprite.ClipRect = new Rect (0, 0, barSprite.ClipRect.width - diff, 1);
				}
			}
		}

		public static JumpBar Instance { get; private set; }

		public float Fill
		{
			get
			{
				return fill;
			}

			private set
			{
				// clipping jump bar value to be between 0 and 1.
				value = Mathf.Clamp (value, 0, 1);
				fill = value;
			}
		}

		public bool IsFull()
		{
			return Mathf.Approximately (Fill, 1);
		}

		public bool IsEmpty()
		{
			return Mathf.Approximately (Fill, 0) && !drainCoroutine.Running;
		}

		void OnGenieStateChanged(GenieStateChangedMessage msg)
		{
			// Decreasing jump bar value, when genie got into jar and jump bar is full.
			// Starting drain coroutine.
			if (msg.CurrentState == GenieState.InJar && Mathf.Approximately(Fill, 1) && !drainCoroutine.Running)
			{
				drainCoroutine.Start (DrainBar ());
			}
		}

		void OnRuneCollected(RuneCollectionMessage msg)
		{
			// If jump bar is not being drained, we increase it's fill.
			if (drainCoroutine.Running == false)
				Fill += percentageFilledPerCollectedTrigger / 100;
		}

		IEnumerator DrainBar()
		{
			while (Fill > 0)
			{
				yield return new WaitForEndOfFrame ();
				Fill -= Time.deltaTime * drainRateInPercentagePerSecond / 100;
			}

			Fill = 0;
		}
	}
}
