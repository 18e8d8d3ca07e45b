using UnityEngine;

/// <summary>
/// The HUD's score: the points label with the stars filling up, and the point the combo flies to.
/// </summary>
class PointsUIManager : StarstUI
{
	[SerializeField] private TextMesh pointsLabel;
	[SerializeField] private Transform finalPointsTransform;

	public Transform FinalPointsTransform { get { return finalPointsTransform; } }

	public override void SetStars(int points)
	{
		base.SetStars(points);
		pointsLabel.text = points.ToString();
	}
}
