// Stand-in for the FingerGestures input library (FingerGestures): polls the engine's Input once a frame (the left mouse button as finger 0: a desktop has no touches) into finger states.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    [Flags]
    public enum SwipeDirection
    {
        None = 0,
        Right = 1 << 0,
        Left = 1 << 1,
        Up = 1 << 2,
        Down = 1 << 3,
        UpperLeftDiagonal = 1 << 4,
        UpperRightDiagonal = 1 << 5,
        LowerRightDiagonal = 1 << 6,
        LowerLeftDiagonal = 1 << 7
    }

    public class Finger
    {
        internal bool IsDown, WasDown, WentDown, WentUp;
        internal Vector2 Position, PreviousPosition, StartPosition;
        internal float StartTime;

        internal Finger(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }

    public static event Gesture.EventHandler OnGestureEvent;

    static readonly List<Finger> fingers = new List<Finger>();
    static int polledFrame = -1;

    static FingerGestures()
    {
        Engine.ResetHooks.Add(() =>
        {
            OnGestureEvent = null;
            fingers.Clear();
            polledFrame = -1;
        });
    }

    // 8 sectors of 45 degrees, each centred on its direction; screen y points up.
    public static SwipeDirection GetSwipeDirection(Vector2 direction)
    {
        if (direction.x == 0f && direction.y == 0f)
        {
            return SwipeDirection.None;
        }
        int sector = (int)Math.Round(Math.Atan2(direction.y, direction.x) * 180.0 / Math.PI / 45.0);
        switch (sector)
        {
            case 0: return SwipeDirection.Right;
            case 1: return SwipeDirection.UpperRightDiagonal;
            case 2: return SwipeDirection.Up;
            case 3: return SwipeDirection.UpperLeftDiagonal;
            case -1: return SwipeDirection.LowerRightDiagonal;
            case -2: return SwipeDirection.Down;
            case -3: return SwipeDirection.LowerLeftDiagonal;
            default: return SwipeDirection.Left;
        }
    }

    internal static void FireEvent(Gesture gesture)
    {
        Gesture.EventHandler handler = OnGestureEvent;
        if (handler != null)
        {
            handler(gesture);
        }
    }

    // The finger states of this frame; the first caller in a frame reads Input, the others get the same states.
    internal static List<Finger> Poll()
    {
        if (polledFrame == Time.frameCount)
        {
            return fingers;
        }
        polledFrame = Time.frameCount;
        foreach (Finger finger in fingers)
        {
            finger.WasDown = finger.IsDown;
            finger.PreviousPosition = finger.Position;
        }
        Finger mouse = GetFinger(0);
        // A click pressed and released within one frame is held for this frame and released on the next.
        Set(mouse, Input.GetMouseButton(0) || (Input.GetMouseButtonDown(0) && !mouse.WasDown), Input.mousePosition);
        return fingers;
    }

    static Finger GetFinger(int index)
    {
        foreach (Finger finger in fingers)
        {
            if (finger.Index == index)
            {
                return finger;
            }
        }
        Finger added = new Finger(index);
        fingers.Add(added);
        return added;
    }

    static void Set(Finger finger, bool held, Vector2 position)
    {
        finger.Position = position;
        finger.WentDown = held && !finger.WasDown;
        finger.WentUp = !held && finger.WasDown;
        finger.IsDown = held;
        if (finger.WentDown)
        {
            finger.StartPosition = finger.PreviousPosition = position;
            finger.StartTime = Time.realtimeSinceStartup;
        }
    }

    void Update()
    {
        Poll();
    }
}
