using UnityEngine;

/// <summary>
/// The mini-game screen shared by the mini-games: the counters, the play, pause, resume, restart
/// and quit buttons (their ButtonMessage sends Play, Pause, Resume, Restart or Quit to this object,
/// as the back key's EscapeButtonController sends Quit) and the result window. Each game links the
/// start, pause and restart events to its own controller.
/// </summary>
public abstract class AMiniGameConnector : MonoBehaviour
{
    /// <summary>
    /// Where collected coins fly to on the screen: the coin counter.
    /// </summary>
    [SerializeField]
    private Transform finalPoint;

    [SerializeField]
    private GameObject hud;
    [SerializeField]
    private TextMesh pointsLabel;
    [SerializeField]
    private TextMesh distanceLabel;

    [SerializeField]
    private GameObject playButton;
    [SerializeField]
    private GameObject pauseWindow;

    [SerializeField]
    private GameObject winWindow;
    [SerializeField]
    private TextMesh winPointsLabel;
    [SerializeField]
    private TextMesh winBestPointsLabel;
    [SerializeField]
    private TextMesh winDistanceLabel;
    [SerializeField]
    private TextMesh winBestDistanceLabel;
    [SerializeField]
    private TextMesh winRewardLabel;
    /// <summary>
    /// One fill per star, scaled from 0 to 1 by how much of that star the game earned.
    /// </summary>
    [SerializeField]
    private Transform[] winStarFills;

    private bool isPaused;

    public Transform FinalPoint
    {
        get { return finalPoint; }
    }

    public void SetPoints(int points)
    {
        pointsLabel.text = points.ToString();
    }

    public void SetDistance(int distance)
    {
        distanceLabel.text = distance.ToString();
    }

    /// <summary>
    /// Pays the reward, reports the finished game and shows its results in place of the counters.
    /// </summary>
    public void ShowWin(MiniGameResults results, int miniGameId)
    {
        Persistence.AddMoney(results.Reward);
        Statistics.Analytics.MiniGameComplete(miniGameId, results.points, results.Reward);

        winPointsLabel.text = Text.Format(EText.PointsMiniGame_0, results.points);
        winBestPointsLabel.text = Text.Format(EText.BestPointsMiniGame_0, results.bestPoints);
        winDistanceLabel.text = Text.Format(EText.DistanceMiniGame_0, results.distance);
        winBestDistanceLabel.text = Text.Format(EText.BestDistanceMiniGame_0, results.bestDistance);
        winRewardLabel.text = Text.Format(EText.TotalCoinsMiniGame_0, results.Reward);

        // Stars 2.5 fill the first two stars and half of the third.
        for (int i = 0; i < winStarFills.Length; i++)
        {
            winStarFills[i].localScale = Vector3.one * Mathf.Clamp01(results.Stars - i);
        }

        hud.SetActive(false);
        winWindow.SetActive(true);
    }

    protected void ShowHud(bool show)
    {
        hud.SetActive(show);
    }

    #region Buttons
    public void Play()
    {
        playButton.SetActive(false);
        OnStarted();
    }

    public void Pause()
    {
        SetPause(true);
    }

    public void Resume()
    {
        SetPause(false);
    }

    public void Restart()
    {
        // A restart from the pause window runs the game again before it is restarted.
        if (isPaused)
        {
            SetPause(false);
        }
        OnRestarted();
    }

    /// <summary>
    /// Back to the book, at the minigames spread, or at the next location when the minigame was
    /// loaded after the last level of its tier.
    /// </summary>
    public void Quit()
    {
        if (isPaused)
        {
            SetPause(false);
        }
        int tier = MinigamesManager.LastMinigameLoadedIndex;
        if (MinigamesManager.GetQuitSetting(tier) == MinigamesManager.EQuitSetting.NextLocation)
        {
            BookStartPosition.ShowComicsAndTransition(tier);
        }
        else
        {
            BookStartPosition.Create(EBookSection.MiniGames, 0);
        }
        SceneManager.Instance.LoadMainMenuAsync();
    }
    #endregion

    private void SetPause(bool pause)
    {
        isPaused = pause;
        GameTime.Pause(pause);
        pauseWindow.SetActive(pause);
        OnPaused(pause);
    }

    protected abstract void OnStarted();
    protected abstract void OnPaused(bool isPause);
    protected abstract void OnRestarted();
}
