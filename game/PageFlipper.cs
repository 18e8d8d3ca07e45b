using UnityEngine;

/// <summary>
/// A page whose content turns in place: whether it can turn further in a direction, and what the
/// turned page shows (its textures and content on the page model).
/// </summary>
abstract class PageFlipper : MonoBehaviour {

	public abstract bool CanFlip(bool forward);

	public abstract void PrepareForFlip(ref PageModel pageModel, PageSideEnum side);
}
