using System.Collections;
using UnityEngine;

/// <summary>
/// Pop-up saying that an achievement reached a tier: the title, the achievement's name at that tier
/// and the coins it paid. It stays showTime seconds of real time, so a paused game still sees it go,
/// then removes itself.
/// </summary>
public class WindowAchievement : MonoBehaviour
{
	[SerializeField] private TextMesh titleLabel;
	[SerializeField] private TextMesh nameLabel;
	[SerializeField] private TextMesh coinsLabel;
	[SerializeField] private float showTime = 3f;

	public void Show(EAchievement achie, int level)
	{
		Text.GetText(EText.AchievementUnlocked).SetText(titleLabel);
		Text achievementName = Text.GetAchievement(achie, level);
		if (achievementName != null)
		{
			achievementName.SetText(nameLabel);
		}
		coinsLabel.text = "+" + Achievement.GetAchievementLevelInfo(achie).coins;
		StartCoroutine(HideAfterShowTime());
	}

	IEnumerator HideAfterShowTime()
	{
		yield return StartCoroutine(WaitFor.RealSeconds(showTime));
		Hide();
	}

	public void Hide()
	{
		Destroy(gameObject);
	}
}
