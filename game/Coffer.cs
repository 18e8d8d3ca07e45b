/*
 * A chest pickup. A collision runs the pickup check at most once per cooldown seconds, and Pickup
 * opens the chest window instead of collecting at once. The base pickup runs only through OnOpen,
 * which the window calls after a key is spent. The chest destroys itself whenever GameScript
 * reports IsPaytowin.
 */
using UnityEngine;

class Coffer : PickupRotatingScript
{
    [SerializeField]
    private WindowBase windowPrefab;
    [SerializeField]
    private CofferWindowSetupable windowContensPrefab;

    [SerializeField]
    private ERank cofferType;
    [SerializeField]
    private float cooldown = 3f;

    private float nextActivationTime = 0f;

    void OnCollisionEnter(Collision collision)
    {
        // The cooldown uses scaled Time.time and restarts on every check, whether or not the
        // pickup succeeds.
        if (nextActivationTime < Time.time )
        {
            this.CheckPickup(collision.rigidbody.gameObject);        
            nextActivationTime = Time.time + cooldown;
        }
    }

    protected override void Pickup()
    {            
        CofferWindowSetupable winContents = Instantiate(windowContensPrefab) as CofferWindowSetupable;
        WindowBase window = Instantiate(windowPrefab) as WindowBase;

        // Passes OnOpen as the callback the window calls after the opening animation.
        winContents.SetUp(window, cofferType, OnOpen);
        window.SetUp(winContents);
    }

    protected override void Update()
    {
        base.Update();
        if (GameScript.Instance.IsPaytowin)
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    private void OnOpen()
    {
        base.Pickup();
    }
}
