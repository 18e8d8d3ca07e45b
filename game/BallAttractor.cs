/*
 * Pulls a rolling ball toward the center of this object's trigger sphere and shows a particle
 * effect while doing so. Trigger enter and stay callbacks pick the ball's rigidbody, FixedUpdate
 * pushes it each physics step, and trigger exit or a deactivated or teleporting ball drops it.
 * SetTractorBeamLevel sets the sphere radius from a per-level list, or turns the object off when
 * the level has no entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallAttractor : MonoBehaviour {

    public ParticleEmitter tractorBeamEffectPrefab;
    public float attractForce = 20f;
    public float maxEffectSpeed = 20f;
    public float minEffectSpeed = 20f;
    public List<float> tractorBeamLevelSizes = new List<float>();
    
    private Rigidbody bodyToSteer;
    private ParticleEmitter effect;
    private SphereCollider sphereCollider;

    private void Awake()
    {
        FindCollider();
    }

    private void FindCollider()
    {
        if (sphereCollider == null)
        {
            sphereCollider = gameObject.GetComponent<SphereCollider>();
        }
    }

    void Start()
    {
        InstantiateEffect();
        // Applies the magnet level current at startup, so the radius or active state comes from
        // the abilities controller.
        SetTractorBeamLevel(GameScript.Instance.abilitiesController.MagnetLevel);
    }

    void FixedUpdate() {
        if (bodyToSteer != null && gameObject.activeInHierarchy) {
            BallBehavior ball = bodyToSteer.GetComponent<BallBehavior>();
            if (bodyToSteer.gameObject.activeInHierarchy && (ball == null || !ball.IsTeleporting)) {
                Vector3 posToBall = this.transform.position - bodyToSteer.position;
                // The pull is constant at attractForce in the direction of the center, whatever
                // the distance.
                bodyToSteer.AddForce(posToBall.normalized * attractForce);
                effect.emit = true;
            } else {
                // Once dropped here, the ball is only steered again after a later trigger callback
                // picks it up.
                bodyToSteer = null;
                effect.emit = false;
            }
        }
    }

    void OnTriggerExit(Collider other) {
        if (LayerManager.IsBall(other.gameObject)) {
            bodyToSteer = null;
            effect.emit = false;
        }
    }
	
	void OnTriggerStay(Collider other) {
		Trigger(other, false);
	}

	void OnTriggerEnter(Collider other) {
        Trigger(other, true);
	}
	
	private void Trigger(Collider other, bool enter) {
		if (!gameObject.activeInHierarchy) {
			return;
		}
		
        if (LayerManager.IsBall(other.gameObject)) {
            BallBehavior ball = other.gameObject.GetComponentInParents<BallBehavior>();
            if (ball.IsRolling && !ball.IsTeleporting && !ball.IsTransporting) {
                bodyToSteer = ball.rigidbody;
                // The effect sits on the ball and faces the attractor's center.
                effect.transform.position = other.transform.position;
                effect.transform.rotation = Quaternion.LookRotation(this.transform.position - ball.transform.position);
                effect.emit = true;
            }
        }
    }

    public void SetTractorBeamLevel(int level)
    {
        // With three sizes, levels 0 to 2 set a radius; level 3 or above turns the object off.
        if (level >= tractorBeamLevelSizes.Count)
        {
            gameObject.SetActive(false);
            return;
        }

        // This can run before Start, so the effect is created here first.
        InstantiateEffect();
        gameObject.SetActive(true);
        effect.emit = false;
        // Awake may not have run yet, for instance while the object is inactive, so the collider
        // is looked up again.
        FindCollider();
        sphereCollider.radius = tractorBeamLevelSizes[level];
    }

    private void InstantiateEffect()
    {
        // Start and SetTractorBeamLevel both call this; the guard makes sure only one effect is
        // created.
        if (effect != null)
        {
            return;
        }
        try
        {
            effect = (ParticleEmitter)Instantiate(tractorBeamEffectPrefab);
            effect.emit = false;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("In object" + gameObject.Hierarchy() + "\n" + e.Message);
        }
    }
}
