/*
 * Message button that swaps between a pressed and a normal object while held, and starts in the
 * normal state on every enable.
 */
using UnityEngine;

public class ButtonOnChangeStateOnPress : ButtonMessage
{
    public GameObject pressed;
    public GameObject normal;
    
    protected override void OnEnable ()
    {
        base.OnEnable ();
        ChoseState (false);
    }

    void ChoseState (bool isPressed)
    {
        // Both objects must be assigned; exactly one of them is active at a time.
        pressed.SetActive (isPressed);
        normal.SetActive (!isPressed);
    }

    protected override void OnButtonDown ()
    {
        ChoseState (true);
    }

    protected override void OnButtonUp ()
    {
        ChoseState (false);
    }
}
