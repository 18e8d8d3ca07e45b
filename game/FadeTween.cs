using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fades a quad by the alpha of its material, at speed alpha units per real second, so that
/// fades also run while the game is paused. A new fade on the same quad replaces the running one.
/// </summary>
public class FadeTween : MonoBehaviour
{
    private Queue<float> alphas = new Queue<float>();
    private float speed;
    private Action onComplete;
    private float lastRealTime;

    /// <summary>
    /// Switches the quad on and fades it to opaque.
    /// </summary>
    public static void FadeIn(GameObject quad, float speed, Action onComplete)
    {
        Run(quad, speed, onComplete, 1f);
    }

    /// <summary>
    /// Fades the quad to transparent and switches it off.
    /// </summary>
    public static void FadeOut(GameObject quad, float speed, Action onComplete)
    {
        Run(quad, speed, onComplete, 0f);
    }

    /// <summary>
    /// A flash: fades in up to endValue and straight back out.
    /// </summary>
    public static void FadeInFadeOut(GameObject quad, float speed, float endValue, Action onComplete)
    {
        Run(quad, speed, onComplete, endValue, 0f);
    }

    private static void Run(GameObject quad, float speed, Action onComplete, params float[] targetAlphas)
    {
        quad.SetActive(true);
        FadeTween tween = quad.GetComponent<FadeTween>();
        if (tween == null)
        {
            tween = quad.AddComponent<FadeTween>();
        }
        tween.speed = speed;
        tween.onComplete = onComplete;
        tween.alphas = new Queue<float>(targetAlphas);
        tween.lastRealTime = Time.realtimeSinceStartup;
        tween.enabled = true;
    }

    private void Update()
    {
        float now = Time.realtimeSinceStartup;
        float delta = now - lastRealTime;
        lastRealTime = now;

        float target = alphas.Peek();
        Color color = renderer.material.color;
        color.a = Mathf.MoveTowards(color.a, target, speed * delta);
        renderer.material.color = color;
        if (color.a != target)
        {
            return;
        }

        alphas.Dequeue();
        if (alphas.Count > 0)
        {
            return;
        }

        enabled = false;
        if (target <= 0f)
        {
            gameObject.SetActive(false);
        }
        Action handler = onComplete;
        onComplete = null;
        if (handler != null)
        {
            handler();
        }
    }
}
