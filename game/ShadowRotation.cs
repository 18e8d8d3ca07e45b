/*
 * Turns this object to follow the scene's shadow light. It picks the first light that casts
 * shadows, or else the brightest light, and copies that light's local rotation into its own world
 * rotation each LateUpdate.
 */
using System.Linq;
using UnityEngine;

class ShadowRotation : MonoBehaviour
{
	Light shadowLight;

	public void Awake() {
		Light[] ls = FindObjectsOfType<Light>();
		
		// look for shadow light
		shadowLight = ls.FirstOrDefault(x => x.shadows != LightShadows.None);
		
		if (!shadowLight) {
			shadowLight = ls.OrderByDescending(x => x.intensity).FirstOrDefault();
			if (shadowLight)
				Debug.Log("Light intensity " + shadowLight.intensity);
		}

		// default shadow orientation
		if (!shadowLight) {
			// With no light at all, the first child is reset and nothing follows. This needs at
			// least one child.
			transform.GetChild(0).localRotation = Quaternion.Euler(Vector3.zero);
			Debug.LogWarning("Can't find light with shadow - so egg shadow will be default");
			return;
		}

		transform.rotation = shadowLight.transform.localRotation;
	}

	void LateUpdate() {
		// The light's localRotation is assigned as a world rotation, which only matches when the
		// light has no rotated parent.
		if (shadowLight && transform.rotation != shadowLight.transform.localRotation)
			transform.rotation = shadowLight.transform.localRotation;
	}
}
