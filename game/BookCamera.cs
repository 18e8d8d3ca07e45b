using UnityEngine;

/// <summary>
/// The camera over the book. It rests over the open spread (menu), comes down close over the game
/// spread where a level's last frame lies (game), and goes from panel to panel of a comic page. A move
/// takes timeout seconds of real time; a comic panel is held timeoutComicShow seconds.
/// </summary>
[RequireComponent(typeof(Camera))]
public class BookCamera : MonoBehaviour
{
    public float timeout = 1f;
    public float timeoutComicShow = 3f;

    [SerializeField]
    private Transform menuPoint;
    [SerializeField]
    private Transform gamePoint;
    /// <summary>
    /// The panels of a comic page, in reading order.
    /// </summary>
    [SerializeField]
    private Transform[] comixPoints;

    private Transform target;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private float startTime;
    private bool moving;

    public void ToMenu(bool instant)
    {
        MoveTo(menuPoint, instant);
    }

    public void ToGame(bool instant)
    {
        MoveTo(gamePoint, instant);
    }

    public void ToComix(bool instant, int panel)
    {
        MoveTo(comixPoints[panel], instant);
    }

    private void MoveTo(Transform point, bool instant)
    {
        target = point;
        if (instant || timeout <= 0f)
        {
            transform.position = point.position;
            transform.rotation = point.rotation;
            moving = false;
            return;
        }
        startPosition = transform.position;
        startRotation = transform.rotation;
        startTime = Time.realtimeSinceStartup;
        moving = true;
    }

    private void LateUpdate()
    {
        if (!moving)
        {
            return;
        }
        float t = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / timeout);
        float eased = MathUtils.Ease2(t);
        transform.position = Vector3.Lerp(startPosition, target.position, eased);
        transform.rotation = Quaternion.Slerp(startRotation, target.rotation, eased);
        if (t >= 1f)
        {
            moving = false;
        }
    }
}
