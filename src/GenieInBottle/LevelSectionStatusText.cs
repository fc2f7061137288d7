using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GenieInBottle
{
	/// <summary>
	/// This script operates a status text above level select buttons.
	/// It will notify when a new section of levels is loaded and will update status text correspondingly.
	/// </summary>
	public class LevelSectionStatusText : UIBehaviour
	{
		private TextMeshProUGUI text;

		public static LevelSectionStatusText Instance { get; private set; }

		public void SectionChanged (int starsRequired)
		{
			// Change status text if user doesn't have enough stars.
			if (starsRequired > Settings.TotalStars)
			{
				int extraStarsNeeded = starsRequired - Settings.TotalStars;
				text.text = $"You need <color=yellow>{extraStarsNeeded}</color> more <color=yellow>star{(extraStarsNeeded > 1 ? "s" : string.Empty)}</color> <sprite index=0>\n<size=75%> To play these levels";
			}
			else
			{
				text.text = "Pick a level!\n<size=75%>Any level</size>";
			}
		}

		protected override void Awake ()
		{
			text = GetComponent<TextMeshProUGUI> ();
			Instance = this;
		}

		protected override void OnDestroy ()
		{
			Instance = null;
		}
	}
}
