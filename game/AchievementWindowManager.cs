/*
 * Keeps one persistent instance that spawns achievement windows from a template and remembers the
 * most recent one. ShowWindow forwards to the instance, which clones the template and calls Show
 * on the clone, while CloseWindow hides that clone only when both the instance and the window
 * exist.
 */
using UnityEngine;

internal class AchievementWindowManager : MonoBehaviour
{
    public static AchievementWindowManager Instance { get; private set; }

    public WindowAchievement achievementWindowTemplate;

    private WindowAchievement currentAchievementWindow;

    public bool IsAchievementWindowActive
    {
        get { return (null != currentAchievementWindow); }
    }

    void Awake()
    {
        // A second instance destroys only this component, so the first one stays as Instance.
        if (Instance != null)
        {
            Destroy(this);
            return;
        }
        
        Instance = this;
        DontDestroyOnLoad(this);
    }

	public void ShowAchievementWindow(EAchievement achie, int nextLevel)
	{
		WindowAchievement template = achievementWindowTemplate;
		GameObject go = Instantiate(template.gameObject) as GameObject;
		currentAchievementWindow = go.GetComponent<WindowAchievement>();
		currentAchievementWindow.Show(achie, nextLevel);
	}

    public static void CloseWindow()
    {
        if (Instance && Instance.currentAchievementWindow)
        {
            Instance.currentAchievementWindow.Hide();
        }
    }

	/// <summary>
	/// Needs an instance that has already run Awake, because Instance is null before that.
	/// </summary>
	public static void ShowWindow(EAchievement achie, int nextLevel)
	{
		Instance.ShowAchievementWindow(achie, nextLevel);
	}
}
