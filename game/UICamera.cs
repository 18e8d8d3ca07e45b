/*
 * Scales the orthographic size by the screen's height-to-width ratio relative to 2/3. It also
 * replaces the scene ambient light with its own color, but only while this camera renders.
 */
using UnityEngine;

/// <summary>
/// Resizes camera view so that UI is always displayed well on
/// any screen.
/// </summary>
public class UICamera : MonoBehaviour{
    public bool aspectCorrection = true;
    public Color ambience = Color.white;
    private Color storedAmbience;

    private float currOrthographicSize;
    private float baseOrthographicSize;
    private bool savedBaseSize;

    void Awake() {
        AdjustForPlatformAspect();
    }

    void OnPreRender() {
        AdjustForPlatformAspect();
        // Saves the scene ambient light so OnPostRender can restore it after this camera's render.
        storedAmbience = RenderSettings.ambientLight;
        RenderSettings.ambientLight = ambience;
    }

    void OnPostRender() {
        RenderSettings.ambientLight = storedAmbience;
    }

    public void AdjustForPlatformAspect() {
        // The base size is captured once, so repeated calls scale from the original size and not
        // from an already corrected one.
        if (!savedBaseSize) {
            baseOrthographicSize = camera.orthographicSize;
            savedBaseSize = true;
        }

        if (!aspectCorrection) { return; }

        float platformAspect = 2f / 3f;
        float aspectMultiplier = 0;

        // A zero height leaves the multiplier at 0, and the size stays unchanged.
        if (Screen.height > 0) {
            aspectMultiplier = (float)Screen.height / (float)Screen.width;

        }

        if (aspectMultiplier != 0) {
            float newOrthographicSize =
                baseOrthographicSize * (aspectMultiplier / platformAspect);

            if (newOrthographicSize != currOrthographicSize) {
                camera.orthographicSize = newOrthographicSize;
            }

            currOrthographicSize = newOrthographicSize;
        }
    }
}
