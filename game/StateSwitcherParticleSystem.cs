/*
 * Records a ParticleSystem's emission rate and emission flag for the on and off states, and blends
 * between them as StateDisplay reports its 0..1 value.
 */
using System;
using UnityEngine;


// This class disables particle system and sets its maximum particle rate.
[Serializable, RequireComponent(typeof(ParticleSystem)), ExecuteInEditMode]
class StateSwitcherParticleSystem : ICustomStateSwitcher {
	[SerializeField]
	private ParticleSystem ps;
	[SerializeField]
	private bool onState;
	[SerializeField]
	private bool offState;
	[SerializeField]
	private float onEmission;
	[SerializeField]
	private float offEmission;

    private void Start() {
		this.ps = base.particleSystem;
    }

	public override void SetEnablePercent(float percent) {
		if (ps == null) {
			ps = base.particleSystem;
		}
		if (ps == null) {
			return;
		}
		// A linear blend: onEmission 10, offEmission 0 and percent 0.3 give 0.3*10 + 0.7*0 = 3.
		ps.emissionRate = percent * onEmission + (1 - percent) * offEmission;
		// The flag switches hard: above 0.5 uses onState, and 0.5 or below uses offState.
		ps.enableEmission = (percent > 0.5f) ? onState : offState;
	}

	public override void SaveState(bool isOn) {
		if (ps == null) {
			ps = base.particleSystem;
		}
		if (ps == null) {
			return;
		}
		if (isOn) {
			onEmission = ps.emissionRate;
			onState = ps.enableEmission;
		} else {
			offEmission = ps.emissionRate;
			offState = ps.enableEmission;
		}
	}

	public override bool StatesAreIdentical() {
		return (onState == offState && onEmission == offEmission);
	}
}
