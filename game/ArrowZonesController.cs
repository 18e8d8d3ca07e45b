/*
 * Guides the ball through a chain of tagged arrow zones in priority order by drawing a dotted line
 * from the ball to the next zone it must reach. Start collects and sorts the zones and subscribes
 * to game events. Each time the ball is ready for a shot the line is redrawn, and shooting clears
 * it. When the current zone fires, the target moves to the next zone. After the last zone, every
 * zone is destroyed and the game events are unsubscribed.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class ArrowZonesController : MonoBehaviour
{
	public BallControlAntDot antTrailPrefab;

	/// <summary>
	/// Index into the sorted zones of the zone the arrow points at; it equals zones.Count once all
	/// zones are passed.
	/// </summary>
	private int currentZone;

	private readonly List<ArrowGameZone> zones = new List<ArrowGameZone>();

	/// <summary>
	/// Dot instances that DrawArrow reuses across redraws and that ClearDots destroys.
	/// </summary>
	private readonly List<BallControlAntDot> dots = new List<BallControlAntDot>();

	public void Start()
	{
		zones.Clear();
		var zonesGO = GameObject.FindGameObjectsWithTag("TutorialArrow");
		foreach (var zone in zonesGO)
		{
			var actionGameZone = zone.GetComponent<ArrowGameZone>();
			if (actionGameZone != null)
			{
				actionGameZone.OnFireEvent += OnZoneFireEvent;
			}
			zones.Add(actionGameZone);
		}
        // Sort uses ArrowGameZone.CompareTo, so zones run from lowest to highest priority.
        zones.Sort();
	    // List.Sort is not stable, so zones with equal priority have no fixed order; such pairs
	    // are only logged as a warning.
	    CheckZonePriorities();
		if (GameScript.Instance == null)
		{
			return;
		}
		
		GameScript.Instance.OnBallShotEvent += OnBallShotEvent;
		GameScript.Instance.OnReadyForShotEvent += OnReadyForShot;
		BallBehavior ball = GameScript.Instance.CurrentBall;
		// Draws the arrow at once when the ball is already idle or aiming, rather than waiting for
		// the next ready event.
		if (ball.IsIdle || ball.IsAiming)
		{
			OnReadyForShot(GameScript.Instance);
		}
	}

    private void CheckZonePriorities()
    {
        // Because the list is sorted, comparing neighbours is enough to find every pair of equal
        // priorities.
        for (int index = 0, count = zones.Count - 1; index < count; index++)
        {
            if (zones[index].priority != zones[index + 1].priority)
            {
                continue;
            }

            var exceptionMessage = string.Format("Zones {0} and {1} are having same priority: {2}",
                zones[index], zones[index + 1], zones[index].priority);
            Debug.LogWarning(exceptionMessage);
        }
    }

    private void OnBallShotEvent(GameScript gameScript)
	{
		ClearDots();
	}

	private void OnReadyForShot(GameScript gameScript)
	{
		if (currentZone >= zones.Count)
		{
			return;
		}
		var startPos = gameScript.CurrentBall.transform.position;
		DrawArrow(startPos, zones[currentZone].transform.position);
	}

	private void OnZoneFireEvent(ArrowGameZone actionGameZone)
	{
		// Only the zone currently pointed at advances the chain; zones fired out of order are
		// ignored.
		if (currentZone >= zones.Count || actionGameZone != zones[currentZone])
		{
			return;
		}

		++currentZone;
		if (currentZone >= zones.Count)
		{
			// Called directly to unsubscribe and destroy all zones once the last one is reached;
			// the controller itself stays alive.
			OnDestroy();
		}
	}

	public void DrawArrow(Vector3 startPos, Vector3 endPos)
	{
	    // Places one dot per whole unit of ray.length, excluding both ends. For a length of 3.5
	    // the steps are 1, 2 and 3, and the dots sit at 1/3.5, 2/3.5 and 3/3.5 of the way from
	    // start to end.
	    var ray = new TrajectorySection(startPos, endPos);
        var index = 0;

        for (var step = index + 1f; step < ray.length; step++)
		{
		    BallControlAntDot antDot;
		    // Existing dots are reused in order, and new ones are instantiated only when this line
		    // needs more dots than the previous drawing had.
		    if (index < dots.Count)
		    {
                antDot = dots[index];
		    }
		    else
		    {
                antDot = (BallControlAntDot)Instantiate(antTrailPrefab);
                dots.Add(antDot);
		    }

		    antDot.IsTip = false;

            var trans = antDot.transform;
            var pos = Vector3.Lerp(startPos, endPos, step / (float)ray.length);
            var dir = endPos - startPos;
            // Atan2(x, z) gives the yaw around the Y axis, so each dot faces along the line on the
            // horizontal plane.
            var angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
            trans.position = pos;
            trans.rotation = Quaternion.identity;
            trans.Rotate(0f, angle, 0f);
            index++;
        }
        // Dots left over from a longer earlier line are destroyed and dropped from the list.
        for (int i = index; i < dots.Count; i++)
        {
            Destroy(dots[i].gameObject);
        }
        dots.RemoveRange(index, dots.Count - index);

        // Only the final dot is marked as the tip; the loop has already cleared the flag on every
        // reused dot.
        if (dots.Count > 0)
        {
            dots[dots.Count - 1].IsTip = true;
        }
	}

	private void ClearDots()
	{
		foreach (var dot in dots)
		{
			Destroy(dot.gameObject);
		}
		dots.Clear();
	}

	/// <summary>
	/// Editor menu action that always draws from the ball to the first zone, whatever currentZone
	/// is.
	/// </summary>
	[ContextMenu("Redraw")]
	private void DebugDraw()
	{
		var ball = GameScript.Instance.CurrentBall;
		DrawArrow(ball.transform.position, zones[0].transform.position);
	}

	private void OnDestroy()
	{
		if (GameScript.Instance != null)
		{
			GameScript.Instance.OnBallShotEvent -= OnBallShotEvent;
			GameScript.Instance.OnReadyForShotEvent -= OnReadyForShot;
		}
		// Zones that are already destroyed compare equal to null in Unity and are skipped.
		var goArrows = zones.Where(zone => zone != null);
		foreach (var actionGameZone in goArrows)
		{
			actionGameZone.OnFireEvent -= OnZoneFireEvent;
			Destroy(actionGameZone.gameObject);
		}
	}
}
