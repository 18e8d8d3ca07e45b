/*
 * Spins an object at fixed degrees per second on each axis, in local or world space. Through
 * ResetableObject, reset restores the pose captured in Awake, and its rotation is saved and loaded
 * with the other state. Objects with a Rigidbody are turned in FixedUpdate; all others are turned
 * in Update. With resetable off, reset, save and load skip both this class and the base.
 */
using UnityEngine;

public class RotateScript : ResetableObject
{
	public float xDegreesPerSecond = 1;
	public float yDegreesPerSecond;
	public float zDegreesPerSecond;
	
	public    bool  local;
	Quaternion startRotation;

	MeshRenderer mr;
    Rigidbody r;

	[SerializeField] bool resetable = true;
	[SerializeField] bool doMeshScaleReset = true;
    
	protected override void ResetMe()
    {
        if (!resetable) return;
		base.ResetMe();
		if(local)
			transform.localRotation = startRotation;
		else
			transform.rotation = startRotation;
    }
    
    protected override void Load(ResetableObjectState s)
    {
        if (!resetable) return;
		base.Load(s);
		if(local)
			transform.localRotation = s.LoadQuat();
		else
			transform.rotation = s.LoadQuat();
    }

    protected override void Save(ResetableObjectState s)
    {
        if (!resetable) return;
        base.Save(s);
		// Save and Load both choose the space from local, so the same setting must hold when a
		// saved state is loaded.
		if(local)
			s.SaveQuat(transform.localRotation);
		else
			s.SaveQuat(transform.rotation);
    }
	
	public void Initialize(Vector3 axisRotation)
	{
		xDegreesPerSecond = axisRotation.x;
		yDegreesPerSecond = axisRotation.y;
		zDegreesPerSecond = axisRotation.z;
	}
	
	protected override void Awake()
    {
        base.Awake();
        // This pose is captured in the space local selects, which matches what ResetMe writes
        // back.
        if(local)
			startRotation = transform.localRotation;
		else
			startRotation = transform.rotation;
        
        mr = GetComponent<MeshRenderer>();
		r = GetComponent<Rigidbody>();
    }
	
	void Update()
	{
        if (r==null) 
        { 
            // Rates are scaled by frame time; 90 degrees per second on x with a 0.02 s frame turns
            // 1.8 degrees.
            Quaternion q = Euler(Time.deltaTime);
            // Multiplying on the right turns the object about its own axes.
            if (local)
                transform.localRotation = transform.localRotation * q;
            else
                transform.rotation = transform.rotation * q;
        }
			
		// little bit of a workaround to Fix a unity bug where the mesh refuses
		// to update when the scale is changed on the object transform only
        if (doMeshScaleReset)
        if (mr != null && mr.active)
        if (!transform.lossyScale.IsUniform())
        {
            mr.active = false;
            mr.active = true;
        }
	}
    
    void FixedUpdate()
    {
        if (r!=null)
        {
            var q = Euler(Time.fixedDeltaTime);
            // Uses the fixed step and MoveRotation so the physics engine applies the turn; local
            // is ignored here, and the turn is about the body's own axes.
            rigidbody.MoveRotation(rigidbody.rotation * q);
        }
    }
    
    Quaternion Euler(float dt)
    {
        return Quaternion.Euler(xDegreesPerSecond * dt, yDegreesPerSecond * dt, zDegreesPerSecond * dt);
    }
}
