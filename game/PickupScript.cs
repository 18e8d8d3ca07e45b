using UnityEngine;

/// <summary>
/// Something the egg picks up by touching its trigger, or that flies to the egg once a feather
/// magnet grabs it. Picking it hides it; as a resetable object it comes back when a shot is undone
/// or the level is reset.
/// </summary>
public class PickupScript : ResetableObject
{
    /// <summary>
    /// Speed at which a grabbed pickup flies to what grabbed it, and the distance at which it is
    /// picked.
    /// </summary>
    [SerializeField] protected float grabbedSpeed = 15f;
    [SerializeField] protected float grabbedPickDistance = 0.25f;

    private Vector3 startLocalPosition;
    private Transform grabbedBy;

    public bool IsBeingPicked { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        startLocalPosition = transform.localPosition;
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        if (!IsBeingPicked)
            return;

        transform.position = Vector3.MoveTowards(transform.position, grabbedBy.position, grabbedSpeed * Time.deltaTime);
        if ((transform.position - grabbedBy.position).magnitude <= grabbedPickDistance)
        {
            CheckPickup(grabbedBy.gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        CheckPickup(other.gameObject);
    }

    /// <summary>
    /// A feather magnet on the egg pulls the pickup in; the egg waits for it before it counts the
    /// shot's feathers.
    /// </summary>
    public void Grabbed(Transform by)
    {
        IsBeingPicked = true;
        grabbedBy = by;
        GameScript.Instance.CurrentBall.AddGrabbingTransform(transform);
    }

    /// <summary>
    /// Only the egg picks things up.
    /// </summary>
    protected void CheckPickup(GameObject other)
    {
        if (other.GetComponentInParent<BallBehavior>() == null)
            return;
        if (IsPickable())
        {
            Pickup();
        }
    }

    protected virtual bool IsPickable()
    {
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Hides the pickup first, so it cannot be picked twice.
    /// </summary>
    protected virtual void Pickup()
    {
        IsBeingPicked = false;
        grabbedBy = null;
        gameObject.SetActive(false);
    }

    protected override void ResetMe()
    {
        base.ResetMe();
        IsBeingPicked = false;
        grabbedBy = null;
        transform.localPosition = startLocalPosition;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Writes whether the pickup is still there; one caught in flight goes back to its place.
    /// </summary>
    protected override void Save(ResetableObjectState s)
    {
        base.Save(s);
        s.SaveBool(gameObject.activeSelf);
    }

    protected override void Load(ResetableObjectState s)
    {
        base.Load(s);
        IsBeingPicked = false;
        grabbedBy = null;
        transform.localPosition = startLocalPosition;
        gameObject.SetActive(s.LoadBool());
    }
}
