using UnityEngine;

/// <summary>
/// HUD icon counting the shots taken on the level.
/// </summary>
class GameShotsCounter : MonoBehaviour
{
	[SerializeField] private TextMesh label;

	private int count;

	public void Change(int amount)
	{
		SetCount(count + amount);
	}

	public void SetCount(int count)
	{
		this.count = count;
		label.text = count.ToString();
	}
}
