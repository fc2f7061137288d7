/*
 * Moves the level-select scroll rect to the remembered screen on Start and saves each later screen
 * change in ApplicationState.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GenieInBottle
{
	/// <summary>
	/// Remembers the last page viewed by the user.
	/// </summary>
	[RequireComponent (typeof(SnapScrollRect))]
	public class PageMemorizer : UIBehaviour
	{
		private SnapScrollRect snapRect;

		/// <summary>
		/// The body is empty, so the base UIBehaviour Awake is not called.
		/// </summary>
		protected override void Awake ()
		{
		}

		protected override void Start ()
		{
			this.snapRect = GetComponent<SnapScrollRect> ();
			this.snapRect.GoToScreen (ApplicationState.LevelSelectScreenIndex);
			this.snapRect.OnScreenChanged.AddListener ((int screenNumber) => {
				ApplicationState.LevelSelectScreenIndex = screenNumber;				
			});
		}
	}
}
