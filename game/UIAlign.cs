/*
 * Pins the object to a screen corner or edge midpoint of the UI camera, offset by cornerShift in
 * world units, and keeps its own z. If no camera is assigned, Awake finds one by the "UICamera"
 * tag. It has that camera's UICamera component correct the view first, so the first placement uses
 * the corrected size. LateUpdate repeats the placement while fixEveryFrame is set.
 */
using UnityEngine;

/// <summary>
/// Forces the object to align itself
/// </summary>
public class UIAlign : MonoBehaviour {
    public Vector2 cornerShift;
    public TextAnchor alignType;
    public Camera uiCamera;
    public bool fixEveryFrame = true;

    void Awake() {
        if (!uiCamera) {
            // This lookup needs an object tagged "UICamera" whenever uiCamera is not assigned in
            // the inspector.
            uiCamera = GameObject.FindGameObjectWithTag(
                "UICamera"
            ).camera;
        }

        if (uiCamera != null) {
            var correction = uiCamera.GetComponent<UICamera>();

            if (correction != null) {
                correction.AdjustForPlatformAspect();
            }
        }
        AlignPosition();
    }

    void LateUpdate() {
        if (fixEveryFrame) {
            AlignPosition();
        }
    }

    void CorrectObject(Vector2 coord) {
        var newPos = uiCamera.ScreenToWorldPoint(coord);
        // Overwrites z with the object's own z so that only x and y follow the screen point.
        newPos.z = transform.position.z;
        transform.position =
            newPos + new Vector3(cornerShift.x, cornerShift.y, 0);
    }

    void AlignPosition() {
        switch (alignType) {
            case TextAnchor.UpperLeft:
                CorrectObject(new Vector2(0, Screen.height));
                break;
            case TextAnchor.LowerRight:
                CorrectObject(new Vector2(Screen.width, 0));
                break;
            case TextAnchor.LowerLeft:
                CorrectObject(new Vector2(0, 0));
                break;
            case TextAnchor.UpperRight:
                CorrectObject(new Vector2(Screen.width, Screen.height));
                break;
            case TextAnchor.MiddleRight:
                // Integer division rounds odd sizes down; for example, a height of 1335 gives 667.
                CorrectObject(new Vector2(Screen.width, Screen.height / 2));
                break;
            case TextAnchor.MiddleLeft:
                CorrectObject(new Vector2(0, Screen.height / 2));
                break;
            case TextAnchor.LowerCenter:
                CorrectObject(new Vector2(Screen.width / 2, 0));
                break;
            case TextAnchor.UpperCenter:
                CorrectObject(new Vector2(Screen.width / 2, Screen.height));
                break;
            default:
                // Unsupported anchors such as MiddleCenter leave the position unchanged.
                Debug.LogError("UIAlign: " + alignType + " is not supported");
                break;
        }
    }
}
