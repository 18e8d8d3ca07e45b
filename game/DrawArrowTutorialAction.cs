using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Points the tutorial's arrow at a step's target (the egg, the hole, a button of the abilities
/// panel, or objects of the level), following it on screen, until the step is left. The arrow
/// is drawn by the tutorial's camera over the camera that draws the target.
/// </summary>
public class DrawArrowTutorialAction : MonoBehaviour, ITutorialAction
{
    [SerializeField]
    private GameObject arrow;

    /// <summary>
    /// Distance of the arrow in front of the tutorial camera.
    /// </summary>
    [SerializeField]
    private float distance = 10f;

    private List<GameObject> targets;
    private Vector3 offset;
    private bool active;
    private bool shown = true;

    void Awake()
    {
        Tutorial.RegisterAction(this);
        arrow.SetActive(false);
    }

    void OnDestroy()
    {
        Tutorial.UnRegisterAction(this);
    }

    public void Init(TutorialActionParams tutorialActionParams)
    {
        var arrowParams = (DrawArrowTutorialActionParams)tutorialActionParams;
        // Custom targets are the level's own objects named on the step.
        if (arrowParams.target == TutorialTarget.Custom)
            targets = arrowParams.customTargets;
        else
            targets = Tutorial.Helper.Get(arrowParams.target);
        offset = arrowParams.offset;
    }

    public void Activate()
    {
        active = true;
        shown = true;
        UpdateArrow();
    }

    public void Reset()
    {
        active = false;
        targets = null;
        arrow.SetActive(false);
    }

    /// <summary>
    /// Hides the arrow for a while (or shows it again) without ending it.
    /// </summary>
    public void Show(bool show)
    {
        shown = show;
        UpdateArrow();
    }

    void LateUpdate()
    {
        if (active)
            UpdateArrow();
    }

    void UpdateArrow()
    {
        // The first target still alive is pointed at; with none left the arrow hides.
        if (!active || !shown || !Tutorial.HasNotNull(targets))
        {
            arrow.SetActive(false);
            return;
        }
        var target = Tutorial.FirstNotNull(targets);
        var tutorialCamera = Tutorial.Instance.tutorialCamera;
        var targetCamera = CameraDrawing(target, tutorialCamera);
        if (targetCamera == null)
        {
            arrow.SetActive(false);
            return;
        }
        var screenPoint = targetCamera.WorldToScreenPoint(target.transform.position);
        arrow.transform.position = tutorialCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, distance)) + offset;
        arrow.SetActive(true);
    }

    /// <summary>
    /// The camera that draws the target's layer: the game camera for the egg and the hole, the UI
    /// camera for the buttons.
    /// </summary>
    static Camera CameraDrawing(GameObject target, Camera tutorialCamera)
    {
        foreach (var cam in Camera.allCameras)
        {
            if (cam != tutorialCamera && (cam.cullingMask & (1 << target.layer)) != 0)
                return cam;
        }
        return null;
    }
}

public class DrawArrowTutorialActionParams : TutorialActionParams
{
    public TutorialTarget target;

    /// <summary>
    /// The objects pointed at when the target is Custom.
    /// </summary>
    public List<GameObject> customTargets = new List<GameObject>();

    public Vector3 offset;

    public override ITutorialAction RelatedAction
    {
        get { return Tutorial.GetAction<DrawArrowTutorialAction>(); }
    }
}
