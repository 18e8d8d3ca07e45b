using UnityEngine;

/// <summary>
/// Keeps a GUITextureStretched panel reaching out to another object while that object moves: the
/// panel's height (vertical) or width follows the distance to it, measured in the panel's own
/// space. The tween ends once the object has stood still for a moment or has been switched off.
/// </summary>
[RequireComponent(typeof(GUITextureStretched))]
public class TweenTextureStretched : MonoBehaviour
{
    private const float SETTLE_TIME = 0.1f;

    private GUITextureStretched stretched;
    private Transform target;
    private bool vertical;
    private Vector3 lastTargetPosition;
    private float stillTime;
    private float lastRealTime;

    /// <summary>
    /// Starts (or retargets) the stretch of the panel on stretchedObject towards target.
    /// </summary>
    public static void StretchTo(GameObject stretchedObject, GameObject target, bool vertical)
    {
        TweenTextureStretched tween = stretchedObject.GetComponent<TweenTextureStretched>();
        if (tween == null)
        {
            tween = stretchedObject.AddComponent<TweenTextureStretched>();
        }
        tween.stretched = stretchedObject.GetComponent<GUITextureStretched>();
        tween.target = target.transform;
        tween.vertical = vertical;
        tween.lastTargetPosition = target.transform.position;
        tween.stillTime = 0f;
        tween.lastRealTime = Time.realtimeSinceStartup;
        tween.enabled = true;
        tween.Follow();
    }

    /// <summary>
    /// Runs after the movers of the frame have placed the target.
    /// </summary>
    private void LateUpdate()
    {
        float now = Time.realtimeSinceStartup;
        float delta = now - lastRealTime;
        lastRealTime = now;

        if (target == null || !target.gameObject.activeInHierarchy)
        {
            enabled = false;
            return;
        }

        Follow();
        if (target.position == lastTargetPosition)
        {
            stillTime += delta;
            if (stillTime >= SETTLE_TIME)
            {
                enabled = false;
            }
        }
        else
        {
            stillTime = 0f;
            lastTargetPosition = target.position;
        }
    }

    private void Follow()
    {
        Vector3 local = transform.InverseTransformPoint(target.position);
        if (vertical)
        {
            stretched.SetHeight(Mathf.Abs(local.y));
        }
        else
        {
            stretched.SetWidth(Mathf.Abs(local.x));
        }
    }
}
