/*
 * Routes finger input to all registered buttons through one handler that is created lazily. The
 * first AddButton creates the instance, which registers itself with InputDirector. Removing the
 * last button unregisters it and drops the instance, so the next AddButton starts over. Finger
 * downs and ups go to every button, and each handler reports whether any button claimed the touch;
 * moves and gestures are ignored.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

internal class ButtonInputManager : IInputHandler
{    
    static ButtonInputManager instance;
  
    List<ButtonHitCollector> buttons;
    
    ButtonInputManager ()
    {
        buttons = new List<ButtonHitCollector> ();
        // If no director exists yet, the instance stays unregistered and receives no input, though
        // buttons are still collected.
        if (InputDirector.Instance == null)
        {
            Debug.LogWarning("(InputDirector.Instance == null)");
            return;
        }        
        InputDirector.Instance.RegisterHandler (this, -1);
    }

    public bool HandlerGesture (Gesture gesture)
    {
        return false;
    }

    public bool HandleFingerMove (FingerMotionEvent eventdata)
    {
        return false;
    }

    public bool HandleFingerDown (FingerDownEvent eventdata)
    {
        Vector2 pos = eventdata.Position;
        bool res = false;
        // Every button is asked, with no early exit, so all of them record the press position even
        // after one has claimed it.
        foreach (ButtonHitCollector but in buttons) {
            bool r = but.CheckInputDown (pos);
            res |= r;
        }
        return res;
    }

    public bool HandleFingerUp (FingerEvent eventdata)
    {
        Vector2 pos = eventdata.Position;
        bool res = false;
        foreach (ButtonHitCollector but in buttons) {
            bool r = but.CheckInputUp (pos);
            res |= r;
        }        
        return res;
    }
    
        
    public static void AddButton (ButtonHitCollector button)
    {
        if (button == null)
        {
            Debug.LogWarning("AddButton (button == null)");
            return;
        }
        if (instance == null)
            instance = new ButtonInputManager ();
        // Awake and OnEnable both add, so this check keeps each button listed once.
        if (!instance.buttons.Contains (button))
            instance.buttons.Add (button);
    }
    
    public static void RemoveButton (ButtonHitCollector button)
    {   
        if (button == null)
        {
            Debug.LogWarning("RemoveButton (button == null)");
            return;
        }
        // An instance created here is empty, so the count check below unregisters and discards it
        // straight away.
        if (instance == null) {
            Debug.LogWarning("RemoveButton is called before any AddButton! " + button.gameObject.Hierarchy());
            instance = new ButtonInputManager ();
        }
        if (instance.buttons.Contains (button))
            instance.buttons.Remove (button);
        if (instance.buttons.Count == 0) {
            
            instance.Unregister ();
            instance = null;
        }
    }
    
    void Unregister ()
    {
        if (InputDirector.Instance != null)
            InputDirector.Instance.UnregisterHandler (this);
    }

    
    
}
