/*
 * Shows Settings.TotalStars in the attached Text once, in Awake, and this class never updates it
 * afterwards.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GenieInBottle
{
    public class StarCountText : UIBehaviour
    {
        private Text text;

        protected override void Awake()
        {
            text = GetComponent<Text>();
            text.text = string.Format("{0}", Settings.TotalStars);
        }
    }
}
