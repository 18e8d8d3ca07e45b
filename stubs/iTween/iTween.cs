// Stand-in for the iTween tweening library: one iTween component per tween on its target, eased each frame, "oncomplete" sent by message.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    public static class Defaults
    {
        public static bool useRealTime;

        static Defaults()
        {
            Engine.ResetHooks.Add(() => useRealTime = false);
        }
    }

    enum Kind { Move, Scale, Rotate, Color, PunchScale }

    const float DefaultTime = 1f;
    const EaseType DefaultEase = EaseType.easeOutExpo;

    Kind kind;
    Hashtable args;
    EaseType ease;
    bool realTime, isLocal, started, finished;
    float duration, delay, elapsed, lastRealTime;
    Vector3 fromVector, toVector;
    Quaternion toRotation;
    bool hasToRotation;
    Renderer[] renderers;
    Color[] fromColors;
    Color toColor;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
        }
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }

    public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, Kind.Scale, Hash("scale", scale, "time", time)); }

    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }

    public static void ColorTo(GameObject target, Color color, float time) { Launch(target, Kind.Color, Hash("color", color, "time", time)); }

    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Kind.PunchScale, args); }

    public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, Kind.PunchScale, Hash("amount", amount, "time", time)); }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Kill();
        }
    }

    static void Launch(GameObject target, Kind kind, Hashtable hash)
    {
        Hashtable args = new Hashtable(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry entry in hash)
        {
            args[entry.Key.ToString()] = entry.Value;
        }
        // A newer tween of the same kind replaces a running one on the same object.
        foreach (iTween other in target.GetComponents<iTween>())
        {
            if (other.kind == kind)
            {
                other.Kill();
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.ease = args.Contains("easetype") ? (EaseType)args["easetype"] : DefaultEase;
        tween.realTime = args.Contains("ignoretimescale") ? (bool)args["ignoretimescale"] : Defaults.useRealTime;
        tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
        tween.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween.lastRealTime = Time.realtimeSinceStartup;
    }

    void Kill()
    {
        if (!finished)
        {
            finished = true;
            Destroy(this);
        }
    }

    void Update()
    {
        if (finished)
        {
            return;
        }
        float now = Time.realtimeSinceStartup;
        float dt = realTime ? now - lastRealTime : Time.deltaTime;
        lastRealTime = now;
        if (!started)
        {
            delay -= dt;
            if (delay > 0f)
            {
                return;
            }
            dt = -delay;
            Begin();
        }
        elapsed += dt;
        float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
        Apply(t);
        if (t >= 1f)
        {
            Complete();
        }
    }

    // Start values are read when the tween starts (after its delay), as the library does.
    void Begin()
    {
        started = true;
        Transform tr = transform;
        switch (kind)
        {
            case Kind.Move:
                fromVector = isLocal ? tr.localPosition : tr.position;
                toVector = (Vector3)args["position"];
                break;
            case Kind.Scale:
                fromVector = tr.localScale;
                toVector = (Vector3)args["scale"];
                break;
            case Kind.PunchScale:
                fromVector = tr.localScale;
                toVector = (Vector3)args["amount"];
                break;
            case Kind.Rotate:
                fromVector = isLocal ? tr.localEulerAngles : tr.eulerAngles;
                object rotation = args["rotation"];
                hasToRotation = rotation is Quaternion;
                if (hasToRotation)
                {
                    toRotation = (Quaternion)rotation;
                    toVector = toRotation.eulerAngles;
                }
                else
                {
                    toVector = (Vector3)rotation;
                }
                for (int i = 0; i < 3; i++)
                {
                    toVector[i] = fromVector[i] + ShortestAngle(fromVector[i], toVector[i]);
                }
                break;
            case Kind.Color:
                toColor = (Color)args["color"];
                renderers = GetComponentsInChildren<Renderer>();
                fromColors = new Color[renderers.Length];
                for (int i = 0; i < renderers.Length; i++)
                {
                    fromColors[i] = renderers[i].material.color;
                }
                break;
        }
        duration = args.Contains("time") ? Convert.ToSingle(args["time"]) : DefaultTime;
        if (args.Contains("speed") && !args.Contains("time") && kind != Kind.Color && kind != Kind.PunchScale)
        {
            float speed = Convert.ToSingle(args["speed"]);
            duration = speed > 0f ? (toVector - fromVector).magnitude / speed : 0f;
        }
    }

    void Apply(float t)
    {
        Transform tr = transform;
        if (kind == Kind.PunchScale)
        {
            tr.localScale = t >= 1f ? fromVector : fromVector + toVector * Punch(t);
            return;
        }
        float e = t >= 1f ? 1f : Ease(ease, t);
        switch (kind)
        {
            case Kind.Move:
                Vector3 position = fromVector + (toVector - fromVector) * e;
                if (isLocal)
                {
                    tr.localPosition = position;
                }
                else
                {
                    tr.position = position;
                }
                break;
            case Kind.Scale:
                tr.localScale = fromVector + (toVector - fromVector) * e;
                break;
            case Kind.Rotate:
                Quaternion rotation = t >= 1f && hasToRotation ? toRotation : Quaternion.Euler(fromVector + (toVector - fromVector) * e);
                if (isLocal)
                {
                    tr.localRotation = rotation;
                }
                else
                {
                    tr.rotation = rotation;
                }
                break;
            case Kind.Color:
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i] != null)
                    {
                        Color a = fromColors[i];
                        renderers[i].material.color = new Color(a.r + (toColor.r - a.r) * e, a.g + (toColor.g - a.g) * e, a.b + (toColor.b - a.b) * e, a.a + (toColor.a - a.a) * e);
                    }
                }
                break;
        }
    }

    void Complete()
    {
        finished = true;
        Destroy(this);
        if (args.Contains("oncomplete"))
        {
            GameObject receiver = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
            if (receiver != null)
            {
                receiver.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    static float ShortestAngle(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f)
        {
            d -= 360f;
        }
        else if (d < -180f)
        {
            d += 360f;
        }
        return d;
    }

    // A jolt that wobbles back: 0 at both ends, first peak near the full amount.
    static float Punch(float t)
    {
        return Mathf.Sin(t * 5f * Mathf.PI) * (1f - t) * (1f - t);
    }

    static float BounceOut(float t)
    {
        if (t < 1f / 2.75f)
        {
            return 7.5625f * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    static float Pow(float x, float p) { return (float)Math.Pow(x, p); }

    // Eased progress for t in [0, 1]: 0 at the start, 1 at the end (back, elastic and spring overshoot between).
    static float Ease(EaseType type, float t)
    {
        const float pi = (float)Math.PI;
        const float back = 1.70158f, backInOut = back * 1.525f;
        float u = 1f - t;
        bool firstHalf = t < 0.5f;
        switch (type)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return 1f - u * u;
            case EaseType.easeInOutQuad: return firstHalf ? 2f * t * t : 1f - 2f * u * u;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1f - u * u * u;
            case EaseType.easeInOutCubic: return firstHalf ? 4f * t * t * t : 1f - 4f * u * u * u;
            case EaseType.easeInQuart: return Pow(t, 4f);
            case EaseType.easeOutQuart: return 1f - Pow(u, 4f);
            case EaseType.easeInOutQuart: return firstHalf ? 8f * Pow(t, 4f) : 1f - 8f * Pow(u, 4f);
            case EaseType.easeInQuint: return Pow(t, 5f);
            case EaseType.easeOutQuint: return 1f - Pow(u, 5f);
            case EaseType.easeInOutQuint: return firstHalf ? 16f * Pow(t, 5f) : 1f - 16f * Pow(u, 5f);
            case EaseType.easeInSine: return 1f - (float)Math.Cos(t * pi / 2f);
            case EaseType.easeOutSine: return (float)Math.Sin(t * pi / 2f);
            case EaseType.easeInOutSine: return (1f - (float)Math.Cos(t * pi)) / 2f;
            case EaseType.easeInExpo: return t <= 0f ? 0f : Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo: return 1f - Pow(2f, -10f * t);
            case EaseType.easeInOutExpo: return t <= 0f ? 0f : firstHalf ? Pow(2f, 20f * t - 10f) / 2f : 1f - Pow(2f, 10f - 20f * t) / 2f;
            case EaseType.easeInCirc: return 1f - (float)Math.Sqrt(1f - t * t);
            case EaseType.easeOutCirc: return (float)Math.Sqrt(1f - u * u);
            case EaseType.easeInOutCirc: return firstHalf ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f : (1f + (float)Math.Sqrt(1f - 4f * u * u)) / 2f;
            case EaseType.linear: return t;
            case EaseType.spring: return 1f - (float)(Math.Cos(4.5 * Math.PI * t) * Math.Exp(-6.0 * t));
            case EaseType.easeInBounce: return 1f - BounceOut(u);
            case EaseType.easeOutBounce: return BounceOut(t);
            case EaseType.easeInOutBounce: return firstHalf ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
            case EaseType.easeInBack: return t * t * ((back + 1f) * t - back);
            case EaseType.easeOutBack: return 1f - u * u * ((back + 1f) * u - back);
            case EaseType.easeInOutBack:
                return firstHalf ? 2f * t * t * ((backInOut + 1f) * 2f * t - backInOut) : 1f - 2f * u * u * ((backInOut + 1f) * 2f * u - backInOut);
            case EaseType.easeInElastic: return t <= 0f ? 0f : -Pow(2f, 10f * t - 10f) * (float)Math.Sin((10f * t - 10.75f) * 2f * pi / 3f);
            case EaseType.easeOutElastic: return t <= 0f ? 0f : Pow(2f, -10f * t) * (float)Math.Sin((10f * t - 0.75f) * 2f * pi / 3f) + 1f;
            case EaseType.easeInOutElastic:
                if (t <= 0f)
                {
                    return 0f;
                }
                float wave = (float)Math.Sin((20f * t - 11.125f) * 2f * pi / 4.5f);
                return firstHalf ? -Pow(2f, 20f * t - 10f) * wave / 2f : Pow(2f, 10f - 20f * t) * wave / 2f + 1f;
            default: return Punch(t);
        }
    }
}
