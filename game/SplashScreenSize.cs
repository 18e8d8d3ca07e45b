/*
 * Each frame, shifts the local position by centerOffset times the amount the screen aspect exceeds
 * originalAspect. At 16:9 that is 0.444.
 */
using UnityEngine;

[ExecuteInEditMode]
class SplashScreenSize : MonoBehaviour
{
	[SerializeField]
	float originalAspect = 4.0f / 3.0f;
	[SerializeField]
	Vector3 centerOffset = Vector3.zero;

	void Awake() {
		Set();
	}

	void Set() {
		float curAspect = (float)Screen.width / Screen.height;
		float aspectDiff = curAspect - originalAspect;
		transform.localPosition = centerOffset * aspectDiff;
	}

	void Update() {
		Set();
	}
}
