/*
 * Snapshots a Rigidbody's position, rotation, velocity, angular velocity and kinematic flag on the
 * first Awake, and ResetMe writes them back. Save and Load carry the current values through a
 * ResetableObjectState, after the base class's data. AwakeWhenDisabled lets other code take the
 * snapshot before the engine calls Awake, and the hasInitialized guard stops the later engine call
 * from retaking it. Logging stays off until EnableLogging is called.
 */
using UnityEngine;

// Component pretending that script is resetable object.
[RequireComponent(typeof(Rigidbody))]
public class ResetableRigidbody : ResetableObject {
    private Vector3 position;
    private Quaternion rotation;
    private Vector3 velocity;
    private Vector3 angularVelocity;
    private bool kinematic;

    private bool isLogging = false;

    private bool hasInitialized = false;

    public void AwakeWhenDisabled() {
        Awake();
    }

    protected override void Awake() {
        if (hasInitialized) {
            return;
        }
        hasInitialized = true;
        if (this.isLogging) {
            Debug.Log("Awake " + gameObject.name + " ");
        }
        base.Awake();
        // Without a rigidbody the snapshot fields keep their default values, and ResetMe returns
        // early too.
        if (!this.rigidbody) {
            return;
        }
        this.position = this.rigidbody.position;
        this.rotation = this.rigidbody.rotation;
        this.velocity = this.rigidbody.velocity;
        this.angularVelocity = this.rigidbody.angularVelocity;
        this.kinematic = this.rigidbody.isKinematic;
    }

    protected override void ResetMe() {
        base.ResetMe();
        if (!this.rigidbody) {
            return;
        }
        // An active object is moved through the rigidbody; an inactive one gets the pose written
        // straight to its transform.
        if (this.gameObject.activeInHierarchy) {
            this.rigidbody.position = this.position;
            this.rigidbody.rotation = this.rotation;
        } else {
            this.transform.position = this.position;
            this.transform.rotation = this.rotation;
        }
        this.rigidbody.isKinematic = this.kinematic;
        // The velocities are written while the body is briefly non-kinematic, and then the
        // recorded kinematic flag is restored.
        bool wasKinematic = this.rigidbody.isKinematic;
        this.rigidbody.isKinematic = false;
        this.rigidbody.velocity = this.velocity;
        this.rigidbody.angularVelocity = this.angularVelocity;
        this.rigidbody.isKinematic = wasKinematic;
    }

    protected override void Save(ResetableObjectState s) {
        if (s == null) {
            return;
        }
        base.Save(s);
        Rigidbody rb = this.rigidbody;
        if (rb == null) {
            return;
        }
        // Writes the kinematic flag, position, rotation, velocity and angular velocity in that
        // order, and Load reads them back in the same order.
        s.SaveBool(rb.isKinematic);
        
        if (this.isLogging) {
            Debug.Log("Save " + gameObject.name + " pos " + transform.position);
        }
        s.SaveVector(transform.position);
        s.SaveQuat(transform.rotation);
        s.SaveVector(rb.velocity);
        s.SaveVector(rb.angularVelocity);
    }

    protected override void Load(ResetableObjectState s) {
        if (s == null) {
            return;
        }
        Rigidbody rb = this.rigidbody;
        if (rb == null) {
            return;
        }
        base.Load(s);
        rb.isKinematic = s.LoadBool();
        Transform t = this.transform;
        Vector3 pos = s.LoadVector();
        rb.position = pos;
        t.position = pos;
        if (this.isLogging) {
            Debug.Log("Load " + gameObject.name + " pos " + transform.position);
        }
        t.rotation = rb.rotation = s.LoadQuat();
        // A kinematic body still reads both stored vectors so that the reads after this one stay
        // aligned with what Save wrote.
        if (rb.isKinematic) {
            s.LoadVector();
            s.LoadVector();
        } else {
            rb.velocity = s.LoadVector();
            rb.angularVelocity = s.LoadVector();
        }
    }

    internal void EnableLogging() {
        this.isLogging = true;
    }
}
