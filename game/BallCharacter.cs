/*
 * Drives the egg-and-bird character that sits on the ball. It builds or adopts the model, attaches
 * lifebuoy, iron-shell and magnet effect objects, and runs a small state machine over Closed,
 * Open, OpenAndOut and PanelOpen. Public calls such as Open and Close change state through
 * SetState, which plays a transition clip and may push one follow-up clip onto nextAnim. Each
 * frame, Update first re-arms or fires the idle jump-out timer, then syncs with the abilities
 * panel. It then lets UpdateNextAnimation play queued or looping idle clips once the current
 * clip's end time, nextAnimCheckTime, has passed. Skins swap the shell material and add extra
 * prefab children.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class BallCharacter : MonoBehaviour {
    [UnityEngine.SerializeField]
    private int feathersForHappyAnim = 5;

    [UnityEngine.SerializeField]
    private AnimationNameAndSound[] animIdle;

    [UnityEngine.SerializeField]
    private AnimationNameAndSound animJumpOutIdle;

    [UnityEngine.SerializeField]
    private AnimationNameAndSound animJumpInIdle;

    /// <summary>
    /// Pool for idles while the bird is out of the shell, drawn the same way through
    /// lastOutIdleAnimations.
    /// </summary>
    [UnityEngine.SerializeField]
    private AnimationNameAndSound[] animOutIdle;

    [UnityEngine.SerializeField]
    private AnimationNameAndSound animOpen;

    [UnityEngine.SerializeField]
    private AnimationNameAndSound animClose;

    [UnityEngine.SerializeField]
    private AnimationNameAndSound animHappy;

    [UnityEngine.SerializeField]
    private AnimationNameAndSound animSad;

    [UnityEngine.SerializeField]
    private AnimationNameAndSound animPanelOpen;

    [UnityEngine.SerializeField]
    private AnimationNameAndSound animPanelClose;

    [UnityEngine.SerializeField]
    private AnimationNameAndSound animPanelWait;



    [UnityEngine.SerializeField]
    private GameObject birdShadowWhenOut;

    /// <summary>
    /// Set when a non-instant transition leaves OpenAndOut, so the shadow stays until the current
    /// clip ends and UpdateNextAnimation hides it.
    /// </summary>
    private bool disableBirdShadowOnAnimationEnd = false;

    public int animationStepPlaySound = 4;



    /// <summary>
    /// Used in place of animClose's own sound while the iron shell is showing.
    /// </summary>
    public AudioClip ironCloseSound;

    public GameObject modelPrefab;
    public GameObject LifebuoyPrefab;
    public GameObject IronEggPrefab;
    public GameObject magnetEffectPrefab;
    public GameObject magnetEffect;

    /// <summary>
    /// Local offset for the model and the shell effects; a zero value is replaced in Awake by half
    /// a unit down.
    /// </summary>
    public Vector3 modelOffset;

    /// <summary>
    /// Child names looked up under the model in Awake; the bottom shell and shadow parts are
    /// dereferenced there, so they must exist.
    /// </summary>
    public string PART_EGG_BOTTOM = "egg_bottom003";
    public string PART_EGG_TOP = "egg_top003";
    public string PART_BIRD_MESH = "bird003";

    public string PART_BIRD_SHADOW = "bird_shadow";


    /// <summary>
    /// Playback speed set on each clip; Play computes the clip end time as its length multiplied by
    /// this value.
    /// </summary>
    public float    animationSpeed = 1.0f;
    
    public float    minBlinkInterval = 0.25f;
    public float    maxBlinkInterval = 2.0f;
    public float    minLookatInterval = 2.0f;
    public float    maxLookatInterval = 4.0f;
    public float    maxHeadLean = 30.0f;

    public VectorSpring lookatSpring = null;
    public Spring headLean = null;

    public bool useUICamera = false;

    /// <summary>
    /// When true, Awake instantiates modelPrefab as a child; when false, modelPrefab is used as an
    /// object already in the scene.
    /// </summary>
    public bool usePrefab = true;
    public bool alternateLookMode = false;

    public ShopSkinData currentSkinData;

    /// <summary>
    /// Starts as Starting and becomes Closed at the end of Awake.
    /// </summary>
    private State state = State.Starting;
    /// <summary>
    /// Follow-up clips to play after the current one. Each transition clears it and pushes at most
    /// one clip, so its stack order never comes into play.
    /// </summary>
    private Stack<AnimationNameAndSound> nextAnim = new Stack<AnimationNameAndSound>();
    private Transform   eggBottom;
    private Transform   eggTop;

    private Transform birdMesh;

    /// <summary>
    /// Shell material captured in Awake, restored when SetSkin gets an empty id.
    /// </summary>
    private Material    originalEggMaterial;
    private float       timeLeftToNextLookTarget;
    private GameObject  model;
    private Transform   head;
    private Transform   eyes;
    private float       timeToBlink;
    private float       blinkHold;
    private GameObject additionalSkinObject;
    private GameObject additionalTopSkinObject;

    private LifebuoyController lifebuoyController;
    private IronEggController ironEggController;
    private AudioSource audio;

    /// <summary>
    /// One-shot flags read by RandomIdleAnimation; happy wins if both are set, and either pick
    /// clears both.
    /// </summary>
    private bool        nextIdleIsSadness  = false;
    private bool        nextIdleIsHappy = false;

    public LifebuoyController LifebuoyController { get { return lifebuoyController; } }

    [UnityEngine.SerializeField]
    private float idleOutTime = 10;

    /// <summary>
    /// Recent picks from each idle pool, capped at skipLastIdleAnimations entries.
    /// </summary>
    private Queue<int> lastIdleAnimations = new Queue<int>();
    private Queue<int> lastOutIdleAnimations = new Queue<int>();

    /// <summary>
    /// Time at which the current clip counts as finished; UpdateNextAnimation does nothing before
    /// it.
    /// </summary>
    private float nextAnimCheckTime = 0;
    private float idleOutNextTime = 0f;
    /// <summary>
    /// Yaw in degrees that UpdateRotation applies to the local rotation.
    /// </summary>
    private float nextRotation = 0;

    /// <summary>
    /// Starting is handled like Closed when picking clips.
    /// </summary>
    enum State {
        Open
        , Closed
        , OpenAndOut
        , PanelOpen
        , Starting
    }

    /// <summary>
    /// Setup order matters. The model and its parts must exist before the effects attach to
    /// eggBottom and the model. The colliders and shadow must also be found before SetStateInstant
    /// toggles them.
    /// </summary>
    void Awake() {
        audio = gameObject.GetOrAddComponent<AudioSource>();

        if (modelOffset == Vector3.zero) {
            modelOffset = new Vector3(0, -0.5f, 0);
        }

        if (usePrefab) {
            model = (GameObject)Instantiate(modelPrefab);
            model.transform.parent = transform; // child
            model.transform.localPosition = modelOffset;
            model.transform.localRotation = Quaternion.identity;
			SetLayerRecursively(model.gameObject, gameObject.layer);
        }
        else {
            model = modelPrefab;
        }

        if (model) {
			SetLayerRecursively(model.gameObject, gameObject.layer);

            eggBottom = model.transform.FindChild(PART_EGG_BOTTOM);
            eggTop = model.transform.FindChild(PART_EGG_TOP);
            birdMesh = model.transform.FindChild(PART_BIRD_MESH);

            originalEggMaterial = eggBottom.renderer.sharedMaterial;

        }

        birdShadowWhenOut = model.transform.FindChild(PART_BIRD_SHADOW).gameObject;
        // Bird colliders start disabled, matching the closed shell.
        InitBirdMeshColliders();

        CreateShellAbilityEffects();
        // Snaps to the final frame of the close clip, so the egg starts shut with no sound.
        SetStateInstant(State.Closed);

    }

    private List<Collider> birdMeshColliders;

    /// <summary>
    /// Collects every collider under the model once; later toggling works on this list.
    /// </summary>
    private void InitBirdMeshColliders() {
        birdMeshColliders = new List<Collider>(model.GetComponentsInChildren<Collider>());
        EnableBirdMeshColliders(false);
    }

    /// <summary>
    /// Finds the BallBehavior above this object to get its collider. Enabling gives each bird
    /// collider a kinematic Rigidbody and makes physics ignore its contacts with the ball's
    /// collider. Disabling removes those Rigidbodies again.
    /// </summary>
    private void EnableBirdMeshColliders(bool enable) {

        var ball = gameObject.GetComponentInParents<BallBehavior>();
        Collider ballCollider = ball.gameObject.collider;
        
        foreach (Collider c in birdMeshColliders) {
            c.enabled = enable;
            
            if (enable) {
                
                var r = c.gameObject.AddComponent<Rigidbody>();
                Physics.IgnoreCollision(c, ballCollider);
                r.isKinematic = true;   
                
            } else {
                var r = c.gameObject.GetComponent<Rigidbody>();
                
                if (r != null) {
                    Destroy(r);
                }
                
            }
        }
    }

    /// <summary>
    /// Creates the lifebuoy, iron shell and magnet effect under this object at modelOffset and on
    /// the same layer. The lifebuoy is then reparented under eggBottom when that part exists, so it
    /// follows the shell's bottom half. The iron shell is linked to the model through SetParentEgg.
    /// The magnet effect starts inactive until Magnet(true).
    /// </summary>
    private void CreateShellAbilityEffects() {

        GameObject lifebuoy = (GameObject)Instantiate(LifebuoyPrefab);
        lifebuoy.transform.parent = transform;// child;                
        lifebuoy.transform.localPosition = modelOffset;
        lifebuoy.transform.localRotation = Quaternion.identity;

        SetLayerRecursively(lifebuoy, gameObject.layer);

        if (eggBottom == null) {
            Debug.LogWarning("Egg bottom not found = " + PART_EGG_BOTTOM);
        }
        else {
            lifebuoy.transform.parent = eggBottom;// child;
        }

        lifebuoyController = lifebuoy.GetComponent<LifebuoyController>();

        GameObject iron = (GameObject)Instantiate(IronEggPrefab);
        iron.transform.parent = transform;// child;                
        iron.transform.localPosition = modelOffset;
        iron.transform.localRotation = Quaternion.identity;

        SetLayerRecursively(iron, gameObject.layer);
        
        ironEggController = iron.GetComponent<IronEggController>();
        ironEggController.SetParentEgg(model.transform);

        magnetEffect = (GameObject)Instantiate(magnetEffectPrefab);
        magnetEffect.transform.parent = transform;
        magnetEffect.transform.localPosition = Vector3.zero;
        magnetEffect.transform.localRotation = Quaternion.identity;

        magnetEffect.gameObject.SetActive(false);
    }


    /// <summary>
    /// The idle timer may move Open to OpenAndOut, the panel check may then switch to PanelOpen,
    /// and clips run for whatever state results.
    /// </summary>
    void Update() {
        UpdateIdleOutAnimation();
        UpdatePanelOpen();
        UpdateNextAnimation();
    }

    public bool IsClosed {
        get { 
            return state == State.Closed;
        }
    }

    /// <summary>
    /// Immediate closing snaps the shell shut with no transition clip; otherwise the transition for
    /// the current state plays.
    /// </summary>
    public void Close(bool immediately) {
        if(immediately) {
            SetStateInstant(State.Closed);
        } else {
            SetState(State.Closed);
        }
    }

    /// <summary>
    /// Only acts from Closed or Starting. If the abilities panel is up, it opens straight into
    /// PanelOpen, which plays animOpen and then animPanelOpen.
    /// </summary>
    public void Open() {
        if(state != State.Open && state != State.OpenAndOut && state != State.PanelOpen) {
            if(IsAbilitiesPanelOpen()) {
                SetState(State.PanelOpen);
            }
            else {
                SetState(State.Open);
            }
        }
    }

    /// <summary>
    /// Depth-first walk that sets the layer on the object and every descendant.
    /// </summary>
    static private void SetLayerRecursively(GameObject go, int layer) {
        go.layer = layer;
        
        for(int i=0; i<go.transform.childCount; i++) {
            SetLayerRecursively(go.transform.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// Applies the same material and light probe flag to both shell halves.
    /// </summary>
    private void SetEggMaterial(Material material, bool useLightProbes) {
        Renderer[] renderers = new Renderer[] { eggBottom.renderer, eggTop.renderer };
        
        foreach (var r in renderers) {
            r.material = material;
            r.useLightProbes = useLightProbes;
        }        
    }

    public void ShowIronEgg(bool show) {
        ironEggController.ShowIronEgg(show);
    }

    public void PrepareLifebuoy() {
        lifebuoyController.PrepareLifebuoy();
    }

    public void TurnOffLifebuoy() {
        lifebuoyController.TurnOff();
    }

    public void PumpUpLifebuoy() {
        lifebuoyController.PumpUp();
    }

    public void Magnet(bool on) {
        if (magnetEffect) {
            magnetEffect.SetActive(on);
        }
    }

    /// <summary>
    /// A null or empty id restores the original shell and removes both extra skin objects.
    /// Otherwise the skin is looked up and applied only if it has a material: the old extras are
    /// destroyed, a new extra goes under this object and, when the top shell exists, another under
    /// eggTop. An unknown id or a skin without a material only logs a warning and keeps the current
    /// look.
    /// </summary>
    public void SetSkin(string skin) {
        
        if (string.IsNullOrEmpty(skin)) {
            SetEggMaterial(originalEggMaterial, true);
            
            if (additionalSkinObject != null) {
                Destroy(additionalSkinObject);
            }
            
            if (additionalTopSkinObject != null) {
                Destroy(additionalTopSkinObject);
            }
        }
        else {
            
            ShopItem si = ShopItemManager.FindSkinByID(skin);
            
            if (si != null && si.skinData.material != null) {                                
                Debug.Log("Setting skin " + skin);

                currentSkinData = si.skinData;
                
                SetEggMaterial(si.skinData.material, si.skinData.useLightProbes);
                
                // Moves just the bird mesh object to layer 0 for skins that ask for it.
                if(currentSkinData.birdMeshInDefaultLayer) {
                    birdMesh.gameObject.layer = 0;
                }
                if (additionalSkinObject != null) {
                    Destroy(additionalSkinObject);
                }
                
                if (additionalTopSkinObject != null) {
                    Destroy(additionalTopSkinObject);
                }
                
                additionalSkinObject = GameObjectExtensions.InstantiateAsChild(gameObject, si.skinData.additionalPrefab, true, false, false);

                if (eggTop != null) {
                    additionalTopSkinObject = GameObjectExtensions.InstantiateAsChild(eggTop.gameObject, si.skinData.additionalTopShellPrefab, true, false, false);
                }
            } else {
                Debug.LogWarning("Skin '" + skin + "' not found");
            }
        }
    }

    
    /// <summary>
    /// Checks the clip, model, Animation component and named state in turn, logging and returning
    /// at the first one missing.
    /// </summary>
    private void Play(AnimationNameAndSound anim, bool immediatelyToEnd = false) {
        
        if (anim == null) {
            Debug.LogWarning("PlayAnim(AnimationNameAndSound anim) anim==null!");
            return;
        }
        
        if (model == null) {
            Debug.LogWarning("PlayAnim(AnimationNameAndSound anim) model == null!");
            return;
        }

        if (model.animation == null) {
            Debug.LogWarning("PlayAnim(AnimationNameAndSound anim) model.animation == null!!");
            return;
        }
        
        AnimationState state = model.animation[anim.name];
        
        if (state == null) {
            Debug.LogWarning("PlayAnim(AnimationNameAndSound anim) not found state \"" + anim.name + "\"");
            return;
        }

        // Jumps to the end: time is set to the length with speed 0, and Sample applies that pose
        // this frame. No sound plays, and the clip counts as finished now, so the next Update may
        // start a queued clip.
        if(immediatelyToEnd) {
            state.time = state.length;
            state.speed = 0;
            state.weight = 1;
            state.enabled = true;

            model.animation.Play(anim.name);
            model.animation.Sample();

            nextAnimCheckTime = Time.time;

        } else {

            // Normal play restarts the state from zero and cross-fades into it, blending out the
            // previous pose.
            state.time = 0;
            state.enabled = true;
            state.speed = animationSpeed;

            model.animation.CrossFade(anim.name);
                    
            AudioClip soundToPlay = anim.sound;
            if(anim == animClose && IsIron) {
                soundToPlay = ironCloseSound;
            }
        
            if (soundToPlay != null) {
                PlaySound(soundToPlay);
            }
            else {
                // A clip without sound stops whatever the previous clip was playing.
                StopSound();
            }
            
            // Example: a 1.5 s clip at speed 1 makes the next clip check due 1.5 s from now.
            nextAnimCheckTime = Time.time + state.length*animationSpeed;
        }
    }

    /// <summary>
    /// Jumps to a state without transition clips. Sound stops, and the queue and idle timer reset.
    /// Open and Closed snap to their final poses, while OpenAndOut and PanelOpen leave the pose as
    /// it is. Colliders are on only for OpenAndOut, and the shadow change is applied at once.
    /// </summary>
    private void SetStateInstant(State newState) {
        StopSound();

        idleOutNextTime = Time.time+idleOutTime;
        nextAnim.Clear();
        nextAnimCheckTime = Time.time;
        switch(newState) {
        case State.Open:
            Play(animOpen, true);
            break;
        case State.Closed:
        case State.Starting:
            Play(animClose, true);
            break;
        case State.OpenAndOut:
        case State.PanelOpen:
            // do nothing
            break;
        } 

        EnableBirdMeshColliders(newState == State.OpenAndOut);
        // Gets the old state because state is only assigned after this call.
        EnableORDisableBirdMeshShadow(state, newState, true);
        state = newState;
    }

    /// <summary>
    /// Plays a transition clip chosen by the old and new state and may push one follow-up, which
    /// UpdateNextAnimation plays when the first clip ends. Example: PanelOpen to Closed plays
    /// animPanelClose, then animClose. Same-state and some other transitions log a warning, and
    /// those into Starting snap to the closed pose.
    /// </summary>
    private void SetState(State newState) {
        idleOutNextTime = Time.time+idleOutTime;
        nextAnim.Clear();
        switch(state) {
        case State.Closed:
        case State.Starting:
            switch(newState) {
            case State.Open:
                // Opening from closed first turns the bird toward the game camera's forward yaw;
                // UpdateRotation below applies it.
                SetRotation(GameScript.Instance.GameCamera.RotationForvard);
                Play(animOpen);
                break;
            case State.OpenAndOut:
                Play(animJumpOutIdle);
                break;
            case State.PanelOpen:
                Play(animOpen);
                nextAnim.Push(animPanelOpen);
                break;
            case State.Closed:
            case State.Starting:
                Debug.LogWarning("Strange state transition: " + state + " to " + newState);
                Play(animClose, true);
                break;
            }
            break;
        case State.PanelOpen:
            switch(newState) {
            case State.Closed:
                Play(animPanelClose);
                nextAnim.Push(animClose);
                break;
            case State.Open:
                Play(animPanelClose);
                break;
            case State.OpenAndOut:
                Play(animPanelClose);
                nextAnim.Push(animJumpOutIdle);
                break;
            case State.PanelOpen:
                Debug.LogWarning("Strange state transition: " + state + " to " + newState);
                break;
            case State.Starting:
                Debug.LogWarning("Strange state transition: " + state + " to " + newState);
                Play(animClose, true);
                break;
            }
            break;
        case State.OpenAndOut:
            switch(newState) {
            case State.Closed:
                Play(animJumpInIdle);
                break;
            case State.Open:
                Debug.LogWarning("Strange state transition: " + state + " to " + newState);
                Play(animJumpInIdle);
                nextAnim.Push(animOpen);
                break;
            case State.OpenAndOut:
                Debug.LogWarning("Strange state transition: " + state + " to " + newState);
                break;
            case State.PanelOpen:
                Play(animJumpInIdle);
                break;
            case State.Starting:
                Debug.LogWarning("Strange state transition: " + state + " to " + newState);
                Play(animClose, true);
                break;
            }
            break;
        case State.Open:
            switch(newState) {
            case State.Closed:
                Play(animClose);
                break;
            case State.Open:
                Debug.LogWarning("Strange state transition: " + state + " to " + newState);
                break;
            case State.OpenAndOut:
                // Going out from Open closes the shell first, then plays the jump-out clip.
                Play(animClose);
                nextAnim.Push(animJumpOutIdle);
                break;
            case State.PanelOpen:
                Play(animPanelOpen);
                break;
            case State.Starting:
                Debug.LogWarning("Strange state transition: " + state + " to " + newState);
                Play(animClose, true);
                break;
            }
            break;
        }

        // While closed, the object keeps whatever rotation it already has.
        if(newState != State.Closed) {
            UpdateRotation();
        }

        EnableBirdMeshColliders(newState == State.OpenAndOut);
        EnableORDisableBirdMeshShadow(state, newState, false);
        state = newState;
    }

    /// <summary>
    /// Shows the shadow as soon as the new state is OpenAndOut. Any other state hides it: at once
    /// when instant, otherwise after the current clip through disableBirdShadowOnAnimationEnd.
    /// </summary>
    private void EnableORDisableBirdMeshShadow(State oldState, State newState, bool instant) {
        bool showShadow = newState == State.OpenAndOut;
        bool hideShadow = !showShadow;
        
        if(birdShadowWhenOut != null && showShadow) {
            birdShadowWhenOut.SetActive(true);
        }
        
        if(hideShadow) {
            if(instant) {
                birdShadowWhenOut.SetActive(false);
            } else {
                disableBirdShadowOnAnimationEnd = true;
            }
        }
    }



    /// <summary>
    /// The timer only runs down in Open or OpenAndOut; in other states it is pushed idleOutTime
    /// ahead every frame. After idleOutTime seconds in Open, the bird jumps out if
    /// CheckIdleOutIsPossible agrees. The timer is re-armed whether or not it jumped, and SetState
    /// also re-arms it on every transition.
    /// </summary>
    private void UpdateIdleOutAnimation() {
        if(state != State.Open && state != State.OpenAndOut) {
            idleOutNextTime = Time.time+idleOutTime;
        }
        if(idleOutNextTime < Time.time && state == State.Open) {
            if(CheckIdleOutIsPossible()) {
                SetState(State.OpenAndOut);
            }
            
            idleOutNextTime = Time.time+idleOutTime;
        }
    }

    /// <summary>
    /// Always false while the ball is in water. A sphere of the ball's radius is cast down from 2
    /// units above a point 1.1 units along the character's local right, for up to 4 units. A second
    /// sphere is cast from the ball toward that point. Either hit sets isObstacles, but the
    /// downward cast must also stop between 1.98 and 2.2 units, so the landing spot is about level
    /// with the ball and at most 0.2 lower.
    /// </summary>
    private bool CheckIdleOutIsPossible() {
        if(GameScript.Instance.CurrentBall.IsInWater) return false;
        const float offset = 1.1f;
        Vector3 dir = Vector3.right*offset;
        Vector3 top = Vector3.up;
        
        float top_dist = 2.0f;
        
        float min_dist = top_dist*0.99f;
        float max_dist = top_dist*1.1f;
        
        float ballRadius = GameScript.Instance.CurrentBall.Radius;

        Vector3 world_dir = transform.rotation * dir;
        
        Ray ray;
 
        // проверяем, что впереди - стена и сверху - площадка. При этом - проверяем сверху не прямо вертикаланую линию, а линию, отклонённую вперёд,  т.к. птичке лучше выпрыгивать в сторону, чем на место
        
        ray = new Ray(transform.position + world_dir + top*top_dist, Vector3.down);
        RaycastHit hit, hit2;
        bool isObstacles = Physics.SphereCast(ray, ballRadius, out hit, top_dist*2f, LayerManager.RealLayers);
        
        // Forward cast over the same 1.1-unit offset; its hit only feeds isObstacles.
        isObstacles |= Physics.SphereCast(transform.position, ballRadius, world_dir, out hit2, dir.magnitude, LayerManager.RealLayers);
        return isObstacles && hit.distance > min_dist && hit.distance < max_dist;
    }

    /// <summary>
    /// Runs once the current clip's end time has passed. It first finishes a deferred shadow hide
    /// and reapplies the yaw. It then plays a queued follow-up if there is one, otherwise the
    /// looping clip for the state. Closed and Starting play nothing, so nextAnimCheckTime stays in
    /// the past and this runs every frame.
    /// </summary>
    private void UpdateNextAnimation() {
        if(nextAnimCheckTime > Time.time) return;
        
        if(disableBirdShadowOnAnimationEnd && birdShadowWhenOut != null) {
            disableBirdShadowOnAnimationEnd = false;
            
            if(birdShadowWhenOut.activeSelf) birdShadowWhenOut.SetActive(false);
        }

        if(state != State.Closed) {
            UpdateRotation();
        }
        
        if(nextAnim.Count > 0) {
            Play(nextAnim.Pop());
        } else {
            switch(state) {
            case State.Closed:
                break;
            case State.Open:
                
                Play(RandomIdleAnimation());
                break;
            case State.OpenAndOut:
                Play(RandomIdleOutAnimation());
                break;
            case State.PanelOpen:
                Play(animPanelWait);
                break;
            case State.Starting:
                break;
            }
        }
    }
    
    /// <summary>
    /// Keeps PanelOpen in step with the abilities panel. An open panel pulls Open or OpenAndOut
    /// into PanelOpen, and closing the panel returns to Open. A closed shell ignores the panel
    /// until Open is called.
    /// </summary>
    private void UpdatePanelOpen() {
        bool panelOpen = IsAbilitiesPanelOpen();
        bool openAllready = state == State.OpenAndOut || state == State.Open;
        
        if(panelOpen && openAllready) {
            SetState(State.PanelOpen);
        }
        
        if(state == State.PanelOpen && !panelOpen) {
            // close panel
            SetState(State.Open);
        }
    }

    private static bool IsAbilitiesPanelOpen() {
        bool panelOpen = GameScript.Instance.Gui.AbilitiesPanel.IsOpen;
        return panelOpen;
    }

    /// <summary>
    /// Sets only the yaw, so any pitch or roll on the local rotation is dropped.
    /// </summary>
    private void UpdateRotation() {        
        transform.localRotation = Quaternion.Euler(0, nextRotation, 0);
    }

    private AnimationNameAndSound RandomIdleOutAnimation() {
        return RandomNotLast(animOutIdle, lastOutIdleAnimations);
    }

    /// <summary>
    /// Picks a random index not in last, falling back to 0 when every index is excluded. The pick
    /// is recorded, and the oldest entry is dropped once more than skipLastIdleAnimations are
    /// stored. Example: with four clips and last = {1, 3}, the free indices are 0 and 2. Picking 2
    /// gives {1, 3, 2}, and with the default cap of 2, index 1 is dropped, leaving {3, 2}.
    /// </summary>
    private AnimationNameAndSound RandomNotLast(AnimationNameAndSound[] list, Queue<int> last) {
        
        List<int> freeIndexRange = new List<int>();
        for(int i=0; i<list.Length; i++) {
            if(!last.Contains(i)) {
                freeIndexRange.Add(i);
            }
        }
        
        
        int randIdx = 0;
        if(freeIndexRange.Count > 0) {
            randIdx = freeIndexRange[UnityEngine.Random.Range(0, freeIndexRange.Count)];
        }
        
        last.Enqueue(randIdx);
        if(last.Count > skipLastIdleAnimations) {
            last.Dequeue();
        }
        
        return list[randIdx];
    }

    private AnimationNameAndSound RandomIdleAnimation() {
        if(nextIdleIsHappy) {
            nextIdleIsHappy = false;
            nextIdleIsSadness = false;
            return animHappy;
        }
        else if(nextIdleIsSadness) {
            nextIdleIsHappy = false;
            nextIdleIsSadness = false;
            return animSad;
        } 
        else {
            return RandomNotLast(animIdle, lastIdleAnimations);
        }
    }
    
    /// <summary>
    /// True while the iron shell is shown; Play uses it to pick the close sound.
    /// </summary>
    public bool IsIron { get { return ironEggController.IsShow; } }
    
    private void PlaySound(AudioClip clip) {
        if (clip != null) {
            // Plays on top of anything already playing, scaled by the global listener volume.
            audio.PlayOneShot(clip, AudioListener.volume);
        }
    }
    
    public void StopSound() {
        audio.Stop();
    }

    [UnityEngine.SerializeField]
    private int skipLastIdleAnimations = 2;

    public void PlayHappyOnNextIdle() {
        nextIdleIsHappy = true;
    }

    /// <summary>
    /// Random.Range with ints rolls from 2 up to feathersForHappyAnim minus one. With the default 5
    /// the roll is 2, 3 or 4, so 3 feathers trigger happiness one time in three, 5 or more always,
    /// and 2 or fewer never.
    /// </summary>
    public void PlayHappyOnNextIdle(int feathersCount) {
        if (UnityEngine.Random.Range(2, feathersForHappyAnim) < feathersCount) {
            nextIdleIsHappy = true;
        }
    }

    public void PlaySadOnNextIdle() {
        nextIdleIsSadness = true;
    }

    /// <summary>
    /// Stored only; it takes effect at the next UpdateRotation, on a state change or when a clip
    /// ends, and never while closed.
    /// </summary>
    public void SetRotation(float angle) {
        this.nextRotation = angle;
    }
    
    internal bool IsOpenOut() {
        return state == State.OpenAndOut;
    }
}
