/*
 * Makes a two-state switch out of collider contact. OnTriggerEnter and OnEvent first pass the
 * once-only, ball-only and cooldown checks, then call Press. Press changes isPressed, plays a
 * sound, retargets the display animations and queues a message for each receiver in a
 * SwitchMessageList. OnTriggerStay keeps the cooldown topped up while the ball stays inside.
 * Update counts the cooldown down, releases resetting Many switches, and advances both the message
 * queue and the display blends. ResetMe, Save and Load restore the switch state for the
 * ResetableObject base.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

[AddComponentMenu("Gameplay/Switcher")]
public partial class Switcher : ResetableObject {
    private class Receiver {
        public GameObject target;
        public float delay;
        public FlybyPointScript interest;
        public Receiver(GameObject target, float delay, FlybyPointScript interest) {
            this.target = target;
            this.delay = delay;
            this.interest = interest;
        }
    }

    public enum Type {
        Once = 0,
        Many = 1,
    }

    public bool                 LOG             = false;

    public List<GameObject>       receivers       = new List<GameObject>();
    public List<float>            sequenceDelay   = new List<float>();
    public List<FlybyPointScript> interestPoints  = new List<FlybyPointScript>();

    public bool                 resetsAfterCooldown         = true;
    public float                cooldownTime                = 1f;
    float                       cooldown                    = 0f;
    public bool                 isTriggeredByBallOnly       = true;
    public bool                 sendMessageOnPress          = true;
    public bool                 sendMessageOnDepress        = true;

    int                         numTimesTriggered           = 0;
    public Type                 canBeTriggered              = Type.Once;

    /// <summary>
    /// True while contact can still change the switch: a Once switch with no state change yet, or
    /// any Many switch.
    /// </summary>
    public bool WillInteract {
        get {
            return (canBeTriggered == Type.Once && numTimesTriggered == 0) || (canBeTriggered == Switcher.Type.Many);
        }
    }

    public bool                 isSendingInverts            = false;
    public bool                 isPressed                   = false;
    public FlybyPointScript     interestPoint;

    /// <summary>
    /// Inspector value of isPressed captured in Awake; ResetMe returns the switch to it.
    /// </summary>
    bool                        isPressedAtStart;

    public List<SwitcherDisplayer> displays = new List<SwitcherDisplayer>();

    [SerializeField] protected List<StateDisplayer.StateDisplay> displaysNew = new List<StateDisplayer.StateDisplay>();

    public float switchSpeed = 3f;

    [SerializeField]
    public bool isRealTime = true;

    SwitchMessageList delayedMessages = new SwitchMessageList();

    protected override void Awake() {
        base.Awake();
        isPressedAtStart = isPressed;
    }

    /// <summary>
    /// Clears cooldown and trigger count and returns the displays to the starting state without
    /// sound or messages. It also drops queued messages and stops running coroutines, including
    /// interest point timers.
    /// </summary>
    protected override void ResetMe() {
        cooldown = 0f;
        numTimesTriggered = 0;
        SetState(isPressedAtStart);
        cooldown = 0f;
        numTimesTriggered = 0;
        delayedMessages.Reset();
        StopAllCoroutines();

    }

    /// <summary>
    /// Load must read in this same order: cooldown, trigger count, pressed state, then the message
    /// queue.
    /// </summary>
    protected override void Save(ResetableObjectState s) {
        base.Save(s);
        s.SaveFloat(cooldown);
        s.SaveInt(numTimesTriggered);
        s.SaveBool(isPressed);
        delayedMessages.Save(s);
    }

    protected override void Load(ResetableObjectState s) {
        base.Load(s);
        cooldown = s.LoadFloat();
        numTimesTriggered = s.LoadInt();
        SetState(s.LoadBool());
        delayedMessages.Load(s);
    }

    public AudioClip soundPress;
    public AudioClip soundRelease;
    AudioSource audio;

    /// <summary>
    /// Press plays its clips through this AudioSource. SetState then aims the displays at the
    /// inspector state, and Update animates them there.
    /// </summary>
    void Start() {
        audio = gameObject.GetOrAddComponent<AudioSource>();
        audio.loop = false;
        audio.playOnAwake = false;
        SetState(isPressed);
    }

    /// <summary>
    /// Editor helpers. Each one fills displaysNew from the direct children when the list is empty,
    /// then passes false or true to every entry through InitState or SetStateInstant.
    /// </summary>
    [ContextMenu("Set Off state")]
    void SetOffStates() {
        if(displaysNew.Count == 0) FillDisplays();
        foreach(var d in displaysNew) d.InitState(false);
    }

    [ContextMenu("Apply Off state")]
    void ApplyOffStates() {
        if(displaysNew.Count == 0) FillDisplays();
        foreach(var d in displaysNew) d.SetStateInstant(false);
    }

    [ContextMenu("Save On state")]
    void SetOnStates() {
        if(displaysNew.Count == 0) FillDisplays();
        foreach(var d in displaysNew) d.InitState(true);
    }

    [ContextMenu("Apply On state")]
    void ApplyOnStates() {
        if(displaysNew.Count == 0) FillDisplays();
        foreach(var d in displaysNew) d.SetStateInstant(true);
    }

    /// <summary>
    /// Builds one StateDisplay per direct child and clears the legacy displays list, so afterwards
    /// only displaysNew is driven.
    /// </summary>
    void FillDisplays() {
        int n = transform.childCount;
        displays.Clear();
        displaysNew.Clear();
        for(int i = 0; i < n; i++) displaysNew.Add(new StateDisplayer.StateDisplay(transform.GetChild(i)));
    }

    void AppendAndLog(StringBuilder sb, string text) {
        sb.Append(text);
        if(LOG) Debug.Log(sb.ToString(), gameObject);
    }

    /// <summary>
    /// Entry point for external triggers. It rejects a used Once switch, a running cooldown and
    /// non-ball colliders when ball-only. Unlike OnTriggerEnter it starts no cooldown, and any
    /// action other than Invert, Off or On does nothing.
    /// </summary>
    public void OnEvent(SwitchAction action, Collider other) {
        StringBuilder sb = new StringBuilder("OnEvent(" + action + ", " + other.gameObject.Hierarchy() + ")\n");
        if(canBeTriggered == Type.Once && numTimesTriggered > 0) {
            AppendAndLog(sb, "alreadyTriggered " + numTimesTriggered + " times");
            return;
        }
        if(cooldown > 0f) {
            AppendAndLog(sb, "cooldown = " + cooldown);
            return;
        }
        if(!LayerManager.IsBall(other.gameObject) && isTriggeredByBallOnly) {
            AppendAndLog(sb, "not a ball");
            return;
        }

        switch(action) {
            case SwitchAction.Invert:
                AppendAndLog(sb, "Invert " + isPressed + " to " + !isPressed);
                Press(!isPressed);
                break;
            case SwitchAction.Off:
                AppendAndLog(sb, "Off, was " + isPressed);
                Press(false);
                break;
            case SwitchAction.On:
                AppendAndLog(sb, "On, was " + isPressed);
                Press(true);
                break;
        }
    }

    /// <summary>
    /// Runs on each physics step while a qualifying collider stays inside, so the cooldown only
    /// runs down after it leaves. For example, with cooldownTime 1 and a ball resting for 3
    /// seconds, the reset comes about 1 second after the ball exits.
    /// </summary>
    internal void OnStay(GameObject other) {
        if(isTriggeredByBallOnly && !LayerManager.IsBall(other)) return;
        cooldown = cooldownTime;
    }

    /// <summary>
    /// Does nothing when the state already matches, so repeats add no count, sound or messages. Any
    /// real change, a release included, increments numTimesTriggered, which is what locks a Once
    /// switch.
    /// </summary>
    private void Press(bool pressed) {
        if(pressed != isPressed) {
            ++numTimesTriggered;
            audio.PlayOneShot(pressed ? soundPress : soundRelease, AudioListener.volume);
            SetState(pressed);
            // Messages and the switch's own interest point fire only in the directions enabled by
            // sendMessageOnPress and sendMessageOnDepress.
            if(pressed && sendMessageOnPress || !pressed && sendMessageOnDepress ) {
                FireAction(pressed);
                if(interestPoint != null) {
                    StartCoroutine(SetInterestPointForTime(interestPoint.transform, interestPoint.pause));
                }
            }
        }
    }

    /// <summary>
    /// Waits the pause in real seconds, so time scale does not stretch it, before removing the
    /// point again.
    /// </summary>
    IEnumerator<object> SetInterestPointForTime(Transform point, float pause) {
        GameScript.Instance.AddInterestPoint(point.transform, 0f);
        yield return StartCoroutine(WaitFor.RealSeconds(pause));
        GameScript.Instance.RemoveInterestPoint(point);
    }

    /// <summary>
    /// Only sets targets on both display lists; the visible movement happens gradually in Update.
    /// </summary>
    private void SetState(bool pressed) {
        foreach(var d in displays) {
            d.Set(pressed);
        }
        foreach(var d in displaysNew) {
            d.Set(pressed);
        }

        isPressed = pressed;
    }

    /// <summary>
    /// Receiver i uses sequenceDelay[i] and interestPoints[i] when those lists are long enough,
    /// otherwise no delay and no interest point. With three receivers and sequenceDelay {0.5}, the
    /// delays are 0.5, 0 and 0. Interest points start at once, not after the delay.
    /// </summary>
    private void FireAction(bool enable) {
        int n = receivers.Count;
        for(int i = 0; i < n; i++) {
            float sequenceDelayTime = 0f;
            if(i < sequenceDelay.Count) sequenceDelayTime = sequenceDelay[i];

            FlybyPointScript interest = null;
            if(i < interestPoints.Count) interest = interestPoints[i];

            delayedMessages.Add(sequenceDelayTime, isRealTime, Message(enable, isSendingInverts), receivers[i]);
            if(interest != null) StartCoroutine(SetInterestPointForTime(interest.transform, interest.pause));
        }
    }

    private EActivationMessage Message(bool enable, bool inverts) {
        if(isSendingInverts) return EActivationMessage.Invert;
        if(enable) return EActivationMessage.Enable;
        return EActivationMessage.Disable;
    }

    /// <summary>
    /// These public actions call Press directly and skip the once, cooldown and ball checks.
    /// </summary>
    public void Enable() {
        Press(true);
    }
    public void Disable() {
        Press(false);
    }
    public void Invert() {
        Press(!isPressed);
    }

    /// <summary>
    /// Checks run in the order once-used, ball-only, then cooldown. A resetting switch always
    /// presses on and relies on Update to release it; otherwise each entry toggles. The cooldown
    /// restarts even when Press changed nothing.
    /// </summary>
    private void OnTriggerEnter(Collider collider) {

        StringBuilder sb = new StringBuilder("OnTriggerEnter(" + collider.gameObject.Hierarchy() + ")\n");
        if(canBeTriggered == Type.Once && numTimesTriggered > 0) {
            AppendAndLog(sb, "alreadyTriggered");
            return;
        }
        if(isTriggeredByBallOnly && !LayerManager.IsBall(collider.gameObject)) {
            AppendAndLog(sb, "not a ball");
            return;
        }
        if(cooldown > 0f) {
            AppendAndLog(sb, "cooldown = " + cooldown);
            return;
        }
        if(resetsAfterCooldown) {
            AppendAndLog(sb, "resets, press true, was " + isPressed);
            Press(true);
        } else {
            AppendAndLog(sb, "resets, press invert, was " + isPressed);
            Press(!isPressed);
        }
        cooldown = cooldownTime;
    }

    private void OnTriggerStay(Collider other) {
        OnStay(other.gameObject);
    }

    private void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "TriggeredEvent.psd");
        Gizmos.color = Color.cyan;
        foreach(var r in receivers) {
            if(r != null) {
                Gizmos.DrawLine(transform.position, r.transform.position);
                Gizmos.DrawIcon(r.transform.position, "TriggeredAction.psd");
            }
        }
    }

    /// <summary>
    /// Displays animate in real time scaled by switchSpeed, while the cooldown counts down in
    /// scaled Time.deltaTime.
    /// </summary>
    void Update() {
        float deltaRealTime = TimeManager.Instance.DeltaRealTime;
        delayedMessages.Update(Time.deltaTime, TimeManager.Instance.DeltaRealTime);

        foreach(var d in displays) d.Update(deltaRealTime * switchSpeed);
        foreach(var d in displaysNew) d.Update(deltaRealTime * switchSpeed);

        if(cooldown > 0f) {
            cooldown -= Time.deltaTime;
            if(cooldown < 0f) cooldown = 0f;
            // Only Many switches release automatically; a Once switch stays pressed after its
            // single change.
            if(cooldown <= 0f && resetsAfterCooldown && canBeTriggered == Type.Many) {
                Press(false);
            }
        }
    }

    void Message(GameObject gameObject, FlybyPointScript interest, string message) {
        if(gameObject != null) gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        if(interest != null) StartCoroutine(SetInterestPointForTime(interest.transform, interest.pause));
    }
}
