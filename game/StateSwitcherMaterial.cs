/*
 * Swaps the MeshRenderer's shared material between a recorded on material and off material as
 * StateDisplay drives the 0..1 blend value, turning it into a hard switch at 0.5.
 */
using System;
using UnityEngine;

// This class switches between materials on the mesh renderer.
[Serializable, RequireComponent(typeof(MeshRenderer)), ExecuteInEditMode]
class StateSwitcherMaterial : ICustomStateSwitcher {
	[SerializeField]
	private MeshRenderer mr;
	[SerializeField]
	private Material onMat;
	[SerializeField]
	private Material offMat;

    private void Start() {
		this.mr = this.GetComponent<MeshRenderer>();
    }

	public override void SetEnablePercent(float percent) {
		if (mr == null) {
			mr = GetComponent<MeshRenderer>();
		}
		// Above 0.5 picks onMat; 0.5 and below picks offMat. A null recorded material leaves the
		// renderer as it is.
		if (percent > 0.5f) {
			// If you are active and not on active material.
			if (onMat != null && mr.sharedMaterial != onMat) {
				mr.sharedMaterial = onMat;
			}
		} else {
			if (offMat != null && mr.sharedMaterial != offMat) {
				mr.sharedMaterial = offMat;
			}
		}
	}

	public override void SaveState(bool isOn) {
		if (mr == null) {
			mr = GetComponent<MeshRenderer>();
		}
		// A renderer with no material records nothing, so the previously recorded material stays.
		if (this.mr.sharedMaterial != null) {
			if (isOn) {
				onMat = this.mr.sharedMaterial;
			} else {
				offMat = this.mr.sharedMaterial;
			}
		}
	}

	public override bool StatesAreIdentical() {
		return (onMat == offMat);
	}
}
