/*
 * Animates a number in a TextMesh from startValue to finalValue over transitionTime, after an
 * optional pause. Set fills in the values and shows the start, Run starts the count, and Update
 * moves CurrentValue on, redrawing the text every sampleDeltaTime. At the end ToEnd shows the
 * final value and Finished is raised.
 */
using System;
using UnityEngine;
using System.Globalization;

[AddComponentMenu("GUI/Increasing Label")]
[RequireComponent(typeof(TextMesh))]
class IncreasingLabel : MonoBehaviour {
	
	public float startValue = 0f;
	public float finalValue = 0f;
	public float transitionTime = 0f;
	public float pause = 0f;
	
	public bool isRealTime = false;
	
	public bool isFormattedAsSeconds = false;
	
	public float totalValue = 0;
	public bool showTotalValue = false;
	
	public float sampleDeltaTime = 0.05f;
	
	public bool isFormattedAsInteger = true;

	public string delimiter = "/";
	public string valueFormatString = "{0}";

	public float CurrentValue { get; set; }
	
	public event Action Finished;

	private TextMesh textMesh;
	
	private DeltaCalculator realtime = new DeltaCalculator();
	
	private float sampleTimer = 0f;
	private float progress = 0f;
	
	/// <summary>
	/// Each read of SpaceFormatProvider builds a new invariant format with space group separators
	/// and no decimal digits.
	/// </summary>
	public System.IFormatProvider customFormatProvider = SpaceFormatProvider;
	
	void Awake()
	{
		textMesh = GetComponent<TextMesh>();
	}
	
	void Update()
	{
		realtime.Update(Time.realtimeSinceStartup);
	
		// The real-time delta is updated before this return so that lastDelta is current when a
		// new Run starts.
		if (progress == 1f) { // Optimization: earlier escape from Update
			return;
		}
		
		float deltaTime = Time.deltaTime;
		if (isRealTime) {
			deltaTime = realtime.lastDelta;
		}
		
		if (pause > 0) {
			
			// Leftover frame time after the pause goes to the transition, e.g. pause 0.02 with a
			// 0.05 frame leaves 0.03.
			if ( pause > deltaTime ) {
				pause -= deltaTime;
				return;
			} else {
				deltaTime -= pause;
				pause = 0;
			}
		}
		
		// A transition under 0.01 seconds finishes on the first frame instead of dividing by a
		// tiny time.
		if (transitionTime < 0.01f) {
			progress = 1.0f;
		} else {
			progress += deltaTime / transitionTime;
		}
		if (progress > 1f) {
			progress = 1f;
		}
		
		// For example, start 0, final 200 and progress 0.25 give 50.
		CurrentValue = startValue + (finalValue - startValue) * progress;
		
		sampleTimer += deltaTime;
		if (sampleTimer > sampleDeltaTime) {
			
			// Subtracting the interval keeps the leftover time, and at most one sample is taken
			// per frame.
			sampleTimer -= sampleDeltaTime;
			Sample();
		}
		
		// ToEnd sets progress to 1, so the early return stops later frames and Finished fires once
		// per Run.
		if (progress >= 1f) {
			ToEnd();
		
			FireFinish();
		}
		
	}
	
	private void FireFinish()
	{
		if (Finished != null) {
			Finished();
		}
	}
	
	public void Sample()
	{
		if (textMesh != null) { 
			textMesh.text = LabelText(CurrentValue, totalValue);
		}
	}
			
	string LabelText(float currentValue, float totalValue)
	{
		string labelText = FormatValue(currentValue);
		if (showTotalValue) {
			labelText += delimiter + FormatValue(totalValue);
		}
		
		return labelText;
	}

	string FormatValue(float value)
	{
		string numberString = isFormattedAsSeconds ? FormatTime(value) : FormatI(value);
		
		// A null or empty format string returns the formatted number as it is.
		if (string.IsNullOrEmpty(valueFormatString)) {
			return numberString;
		}
		
		if(customFormatProvider == null){
			return string.Format(valueFormatString, numberString);
		}
		return string.Format(customFormatProvider, valueFormatString, numberString);
	}

	public static string FormatTime(float value)
	{
		// For example, 125 seconds gives "2:05".
		return string.Format("{0}:{1:00}", Mathf.FloorToInt(value / 60.0f), Mathf.FloorToInt(value % 60.0f));
	}

	string FormatI(float value)
	{
			
		if (isFormattedAsInteger) {
			// With the default provider, "N" uses zero decimal digits and space grouping:
			// 1234567.8 shows as "1 234 567" when floored, or is rounded to "1 234 568" when
			// integer formatting is off.
			return Mathf.FloorToInt(value).ToString("N", customFormatProvider);
		}
		return value.ToString("N", customFormatProvider);
	}
	
	public void Set(float start, float final)
	{
		startValue = start;
		CurrentValue = start;
		finalValue = final;
		
		Sample();
	}
	
	public void Run(float pause, float time)
	{
		this.pause = pause;
		this.transitionTime = time;
		
		progress = 0f;
		CurrentValue = startValue;
		Sample();
	}
	
	/// <summary>
	/// Turns on the "value/total" form, joined with delimiter.
	/// </summary>
	public void Set(float start, float final, float total)
	{
		totalValue = total;
		showTotalValue = true;
		
		Set(start, final);
	}
	
	public void ToEnd()
	{
		pause = 0f;
		transitionTime = 0f;
		progress = 1f;
		CurrentValue = finalValue;
	
		Sample();
	}
	
	public static IncreasingLabel CreateAt(TextMesh mesh)
	{
		// A null mesh gives null.
		if (mesh != null) {
			return mesh.gameObject.GetOrAddComponent<IncreasingLabel>();
		}
		return null;
	}
	
	public static IFormatProvider SpaceFormatProvider
	{
		get
		{
			NumberFormatInfo format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
			format.NumberGroupSeparator = " ";
			format.NumberDecimalDigits = 0;
			format.NumberDecimalSeparator = " ";
			return format;
		}
	}
}
