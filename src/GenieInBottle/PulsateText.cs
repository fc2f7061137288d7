/*
 * Makes a UI Text pulse: each cycle of duration seconds fades from the bright colour to the dim
 * one over the first half and back over the second half.
 */
using Milavia.Unity;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GenieInBottle
{
    [RequireComponent(typeof(Text))]
    public class PulsateText : UIBehaviour
    {
        public Color brightColor = Color.white;
        public Color dimColor = Color.gray;
        public float duration = 0.2f;
        private Text text;

        protected override void Awake()
        {
            text = GetComponent<Text>();
        }

        private float time;

        private void Update()
        {
            time += Time.deltaTime;
            // Resetting to zero drops the overshoot, so each cycle runs up to one frame longer
            // than duration.
            if (time > duration)
            {
                time = 0;
            }

            if (time < duration / 2)
            {
                text.color = Color.Lerp(brightColor, dimColor, time / (duration / 2));
            }
            else
            {
                text.color = Color.Lerp(dimColor, brightColor, (time - duration / 2) / (duration / 2));
            }
        }
    }
}
