/*
 * Scales this object in proportion to its distance from the current ball, relative to the distance
 * at the first ready-for-shot event after Start. Until that event, no scaling happens.
 */
using UnityEngine;

public class ExactSizeObject : MonoBehaviour
{
	public float sizeToMultiply = 1f;

	private float initialMagnitude;

	private bool isInitialized;

	private Transform eggTransform;

	private Transform myTransform;

	private Vector3 myLocalScale;

	private float Magnitude()
	{
		return (eggTransform.position - myTransform.position).magnitude;
	}

	private void Start()
	{
		myTransform = gameObject.transform;
		myLocalScale = myTransform.localScale;
		GameScript.Instance.OnReadyForShotEvent += OnReadyForShot;
	}

	private void OnDestroy()
	{
        // The handler unsubscribes itself when it runs, so only an object that never received the
        // event still needs removing.
        if (!isInitialized && GameScript.Instance)
		{
			GameScript.Instance.OnReadyForShotEvent -= OnReadyForShot;
		}
	}

	private void OnReadyForShot(GameScript gameScript)
	{
		GameScript.Instance.OnReadyForShotEvent -= OnReadyForShot;
		isInitialized = true;
		eggTransform = GameScript.Instance.CurrentBall.transform;
		initialMagnitude = Magnitude();
	}

	private void Update()
	{
		if (!isInitialized)
		{
			return;
		}
		// Example: an initial distance of 4 and a current distance of 6 give a ratio of 1.5, so
		// the scale becomes 1.5 times the original times sizeToMultiply.
		var magnitude = Magnitude() / initialMagnitude;
		myTransform.localScale = myLocalScale * magnitude * sizeToMultiply;
	}
}
