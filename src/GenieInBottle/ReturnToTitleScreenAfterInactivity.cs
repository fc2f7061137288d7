/*
 * Loads the scene at build index 0 after durationInSeconds pass without any genie state change.
 * Every state change, and each re-enable, restarts the count.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TinyPubSub = Milavia.TinyPubSub.TinyPubSub;

namespace GenieInBottle
{
	public class ReturnToTitleScreenAfterInactivity : MonoBehaviour
	{
		public float durationInSeconds = 60f;

		float time;

		void Start ()
		{
			TinyPubSub.Instance.Subscribe<GenieStateChangedMessage> (this.OnGenieStateChanged);
		}

		void OnDestroy ()
		{
			TinyPubSub.Instance.Unsubscribe (this);
		}

		void OnEnable ()
		{
			this.time = 0f;
		}

		void Update ()
		{
			this.time += Time.deltaTime;
			// With the default of 60, the load happens on the first frame after 60 seconds.
			if (this.time > this.durationInSeconds) {
				SceneManager.LoadScene (0);
			}
		}

		void OnGenieStateChanged (GenieStateChangedMessage msg)
		{
			this.time = 0f;
		}


	}

}
