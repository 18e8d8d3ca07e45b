/*
 * Plays a spring scale bounce. An action or a trigger entry, whichever activatedBy selects, resets
 * the spring with scaleOnAction and the original scale. Update steps the spring and copies its
 * value to the scale while its strain is above 0.01.
 */
using UnityEngine;

public class ScaleAction : MonoBehaviour 
{
	public enum Mode
	{
		Action,
		Trigger,
	}

	public Vector3 scaleOnAction= new Vector3(1.5f, 1.5f, 1.5f);
	public VectorSpring spring;	public Mode activatedBy;
	
	Vector3 originalScale;
	
	void Start()
	{
		originalScale = transform.localScale;
	}
	
	void Update()
	{
		if(spring.Strain > 0.01f)
		{
			spring.Update(Time.deltaTime);
			transform.localScale = spring.Value;		
		}
	}
	
	void OnAction(ActionType a)
	{
		if(activatedBy == Mode.Action)
		{
			spring.Reset(scaleOnAction, originalScale);			
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(activatedBy == Mode.Trigger)
		{
			spring.Reset(scaleOnAction, originalScale);
		}			
	}
}
