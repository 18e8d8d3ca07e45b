/*
 * Slider bound to sound volume: it starts from the stored volume and writes graduation divided by
 * Graduation back on each change.
 */
using UnityEngine;

public class SoundSlider : Slider
{

	public override void Initialize()
	{
		float volume = Persistence.SoundVolume;

		float Graduationstep = 1.0f / Graduation;

		// Truncates: with volume 0.6 and 4 steps, the step is 0.25, so the slider starts at
		// graduation 2.
		currentGraduation = (int)(volume / Graduationstep);
		SetSliderOnGraduation(currentGraduation);

	}

	protected override void OnChange()
	{
		
		float value = currentGraduation / (float)Graduation;
		AudioManager.Instance.SoundVolume = value;
		base.OnChange();
	}
}
