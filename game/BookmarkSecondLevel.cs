/*
 * A secondary bookmark that passes show and hide requests to its ShowHideObject and reports that
 * object's show and hide position flags. Selecting it swaps the background texture on the
 * renderer's material instance. A missing component or texture logs a warning with the object's
 * hierarchy path instead of throwing.
 */
using UnityEngine;

class BookmarkSecondLevel : MonoBehaviour
{
    [SerializeField] private EBookSection section;
    [SerializeField] private Texture selected;
    [SerializeField] private Texture unselected;
    [SerializeField] private Renderer bgRenderer;
    [SerializeField] private ShowHideObject showHideObject;
    
    public EBookSection Section
    {
        get { return this.section; }
    }

    public bool IsShown
    {
        // Reads the ShowHideObject without a null check, unlike Show.
        get { return this.showHideObject.IsAtShowPosition; }
    }

    public bool IsHide
    {
        get { return this.showHideObject.IsAtHidePosition; }
    }

    public void Show(bool show, bool instant = false)
    {
        if (showHideObject != null)
        {
            showHideObject.Show(show, instant);
        }
        else
        {
            Debug.LogWarning("showHideObject is null in BookmarkSecondLevel: " + gameObject.Hierarchy());
        }
    }

    public void Select(bool select)
    {
        if (bgRenderer == null)
        {
            Debug.LogWarning("Renderer is null in BookmarkSecondLevel: " + gameObject.Hierarchy());
            return;
        }

        if (selected == null)
        {
            Debug.LogWarning("Selected texture is null: " + gameObject.Hierarchy());
        }

        if (unselected == null)
        {
            Debug.LogWarning("UnSelected texture is null: " + gameObject.Hierarchy());
        }

        // A missing texture is only warned about and is still assigned, which leaves the material
        // with no main texture.
        bgRenderer.material.mainTexture = select ? selected : unselected;
    }
}
