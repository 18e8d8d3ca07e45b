/*
 * Drives root from a from pose toward a to pose with a spring, blending position, scale and Euler
 * rotation by 1 - spring.Value, so a Value of 1 holds the from pose and 0 the to pose. Start takes
 * the root's authored pose as the target and moves root to startTranform, or to zero scale when
 * none is set. SetTargetTransform and the two relative-scale methods re-aim the motion and restart
 * the spring. FixedUpdate steps the spring only after OnAction has cleared waitForAction and
 * startDelay has run out.
 */
using UnityEngine;

public class SpringMovementScript : MonoBehaviour {
	public float startDelay;
	public Transform root;
	public Transform startTranform;
	public bool waitForAction;

	private Spring spring = new Spring();
	private Vector3 fromPos, toPos;
	private Vector3 toScale, fromScale;
	private Vector3 toRot, fromRot;
	
	public float weightForScaling = 1.0f;
	public float weightForRotation = 1.0f;
	
	public float damping = 0.4f;
	public float stiffness = 40.0f;

	void Start () {
		spring.stiffness = stiffness;
		spring.damping = damping;

		if ( startTranform != null)
		{
			SetTargetTransform( root.transform.localPosition, root.transform.localRotation.eulerAngles, root.transform.localScale );
			fromPos = startTranform.localPosition;
			fromScale = startTranform.localScale;
			fromRot = startTranform.localRotation.eulerAngles;
						
			root.transform.localPosition 	= startTranform.localPosition;
			root.transform.localScale 		= startTranform.localScale;
			root.transform.localRotation	= startTranform.localRotation;
		}
		else
		{
			SetTargetTransform(root.transform.localPosition, root.transform.localRotation.eulerAngles, root.transform.localScale );
			fromPos = root.transform.localPosition;
			// Without a start transform the root grows from zero scale at its own position and
			// rotation.
			fromScale = Vector3.zero;
			fromRot = root.localRotation.eulerAngles;
			
			root.transform.localPosition = fromPos;
			root.transform.localScale = fromScale;
			root.transform.localRotation = root.localRotation;
		}
	}

	public void OnAction( ActionType a ) 
	{
		waitForAction = false;
	}

	[ContextMenu("Reset")]
	public void Reset()
	{
		spring.Reset(1, 0);
	}

	/// <summary>
	/// Restarts from the current pose with its scale multiplied per axis by targetScale and keeps
	/// toScale, so only scale springs back; scale (2,2,2) with targetScale (0.5,0.5,0.5) starts
	/// from (1,1,1).
	/// </summary>
	public void SetRelativeFromScale( Vector3 targetScale )
	{
		fromPos = transform.localPosition;
		fromRot = transform.localRotation.eulerAngles;
		fromScale = Vector3.Scale( transform.localScale, targetScale );
		toPos = fromPos;
		toRot = fromRot;

		spring.Reset(1, 0);
	}

	public void SetTargetRelativeScale( Vector3 targetScale )
	{
		SetTargetTransform( transform.localPosition, transform.localRotation.eulerAngles, Vector3.Scale( transform.localScale, targetScale ) );
	}

	public void SetTargetTransform( Vector3 targetPos, Vector3 targetRotation, Vector3 targetScale )
	{
		fromPos = transform.localPosition;
		fromRot = transform.localRotation.eulerAngles;
		fromScale = transform.localScale;
		toPos = targetPos;
		toRot = targetRotation;
		toScale = targetScale;

		spring.Reset(1, 0);
	}

	public void Finish()
	{
		spring.Finish();
	}
	
	void FixedUpdate () {
		if ( waitForAction ) 
		{
			return;
		}
		
		// With startDelay 0.5 and a fixed step of 0.02 the root is held for 25 steps, and the
		// count only begins once waitForAction is cleared.
		if ( startDelay > 0 )
		{
			startDelay -= Time.fixedDeltaTime;
			return;
		}
		
		if ( spring.Strain < 0.001 ) 
		{
			return;
		}
			
		spring.Update(Time.fixedDeltaTime);

		SetTransform();

		// weightForRotation scales how far the spring value holds the rotation back; with 0.5 and
		// a Value of 1 the rotation sits halfway between from and to.
		var rot = fromRot + (toRot - fromRot) * ( 1 - spring.Value * weightForRotation );
		root.transform.localRotation = Quaternion.Euler( rot );
	}

	void SetTransform()
	{
		root.transform.localPosition = fromPos + ( toPos - fromPos ) * (1 - spring.Value);
		root.transform.localScale = fromScale + (toScale - fromScale ) * (1 - spring.Value * weightForScaling );		
	}

}
