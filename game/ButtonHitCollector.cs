/*
 * Base for tappable objects. The input manager reports finger down and finger up to every
 * registered button. A release that lands close to its press and still passes HitTest puts the
 * button in a queue, and in LateUpdate at most one queued button fires per frame. Subclasses
 * supply HitTest, press feedback through OnButtonDown and OnButtonUp, and the action in Fire. The
 * queue is static and shared by all buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonHitCollector : MonoBehaviour
{

    static bool hitGatheringInProgress = false;
    /// <summary>
    /// Shared by every instance. Input handling fills it, and the first ResolveHits call of the
    /// frame empties it.
    /// </summary>
    private static List<ButtonHitCollector> buttonsHitThisFrame = new List<ButtonHitCollector> ();

    Vector2 downPos = new Vector2 ();
    
    public bool useUICamera = true;

    [SerializeField] protected  bool pressEnabled = true;
    public virtual bool PressEnabled {
        get { return pressEnabled; }
        set { pressEnabled = value; }
    }
    
    float tapDistanceThreshold = 30;
    
    protected virtual void Awake ()
    {
        // The tap tolerance is 30 pixels at a screen width of 480 and scales with the screen: at
        // 960 pixels wide it becomes 60.
        tapDistanceThreshold *= Screen.width / 480f;
        ButtonInputManager.AddButton (this);
    }

    protected virtual void OnEnable ()
    {
        // The button registers in Awake and again on every enable, and the manager ignores
        // duplicates. Only OnDestroy removes it, so a disabled component stays in the manager's
        // list.
        ButtonInputManager.AddButton (this);
    }

    protected void OnDestroy ()
    {
        ButtonInputManager.RemoveButton (this);
    }

    protected void Update ()
    {
    }

    void LateUpdate ()
    {
        // Every button calls this static method, but only the first call in a frame finds queued
        // hits; later calls see an empty list.
        ResolveHits ();
    }
    
    static void ResolveHits ()
    {
        // Buttons on the UI camera take priority: the first queued one fires and the rest are
        // dropped. Otherwise the first queued button fires, so at most one button fires per frame.
        foreach(ButtonHitCollector button in buttonsHitThisFrame) {
            if(button.useUICamera)
            {
                button.Fire();
                buttonsHitThisFrame.Clear();
                return;
            }            
        }
        
        if(buttonsHitThisFrame.Count > 0)
            buttonsHitThisFrame[0].Fire();
        
        buttonsHitThisFrame.Clear();
    }

    static string t ()
    {
        return Time.renderedFrameCount.ToString ();
    }

    protected static void HitThisFrame (ButtonHitCollector button)
    {
        buttonsHitThisFrame.Add (button);
    }

    protected static void ClearHits ()
    {
    }

    protected virtual void OnButtonDown ()
    {
    }

    protected virtual void OnButtonUp ()
    {
    }

    protected virtual void Fire ()
    {
        // Plays the attached clip, if there is one, unless it is already playing.
        AudioSource audioSource = GetComponent<AudioSource> ();
        if (audioSource != null && audioSource.clip != null && !audioSource.isPlaying)
            audioSource.Play ();
    }
    
    // for ButtonInputManager
    public bool CheckInputDown (Vector2 screenPos)
    {
        if (!PressEnabled)
            return false;
        // downPos is recorded only while pressing is enabled, and before the hit test, so a
        // release is measured against the latest press anywhere on screen.
        downPos = screenPos;
        if (HitTest (screenPos)) {
            OnButtonDown ();
            return true;
        }
        return false;
    }

    // for ButtonInputManager
    public bool CheckInputUp (Vector2 screenPos)
    {
        // The released state is restored even when pressing is disabled, so press visuals are
        // reset on every finger up.
        OnButtonUp ();
        if (!PressEnabled)
            return false;
        // A release that drifts at least the threshold away from the press counts as a drag, not a
        // tap.
        bool tapped = (screenPos - downPos).magnitude < tapDistanceThreshold;
        if (tapped && HitTest (screenPos)) {
            HitThisFrame (this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The default never hits; subclasses decide.
    /// </summary>
    protected virtual bool HitTest (Vector2 screenPos)
    {
        return false;
    }

}
