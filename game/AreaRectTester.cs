using UnityEngine;

/// <summary>
/// A copy of the book's view, brought into a finished level to learn where the game picture lands on
/// the book's page: the page area as the book camera sees it, and the page texture it is drawn over.
/// </summary>
public class AreaRectTester : MonoBehaviour
{
    /// <summary>
    /// The page picture the grabbed game view is drawn over.
    /// </summary>
    public Texture2D bookTexture;

    [SerializeField]
    private Camera bookCamera;

    /// <summary>
    /// The part of the page that shows the game.
    /// </summary>
    [SerializeField]
    private Renderer area;

    /// <summary>
    /// The page area in the book camera's viewport (0..1), as a camera rect.
    /// </summary>
    public Rect GetTextureAreaInBook()
    {
        Bounds bounds = area.bounds;
        Vector3 min = bookCamera.WorldToViewportPoint(bounds.min);
        Vector3 max = bookCamera.WorldToViewportPoint(bounds.max);
        float left = Mathf.Min(min.x, max.x);
        float bottom = Mathf.Min(min.y, max.y);
        return new Rect(left, bottom, Mathf.Max(min.x, max.x) - left, Mathf.Max(min.y, max.y) - bottom);
    }
}
