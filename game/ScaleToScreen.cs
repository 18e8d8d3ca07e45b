/*
 * On enable, rescales the object so its width spans widthInPercents of the screen at its distance
 * from targetCamera, keeping its x:y proportion.
 */
using UnityEngine;

internal class ScaleToScreen : MonoBehaviour
{
    public float distanceToCamera;

    [SerializeField]
    private Camera targetCamera;

    [SerializeField]
    private float widthInPercents = 0.6f;

    private void OnEnable()
    {
        distanceToCamera = (targetCamera.transform.position - transform.position).magnitude;

        // On a 1000 px wide screen with 0.6, left is 200 px and right is 800 px.
        float left = (1f - widthInPercents) * Screen.width / 2f;
        float right = Screen.width - left;
        float bottom = left;
        float top = Screen.height - bottom;

        Vector3 lowerLeft = targetCamera.ScreenToWorldPoint(new Vector3(left, bottom, distanceToCamera));
        Vector3 upperRight = targetCamera.ScreenToWorldPoint(new Vector3(right, top, distanceToCamera));

        float maxScale = Mathf.Max(transform.localScale.x, transform.localScale.y);
        // Dividing by the larger axis sets that axis to 1, e.g. (2, 1) becomes (1, 0.5); both axes
        // are then multiplied by the world width.
        transform.localScale = new Vector3(transform.localScale.x / maxScale, transform.localScale.y / maxScale, 1f);
        transform.localScale = new Vector3(transform.localScale.x * (upperRight.x - lowerLeft.x), transform.localScale.y * (upperRight.x - lowerLeft.x), 1f);
    }
}
