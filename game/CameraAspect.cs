/*
 * Forces the attached camera's aspect ratio to the fixed aspect value every frame, in edit mode
 * too.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
class CameraAspect : MonoBehaviour
{
    [SerializeField]public float aspect = 1;
    Camera camera;

    [ContextMenu("Set aspect")]
    void Update()
    {
        if (camera == null)
        {
            camera = GetComponent<Camera>();
        }

        if(camera.aspect != aspect)
        camera.aspect = aspect;
    }


}
