/*
 * Gives every transform in this object's hierarchy, including its own, a slowly growing scale.
 * Each frame every child eases toward its target scale and sometimes adds a random amount to that
 * target. Now and then all targets snap back to the scales captured in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

class ScaleExtender : MonoBehaviour
{
	List<TransformScaler> children;

	void Awake() {
		children = new List<TransformScaler>();
		Transform[] tms = GetComponentsInChildren<Transform>();
		foreach (var tm in tms) {
			children.Add(new TransformScaler(tm));
		}
	}

	void Update() {
		foreach (var tm in children) {
			tm.Update(Time.deltaTime);
		}

		// Random.Range with ints excludes the upper bound, so only 991 to 999 pass, which is about
		// 0.9% per frame.
		if (Random.Range(0, 1000) > 990) {
			foreach (var tm in children) {
				tm.Reset();
			}
		}
	}

	class TransformScaler
	{
		public TransformScaler(Transform t) {
			transform = t;
			startScale = t.localScale;
			targetScale = t.localScale;
		}

		public void Update(float dt) {
			// The velocity is kept in scaleVel between calls, so growth eases in over about
			// smoothTime seconds instead of jumping.
			transform.localScale = Vector3.SmoothDamp(transform.localScale, targetScale, ref scaleVel, smoothTime);
			
			if (Random.Range(0, 1000) > 990) {
				IncreaseScale();
			}
		}

		public void IncreaseScale() {
			float min = 0.001f;
			float max = 0.3f;
			// Each axis grows on its own, so the scale drifts away from its starting proportions
			// until the next Reset.
			targetScale += new Vector3(Random.Range(min, max),
			                           Random.Range(min, max),
			                           Random.Range(min, max));
		}

		public void Reset() {
			targetScale = startScale;
		}

		Transform transform;
		Vector3 startScale;
		Vector3 targetScale;
		Vector3 scaleVel;
		float smoothTime = 0.5f;
	}
}
