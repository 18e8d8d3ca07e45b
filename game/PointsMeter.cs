/*
 * Animates a score gauge toward targetPoints each frame, either at a fixed rate or by easing,
 * using TimeManager's DeltaRealTime, and redraws it from the rounded current value. The bar width
 * shows only the remainder below 1000, while the thousands count goes into the text and picks the
 * bar color. Start reads the gauge's initial scale as the full 1000-point width and derives a
 * fixed left edge from it, so UpdateUI grows the bar rightward from that edge.
 */
using UnityEngine;
using System.Collections.Generic;

// Scores bars
public class PointsMeter : MonoBehaviour
{
    public GameObject gauge; // display box
    public int targetPoints; // destination points
    public TextMesh ThousandsText; // thousands text
    public GameObject receiverWhenDone; // send "TargetReached" on target stop
    public float speed = 5; // speed of showing
    public bool linear = true; // lerp or linear update

    private float currentPoints;
    private float gaugeLeft;
    private float gaugeMaxSize; // scale of max gauge (1000 pts)

    public List<Color> barColors = new List<Color>(); // colors for every gauge step (by thousands)
	
	void Start ()
	{
		gaugeMaxSize = gauge.transform.localScale.x; // maximum size of gauge
		gaugeLeft = gauge.transform.localPosition.x - gaugeMaxSize * 0.5f; // left edge of gauge in local space
	}

    void Update()
    {
        if (targetPoints != currentPoints)
        {
            if (linear)
            {
                // no lerp
                float delta = targetPoints - currentPoints;
                // Linear mode moves speed points per real second; with speed 5 and a 0.2 s frame
                // that is 5 * 0.2 = 1 point, and the Min/Max clamp keeps it from passing the
                // target.
                float value = TimeManager.Instance.DeltaRealTime * speed;
                if (delta > 0)
                {
                    currentPoints = Mathf.Min(targetPoints, currentPoints + value);
                }
                else
                { // < 0
                    currentPoints = Mathf.Max(targetPoints, currentPoints - value);
                }
                // Only the linear branch notifies the receiver, on the frame the clamp lands
                // exactly on the target.
                if (currentPoints == targetPoints)
                {
                    if (receiverWhenDone != null)
                    {
                        receiverWhenDone.SendMessage("TargetReached", gameObject);
                    }
                }
                UpdateUI(Mathf.RoundToInt(currentPoints));
            }
            else
            {
                // Easing moves a fraction of the remaining gap each frame, so the value approaches
                // the target without being clamped onto it, and this branch sends no TargetReached
                // message.
                currentPoints += (targetPoints - currentPoints) * TimeManager.Instance.DeltaRealTime * speed;
                UpdateUI(Mathf.RoundToInt(currentPoints));
            }
        }
    }

    void UpdateUI(int pts)
    {
        Vector3 pos = gauge.transform.localPosition;
        // For pts = 2350: units = 350 and thousands = 2, so the width is 0.35 of the full gauge
        // and the centre sits at gaugeLeft plus half that width. The color is barColors[2], or the
        // last entry if there are fewer, so barColors must not be empty.
        int units = pts % 1000;
        int thousands = pts / 1000;
        float barSize = (float)units / 1000 * gaugeMaxSize;
        // gauge left-right
        pos.x = gaugeLeft + barSize * 0.5f;
        gauge.transform.localPosition = pos;
        // gauge size
        pos = gauge.transform.localScale;
        pos.x = barSize;
        gauge.transform.localScale = pos;

        gauge.SetColor(barColors[Mathf.Min(thousands, barColors.Count - 1)], MathUtils.ColorChangeType.Emissive);

        ThousandsText.text = thousands.ToString();
    }

    public void Reset(int points)
    {
        // Setting both values equal makes Update idle and redraws the gauge at once without
        // animating.
        currentPoints = points;
        targetPoints = points;
        UpdateUI(points);
    }

}
