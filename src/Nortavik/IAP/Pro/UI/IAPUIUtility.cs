/*
 * Static helpers for uGUI. One sets the text of the first Text found under a label. The other two
 * toggle interactability or attach click handlers on the Buttons under a root object. The two
 * button helpers share one filter on targetName, so a single string can select several buttons.
 * All three helpers do nothing when the root object is null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace Nortavik.IAP.Pro.UI
{
        public class IAPUIUtility
        {
                public static void UpdateLabelText(GameObject label, string text)
                {
                        if (label != null)
                        {
                                // GetComponentInChildren checks the label itself before its active
                                // children. When no Text is found, the call has no effect.
                                Text t = label.GetComponentInChildren<Text>();
                                if (t != null)
                                {
                                        t.text = text;
                                }
                        }

                }
                public static void SetButtonEnabled(GameObject btn, bool isEnabled, string targetName = null)
                {
                        if (btn != null)
                        {
                                Button[] buttons = btn.GetComponentsInChildren<Button>();
                                if (buttons != null)
                                {
                                        foreach (Button b in buttons)
                                        {
                                                // targetName is matched by substring. For example,
                                                // "BuyButton self" selects any Button whose name
                                                // appears inside it, such as "BuyButton" or "Buy",
                                                // plus the root's own Button through the "self"
                                                // keyword. A null targetName selects every active
                                                // Button.
                                                if (targetName == null || targetName.Contains(b.name) || (b.gameObject == btn && targetName.Contains("self")))
                                                {
                                                        b.interactable = isEnabled;
                                                }
                                        }
                                }
                        }
                }
                public static void AddButtonCallback(GameObject btn, Action<GameObject> callback, string targetName = null)
                {
                        if (btn != null)
                        {
                                Button[] buttons = btn.GetComponentsInChildren<Button>();
                                if (buttons != null)
                                {
                                        foreach (Button b in buttons)
                                        {
                                                if (targetName == null || targetName.Contains(b.name) || (b.gameObject == btn && targetName.Contains("self")))
                                                {
                                                        // The button's GameObject is copied into a local, so
                                                        // each listener passes its own button to callback.
                                                        // Listeners are only ever added, so repeated calls
                                                        // stack handlers on the same buttons.
                                                        GameObject target = b.gameObject;
                                                        b.onClick.AddListener(() =>
                                                        {
                                                                callback(target);
                                                        });
                                                }
                                        }
                                }
                        }
                }
        }
}
