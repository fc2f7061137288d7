/*
 * Holds the world-space rectangle that frames the play area and publishes it through a static
 * Instance. Awake sets the Instance and OnDestroy clears it. Other code reads bounds; this class
 * only draws the rectangle, with a smaller inner frame, as editor gizmos.
 */
using UnityEngine;

namespace GenieInBottle
{
        public class CameraBoundaries : MonoBehaviour
        {
                /// <summary>
                /// The instance of the script.
                /// </summary>
                public static CameraBoundaries Instance { get; private set; }

                /// <summary>
                /// Offset to scale the boundaries inwards by to form an inner 'frame' for the camera.
                /// </summary>
                private const float InnerFrameOffset = 0.20f;

                /// <summary>
                /// The camera boundaries in world space.
                /// Used to contain the player (Genie) within the camera view.
                /// </summary>
                public Rect bounds;

                /// <summary>
                /// Called when the script is loaded.
                /// </summary>
                void Awake()
                {
                        // The latest CameraBoundaries to wake replaces any earlier one.
                        Instance = this;
                }

                /// <summary>
                /// Called when the script is destroyed.
                /// </summary>
                void OnDestroy()
                {
                        Instance = null;
                }

                /// <summary>
                /// Invoked when the gameobject this script is attached to is selected in the editor.
                /// </summary>
                void OnDrawGizmos()
                {
                        // OnDrawGizmos draws whether or not the object is selected. Each edge is
                        // inset by 0.2 units: bounds (0, 0, 10, 6) give an inner rect (0.2, 0.2,
                        // 9.6, 5.6), and both rects are centred on (5, 3).
                        Rect innerBounds = new Rect(bounds.x + InnerFrameOffset, bounds.y + InnerFrameOffset, bounds.width - InnerFrameOffset * 2.00f, bounds.height - InnerFrameOffset * 2.00f);
                        Gizmos.color = Color.red;
                        // Rect's center and size convert to Vector3 with z = 0, so both frames are
                        // drawn flat in the z = 0 plane.
                        Gizmos.DrawWireCube(bounds.center, bounds.size);
                        Gizmos.DrawWireCube(innerBounds.center, innerBounds.size);
                }
        }
}
