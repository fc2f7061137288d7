using Milavia.TinyPubSub;
using UnityEngine;

namespace GenieInBottle
{
	/// <summary>
	/// This script hides "Hint" game object as soon as GenieInBottle.GenieState changes
	/// for the first time.
	/// </summary>
	public class HideOnFirstInteraction : MonoBehaviour
	{
		void Start()
		{
			// We want to hide this object when genie changes its state for the first time.
			TinyPubSub.Instance.Subscribe<GenieStateChangedMessage> (OnGenieStateChanged);
		}

		void OnDestroy()
		{
			TinyPubSub.Instance.Unsubscribe (this);
		}

		void OnGenieStateChanged(GenieStateChangedMessage msg)
		{
			gameObject.SetActive (false);
		}
	}
}
