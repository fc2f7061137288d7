/*
 * Opens the sibling PauseGameMenu on click, and keeps the button interactable only while the UI
 * state is ShowingNothing. It also disables the button when the genie wins. Both message
 * subscriptions are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TinyPubSub = Milavia.TinyPubSub.TinyPubSub;

namespace GenieInBottle
{
	[RequireComponent (typeof(Button))]
	public class PauseGameButton : UIBehaviour
	{
		PauseGameMenu pauseMenu; 
		Button button;

		protected override void Start ()
		{
			button = GetComponent<Button> ();
			// The menu must be a sibling named PauseGameMenu, because Find with a plain name only
			// searches the parent's direct children.
			var pauseMenuTransform = transform.parent.Find ("PauseGameMenu");
			pauseMenu = pauseMenuTransform.GetComponent<PauseGameMenu> ();
			button.onClick.AddListener (
				() => {
					pauseMenu.Show ();
				}
			);

			TinyPubSub.Instance.Subscribe<UiStateChangedMessage> (this.OnUiStateChangedMessage);
			TinyPubSub.Instance.Subscribe<GenieStateChangedMessage> (this.OnGenieStateChanged);
		}

		void OnUiStateChangedMessage (UiStateChangedMessage msg)
		{
			button.interactable = msg.UiState == UiState.ShowingNothing;	
		}

		void OnGenieStateChanged (GenieStateChangedMessage msg)
		{
			if (msg.CurrentState == GenieState.Won) {
				button.interactable = false;
			}
		}

		protected override void OnDestroy ()
		{
			TinyPubSub.Instance.Unsubscribe (this);
		}


	}

}
