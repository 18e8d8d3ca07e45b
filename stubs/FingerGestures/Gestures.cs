// Stand-in for the FingerGestures input library (gestures and recognizers): drag and swipe, sent to FingerGestures.OnGestureEvent and, when the recognizer names a message (swipes: OnSwipe), by message to its object.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum ContinuousGesturePhase { Started, Updated, Ended }

public abstract class Gesture
{
    public delegate void EventHandler(Gesture gesture);
}

public class DragGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; internal set; }
    public Vector2 TotalMove { get; internal set; }
}

public class SwipeGesture : Gesture
{
    public FingerGestures.SwipeDirection Direction { get; internal set; }
}

public abstract class GestureRecognizer : MonoBehaviour
{
    public string EventMessageName;

    protected void Raise(Gesture gesture)
    {
        FingerGestures.FireEvent(gesture);
        if (!string.IsNullOrEmpty(EventMessageName))
        {
            gameObject.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// A drag starts once a held finger is more than MoveTolerance pixels from where it went down, updates while it moves, ends on release.
public class DragRecognizer : GestureRecognizer
{
    public float MoveTolerance = 5f;
    [NonSerialized]
    Dictionary<int, DragGesture> drags;

    void Update()
    {
        if (drags == null)
        {
            drags = new Dictionary<int, DragGesture>();
        }
        List<FingerGestures.Finger> fingers = FingerGestures.Poll();
        for (int i = 0; i < fingers.Count; i++)
        {
            FingerGestures.Finger finger = fingers[i];
            Vector2 totalMove = finger.Position - finger.StartPosition;
            DragGesture drag;
            if (!drags.TryGetValue(finger.Index, out drag))
            {
                if (finger.IsDown && totalMove.magnitude > MoveTolerance)
                {
                    drag = new DragGesture { Phase = ContinuousGesturePhase.Started, TotalMove = totalMove };
                    drags[finger.Index] = drag;
                    Raise(drag);
                }
            }
            else if (!finger.IsDown || finger.WentDown)
            {
                drags.Remove(finger.Index);
                drag.Phase = ContinuousGesturePhase.Ended;
                if (!finger.WentDown)
                {
                    drag.TotalMove = totalMove;
                }
                Raise(drag);
            }
            else if (finger.Position != finger.PreviousPosition)
            {
                drag.Phase = ContinuousGesturePhase.Updated;
                drag.TotalMove = totalMove;
                Raise(drag);
            }
        }
    }
}

// A swipe is a release at least MinDistance pixels from where the finger went down, at MinVelocity pixels per second or faster.
public class SwipeRecognizer : GestureRecognizer
{
    public float MinDistance = 50f;
    public float MinVelocity = 150f;

    public SwipeRecognizer()
    {
        EventMessageName = "OnSwipe";
    }

    void Update()
    {
        List<FingerGestures.Finger> fingers = FingerGestures.Poll();
        for (int i = 0; i < fingers.Count; i++)
        {
            FingerGestures.Finger finger = fingers[i];
            if (!finger.WentUp)
            {
                continue;
            }
            Vector2 move = finger.Position - finger.StartPosition;
            float distance = move.magnitude;
            float duration = Mathf.Max(Time.realtimeSinceStartup - finger.StartTime, 0.0001f);
            if (distance >= MinDistance && distance / duration >= MinVelocity)
            {
                Raise(new SwipeGesture { Direction = FingerGestures.GetSwipeDirection(move) });
            }
        }
    }
}
