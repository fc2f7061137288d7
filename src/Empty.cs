/*
 * Marks the object's position in the scene view with a 0.2-radius wire sphere, red from
 * OnDrawGizmos and green from OnDrawGizmosSelected.
 */
using UnityEngine;

public class Empty : MonoBehaviour
{
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(this.transform.position, 0.2f);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(this.transform.position, 0.2f);
    }
}
