/*
 * Keeps an open flag driven by OnAction messages. Start broadcasts an instant action matching
 * startOpen, which also reaches this component's own OnAction.
 */
using UnityEngine;

public class TrapDoor : MonoBehaviour {

    public bool startOpen = false;

    bool opened;
    float timer;

    void Start() {
        opened = startOpen;
        ActionType action = opened ? ActionType.InstantOn : ActionType.InstantOff;
        gameObject.BroadcastMessage("OnAction", action, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Instant actions change the state silently. State0, State1, Toggle and any other action play
    /// the audio, and unknown actions toggle.
    /// </summary>
    void OnAction(ActionType a) {
        switch(a) {
            case ActionType.State0:
                opened = false;
                audio.Play();
                break;
            case ActionType.InstantOff:
                opened = false;
                break;
            case ActionType.State1:
                audio.Play();
                opened = true;
                break;
            case ActionType.InstantOn:
                opened = true;
                break;
            case ActionType.Toggle:
                audio.Play();
                opened = !opened;
                break;
            default:
                audio.Play();
                opened = !opened;
                break;
        }

    }
}
