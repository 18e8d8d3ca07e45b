/*
 * Collects every child ParticleSystem in Awake, then switches their emission on or off together or
 * sets their start rotation.
 */
using UnityEngine;

public class WaterEffectsCollector : MonoBehaviour
{
	ParticleSystem[] particles;
	
	bool _enabled = true;

	public bool emisssionEnabled {
		get {
			return _enabled;
		}
		set {
			// Emission is only touched when the value changes. Calling EnableEmission directly
			// skips this cached flag.
			if (_enabled != value) {
				_enabled = value;
				EnableEmission(value);
			}
		}
	}
	
	void Awake() {
		particles = GetComponentsInChildren<ParticleSystem>();
	}
	
	public void EnableEmission(bool enable) {
		foreach (var psys in particles) {
			psys.enableEmission = enable;
		}
	}
	
	public void SetRotation(float angle) {
		foreach (var psys in particles) {
			psys.startRotation = angle;
		}
	}
}
