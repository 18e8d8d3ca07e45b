using System;
using UnityEngine;

// This class switches between two animations
[Serializable, RequireComponent(typeof(Animation)), ExecuteInEditMode]
class StateSwitcherAnimation : ICustomStateSwitcher {
	[SerializeField]
	private Animation a;
	[SerializeField]
	private bool onState;
	[SerializeField]
	private bool offState;
	[SerializeField]
	private string onAnimationName;
	[SerializeField]
	private string offAnimationName;

    private void Start() {
		this.a = base.animation;
    }

	public override void SetEnablePercent(float percent) {
		if (a == null) {
			a = base.animation;
		}
		if (a == null) {
			return;
		}
		// Below 0.5 with a clip playing, either cross-fades to the stored off clip or stops.
		if (a.isPlaying && percent < 0.5f) {
			// If we are playing animation and need to switch to inactive animation.
			if (offState) {
				if (!string.IsNullOrEmpty(offAnimationName)) {
					a.CrossFade(offAnimationName);
				} 
			} else {
				a.Stop();
			}
		}
		// Above 0.5 with nothing playing, either cross-fades or stops, mirroring the branch above.
		if (!a.isPlaying && percent > 0.5f) {
			// If we are not playing animation and need to switch to active animation.
			if (onState) {
				if (!string.IsNullOrEmpty(onAnimationName)) {
					a.CrossFade(onAnimationName);
				}
			} else {
				a.Stop();
			}
		}
	}

	public override void SaveState(bool isOn) {
		if (a == null) {
			a = base.animation;
		}
		if (a == null) {
			return;
		}
		// Captures the current default clip and its autoplay flag as the on or off look.
		if (isOn) {
			this.onState = a.playAutomatically;
			onAnimationName = a.clip.name;
		} else {
			this.offState = a.playAutomatically;
			offAnimationName = a.clip.name;
		}
	}

	public override bool StatesAreIdentical() {
		return (onState == offState && onAnimationName == offAnimationName);
	}
}
