/*
 * Breakable objects driven by trigger contact. BreakOnTrigger filters what entered by ball,
 * iron-ball and rigidbody rules, then passes Break a point two units above itself and the mover's
 * heading; its own Break does nothing. BreakableWall fills Break in: it hides its model, disables
 * its trigger and releases kinematic debris with an explosion force. Awake prepares the debris,
 * while ResetMe, Save and Load restore or persist the broken state.
 */
using UnityEngine;

public class BreakOnTrigger : ResetableRigidbody {
	public bool breaksByBallOnly = true;
    public bool breaksByIronBallOnly = true;
    public bool breaksByRigidbodyOnly = true;
    
	void OnTriggerEnter(Collider other)
	{
		OnTrigger(other);
	}

    /// <summary>
    /// Staying contact retries only when ball-only breaking is set, so a ball that Break turned
    /// away earlier can still break the wall later.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (breaksByBallOnly)
        {
            OnTrigger(other);
        }
    }

	protected void OnTrigger(Collider other)
    {
        if (breaksByBallOnly)
        {
            if (!LayerManager.IsBall(other.gameObject))
            {
                return;
            }
        }
        if (breaksByIronBallOnly)
        {
            if (!GameScript.Instance.CurrentBall.IsIron || !LayerManager.IsBall(other.gameObject))
            {
                return;
            }
        }
        if (breaksByRigidbodyOnly)
        {
            if (other.attachedRigidbody == null)
            {
                return;
            }
        }

        // Reported here only for a rolling iron ball, before Break runs.
        if (breaksByIronBallOnly && GameScript.Instance.CurrentBall.IsIron && LayerManager.IsBall(other.gameObject) && GameScript.Instance.CurrentBall.IsRolling )
        {
            GameScript.Instance.OnBreakWall();
        }

        Vector3 direction = Vector3.up;
        // Colliders without a rigidbody leave the break direction pointing straight up.
        if (other.attachedRigidbody != null)
		{
            direction = other.attachedRigidbody.velocity.normalized;
        }
        Break(transform.position + Vector3.up * 2.0f, direction);
	}

    protected virtual void Break(Vector3 pos, Vector3 direction)
    {
        
    }
}

[RequireComponent(typeof(Rigidbody))]
public class BreakableWall : BreakOnTrigger
{
    public Transform debrisRoot;
    public GameObject model;
    public float explosionForce = 1.0f;
    public float explosionRadius = 1.0f;
    public float deleteDebrisAfterT = 0.0f;
	
	private Collider triggerCollider;
	
	private Vector3 center = Vector3.zero;

    public bool IsBroken { get; private set; }

    public bool addsForceToTheBall;

	protected override void Awake()
    {
		base.Awake();
        // When unset, the debris is looked up as a child named debris, and the model as a child
        // named model.
        if (debrisRoot == null)
        {
            debrisRoot = transform.FindChild("debris");
        }
        if (debrisRoot == null)
        {
            Debug.LogWarning("Debris not found");
            return;
        }
        else
        {
			int dbgCounter = 0;
			
			foreach(Transform child in debrisRoot)
			{
				// Child positions are summed here and averaged after the loop.
				center += child.position;
                if (child.rigidbody)
                {
					// Disables the rigidbodies on the debris children so they don't freefall, but also so they don't activate the triggers in the blades
					child.rigidbody.isKinematic = true;
					
				    ResetableRigidbody resettable = child.gameObject.GetOrAddComponent<ResetableRigidbody>(); 
				    if (dbgCounter-- > 0)
				    {
				        resettable.EnableLogging();
				    }
				    resettable.AwakeWhenDisabled();
				}
			}
			
			center /= debrisRoot.childCount;
			
            // Debris stays hidden until Break activates it.
            debrisRoot.gameObject.SetActive(false);
        }

        if (model == null)
        {
            model = transform.FindChild("model").gameObject;
        }
        if (model == null)
        {
            Debug.LogWarning("Model not found");
        }
		
		if (!triggerCollider)
		{
			triggerCollider = collider;
		}
    }

    protected override void Break(Vector3 pos, Vector3 direction)
    {
        // Only the first break counts, and only while the current ball is rolling; OnAction goes
        // through the same test.
        if (IsBroken || !GameScript.Instance.CurrentBall.IsRolling)
        {
            return;
        }
        IsBroken = true;
		
		// With the trigger disabled, OnTrigger stops firing for this wall until ResetMe or Load
		// enables it again.
		if (triggerCollider)
		{
			triggerCollider.enabled = false;
		}

        if (audio)
        {
            audio.Play();
        }

        RotateScript rotater = GetComponent<RotateScript>();
        if (rotater != null)
        {
            Destroy(rotater);
        }

        GameScript.Instance.OnBreakWall();
		
		
        model.SetActive(false);

        if (addsForceToTheBall)
        {
            // The ball is pushed from the wall's centre, while the debris below is pushed from the
            // point passed in, which OnTrigger sets two units above the wall.
            GameScript.Instance.CurrentBall.rigidbody.AddExplosionForce(explosionForce, transform.position, explosionRadius, 0.3f, ForceMode.Acceleration);
        }

        if (debrisRoot != null)
        {
            debrisRoot.gameObject.SetActive(true);

            foreach (Transform child in debrisRoot)
            {
                // A zero delay leaves the debris in place; any other value gives each piece a
                // DestroyBrekable with that delay.
                if (deleteDebrisAfterT != 0.0f)
                {
                    child.gameObject.GetOrAddComponent<DestroyBrekable>().Initialize(deleteDebrisAfterT);
                }
                Rigidbody rchild = child.rigidbody;
                if (rchild)
                {
                    // Debris becomes dynamic and moves to a layer that ignores the ball, so it
                    // cannot block the ball.
                    rchild.isKinematic = false;
                    rchild.AddExplosionForce(explosionForce, pos, explosionRadius, 0.3f, ForceMode.Acceleration);
                    child.gameObject.SetLayerRecursively(LayerManager.IgnoreCollisionWithBall);
                }
            }
        }
    }

    void OnAction(ActionType type)	
    {
		Break(transform.position, Vector3.up);
    }

    protected override void ResetMe()
    {
		IsBroken = false;
        // Debris is reset only if it is showing, which happens after a break.
        if (debrisRoot.gameObject.activeInHierarchy)
        {
            ResetDebris();
            debrisRoot.gameObject.SetActive(false);
        }
        model.SetActive(true);
		
		if (triggerCollider)
		{
			triggerCollider.enabled = true;
		}
    }

	private void ResetDebris()
	{
        foreach (Transform child in debrisRoot)
        {
			// debris don't have the script, but if they have(for test) they'll die properly
            DestroyBrekable.RemoveFrom(child.gameObject);
            // Debris is made kinematic again so it hangs in place the next time it is shown.
            if (child.rigidbody)
            {
    			child.rigidbody.isKinematic = true;
    		}
		}
	}

    protected override void Save(ResetableObjectState s)
    {
        base.Save(s);
        // Load reads this flag right after the base state, so the two orders must match.
        s.SaveBool(IsBroken);
    }

    protected override void Load(ResetableObjectState s)
    {
        base.Load(s);
        IsBroken = s.LoadBool();
		
		if (triggerCollider)
		{
			triggerCollider.enabled = !IsBroken;
		}

        // Visibility is rebuilt from the loaded flag: a broken wall shows debris and hides the
        // model, while an intact one resets and hides the debris.
        debrisRoot.gameObject.SetActive(IsBroken);
		if (!IsBroken)
		{
			ResetDebris();
		}
        model.SetActive(!IsBroken);
    }
}
