using UnityEngine;

/// <summary>
/// Keeps its own transform at hand, so objects moved every frame (the aiming dots) do not look it up
/// each time.
/// </summary>
public class CachedObject : MonoBehaviour
{
    private Transform cachedTransform;

    protected Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            return cachedTransform;
        }
    }

    public Vector3 Position
    {
        get
        {
            return CachedTransform.position;
        }
        set
        {
            CachedTransform.position = value;
        }
    }
}
