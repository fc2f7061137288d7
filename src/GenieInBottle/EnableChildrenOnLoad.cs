using UnityEngine;

namespace GenieInBottle
{
    public class EnableChildrenOnLoad : MonoBehaviour
    {
        private void OnEnable()
        {
            gameObject.SetActive(true);
        }
    }
}
