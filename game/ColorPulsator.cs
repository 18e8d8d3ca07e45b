/*
 * Pulses a colour between color1 and color2 and writes it to the target that type selects.
 * blinkTime works as a countdown. At -1 or below it keeps falling and the pulse never stops;
 * between -1 and 0 nothing happens. OnAction restarts a finite blink from blinkTimeOnAction.
 */
using UnityEngine;

public class ColorPulsator : MonoBehaviour 
{
	public enum Type
	{
		Default,
		MainColor,
		Emissive,
		Light,
		GuiText,
	}

	public Type type;

	public Color color1 = new Color(0, 0, 0, 1);
	public Color color2 = new Color(1, 1, 1, 1);
	public float speed  = 1;
	
	public float blinkTime = -1;
	public float blinkTimeOnAction;
	
	// Use this for initialization
	void Start () 
	{		
	}
	
	// Update is called once per frame
	void Update () 
	{		
		if(blinkTime <= 0 && blinkTime > -1)
			return;
		
		// The cosine puts color1 at blinkTime 0 and color2 halfway through each cycle; with speed
		// 1 and blinkTime 0.5, prog is 1, so a finite blink ends close to color1.
		float prog  = -Mathf.Cos(blinkTime * Mathf.PI * 2 * speed) * 0.5f + 0.5f;
		var c       = Color.Lerp(color1, color2, prog);
		switch(type)
		{
		case Type.Emissive:
			gameObject.renderer.material.SetColor("_Emission", c);
			break;
		case Type.MainColor:
			gameObject.renderer.material.SetColor("_MainColor", c);
			break;
		case Type.Light:
			gameObject.light.color = c;
			break;
		case Type.GuiText:
			MathUtils.SetColor(guiText, c);
			break;
		default:
			gameObject.renderer.material.color = c;
			break;
		}

		blinkTime -= Time.deltaTime;
		// Clamping to exactly 0 makes the next frame return early and freezes the pulse.
		if(blinkTime < 0 && blinkTime > -1)
			blinkTime = 0;
	}
	
	void OnAction(ActionType a)
	{
		if(blinkTimeOnAction != 0)
			blinkTime = blinkTimeOnAction;
	}
}
