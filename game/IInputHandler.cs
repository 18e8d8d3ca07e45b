/// <summary>
/// Input contract for gestures and for finger down, move and up events, where each handler returns
/// a bool.
/// </summary>
public interface IInputHandler {
    bool HandlerGesture(Gesture gesture);
    bool HandleFingerMove(FingerMotionEvent eventdata);
    bool HandleFingerDown(FingerDownEvent eventdata);
    bool HandleFingerUp(FingerEvent eventdata);
}
