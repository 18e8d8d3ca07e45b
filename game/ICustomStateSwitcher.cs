using UnityEngine;

/// <summary>
/// One part of a StateDisplayer's look besides the transform (material, particles, animation,
/// rigidbody, water stream): it stores its off and on looks and shows the blend between them.
/// </summary>
public abstract class ICustomStateSwitcher : MonoBehaviour {
	/// <summary>
	/// Shows the look for a blend of 0 (off) to 1 (on).
	/// </summary>
	public abstract void SetEnablePercent(float percent);

	/// <summary>
	/// Stores the current look as the on or the off one.
	/// </summary>
	public abstract void SaveState(bool isOn);

	/// <summary>
	/// True when the on and off looks are the same, so the part changes nothing.
	/// </summary>
	public abstract bool StatesAreIdentical();
}
