/*
 * Activates every direct child each time this object is enabled; grandchildren keep their own
 * active state.
 */
using UnityEngine;

namespace GenieInBottle
{
    public class EnableChildrenOnLoad : MonoBehaviour
    {
        private void OnEnable()
        {
            foreach (Transform child in transform)
                child.gameObject.SetActive(true);
        }
    }
}
