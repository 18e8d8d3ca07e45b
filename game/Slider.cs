/*
 * Turns touches on graduation colliders into a discrete slider position. While the mouse button is
 * held, each frame casts a ray from the camera. For a hit item, it moves the knob to the first
 * position plus that item's graduation times the step, then raises OnChange. With N items there
 * are N-1 steps between the first and last positions. Subclasses override Initialize, which Start
 * calls, to set the starting graduation.
 */
using System.Collections.Generic;
using UnityEngine;

public class Slider : MonoBehaviour
{
    public delegate void voidDelegate();

    public event voidDelegate OnChangeGraduation;

	public Vector3 firstPositionGraduation;
	public Vector3 lastPositionGraduation;
	[SerializeField]
	private Camera mainCamera;
	[SerializeField]
	protected bool pauseMenuSlider;
	[SerializeField]
	protected GameObject slider;

	[SerializeField]
	private List<SliderItemGraduation> SliderItems = new List<SliderItemGraduation>();

    private float rayCastDistance = 500;

    private Vector3 stepVector;
    public Vector3 StepVector
    {
        get
        {
			// Computed lazily; a zero result, such as from equal endpoints, is recomputed on every
			// read.
			if (stepVector == Vector3.zero)
			{
				// Example: five items give Graduation 4, so endpoints at x 0 and x 2 give a step
				// of 0.5.
				stepVector = (lastPositionGraduation - firstPositionGraduation) / (float)Graduation;
			}

			return stepVector;
        }
    }

    protected int currentGraduation;

    protected int Graduation
    {
        get { return SliderItems.Count - 1; }
    }

    protected virtual void Start()
    {
		if (pauseMenuSlider) 
		{
			// Pause menu sliders look up their camera by tag at start instead of using the
			// serialized one.
			mainCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		}

		Initialize();
    }

	
	void Update()
	{

		if (Input.GetMouseButton(0)) 
		{
			if (mainCamera == null)
				return;
			
			Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();

			foreach (SliderItemGraduation item in SliderItems) 
			{
				if (item.CachedCollider.Raycast(ray, out hit, rayCastDistance)) 
				{
					ChangeGraduation(item.graduation);
				}
			}
		}

	}

    private void ChangeGraduation(int graduation)
    {
        // Hitting the same graduation again does nothing, so the event fires only when the value
        // changes.
        if (currentGraduation != graduation)
        {
            currentGraduation = graduation;
            SetSliderOnGraduation(graduation);
            OnChange();
        }
    }

    protected void SetSliderOnGraduation(int graduation)
    {
        slider.transform.localPosition = firstPositionGraduation + (graduation * StepVector);
    }

    protected virtual void OnChange()
    {
        if (null != OnChangeGraduation)
            OnChangeGraduation();
    }

	public virtual void Initialize()
	{

	}
}
