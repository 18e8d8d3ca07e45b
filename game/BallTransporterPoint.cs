/*
 * Editor-visible waypoint whose index orders BallTransporter's point list.
 */
using UnityEngine;

public class BallTransporterPoint : MonoBehaviour
{
    public int index;

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "BallTransporter.png");
    }
}
