using UnityEngine;

/// <summary>
/// The dimming behind a pop-up: Show(true) fades it in, Show(false) fades it out, in real time. The
/// static call reaches the one in the scene; without one it does nothing.
/// </summary>
public class BackgroundFade : MonoBehaviour
{
    private static BackgroundFade instance;

    [SerializeField]
    private Renderer fadeRenderer;
    [SerializeField]
    private float alpha = 0.6f;
    [SerializeField]
    private float fadeTime = 0.3f;

    private float value;
    private float target;
    private DeltaCalculator realtime = new DeltaCalculator();

    public static void Show(bool show)
    {
        if (instance == null)
        {
            return;
        }
        instance.target = show ? 1f : 0f;
    }

    private void Awake()
    {
        instance = this;
        realtime.Update(Time.realtimeSinceStartup);
        Apply();
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Update()
    {
        realtime.Update(Time.realtimeSinceStartup);
        if (value == target)
        {
            return;
        }
        value = fadeTime > 0f ? Mathf.MoveTowards(value, target, realtime.lastDelta / fadeTime) : target;
        Apply();
    }

    /// <summary>
    /// Fully faded out, the dimming is not drawn at all.
    /// </summary>
    private void Apply()
    {
        fadeRenderer.enabled = value > 0f;
        Color color = fadeRenderer.material.color;
        color.a = alpha * value;
        fadeRenderer.material.color = color;
    }
}
