/*
 * Shows on a UI Toggle whether its sectionNumber is the current section. OnTurnedOn fires whenever
 * the toggle switches on, including when OnSectionChanged turns it on.
 */
using Milavia.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GenieInBottle
{
    public class SectionIndicator : UIBehaviour
    {
        public int sectionNumber;
        public UnityEvent OnTurnedOn;

        private Toggle toggle;

        public void OnSectionChanged(int currentSectionNumber)
        {
            toggle.isOn = currentSectionNumber == sectionNumber;
        }

        protected override void Awake()
        {
            toggle = GetComponent<Toggle>();
            // This runs before the listener is added, so section 0's start-up state does not fire
            // OnTurnedOn.
            toggle.isOn = sectionNumber == 0;

            toggle.onValueChanged.AddListener(v =>
            {
                if (v)
                {
                    OnTurnedOn.Invoke();
                }
            });
        }
    }
}
