/*
 * Pressure-plate trigger: when the ball enters, it swaps the on and off plate visuals and
 * broadcasts OnAction to each receiver, either at once or after that receiver's delay. A
 * two-second cooldown blocks repeated firing, and a Once trigger fires a single time and stays
 * down. Receiver delays count down with TimeManager's DeltaRealTime, while the cooldown counts
 * down with Time.deltaTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Trigger : MonoBehaviour
{
    public Transform plateOn;

    public Transform plateOff;

    /// <summary>
    /// True when the pressed plate is active. The setter shows exactly one of the two plates and
    /// skips either one if it is unassigned.
    /// </summary>
    private bool Down
    {
        get { return plateOff.gameObject.activeInHierarchy; }
        set
        {
            if (plateOn != null)
            {
                plateOn.gameObject.SetActive(!value);
            }

            if (plateOff != null)
            {
                plateOff.gameObject.SetActive(value);
            }
        }
    }

    public enum Type
    {
        Once,
        Many
    }

    public bool doTrigger = false;

    public Type canBeTriggered;

    public ActionType actionType;

    public List<GameObject> receivers = new List<GameObject>();

    /// <summary>
    /// Delay in seconds for the receiver at the same index; receivers beyond the end of this list
    /// get no delay.
    /// </summary>
    public List<float> sequenceDelay = new List<float>();

    private List<Receiver> receiverList = new List<Receiver>();

    /// <summary>
    /// Seconds left before another ball entry can fire the receivers; set to 2 on each firing.
    /// </summary>
    private float cooldown;

    private int numTimesTriggered;

    private class Receiver
    {
        public GameObject gameObject;

        public float delay;

        public float delayTimer;

        public ActionType actionType;
    }

    private void Start()
    {
        var index = 0;
        foreach (var go in receivers)
        {
            var receiver = new Receiver();
            receiver.gameObject = go;

            // Example: receivers A, B and C with delays [0.5] give A a 0.5 s delay and B and C no
            // delay.
            receiver.delay = index < sequenceDelay.Count ? sequenceDelay[index] : 0.0f;
            receiverList.Add(receiver);
            index++;
        }

        Down = false;
    }

    private void FireAction(ActionType action)
    {
        foreach (var delayReceiver in receiverList)
        {
            // Restarting every timer means that firing again while delays are pending replaces the
            // earlier pending broadcasts.
            delayReceiver.delayTimer = delayReceiver.delay;
            delayReceiver.actionType = action;

            // A zero or negative delay broadcasts immediately, and its timer is not positive, so
            // Update never sends it again.
            if (delayReceiver.delay <= 0.0f)
            {
                // BroadcastMessage reaches OnAction on the receiver and all its children;
                // DontRequireReceiver avoids an error when none of them has it.
                delayReceiver.gameObject.BroadcastMessage("OnAction", delayReceiver.actionType,
                    SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (canBeTriggered == Type.Once && numTimesTriggered > 0)
        {
            return;
        }

        if (LayerManager.IsBall(collider.gameObject))
        {
            Down = true;
            // The plate goes down on every entry, but the receivers fire only after the cooldown
            // has run out.
            if (cooldown <= 0.0f)
            {
                FireAction(ActionType.Default);
                ++numTimesTriggered;
                cooldown = 2.0f;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // A Once plate stays pressed after the ball leaves.
        if (canBeTriggered == Type.Many)
        {
            Down = false;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(this.transform.position, "TriggeredEvent.psd");

        Gizmos.color = Color.cyan;
        foreach (var obj in receivers)
        {
            if (obj == null)
            {
                continue;
            }

            Gizmos.DrawLine(this.transform.position, obj.transform.position);
            Gizmos.DrawIcon(obj.transform.position, "TriggeredAction.psd");
        }
    }

    private void Update()
    {
        foreach (var delayReceiver in receiverList)
        {
            // A timer that crosses zero sends its broadcast once, then stays non-positive until
            // FireAction resets it.
            if (delayReceiver.delayTimer > 0.0f)
            {
                delayReceiver.delayTimer -= TimeManager.Instance.DeltaRealTime;
                if (delayReceiver.delayTimer <= 0.0f)
                {
                    delayReceiver.gameObject.BroadcastMessage("OnAction", delayReceiver.actionType,
                        SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        if (cooldown > 0.0f)
        {
            cooldown -= Time.deltaTime;
        }
    }
}
