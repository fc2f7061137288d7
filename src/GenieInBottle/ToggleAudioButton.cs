/*
 * Turns the whole mix on or off from a UI Toggle by writing the mixer's exposed masterVolume
 * parameter whenever the toggle changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Audio;

namespace GenieInBottle
{
    public class ToggleAudioButton : UIBehaviour {

        public AudioMixer audioMixer;

        protected override void Start()
        {
            Toggle toggle = GetComponent<Toggle>();

            toggle.onValueChanged.AddListener((bool v) => {
                audioMixer.SetFloat("masterVolume", v ? 0f : -80f);
            });
        }

    }
}
