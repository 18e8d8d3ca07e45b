using UnityEngine;
using System;
/// <summary>
/// Component that allows to create the animation of changing position, rotation and scale
/// of the object, changing these values is made by hiding and showing effect, thus there are
/// 6 properties each of which indicates the value of position, rotation and scale in 
/// respective hiding and showing positions.
/// </summary>
public class ShowHideObject : MonoBehaviour {
    [SerializeField]
    protected Transform obj;
    [SerializeField]
    protected Transform show;
    [SerializeField]
    protected Transform hide;
    [SerializeField]
    protected bool useRotation;
    [SerializeField]
    protected bool usePosition = true;
    [SerializeField]
    protected bool useScale;
    protected Spring spring;
    public bool isMoving;
    private float stiffness = 10;
    private float damping = 0.45f;
    /// <summary>
    /// Forwards to the spring, so subscribing before Init has run throws on a null spring.
    /// </summary>
    virtual public event Action Finished
    {
        add
        {
            spring.Finished += value;
        }
        remove
        {
            spring.Finished -= value;
        }
    }
    protected DeltaCalculator realtime = new DeltaCalculator();
    public Transform Obj
    {
        get { return obj; }
    }

    /// <summary>
    /// Indicates whether object's parameters are same as of showing position
    /// </summary>
    virtual public bool IsAtShowPosition
    {
        get 
        {
            bool res = true;
            // When obj or show is unassigned, that check is skipped and the result stays true.
            if (obj && show && usePosition)
            {
                res &= (obj.transform.localPosition == show.localPosition);
            }
            if (obj && show && useScale)
            {
                res &= (obj.transform.localScale == show.localScale);
            }
            if (obj && show && useRotation)
            {
                res &= (obj.transform.localRotation == show.localRotation);
            }

            return res;
        }
    }
    virtual public bool IsAtHidePosition
    {
        get
        {
            bool res = true;
            if (obj && hide && usePosition)
            {
                res &= (obj.transform.localPosition == hide.localPosition);
            }
            if (obj && hide && useScale)
            {
                res &= (obj.transform.localScale == hide.localScale);
            }
            if (obj && hide && useRotation)
            {
                res &= (obj.transform.localRotation == hide.localRotation);
            }

            return res;
        }
    }




    /// <summary>
    /// Initilizes spring only when it's needed
    /// </summary>
    protected virtual void Init()
    {
        // Spring value 0 is the hide pose and 1 is the show pose, as Set shows. The object
        // therefore starts settled at hide.
        if (spring == null)
        {
            spring = new Spring(stiffness, damping);
            spring.Reset(0, 0);
            spring.Finish();
        }
    }
    protected virtual void Awake()
    {
        Init();
    }


    /// <summary>
    /// Shows object instantly or performets an assigned animation of showing/hiding
    /// </summary>
    /// <param name="newState"> Indicates showing or hiding when true or false </param>
    /// <param name="instant"> indicates whether to instantanly show/hide object or to do an animation  </param>
    virtual public void Show(bool newState = true, bool instant = false)
    {
        // A destroyed Unity object compares equal to null, which guards calls made after
        // destruction.
        if (this == null)
        {
            return;
        }
        Init();
        if (newState)
        {
            // Re-targets only when the target differs, so repeated calls with the same state do
            // not restart the motion.
            if (spring.Target == 0)
            {
                spring.Reset(0, 1);
            }

        }
        else
        {
            if (spring.Target == 1)
            {
                spring.Reset(1, 0);
            }
        }
        if (instant)
        {
            // Instant mode settles the spring and applies the pose in the same call.
            spring.Finish();
            Set();
        }
        // Otherwise Update drives the spring while isMoving is true.
        isMoving = (spring.Value != spring.Target);
    }


    /// <summary>
    /// Sets the position, rotation and scale of the object according to
    /// the animation value.
    /// </summary>
    protected virtual void Set()
    {
        if (this == null)
        {
            return;
        }
        // Each enabled channel needs obj, show and hide assigned.
        if (usePosition)
        {
            obj.transform.localPosition = Vector3.Lerp(hide.localPosition, show.localPosition, spring.Value);
        }
        if (useRotation)
        {
            obj.transform.localRotation = Quaternion.Lerp(hide.localRotation, show.localRotation, spring.Value);
        }
        if (useScale)
        {
            obj.transform.localScale = Vector3.Lerp(hide.localScale, show.localScale, spring.Value);
        }
    }

    protected virtual void Update()
    {
        // Real time keeps the animation running while the time scale is zero.
        realtime.Update(Time.realtimeSinceStartup);
        if (isMoving)
        {
            spring.Update(realtime.lastDelta);
            Set();
            if (spring.Value == spring.Target)
            {
                isMoving = false;
            }
        }
    }

    /// <summary>
    /// Editor context-menu entries that apply the pose instantly.
    /// </summary>
    [ContextMenu("Show")]
    protected void ShowNow()
    {
        Show(true, true);
    }
    [ContextMenu("Hide")]
    protected void HideNow()
    {
        Show(false, true);
    }

}
