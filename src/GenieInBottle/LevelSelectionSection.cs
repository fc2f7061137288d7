using UnityEngine;
using UnityEngine.EventSystems;

namespace GenieInBottle
{
	/// <summary>
	/// Script that needs to be attached to an object from which all level selection buttons will be children to.
	/// </summary>
	public class LevelSelectionSection : UIBehaviour
	{
		public int sectionNumber;
		public int starsNeededToUnlock;

		private LevelSelectionButton[] levelSelectionButtons;

		// Use this for initialization
		protected override void Awake ()
		{
			levelSelectionButtons = GetComponentsInChildren<LevelSelectionButton> ();

			// Section is enabled only when there is enough stars. Disabled buttons aren't clickable.
			if (sectionNumber == 0)
			{
				LevelSectionStatusText.Instance.SectionChanged (starsNeededToUnlock);
				for (int i = 0; i < levelSelectionButtons.Length; i++)
				{
					levelSelectionButtons [i].Enabled = Settings.TotalStars >= starsNeededToUnlock;
				}
			}
		}

		public void OnScreenChanged (int currentSectionNumber)
		{
			// updating enabled state for the buttons on the current level section if on this object screen and current sections numbers - match.
			if (currentSectionNumber == sectionNumber)
			{
				LevelSectionStatusText.Instance.SectionChanged (starsNeededToUnlock);
				for (int i = 0; i < levelSelectionButtons.Length; i++)
				{
					levelSelectionButtons [i].Enabled = Settings.TotalStars >= starsNeededToUnlock;
				}
			}
		}
	}
}
