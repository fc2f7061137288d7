/*
 * Objects with this component can change the Genie's speed and heading when it touches them,
 * through either trigger or solid contact. Both entry points check for layer 8. They pass
 * forceMultiplier and angle to the Genie singleton's ChangeForceOnCollisionExit and
 * ChangeDirectionOnCollisionExit. A gizmo shows the chosen heading in the editor.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using GenieInBottle;

/// <summary>
/// Changes the Genie's bounce angle and force when the gameobject with this script attached
/// makes contact with a Genie collider component.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class ChangeGenieForceAndDirectionOnCollision : MonoBehaviour
{

        /// <summary>
        /// A flag to set whether or not the force should be affected.
        /// </summary>
        public bool changeForce;

        /// <summary>
        /// A flag to set whether or not the direction should be affected.
        /// </summary>
        public bool changeAngle;

        /// <summary>
        /// The angle to set the Genie's heading to after collision.
        /// </summary>
        [EnableIf("changeAngle", true)]
        [Range(0.00f, 360.00f)]
        public float angle;

        /// <summary>
        /// The factor to scale the Genie's speed by after collision.
        /// </summary>
        [EnableIf("changeForce", true)]
        [MinValue(0.00)]
        public float forceMultiplier = 1.00f;

        /// <summary>
        /// Only layer 8 is checked here. Contacts on layer 13, which Coin also accepts, leave the
        /// Genie unchanged.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collider)
        {
                if (collider.gameObject.layer == 8) { // GenieCollider
                        SetDirectionAndForceOnGenie();
                }
        }

        /// <summary>
        /// Handles non-trigger colliders, so the component works whichever kind of collider this
        /// object carries.
        /// </summary>
        void OnCollisionEnter2D(Collision2D collision)
        {
                if (collision.gameObject.layer == 8) { // GenieCollider
                        SetDirectionAndForceOnGenie();
                }
        }

		/// <summary>
		/// With both flags off, a contact does nothing. With both on, the force change is sent
		/// before the angle change.
		/// </summary>
		private void SetDirectionAndForceOnGenie() {
			if (changeForce) {
                Genie.Instance.ChangeForceOnCollisionExit(forceMultiplier);
            }

            if (changeAngle) {
                Genie.Instance.ChangeDirectionOnCollisionExit(angle);
            }
		}

        void OnDrawGizmos()
        {
                if (changeAngle)
                {
                        Gizmos.color = Color.red;
                        // Draws a 1-unit line from up rotated counterclockwise by angle, so 0
                        // points up, 90 points left and 270 points right.
                        Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0.00f, 0.00f, angle) * Vector3.up);
                }
        }
}
