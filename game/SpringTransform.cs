/*
 * Moves this transform from a start pose to a target local pose as spring.Value goes from 0 to 1.
 * OnAction and the two target setters restart the spring, and the setters first take the current
 * pose as the new start, so a retarget continues from wherever the object is.
 */
using UnityEngine;

public class SpringTransform : MonoBehaviour {
	public Transform startTransform;
	
	private Vector3 fromLocalPosition;
	private Quaternion fromLocalRotation;
	
	private Vector3 toLocalPosition;
	private Quaternion toLocalRotation;
	
	public Spring spring = new Spring();
	
	void Awake()
	{
		if (startTransform != null)
		{
			fromLocalPosition = startTransform.localPosition;
			fromLocalRotation = startTransform.localRotation;
		}
		else
		{
			fromLocalPosition = transform.localPosition;
			fromLocalRotation = transform.localRotation;
		}
		
		toLocalPosition = transform.localPosition;
		toLocalRotation = transform.localRotation;
	}
	
	void OnAction( ActionType a )
	{
		spring.Reset(0.0f, 1.0f);
	}
	
	void Update()
	{
		spring.Update(Time.deltaTime);
		transform.localPosition = MathUtils.LerpNoClamp( fromLocalPosition, toLocalPosition, spring.Value);
		// Position uses an unclamped lerp and can overshoot the target, while Quaternion.Slerp
		// clamps its t to 0..1, so rotation stops at the target.
		transform.localRotation = Quaternion.Slerp( fromLocalRotation, toLocalRotation, spring.Value );
	}
	
	public Vector3 TargetLocalPosition
	{
		set
		{
			fromLocalPosition = transform.localPosition;
			toLocalPosition = value;
			
			spring.Reset(0.0f, 1.0f );
		}
	}
	
	public Quaternion TargetLocalRotation
	{
		set
		{
			fromLocalRotation = transform.localRotation;
			toLocalRotation = value;
			spring.Reset(0.0f, 1.0f );
		}
	}
}
