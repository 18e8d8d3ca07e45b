/*
 * Acts as a periodic switch. While enabled, each interval of scaled time flips state and queues an
 * Enable, Disable or Invert message for every receiver, each with that receiver's sequence delay.
 * A finite timer stops after timesToActivate firings. Enable, Disable and Invert only start or
 * stop the countdown. ResetMe, Save and Load restore it through ResetableObject.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Gameplay/Timer")]
public partial class Timer : ResetableObject {
    public List<GameObject> receivers = new List<GameObject>();
    public List<float> sequenceDelay = new List<float>();
    public bool isEnabled = true;
    bool isEnabledAtStart = true;
    public bool sendsInverts = true;
    public float interval = 1f;
    public int timesToActivate = 1;
    public bool state = false;

	public bool isFinite = false;
    int timesToActivateAtStart = 1;

    bool stateAtStart;
    float deltaTimeLeft;

    public bool isRealTime = true;

    SwitchMessageList delayedMessages = new SwitchMessageList();

    protected override void Awake() {
        base.Awake();
        stateAtStart = state;
        isEnabledAtStart = isEnabled;
        deltaTimeLeft = interval;
        timesToActivateAtStart = timesToActivate;
    }

    protected override void ResetMe() {
        state = stateAtStart;
        isEnabled = isEnabledAtStart;
        deltaTimeLeft = interval;
        timesToActivate = timesToActivateAtStart;
        StopAllCoroutines();
        delayedMessages.Reset();
    }

    /// <summary>
    /// Load reads in this same order.
    /// </summary>
    protected override void Save(ResetableObjectState s) {
        base.Save(s);
        s.SaveBool(isEnabled);
        s.SaveFloat(deltaTimeLeft);
        s.SaveBool(state);
        s.SaveInt(timesToActivate);
        delayedMessages.Save(s);
    }

    protected override void Load(ResetableObjectState s) {
        base.Load(s);
        isEnabled = s.LoadBool();
        deltaTimeLeft = s.LoadFloat();
        state = s.LoadBool();
        timesToActivate = s.LoadInt();
        delayedMessages.Load(s);
    }

	public void Update () {
        delayedMessages.Update(Time.deltaTime, TimeManager.Instance.DeltaRealTime);

        // Queued messages still arrive while the timer is disabled. The countdown restarts from a
        // full interval, so re-enabling waits a whole interval.
        if(!isEnabled) {
            deltaTimeLeft = interval;
            return;
        }

		if(isFinite && timesToActivate < 1) return;

        deltaTimeLeft -= Time.deltaTime;
        if(deltaTimeLeft > 0f) return;

        // Adding rather than resetting keeps the leftover time. With interval 1, a frame that
        // leaves -0.2 gives 0.8 until the next firing. At most one firing happens per frame.
        deltaTimeLeft += interval;

        state = !state;

        // The count also drops for infinite timers but only stops a finite one.
        if(timesToActivate > 0) --timesToActivate;

        int n = receivers.Count;
        while(sequenceDelay.Count < n) sequenceDelay.Add(0f);

        for(int i = 0; i < n; i++) {
            var delay = sequenceDelay[i];

            delayedMessages.Add(delay, isRealTime, message(), receivers[i]);
        }
	}

    public void Enable() {
        isEnabled = true;
    }

    public void Disable() {
        isEnabled = false;
    }

    public void Invert() {
        isEnabled = !isEnabled;
    }

    /// <summary>
    /// sendsInverts overrides state.
    /// </summary>
    EActivationMessage message() {
        if(sendsInverts) return EActivationMessage.Invert;
        if(state) return EActivationMessage.Enable;
        return EActivationMessage.Disable;
    }

    private void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "timer.png");

        Gizmos.color = Color.cyan;
        foreach(var r in receivers) {
            if(r != null) {
                Gizmos.DrawLine(transform.position, r.transform.position);
                Gizmos.DrawIcon(r.transform.position, "TriggeredAction.psd");
            }
        }
    }
}
