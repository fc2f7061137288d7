/*
 * On click, disables the button, plays the attached audio and loads LevelSelectionMenu once the
 * sound has stopped. CoroutineEx's Running flag keeps a second click from starting another
 * transition.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Milavia.Unity;
using UnityEngine.SceneManagement;

namespace GenieInBottle
{
    public class StartGameButton : UIBehaviour
    {
        private Button button;
        private AudioSource audioSource;
        private CoroutineEx goToLevelSelectionCoroutine;

        protected override void Awake()
        {
            goToLevelSelectionCoroutine = new CoroutineEx(this);
            audioSource = GetComponent<AudioSource>();
            button = GetComponent<Button>();
            button.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            button.interactable = false;
            if (!goToLevelSelectionCoroutine.Running)
            {
                goToLevelSelectionCoroutine.Start(GoToLevelSelection());
            }
        }

        private IEnumerator GoToLevelSelection()
        {
            audioSource.Play();
            // Polls once per frame. If the source is not playing after Play, the scene loads in
            // the same frame.
            while (audioSource.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }

            SceneManager.LoadScene("LevelSelectionMenu");
        }
    }
}
