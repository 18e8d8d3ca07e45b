/*
 * Records whether the Rigidbody is kinematic in the on and off states, and applies the matching
 * flag as StateDisplay's blend value crosses 0.5.
 */
using System;
using UnityEngine;

// This class switches between on and off rigidbodies.
[Serializable, RequireComponent(typeof(Rigidbody)), ExecuteInEditMode]
class StateSwitcherRigidbody : ICustomStateSwitcher {
	[SerializeField]
	private Rigidbody rb;
	[SerializeField]
	private bool onKinematic;
	[SerializeField]
	private bool offKinematic;

    private void Start() {
		this.rb = base.GetComponent<Rigidbody>();
    }

	public override void SetEnablePercent(float percent) {
		if (rb == null) {
			rb = base.GetComponent<Rigidbody>();
		}
		// Above 0.5 applies onKinematic and otherwise offKinematic; the flag is written only when
		// it differs.
		if (percent > 0.5f) {
			if (rb.isKinematic != onKinematic) {
				rb.isKinematic = onKinematic;
			}
		} else {
			if (rb.isKinematic != offKinematic) {
				rb.isKinematic = offKinematic;
			}
		}
	}

	public override void SaveState(bool isOn) {
		if (rb == null) {
			rb = base.GetComponent<Rigidbody>();
		}
		if (isOn) {
			onKinematic = rb.isKinematic;
		} else {
			offKinematic = rb.isKinematic;
		}
	}

	public override bool StatesAreIdentical() {
		return (onKinematic == offKinematic);
	}
}
