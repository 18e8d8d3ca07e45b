/*
 * After each frame's updates, places this object at the target's position plus a fixed world
 * offset while following is on.
 */
using UnityEngine;

class Follow : MonoBehaviour
{
    public Transform target;

    public bool followPosition;

    public Vector3 positionOffset = Vector3.zero;

    void LateUpdate()
    {
        if (followPosition && target != null)
        {
            transform.position = target.position + positionOffset;
        }
    }
}
