/*
 * A store panel that wires its Done and restore-purchases buttons from fixed child paths, then
 * hides itself. Restoring hands off to IAPManager.RestorePurchases and closes the panel at once,
 * without waiting for any result.
 */
using System;
using Nortavik.IAP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GenieInBottle
{
        public class AdsStore : UIBehaviour
        {
                protected override void Awake()
                {
                        Button doneButton = GetComponentAtPath<Button>("AdsStoreBackground/DoneButton");
                        doneButton.onClick.AddListener(OnDoneButtonClicked);
                        Button restorePurchasesButton = GetComponentAtPath<Button>("AdsStoreBackground/RestorePurchasesButton");
                        restorePurchasesButton.onClick.AddListener(OnRestorePurchasesButtonClicked);
                        // Leaves the panel hidden after wiring, so it is closed until something
                        // activates it again.
                        gameObject.SetActive(false);
                }
                void OnDoneButtonClicked()
                {
                        gameObject.SetActive(false);
                }

				void OnRestorePurchasesButtonClicked()
                {
                        Debug.Log("Restoring purchases ...");
                        IAPManager.RestorePurchases();
                        gameObject.SetActive(false);
                }

                #region Private methods

                /// <summary>
                /// Throws ArgumentException when the path finds no child. When the child exists but
                /// has no T, the result is null. Paths are relative to this panel, so renaming
                /// AdsStoreBackground or its buttons breaks Awake.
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
