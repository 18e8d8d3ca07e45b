/*
 * Draws a loading bar across the camera view and a label showing the level name and a percentage.
 * Init runs once, lazily from OnEnable or from either setter, and measures the screen width in
 * world units and a bar height equal to one percent of the screen height. SetName resets the bar
 * to zero width and applies the colour; SetProgress scales the bar to the progress and formats the
 * label text.
 */
using UnityEngine;

public class SimpleProgressBar : MonoBehaviour
{
    [SerializeField]
    private TextMesh levelNameTextMesh;
    [SerializeField]
    private GUITextureStretched stretched;
    [SerializeField]
    private Camera targetCamera;
    [SerializeField]
    private Color color = new Color(50.0f / 255.0f, 193.0f / 255.0f, 53.0f / 255.0f);

    private string levelName;
    private float width;
    private float height;
    private bool isInit;

    void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        if (isInit)
            return;

        isInit = true;
        Vector3 rightScreenCorner = targetCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector3 leftScreenCorner = targetCamera.ScreenToWorldPoint(Vector3.zero);
        stretched.transform.position = leftScreenCorner;
        width = rightScreenCorner.x - leftScreenCorner.x;

        Vector3 upperScreenCorner = targetCamera.ScreenToWorldPoint(new Vector3(0, Screen.height * .01f, 0));
        // Clamped to at least 0.01 units, so the bar still shows on a very small screen.
        height = Mathf.Max(upperScreenCorner.y - leftScreenCorner.y, .01f);
    }

    public void SetName(string levelName)
    {
        Init();
        this.levelName = levelName;
        stretched.SetHeight(height);
        stretched.SetWidth(0.0f);
        stretched.renderer.material.color = color;
    }

    public void SetProgress(float progress)
    {
        Init();
        stretched.SetWidth(width * progress);
        // Truncates rather than rounds, so a progress of 0.999 shows as 99%.
        string percent = (int)(progress * 100) + "%";

        Text.GetText(EText.LoadLevel_0_1).FormatText(levelNameTextMesh, levelName, percent);
    }
}
