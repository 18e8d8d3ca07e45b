/*
 * Runs the level-complete window. It slides the window and background in and counts per-category
 * points into the total score and stars. Star rewards fly into the money label, and after a delay
 * the Facebook results panel appears; the player then leaves for the next level, a minigame or the
 * main menu. Initialize stores the results; the window mover's Finished event leads to
 * WindowShowComplete, which starts the mini cloud counters, and their finish calls
 * StartShowFacebookWindow. currentState records the phase so TapToSkip can jump ahead. Friend
 * scores arrive asynchronously, are trimmed to a top-three list that includes the player, and are
 * stored through PlayersFB, whose setter notifies a listener.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Helpers;
using Social.Facebook;
using UnityEngine;
using VictoryWindow;

internal class FinalWindowUI : UIController
{
    #region Inspector properties

    [SerializeField]
    private TextMeshFormatter labelLevelName;
    [SerializeField]
    private TextMesh labelTotalScore;
    [SerializeField]
    private TextMesh labelTotalMoney;
    [SerializeField]
    private GameObject bestScoreItem;

    [SerializeField]
    private StarsUISpecial stars;
    [SerializeField]
    private List<RewardLabel> rewardLabels;

    [SerializeField]
    private ShowHideObject windowMover;
    [SerializeField]
    private ColorShowHideObject backgroundFadeMover;

    [SerializeField]
    private MiniCloudController miniCloudController;
    [SerializeField]
    private VictoryFacebookWindow contentShower;

    [SerializeField]
    private FlyItem flyMoney;


    [SerializeField]
    private float timeIncrease = 0.8f;
    [SerializeField]
    private float timeDelayShowFb = 5;

    [SerializeField]
    private AudioClip fbShowShound;

    [SerializeField]
    private AudioSource SoundTickSource;

    #endregion

    /// <summary>
    /// Score shown so far; it grows as each cloud's points are added and drives the stars' fill.
    /// </summary>
    private float currentScoreView;

    private int currentLevel;
    private int currentTier;
    private int feathersTotal;
    /// <summary>
    /// Money reward per star index. Zero entries get no fly-in, and the sum of all entries is
    /// subtracted from current money to get the pre-reward amount.
    /// </summary>
    private int[] rewardForStars;
    private PlayerInfo playerInfo;

    // Данные о игроках из FB для отображения в окне ввиде FacebookPlayer
    private FacebookPlayerData[] playersFB;

    /// <summary>
    /// Assigning raises OnRefreshPlayerFB, so a listener added after login shows the panel as soon
    /// as fresh friend data arrives.
    /// </summary>
    private FacebookPlayerData[] PlayersFB
    {
        get
        {
            return playersFB;
        }
        set
        {
            playersFB = value;
            if (OnRefreshPlayerFB != null)
            {
                OnRefreshPlayerFB();
            }
        }
    }

    // Событие поступивших данных из FB
    private event System.Action OnRefreshPlayerFB;

    /// <summary>
    /// Starts at CountPoints, the first enum value, until counting finishes.
    /// </summary>
    private EState currentState;
    /// <summary>
    /// Set once the window has slid in and counting has begun; taps before that are ignored.
    /// </summary>
    private bool isInitialized;

    public void Initialize(PlayerInfo playerInfo, int[] rewardForStars, int feathersTotal)
    {
        if (audio != null)
        {
            audio.Play();
        }
        // Counting starts only when the slide-in finishes, through WindowShowComplete.
        windowMover.Finished += WindowShowComplete;
        windowMover.Show(true, false);


        backgroundFadeMover.gameObject.SetActive(true);
        backgroundFadeMover.Show(true, false);
        backgroundFadeMover.Finished += HandleHideBackground;


        this.playerInfo = playerInfo;
        this.rewardForStars = rewardForStars;

        this.feathersTotal = feathersTotal;
        // Without a current scene, level and tier both fall back to 0.
        currentLevel = SceneManager.Instance.CurrentScene != null ? SceneManager.Instance.CurrentScene.levelIndex : 0;
        currentTier = SceneManager.Instance.CurrentScene != null ? SceneManager.Instance.CurrentScene.tierIndex : 0;

        labelLevelName.SetText(string.Format("{0}. {1}", 
            Text.LevelNumberStringShort(currentTier, currentLevel), Text.Level(currentTier, currentLevel).text));

        // The money label starts at the amount before this level's star rewards, so the fly-in can
        // count up to the stored total.
        labelTotalMoney.text = GetMoneyBeforeIncrease().SplitBy1000();
        labelTotalScore.text = Text.Format(EText.TotalCoinsMiniGame_0, 0);

        InitializeRewardForStarsLabels();
        bestScoreItem.SetActive(false);

        // Star thresholds as fractions of the three-star score. Example: thresholds 100, 200 and
        // 400 give 0.25, 0.5 and 1.
        var starsPercents = new float[]
        {
            (float) playerInfo.pointsForStars[0]/playerInfo.pointsForStars[2],
            (float) playerInfo.pointsForStars[1]/playerInfo.pointsForStars[2],
            (float) playerInfo.pointsForStars[2]/playerInfo.pointsForStars[2]
        };

        // currentScoreView is still 0 here, so the stars start from an empty score.
        stars.Init((int)currentScoreView, starsPercents, playerInfo.pointsForStars[2],
            playerInfo.previous.Stars(Profile.GetPointsForAllStars(currentTier, currentLevel)));


        // Only stars that carry a reward get the money fly-in hooked to their punch.
        // rewardForStars indices are used as indices into stars.Stars.
        for (int i = 0; i < rewardForStars.Length; ++i)
        {
            if (rewardForStars[i] == 0)
                continue;
            if (stars.Stars != null) stars.Stars[i].Punched += FlyItemStart;
        }

        //После инициализации окна сразу запрашиваем данные с ФБ, что бы не ждать
        if(Social.SocialConnection.IsFacebookLoggedIn)
        {
            RefreshFacebookFriendData();
        }
    }

    public void LoginFB()
    {
        Debug.Log("Start fb login");
        //Запускаем сценарий логина на ФБ. И слушаем - удачно ли вошел в систему 
        SocialServerManager.LoginFacebook(OnLogin);
    }

    void OnLogin(bool isLogin)
    {
        Debug.Log("LoginFB. Islogin = " + isLogin );
        // On success the not-logged-in button goes away, and ShowFacebookPlayer waits for the next
        // PlayersFB assignment, which the refresh below causes.
        if (isLogin)
        {
            contentShower.HideContentNotLogged(); // Убираем кнопку, что бы по ней не кликали
            OnRefreshPlayerFB += ShowFacebookPlayer;
            RefreshFacebookFriendData();
        }
    }

    // После того как анимация скрытия (запуска анимации в основном коде) и выключения бека закончилась, удаляем бек
    private void HandleHideBackground()
    {
        backgroundFadeMover.Finished -= HandleHideBackground;
        backgroundFadeMover.gameObject.SetActive(false);
    }

    // Выводим данные про игроков
    private void ShowFacebookPlayer()
    {
        // Removes itself so later refreshes do not reopen the panel.
        OnRefreshPlayerFB -= ShowFacebookPlayer;
        contentShower.Initialize(PlayersFB);
        contentShower.Show();
    }

    private void RefreshFacebookFriendData()
    {
        // InitializePlayersFB receives this level's friend scores when the request completes.
        Social.SocialConnection.GetResultForLevel(currentTier, currentLevel, InitializePlayersFB);
    }

    private void WindowShowComplete()
    {
        windowMover.Finished -= WindowShowComplete;
        // One counter per category: feathers as collected/total, combos, and the superfeather as 0
        // or 1. IncreaseTotalScoreLabel is the callback that adds a counter's points to the total.
        var cloudController = new CloudIncreaseInfo[]
        {
            new CloudIncreaseInfo("{0}/" + feathersTotal, playerInfo.collectedFeathers.Count,
                playerInfo.pointsForFeathers, timeIncrease),
            new CloudIncreaseInfo("{0}", playerInfo.comboCollected, playerInfo.pointsForCombo, timeIncrease),
            new CloudIncreaseInfo("{0}",
                playerInfo.IsSuperfeatherCollected ? 1 : 0, playerInfo.pointsForSuperfeather, timeIncrease),
        };
        miniCloudController.Initialize(cloudController, IncreaseTotalScoreLabel);
        // When the counters finish, the flow moves on to the delayed Facebook panel.
        miniCloudController.OnFinish += StartShowFacebookWindow;
        miniCloudController.Run();
        isInitialized = true;
        SoundTickSource.Play();
    }

    private void InitializeRewardForStarsLabels()
    {
        for (int i = 0; i < rewardLabels.Count; ++i)
        {
            // Label i shows the reward of star i with a leading plus sign, for example +50.
            rewardLabels[i].Label.text = string.Format("+{0}", rewardForStars[i]);
        }
    }

    private void IncreaseTotalScoreLabel(CloudIncreaseInfo increaseData)
    {
        // Counts up from the old total to the new one over timeIncrease seconds, then recomputes
        // the stars. Example: a total of 300 plus a cloud worth 150 animates from 300 to 450.
        var newValue = currentScoreView + increaseData.valueRight;
        IncreasingLabel increasingLabel = IncreasingLabel.CreateAt(labelTotalScore);
        increasingLabel.valueFormatString = Text.Get(EText.TotalCoinsMiniGame_0);
        increasingLabel.Set(currentScoreView, newValue);
        increasingLabel.Run(0, timeIncrease);
        currentScoreView = newValue;
        stars.SetStars((int)currentScoreView);
    }

    /// <summary>
    /// Fast mode removes any running counter so it cannot overwrite the final text. The slow path
    /// leaves currentScoreView as it is.
    /// </summary>
    private void IncreaseTotalScoreLabel(float endValue, bool fast = false)
    {
        if (fast)
        {
            if (labelTotalScore.GetComponent<IncreasingLabel>())
            {
                Destroy(labelTotalScore.GetComponent<IncreasingLabel>());
            }
            labelTotalScore.text = Text.Format(EText.TotalCoinsMiniGame_0, endValue);
        }
        else
        {
            IncreasingLabel increasingLabel = IncreasingLabel.CreateAt(labelTotalScore);
            increasingLabel.valueFormatString = Text.Get(EText.TotalCoinsMiniGame_0);
            increasingLabel.Set(currentScoreView, endValue);
            increasingLabel.Run(0, timeIncrease);
            stars.SetStars((int)currentScoreView);
        }
    }
    
    //Показываем окно ФБ
    private void StartShowFacebookWindow()
    {
        SoundTickSource.Stop();
        miniCloudController.OnFinish -= StartShowFacebookWindow;
        currentState = EState.WhiteAndShowFacebook;
        // The panel appears after timeDelayShowFb seconds unless a tap cuts the wait short.
        StartCoroutine(WaitAndShowFbWindow());

        bestScoreItem.SetActive(playerInfo.isNewBestScore);
    }

    private void FlyItemStart(FillStarUISpecial star)
    {
        star.Punched -= FlyItemStart;
        if (star.RewardLabel != null)
        {
            flyMoney.SetItem(star.RewardLabel.gameObject);
            flyMoney.Move(star.RewardLabel.transform.position);
        }

        // The money label starts counting once the flying reward lands.
        flyMoney.OnFinish += () => IncreaseTotalMoney();
    }

    private void IncreaseTotalMoney(bool fast = false)
    {
        flyMoney.DropFinish();

        if (fast)
        {
            if (labelTotalMoney.GetComponent<IncreasingLabel>())
            {
                Destroy(labelTotalMoney.GetComponent<IncreasingLabel>());
            }
            // Fast path writes the stored total at once.
            labelTotalMoney.text = Persistence.GetMoney().SplitBy1000();
        }
        else
        {
            IncreasingLabel increasingLabel = IncreasingLabel.CreateAt(labelTotalMoney);
            increasingLabel.valueFormatString = "{0}";
            // Counts from the pre-reward amount up to the stored total.
            increasingLabel.Set(GetMoneyBeforeIncrease(), Persistence.GetMoney());
            increasingLabel.Run(0, timeIncrease);
        }
    }

    /// <summary>
    /// Subtracts the sum of all star rewards from stored money, clamped at 0. Example: money 500
    /// and rewards 20, 30 and 50 give 400.
    /// </summary>
    private int GetMoneyBeforeIncrease()
    {
        int value = 0;
        foreach (var rewardStar in rewardForStars)
        {
            value += rewardStar;
        }
        return Mathf.Clamp(Persistence.GetMoney() - value, 0, int.MaxValue);
    }

    /// <summary>
    /// обработчик кнопки Next
    /// </summary>
    private void ToNextLevel()
    {
        // The scene change waits for the window to slide out.
        windowMover.Finished += CheckWindowAndGoToNextLevel;
        windowMover.Show(false, false);

    }

    private void CheckWindowAndGoToNextLevel()
    {
        windowMover.Finished -= CheckWindowAndGoToNextLevel;
        int currentTier = 0;
        if (SceneManager.Instance != null && SceneManager.Instance.CurrentScene != null)
        {
            currentTier = SceneManager.Instance.CurrentScene.tierIndex;
        }
        // ToNextLevelActual is passed as the continuation of the tier's download request.
        BundleManager.ShowDownloadRequest(currentTier, false, ToNextLevelActual); 
    }

    private void ToNextLevelActual()
    {
        windowMover.Finished -= ToNextLevelActual;
        contentShower.SetActivePlayersFB(false);
        if (SceneManager.Instance.CurrentScene == null)
        {
            return;
        }
        
        int currentLevel = SceneManager.Instance.CurrentScene.levelIndex;
        int currentTier = SceneManager.Instance.CurrentScene.tierIndex;
        // Finishing a tier's last level leads to its minigame if there is one, otherwise to the
        // main menu. Any other level goes to the next index.
        int currentTierLastLevel = DataScript.Tiers[currentTier].levels.Count - 1;
        
        bool haveMiniGame = DataScript.Tiers[currentTier].miniGame != null;
        if (currentLevel == currentTierLastLevel)
        {
            if (haveMiniGame)
            {
                // Uses the tier stored by Initialize, not the local value read above.
                MinigamesManager.LastMinigameLoadedIndex = this.currentTier;
                MinigamesManager.SetQuitSetting(this.currentTier, MinigamesManager.EQuitSetting.NextLocation);

                // An unplayed minigame first shows a window whose outcomes are LoadMiniGame or a
                // return to the menu; a played one loads directly.
                if (!Persistence.IsMiniGamePlayed(this.currentTier))
                {
                    SceneManager.ShowMinigameWindow(this.currentTier,
                        LoadMiniGame,MainMenuLoadAfterWinningTier );
                } else
                {
                    LoadMiniGame();
                }
            }
            else
            {
                SceneManager.Instance.LoadMainMenuAsync();
            }
        }
        else
        {
            SceneManager.Instance.GotoLevel(currentTier, currentLevel+1);
        }


    }

    private void LoadMiniGame()
    {
        contentShower.SetActivePlayersFB(false);
        SceneManager.Instance.LoadMinigame(this.currentTier);
    }

    private void QuitToMenu()
    {
        contentShower.SetActivePlayersFB(false); 
        QuitToMenu(false);
    }

    /// <summary>
    /// wonTier picks which menu loader runs after the slide-out.
    /// </summary>
    private void QuitToMenu(bool wonTier)
    {
        if (wonTier)
        {
            windowMover.Finished += MainMenuLoadAfterWinningTier;
        }
        else
        {
            windowMover.Finished += MainMenuLoad;
        }
        windowMover.Show(false, false);
    }

    private void MainMenuLoad()
    {
        windowMover.Finished -= MainMenuLoad;
        GameScript.Instance.QuitToMenu();
    }

    private void MainMenuLoadAfterWinningTier()
    {
        windowMover.Finished -= MainMenuLoad;
        GameScript.Instance.QuitToMenuAfterWinningTier();
    }

    /// <summary>
    /// Each tap moves one phase ahead. During counting it finishes stars, counters, money and score
    /// at once and starts the delayed panel. During the delay it shows the panel now. Once the
    /// panel is shown, a tap does nothing.
    /// </summary>
    private void TapToSkip()
    {
        if (!isInitialized)
        {
            return;
        }
        switch (currentState)
        {
            case EState.CountPoints:
                int pointsTotal = GameScript.Instance.PointsTotal;
                stars.SetFast(pointsTotal);
                miniCloudController.FastComplete();
                IncreaseTotalMoney(true);
                IncreaseTotalScoreLabel(pointsTotal, true);
                StartShowFacebookWindow();
                break;
            case EState.WhiteAndShowFacebook:
                // Stops the WaitAndShowFbWindow coroutine so the panel is not shown a second time
                // when the wait ends.
                StopAllCoroutines();
                ShowFbWindow();
                break;
            case EState.FacebookWindowShow:
                
                break;
        }
    }

    //Вызывается с кнопки из префаба
    // Запуск сценария "Логинимся в ФБ после игры"
    void OnFacebookLoginClick()
    {
        SocialServerManager.LoginFacebook();
    }

  
    // Инициализация информи об игроках из ФБ
    private void InitializePlayersFB(Dictionary<FacebookFriend, int> fbFriends)
    {
        // Если в момент обратного вызова забили все Персисенс и 
        // происходит откат назад, этот метод будет пытаться заполнить Пёрси несуществующими даннами

        if (this == null)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // late callback stops here.
            return;
        }

        var result = new List<FacebookPlayerData>();

        // Friends are taken in the dictionary's enumeration order, and the first three are treated
        // as the top three.
        var fbFriendsArray = fbFriends.ToArray();
        var scoreStatus = Persistence.GetScoreStatus(currentTier, currentLevel).score;
        var name = Social.SocialConnection.Name;
        var picture = Social.SocialConnection.Picture;


        // Мой игрок
        var playerInfoFB = new FacebookPlayerData(scoreStatus, name, picture);

        // At most three friends are copied: five friends give three entries, two give two.
        int count = fbFriends.Count > 3 ? 3 : fbFriends.Count;
        for (int i = 0; i < count; i++)
        {
                int score = fbFriendsArray[i].Value;
                string currentName = fbFriendsArray[i].Key.name;
                Texture picture2 = fbFriendsArray[i].Key.picture;

                var dataServer = new FacebookPlayerData(score, currentName, picture2);
                result.Add(dataServer);
            }

        // Evaluated before the player is appended, against the copied friends only.
        bool includeInTop3 = IncludeInTop3(playerInfoFB, result);

        // The player is always appended. When in the top three, sorting by descending score and
        // trimming keeps three entries; otherwise the player stays fourth. Example: friends 900,
        // 700 and 500 with the player at 600 give 900, 700 and 600.
        result.Add(playerInfoFB);
        if(includeInTop3)
        {
            result.Sort(ByScore);
            if (result.Count > 3)
            {
                result.RemoveAt(3);
            }
        }
        
        

        // Entries are numbered by position, except that a player in fourth place gets a computed
        // rank.
        SetCorrectNumbers(playerInfoFB, result, fbFriends);
        PlayersFB = result.ToArray();
    }

    int ByScore(VictoryWindow.FacebookPlayerData user1, VictoryWindow.FacebookPlayerData user2)
    {
        // Arguments are reversed to give descending order.
        return user2.Score.CompareTo(user1.Score);
    }

    private void SetCorrectNumbers(FacebookPlayerData myPlayer, List<FacebookPlayerData> friends, Dictionary<FacebookFriend, int> friendsDict)
    {
        for (int i = 0; i < friends.Count; i++)
        {
            // Only the player can sit at index 3, because the top-three branch trims the list to
            // three entries.
            if (myPlayer == friends[i] && i == 3)
            {
                friends[i].Number = GetPlacePlayer(myPlayer, friendsDict);
            }
            else
            {
                friends[i].Number = (i + 1);
            }
        }
    }

    /// <summary>
    /// Walks all friends in dictionary order and returns one more than the number met before the
    /// first lower score, or count plus one if none is lower. Example: 900, 700, 500 and 400
    /// against a player at 450 gives 4.
    /// </summary>
    private int GetPlacePlayer(FacebookPlayerData myPlayer, Dictionary<FacebookFriend, int> friends)
    {
        int counter = 0;

        // Стандартный перебор коллекции
        foreach (var friendValue in friends)
        {
            if (myPlayer.Score > friendValue.Value)
            {
                return counter + 1;
            }
            counter++;
        }

        return friends.Count+1;
    }

    //Вхдит ли текущий в топ3 тем самым проверяем надо ли отключать из первоначального списка 
    private bool IncludeInTop3(FacebookPlayerData myPlayer, List<FacebookPlayerData> friends)
    {
        // Fewer than three friends always leaves room; otherwise matching or beating any one of
        // them qualifies.
        if (friends.Count < 3)
        {
            return true;
        }
        foreach (var friendValue in friends)
        {
            if (myPlayer.Score >= friendValue.Score)
            {
                return true;
            }
        }

        return false;
    }

  


    // Анимация окна, окончательное появление
    private void ShowFbWindow()
    {
        if (audio != null)
        {
            audio.clip = fbShowShound;
            audio.Play();
        }
        // The panel gets the best-score flag, the final total and current reachability; friend
        // data only when logged in.
        contentShower.IsBest = playerInfo.isNewBestScore;
        contentShower.SetTotalScore(GameScript.Instance.PointsTotal);
        contentShower.IsNetConnection = Application.internetReachability != NetworkReachability.NotReachable;

        if (Social.SocialConnection.IsFacebookLoggedIn)
        {
            contentShower.Initialize(playersFB);
        }

        // The panel's Show runs from its hide-complete callback, so it appears after the hide
        // finishes.
        contentShower.Hide();
        contentShower.OnCompleteHide = contentShower.Show;

        // Further taps now fall into the case that does nothing.
        currentState = EState.FacebookWindowShow;
    }

    private IEnumerator WaitAndShowFbWindow()
    {
        yield return new WaitForSeconds(timeDelayShowFb);
        ShowFbWindow();
    }

    private enum EState
    {
        CountPoints,
        WhiteAndShowFacebook,
        FacebookWindowShow
    }
}
