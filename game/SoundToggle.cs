/*
 * Toggles sound between off and full volume, reports the new value to analytics under hashed level
 * and hierarchy identifiers, and updates the icon to match.
 */
using System.Collections.Generic;

using Statistics;

using UnityEngine;

public class SoundToggle : MonoBehaviour {
    public Texture disable;
    public Texture enable;
    public MeshRenderer iconRenderer;

    void Start() {
        UpdateTexture();
    }

    public void ToggleSound() {
        // Any nonzero volume counts as on, so a volume of 0.5 is toggled to 0.
        float sound = AudioManager.Instance.SoundVolume == 0f ? 1 : 0;
        AudioManager.Instance.SoundVolume = sound;

        var levelName = Application.loadedLevelName.GetHashCode();
        var path = gameObject.Hierarchy().GetHashCode();

        var data = new Dictionary<string, string>();
        data.Add(typeof(SoundToggle).Name, sound.ToString());
        Analytics.Action(levelName, path, data);

        UpdateTexture();
    }

    void UpdateTexture(){
        if (!iconRenderer) {
            return;
        }
        
        if (AudioManager.Instance.SoundVolume == 0f){
            // Passing the texture as a bool hides the icon when no texture is assigned for this
            // state.
            iconRenderer.gameObject.SetActive(disable);
            if (disable) {
                iconRenderer.material.mainTexture = disable;
            }
        }else{
            iconRenderer.gameObject.SetActive(enable);
            if (enable)
            {
                iconRenderer.material.mainTexture = enable;
            }
        }
    }
}
