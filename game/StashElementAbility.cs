/*
 * Adds an ability icon to a stash element by using the ability's enum value as an index into
 * abilityMaterial.
 */
using UnityEngine;

class StashElementAbility : StashElement {
	
	[SerializeField]
	private Material[] abilityMaterial;
	
	public void SetAbility(EAbility ability){
		int iconIndex = (int)ability;
		// Abilities past the end of the array log a warning and keep the current material.
		if(iconIndex >= abilityMaterial.Length) {
			Debug.LogWarning("Does not have icon for " + ability);
			return;
		}
	
		renderer.sharedMaterial = abilityMaterial[iconIndex];
	}
}
