/*
 * Forwards this object's trigger enter, stay and exit events to a Switcher. Enter and exit pass
 * their configured SwitchAction, stay passes the other object. Nothing is sent while receiver is
 * unset.
 */
using UnityEngine;

/// <summary>
/// Send collider enter to specified switcher
/// </summary>
[AddComponentMenu("Gameplay/Switcher Events Sender")]
class SwitcherEventsSender : MonoBehaviour {
	public Switcher receiver;
	
	/// <summary>
	/// With no initializer, this holds the enum's default value.
	/// </summary>
	public SwitchAction leaveAction;
	public SwitchAction enterAction = SwitchAction.Invert;
	
	void OnTriggerEnter(Collider other) {
		if (receiver == null)
			return;
		receiver.OnEvent(enterAction, other);
	}

	void OnTriggerStay(Collider other) {
		if (receiver == null)
			return;
		receiver.OnStay(other.gameObject);
	}

	void OnTriggerExit(Collider other) {
		if (receiver == null)
			return;
		receiver.OnEvent(leaveAction, other);
	}
}
