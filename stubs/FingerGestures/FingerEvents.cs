// Stand-in for the FingerGestures input library (finger events and detectors): down, up and move events raised as C# events each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Detector components read the frame's shared finger states from FingerGestures.Poll each Update
/// and raise their event per finger that went down, went up, or moved while held; each event copies
/// the position at creation.
/// </summary>
public class FingerEvent
{
    internal FingerEvent(FingerGestures.Finger finger)
    {
        Finger = finger;
        Position = finger.Position;
    }

    public FingerGestures.Finger Finger { get; private set; }
    public Vector2 Position { get; private set; }
}

public class FingerDownEvent : FingerEvent
{
    internal FingerDownEvent(FingerGestures.Finger finger) : base(finger) { }
}

public class FingerUpEvent : FingerEvent
{
    internal FingerUpEvent(FingerGestures.Finger finger) : base(finger) { }
}

public class FingerMotionEvent : FingerEvent
{
    internal FingerMotionEvent(FingerGestures.Finger finger) : base(finger) { }
}

public class FingerDownDetector : MonoBehaviour
{
    public event Action<FingerDownEvent> OnFingerDown;

    void Update()
    {
        List<FingerGestures.Finger> fingers = FingerGestures.Poll();
        for (int i = 0; i < fingers.Count; i++)
        {
            if (fingers[i].WentDown && OnFingerDown != null)
            {
                OnFingerDown(new FingerDownEvent(fingers[i]));
            }
        }
    }
}

public class FingerUpDetector : MonoBehaviour
{
    public event Action<FingerUpEvent> OnFingerUp;

    void Update()
    {
        List<FingerGestures.Finger> fingers = FingerGestures.Poll();
        for (int i = 0; i < fingers.Count; i++)
        {
            if (fingers[i].WentUp && OnFingerUp != null)
            {
                OnFingerUp(new FingerUpEvent(fingers[i]));
            }
        }
    }
}

// A move event each frame a finger that stays down changes position.
public class FingerMotionDetector : MonoBehaviour
{
    public event Action<FingerMotionEvent> OnFingerMove;

    void Update()
    {
        List<FingerGestures.Finger> fingers = FingerGestures.Poll();
        for (int i = 0; i < fingers.Count; i++)
        {
            FingerGestures.Finger finger = fingers[i];
            if (finger.IsDown && finger.WasDown && finger.Position != finger.PreviousPosition && OnFingerMove != null)
            {
                OnFingerMove(new FingerMotionEvent(finger));
            }
        }
    }
}
