/*
 * A store panel with a single Done button, found by child path in Awake. Awake and the Done
 * handler both hide the panel, so it stays closed until something else activates it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace GenieInBottle
{
        public class CoinStore : UIBehaviour
        {
                protected override void Awake()
                {
                        Button doneButton = GetComponentAtPath<Button>("CoinStoreBackground/DoneButton");
                        doneButton.onClick.AddListener(OnDoneButtonClicked);
                        gameObject.SetActive(false);
                }

                void OnDoneButtonClicked()
                {
                        gameObject.SetActive(false);
                }

                #region Private methods

                /// <summary>
                /// Throws ArgumentException for a missing path and returns null when the child has
                /// no T. The path is relative to this panel.
                /// </summary>
                private T GetComponentAtPath<T>(string path) where T : MonoBehaviour
                {
                        Transform t = transform.Find(path);
                        if (t == null)
                        {
                                throw new ArgumentException(string.Format("No gameObject at path \"{0}.\"", path));
                        }

                        return t.GetComponent<T>();
                }
                #endregion // Private methods
        }
}
