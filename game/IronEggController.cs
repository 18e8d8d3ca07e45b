using UnityEngine;

/// <summary>
/// The iron shell of the Iron ability. It is not a child of the egg model, so it copies the model's
/// pose every frame; it is drawn only while shown.
/// </summary>
public class IronEggController : MonoBehaviour
{
    private Transform parentEgg;
    private Renderer[] renderers;

    public bool IsShow { get; private set; }

    void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>(true);
        ShowIronEgg(false);
    }

    public void SetParentEgg(Transform egg)
    {
        parentEgg = egg;
    }

    public void ShowIronEgg(bool show)
    {
        IsShow = show;
        foreach (Renderer r in renderers)
        {
            r.enabled = show;
        }
    }

    void LateUpdate()
    {
        if (parentEgg == null)
            return;
        transform.position = parentEgg.position;
        transform.rotation = parentEgg.rotation;
    }
}
