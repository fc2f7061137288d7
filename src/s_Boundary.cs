/*
 * Draws editor gizmos that outline this object's 2D colliders: edge collider segments in yellow
 * and a box collider's rectangle in red. Both shapes are placed only by adding the transform's
 * position to their points.
 */
using UnityEngine;

public class s_Boundary : MonoBehaviour
{	
    void OnDrawGizmos()
    {
        EdgeCollider2D edge = GetComponent<EdgeCollider2D>();
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        Transform t = GetComponent<Transform>();
        
        if (edge != null)
        {
            int idx = 0;
            // Each point is joined to the next, so n points give n-1 lines; the last point only
            // ends the previous segment.
            foreach (Vector2 pos in edge.points)
            {
                if (idx != edge.points.Length - 1)
                {
                    Vector3 gizmoLineStart = new Vector3(pos.x + t.position.x, pos.y + t.position.y, 0f);
                    Vector3 gizmoLineEnd = new Vector3(edge.points[idx + 1].x + t.position.x, edge.points[idx + 1].y + t.position.y, 0f);
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawLine(gizmoLineStart, gizmoLineEnd);
                    idx++;
                }
            }
        }        

        if ( box != null)
        {
            // Corners go top-left, bottom-left, bottom-right, top-right, then back to top-left.
            // For example, a 4 by 2 box at (0,0) spans (-2,1) to (2,-1).
            Vector3 gizmoLineStart1 = new Vector3(t.position.x - box.size.x/2, t.position.y + box.size.y/2, 0f);
            Vector3 gizmoLineEnd1 = new Vector3(t.position.x - box.size.x / 2, t.position.y - box.size.y / 2, 0f);
            Vector3 gizmoLineEnd2 = new Vector3(t.position.x + box.size.x / 2, t.position.y - box.size.y / 2, 0f);
            Vector3 gizmoLineEnd3 = new Vector3(t.position.x + box.size.x / 2, t.position.y + box.size.y / 2, 0f);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(gizmoLineStart1, gizmoLineEnd1);
            Gizmos.DrawLine(gizmoLineEnd1, gizmoLineEnd2);
            Gizmos.DrawLine(gizmoLineEnd2, gizmoLineEnd3);
            Gizmos.DrawLine(gizmoLineEnd3, gizmoLineStart1);
        }

    }
}
