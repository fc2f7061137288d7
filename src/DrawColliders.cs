/*
 * Draws editor gizmo outlines of the EdgeCollider2D and BoxCollider2D on this game object, in
 * yellow and red. It places each collider's local points at the transform's world position and
 * does not apply rotation or scale.
 */
using UnityEngine;

public class DrawColliders : MonoBehaviour
{
	void OnDrawGizmos()
	{
		EdgeCollider2D edge = GetComponent<EdgeCollider2D> ();
		BoxCollider2D box = GetComponent<BoxCollider2D> ();
		Transform trans = GetComponent<Transform> ();



		if (edge != null) {
			int i = 0;
			// Each point is joined to the one after it, so an edge with four points gives three
			// segments. At the last point the index check fails and nothing is drawn.
			foreach (Vector2 p in edge.points) {
				if (i != edge.points.Length - 1) {
					Vector3 current = new Vector3 (p.x + trans.position.x, p.y + trans.position.y, 0);
					Vector3 next = new Vector3 (edge.points [i + 1].x + trans.position.x, edge.points [i + 1].y + trans.position.y, 0);

					Gizmos.color = Color.yellow;
					Gizmos.DrawLine (current, next);
					i++;
				}
					
			}
		}

		if (box != null) {
			float xOffset = box.offset.x;
			float yOffset = box.offset.y;

			// Corners sit half the box height above and below the transform position, shifted by
			// the collider offset. The four lines close the rectangle in order.
			Vector3 topLeft = new Vector3 (trans.position.x - box.size.x/2 + xOffset, trans.position.y + box.size.y / 2 + yOffset, 0 + xOffset);
			Vector3 bottomLeft = new Vector3 (trans.position.x - box.size.x/2 + xOffset, trans.position.y - box.size.y / 2 + yOffset, 0 + xOffset);
			Vector3 bottomRight = new Vector3 (trans.position.x + box.size.x/2 + xOffset, trans.position.y - box.size.y / 2 + yOffset, 0 + xOffset);
			Vector3 topRight = new Vector3 (trans.position.x + box.size.x/2 + xOffset, trans.position.y + box.size.y / 2 + yOffset, 0 + xOffset);

			Gizmos.color = Color.red;
			Gizmos.DrawLine (topLeft, bottomLeft);
			Gizmos.DrawLine (bottomLeft, bottomRight);
			Gizmos.DrawLine (bottomRight, topRight);
			Gizmos.DrawLine (topRight, topLeft);
		}
	}
}
