/*
 * Attaches this object to the camera in Start, so MainCamera.Instance must already be set by then.
 */
using UnityEngine;

namespace GenieInBottle
{
        /// <summary>
        /// Adds the attached game object as a child to the main camera.
        /// Sets the position of the child to (0, 0, 10).
        /// </summary>
        public class AddAsChildToMainCamera : MonoBehaviour
        {
                void Start()
                {
                        transform.SetParent(MainCamera.Instance.transform);
                        // A local z of 10 keeps the object ten units ahead along the camera's view
                        // axis, wherever the camera moves.
                        transform.localPosition = new Vector3(0.00f, 0.00f, 10.00f);
                }
        }
}
