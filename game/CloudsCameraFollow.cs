/*
 * Makes this object copy the book camera's position and rotation every LateUpdate, after Update
 * has run.
 */
using UnityEngine;

public class CloudsCameraFollow : MonoBehaviour
{
    [SerializeField]
    private GameObject bookCamera;
    private Transform chachedMyTransform;
    private Transform chachedTargetTransform;

    private void Start()
    {
        chachedMyTransform = transform;
        // bookCamera must be assigned in the inspector.
        chachedTargetTransform = bookCamera.transform;
    }

    private void LateUpdate()
    {
        chachedMyTransform.position = chachedTargetTransform.position;
        chachedMyTransform.rotation = chachedTargetTransform.rotation;

    }
}
