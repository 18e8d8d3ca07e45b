using UnityEngine;

/// <summary>
/// Destroys a piece of debris some seconds after its wall broke, unless the wall is reset first.
/// </summary>
public class DestroyBrekable : MonoBehaviour {
	private float timeLeft;

	public void Initialize(float time) {
		timeLeft = time;
	}

	void Update() {
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Cancels the destruction of a piece, if it has one pending.
	/// </summary>
	public static void RemoveFrom(GameObject go) {
		DestroyBrekable d = go.GetComponent<DestroyBrekable>();
		if (d != null) {
			d.enabled = false;
			Destroy(d);
		}
	}
}
