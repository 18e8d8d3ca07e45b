/*
 * Springs root from startTranform's world position, local scale and local rotation to the pose
 * root had at Start. It steps only after SequenceItemStarted sets springIsActive and startDelay
 * has elapsed.
 */
using UnityEngine;

public class SpringOnStart : MonoBehaviour {
	public bool springIsActive;
	public float startDelay;
	public Transform root;
	public Transform startTranform;

	private Spring spring = new Spring();
	private Vector3 fromPos, toPos;
	private Vector3 toScale, fromScale;
	private Vector3 toRot, fromRot;
	
	public float weightForScaling = 1.0f;
	public float weightForRotation = 1.0f;
	
	public float damping = 0.4f;
	public float stiffness = 40.0f;

	void Start () {
		// root falls back to this object; startTranform has no fallback and must be assigned.
		if ( root == null )
		{
			root = transform;
		}
		
		spring.stiffness = stiffness;
		spring.damping = damping;
		spring.Reset( 1, 0 );

		fromPos		= startTranform.position;
		fromScale	= startTranform.localScale;
		fromRot		= startTranform.localRotation.eulerAngles;
		toScale 	= root.transform.localScale;
		toPos 		= root.transform.position;
		toRot		= root.transform.localRotation.eulerAngles;

		// Only position and scale are moved here; rotation is first written by FixedUpdate.
		root.transform.position 	= startTranform.position;
		root.transform.localScale 	= startTranform.localScale;
	}
	
	void FixedUpdate () {
		if ( ! springIsActive ) 
		{
			return;
		}
		
		if ( startDelay > 0 )
		{
			startDelay -= Time.fixedDeltaTime;
			return;
		}
			
		// There is no strain cutoff, so once active the pose is rewritten every fixed step.
		spring.Update(Time.fixedDeltaTime);
		
		root.transform.position 	= fromPos + ( toPos - fromPos ) * (1 - spring.Value);
		root.transform.localScale 	= fromScale + ( toScale - fromScale ) * (1 - spring.Value * weightForScaling);
		var rot 					= fromRot + (toRot - fromRot) * ( 1 - spring.Value * weightForRotation );
		root.transform.localRotation = Quaternion.Euler( rot );
	}

	void SequenceItemStarted( int sequenceNumber )
	{
		springIsActive = true;
	}

}
