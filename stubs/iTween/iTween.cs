// Stand-in for the iTween tweening library: one iTween component per tween on its target, eased each frame, "oncomplete" sent by message.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutExpo, easeOutCirc, linear, easeInOutBounce, easeOutBack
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
    float duration, elapsed, lastRealTime;
    Vector3 fromVector, toVector;
    Quaternion toRotation;
    bool hasToRotation;
    Renderer[] renderers;
    Color[] fromColors;
    Color toColor;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        // An odd last argument is dropped without a message. iTween itself logs an error and
        // returns null when the count is odd.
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
        // Only an EaseType value is read here, so an ease given by name as a string throws an
        // InvalidCastException. iTween also accepts the name and parses it.
        tween.ease = args.Contains("easetype") ? (EaseType)args["easetype"] : DefaultEase;
        tween.realTime = args.Contains("ignoretimescale") ? (bool)args["ignoretimescale"] : Defaults.useRealTime;
        tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
        // A tween starts on its first frame and plays once: iTween's "delay" and "looptype" keys
        // are not read.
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

    // Start values are read when the tween starts (on its first frame), as the library does.
    void Begin()
    {
        started = true;
        Transform tr = transform;
        switch (kind)
        {
            case Kind.Move:
                fromVector = isLocal ? tr.localPosition : tr.position;
                // The target must be a Vector3, and this holds for "scale" and "amount" below too.
                // A Transform, which iTween accepts, throws on this cast, and iTween's separate
                // "x", "y" and "z" keys are ignored.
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
                // Children are always included, because iTween's "includechildren" key, which can
                // turn this off, is ignored.
                renderers = GetComponentsInChildren<Renderer>();
                fromColors = new Color[renderers.Length];
                for (int i = 0; i < renderers.Length; i++)
                {
                    fromColors[i] = renderers[i].material.color;
                }
                break;
        }
        duration = args.Contains("time") ? Convert.ToSingle(args["time"]) : DefaultTime;
        if (args.Contains("speed") && !args.Contains("time"))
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
                // The message always carries no argument, because "oncompleteparams", which iTween
                // sends with it, is ignored.
                receiver.SendMessage((string)args["oncomplete"], null, SendMessageOptions.DontRequireReceiver);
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

    // Eased progress for t in [0, 1]: 0 at the start, 1 at the end (back overshoots between).
    static float Ease(EaseType type, float t)
    {
        const float back = 1.70158f;
        float u = 1f - t;
        switch (type)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2f, -10f * t);
            case EaseType.easeOutCirc: return (float)Math.Sqrt(1f - u * u);
            case EaseType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
            case EaseType.easeOutBack: return 1f - u * u * ((back + 1f) * u - back);
            default: return t; // linear
        }
    }
}
