/*
 * Tappable button that hit-tests by raycasting from a set of cameras and plays a short bounce of
 * its scale when fired. Fire restarts the 0.15 second animation, Update eases the scale from
 * scaleWhenClicked back to the stored resting scale, and OnEnable and Start cancel any bounce in
 * progress. Cameras come from SetCamerasToUse, or else they are looked up by tag or as the main
 * camera whenever no listed camera is usable. A static flag switched by Enable freezes the
 * animation for all buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonScaledBase : ButtonHitCollector {
    private const float ANIMATION_TIME = 0.15f;
    public float scaleWhenClicked = 1.35f;
    /// <summary>
    /// A value of -1 sets every bit, so all layers are raycast by default.
    /// </summary>
    public LayerMask layers = -1;
    private Vector3 originalScale;
    private float orgDelay;
    public float delay = 0;

    float elapsedAnimTime;
    DeltaCalculator realtime = new DeltaCalculator(0, 0, 0.5f);
    
    public bool fireOnActionEvent;
    
    protected static bool isEnabled = true;
    public static void Enable(bool enabled)
    {
        Debug.Log("All buttons " + (enabled ? "enabled" : "disabled"));
        isEnabled = enabled;
    }

    [SerializeField]
    private List<Camera> camerasToUse;
    public bool camerasFixed = false;

    protected override void Fire ()
    {
        // The scale is captured at fire time, except during a running bounce, where the stored
        // resting scale is kept.
        if(transform != null && elapsedAnimTime >= ANIMATION_TIME)
            originalScale = transform.localScale;
        elapsedAnimTime = 0;
        base.Fire ();
    }

    void OnDisable ()
    {
        delay = orgDelay;
    }

    private void Update ()
    {
        // Real time is passed in every frame, even while buttons are disabled.
        realtime.Update(Time.realtimeSinceStartup);
        base.Update ();
        if(!isEnabled)
            return;

        if (elapsedAnimTime >= ANIMATION_TIME)
            return;

        float delta = MathUtils.Ease3(elapsedAnimTime / ANIMATION_TIME);
        // The sine term bulges the curve. For an eased value of 0.5 it adds 0.5, giving 1.0, and
        // for eased values between 0.5 and 1 the factor is above 1, which overshoots the end
        // value.
        delta += Mathf.Sin(delta * Mathf.PI)*0.5f;
        
        transform.localScale = originalScale * MathUtils.LerpNoClamp(scaleWhenClicked, 1, delta);
               
        elapsedAnimTime += realtime.lastDelta;
        if (elapsedAnimTime >= ANIMATION_TIME)
        {
            // Snaps exactly to the resting scale at the end, so stepping by frame deltas leaves no
            // residue.
            transform.localScale = originalScale;
        }
    }

    protected override bool HitTest (Vector2 screenPos)
    {
        if (!AreCamerasInitialized ())
            FindCamera ();
        // Null, disabled or inactive cameras are skipped, and the first camera that reports a hit
        // wins.
        foreach (Camera camera in camerasToUse) {
            if(camera == null)
                continue;
            if (!camera.enabled || !camera.gameObject.activeSelf)
                continue;
            bool res = HitThisGameObjectFirst (camera, screenPos);

            if (res)    
                 return true;
        }
        return false;
    }

    bool HitThisGameObjectFirst (Camera cameraToUse, Vector3 screenPos)
    {
        // Without an enabled collider the button can never be hit.
        if (!collider || !collider.enabled)
            return false;

        Ray ray = cameraToUse.ScreenPointToRay (screenPos);
        RaycastHit[] hits = Physics.RaycastAll (ray, float.MaxValue, layers);

        float dist = float.MaxValue;
        GameObject go = null;
        // Keeps the nearest hit. The button counts only if it is the closest object on the ray, so
        // colliders in front of it block it.
        foreach (RaycastHit hit in hits) {
            if (hit.distance >= dist)
                continue;
            dist = hit.distance;
            go = hit.transform.gameObject;
        }
        return go == gameObject;
    }
        
    bool AreCamerasInitialized ()
    {
            
        if(camerasToUse == null || camerasToUse.Count == 0)
            return false;
            
        foreach(Camera cam in camerasToUse)
        {
            if(cam == null)
                continue;
            // A fixed list counts as initialized if it has any non-null camera, even a disabled
            // one, so cameras chosen through SetCamerasToUse are not replaced by a lookup.
            if(camerasFixed || (cam.enabled && cam.gameObject.activeSelf))
                return true;
        }
        return false;
    }
        
    public void SetCamerasToUse(params Camera[] cameras)
    {
        camerasFixed = true;
        camerasToUse = new List<Camera>();
        foreach(Camera cam in cameras)
            camerasToUse.Add(cam);
    }
        
    protected override void OnEnable ()
    {
        base.OnEnable ();
        // Cancels a bounce cut short by disabling and restores the scale captured in Awake or by
        // the last Fire.
        transform.localScale = originalScale;
        elapsedAnimTime = ANIMATION_TIME;

    }

    void OnAction (ActionType a)
    {
        if(fireOnActionEvent)
            Fire();
    }

    protected override void Awake ()
    {
        base.Awake ();
        // Delay and resting scale are captured once here; OnDisable later restores delay to this
        // value.
        orgDelay = delay;
        SetOriginalScale ();
    }
    
    public void SetOriginalScale ()
    {
        originalScale = this.gameObject.transform.localScale;
    }

    private void Start ()
    {
        elapsedAnimTime = ANIMATION_TIME;
        if (!AreCamerasInitialized())
            FindCamera ();
    }

    protected void FindCamera ()
    {
        camerasToUse = new List<Camera>();

        // Lookup order is all UICamera-tagged cameras, else the main camera, else
        // BookCamera-tagged ones. Tagged objects without a Camera add null entries, which the hit
        // test skips.
        if (useUICamera) {
            AddAllCamerasWithTag ("UICamera");
        } else if (Camera.main != null) {
            camerasToUse.Add (Camera.main);
        } else {
            AddAllCamerasWithTag ("BookCamera");
        }
    }


    private void AddAllCamerasWithTag (string tag)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag (tag);
        foreach (GameObject go in gos) {
            camerasToUse.Add (go.camera);
        }
    }
}
