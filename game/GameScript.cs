/*
 * Runs one level of the ball-shooting game as a scene singleton. Awake finds the camera, start
 * point and hole, creates the ball control, HUD and player ball, and Start launches the intro
 * flyby. The gameState field is changed through SetState (Awake also sets it directly) and decides
 * which HUD state is shown, whether game time is paused, and how finger events are routed. A shot
 * runs from OnShoot, through Update's distance tracking, to BallStoppedRolling or to a death path
 * that counts down deathTimer and undoes resettable objects before SetupForShot readies the next
 * shot. Reaching the hole sets Victory, and Update then starts ShowVictory after a delay that
 * depends on the feather combo.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Also an input handler. Awake registers it with InputDirector (argument -1) and OnDestroy
/// unregisters it. Each finger handler returns true when the HUD, the ball control or the camera
/// consumed the event.
/// </summary>
public class GameScript : MonoBehaviour, IInputHandler {
	/// <summary>
	/// Paused stops game time with no HUD and is used while the camera looks at an interest point.
	/// PauseMenu stops time and shows the pause HUD. TutorialReel and Paytowin are the two states
	/// IsDemonstrating reports.
	/// </summary>
	public enum GameState {
		Playing,
		Paused,
		IntroFlyby,
		Victory,
    Paytowin,
    PauseMenu,
    TutorialReel,
	};

	public event System.Action<GameScript> OnReadyForShotEvent;
	public event System.Action<GameScript> OnBallShotEvent;
	public event System.Action<BallState,BallState> OnBallStateChangedEvent;

 	public static GameScript Instance { get; protected set; }
 	public BallControl BallControl { get; protected set; }
  
  /// <summary>
  /// Tries a lookup by the current level name first, then the scene manager's current scene, and
  /// finally a fresh LevelInfo. Callers reading tierIndex and levelIndex therefore never get null.
  /// </summary>
  public DataScript.LevelInfo		ActiveLevelInfo { get {
      var info = DataScript.GetLevelInfo(SceneManager.Instance.CurrentLevelName);
      if(info == null) info = SceneManager.Instance.CurrentScene;
      if(info == null) info = new DataScript.LevelInfo();
      return info;
    }
  } 

  public BallBehavior CurrentBall { get { return CurrentPlayer.ball; } }
  /// <summary>
  /// Valid only after SpawnBall has added a player, which Awake does; HasPlayer reports whether one
  /// exists.
  /// </summary>
  public PlayerInfo CurrentPlayer { get { return players[currentPlayerIndex]; } }
	[SerializeField] BallBehavior	ballPrefab;
	[SerializeField] BallControl	ballControlPrefab;
  public class LevelInfo {
    public int							shots = 0;
    public float						time = 0;
  }

  /// <summary>
  /// Seconds from the start of a death to GenericDeathEnd restoring the level. StartDeath copies it
  /// into deathTimer.
  /// </summary>
  [SerializeField] float								deathTimerDelay = 1.0f;
  [SerializeField] UnityEngine.GameObject					collisionEffect;

  [SerializeField] UnityEngine.GameObject					coordsTesterPrefab = null;
  [SerializeField] UnityEngine.GameObject					ballTransporterPrefab = null;

  /// <summary>
  /// Acts as a stack of camera focus points: the last entry is the active focus. While the list is
  /// non-empty, play stays in Paused.
  /// </summary>
  [SerializeField] List<Transform> 						interestPoints = new List<Transform>();
  [SerializeField] GameObject							directorPrefab = null;
  [SerializeField] GameHUD								gameHUDPrefab = null;
  /// <summary>
  /// Only CreatePlayer adds to this list, and it always sets currentPlayerIndex to 0.
  /// </summary>
  protected List<PlayerInfo>							players = new List<PlayerInfo>();
  protected int											currentPlayerIndex;
	public            CameraScript								GameCamera { get; protected set; }
	public GameHUD											Gui { get; private set; }
	public FakeHole											Hole { get; protected set; }
  public LevelSetup										Setup { get; protected set; }
  protected Transform										startingPoint;
  /// <summary>
  /// A positive value means a death is counting down (see IsDying). UpdateDeath lowers it by frame
  /// time.
  /// </summary>
  protected float											deathTimer;
	public virtual bool 										ShotIsInProgress
    { get ; protected set; }

  GameState gameState = GameState.IntroFlyby;
  public GameState State { get { return gameState; } }
	/// <summary>
	/// Applies the HUD and game-time side effects of the new state. Setting the same state again is
	/// ignored unless forced. Awake forces it because the field already starts at IntroFlyby and
	/// the HUD must still be set.
	/// </summary>
	private void SetState(GameState newState, bool forced = false) {
		if(gameState == newState && !forced) {
			return;
		}
		gameState = newState;
		switch(newState) {
		case GameState.TutorialReel:
			Gui.ToState (GameHUD.State.TutorialReel);
			break;
		case GameState.PauseMenu:
			Gui.ToState(GameHUD.State.Pause);
			GameTime.Pause(true);
			break;
		case GameState.Paused:
			Gui.ToState(GameHUD.State.Nothing);
			GameTime.Pause(true);
			break;
		case GameState.IntroFlyby:
			Gui.ToState(GameHUD.State.Nothing);
			break;
		case GameState.Playing:
			Gui.ToState(GameHUD.State.Game);
			// The ability panel button stays hidden while the ball is still rolling or floating,
			// or once pay-to-win has been bought.
			bool ab = CurrentBall.IsRolling || abilitiesController.IsFloat || hasPaidToWin;
			if(ab) {
				Gui.ToState(GameHUD.State.HideAbilityPanelButton);
			}
			// Playing is the only state here that resumes game time. IntroFlyby, TutorialReel,
			// Victory and Paytowin leave the pause flag as it was.
			GameTime.Pause(false);
			break;
		case GameState.Victory:
		case GameState.Paytowin:
			Gui.ToState(GameHUD.State.Game);
			Gui.ToState(GameHUD.State.Nothing);
			break;
        }
	}
	
    internal AbilitiesController abilitiesController { get { return CurrentPlayer.abilitiesController; } }

    public  float TimePlayed { get; private set; }
    public int TotalFeathers { get; protected set; }

    float								idlePointsTimer = 0;

	FlybyTour							flybyTour = new FlybyTour();

    /// <summary>
    /// Counts the registered parts whose key and index persistence reports as picked. Only parts
    /// registered through RegisterKeyPart are considered.
    /// </summary>
    public int							CollectedKeyPartsOnThisLevel { get { return keyParts.Count(p=>Persistence.KeyPartIsPicked(p.key, p.index)); } }
    public int							TotalKeyPartsOnThisLevel { get { return keyParts.Count; } }
	List<CollectableKeyPart> keyParts = new List<CollectableKeyPart>();
	// Called from key when it does Awake()
	// This ensure that all parts that are
	// initially enabled are considered in total count
    public void RegisterKeyPart(CollectableKeyPart part) {
		UnityEngine.Debug.Log("Register key part " + part.key + " " + part.index);
		// A part that registers twice is ignored, so TotalKeyPartsOnThisLevel is not inflated.
		if(keyParts.Contains(part)) {
			return;
		}
		keyParts.Add(part);
	}

  protected PlayerInfo CreatePlayer() {
    // The ball is instantiated at the point found by FindStartPoint, so that lookup must run
    // before SpawnBall. The player is also built with the stored score status of the active tier
    // and level.
    var player = new PlayerInfo(Persistence.GetScoreStatus(ActiveLevelInfo.tierIndex, ActiveLevelInfo.levelIndex), (BallBehavior)Instantiate(ballPrefab, startingPoint.position, Quaternion.identity));
    player.ball.transform.position = startingPoint.position;
    players.Add(player);
    currentPlayerIndex = 0;

    return player;
  }

  /// <summary>
  /// The camera stays locked until EnterPlayingState unlocks it.
  /// </summary>
  public void StartFlyby() {
    GameCamera.Locked = true;
    SetState(GameState.IntroFlyby);
    flybyTour.StartTour(); 
  }

  /// <summary>
  /// The tour counts as ended once any other state has been entered, for example after a tap during
  /// the flyby calls FlybyTourEnded.
  /// </summary>
  public bool IsFlybyTourEnded() {
    return State != GameState.IntroFlyby;
  }
  public void FlybyTourEnded() {
    EnterPlayingState(true);

    Tutorial.FireEvent(TutorialEvent.FlyIsOver);
  }

  /// <summary>
  /// Hands control to the player. It unlocks the camera, centres the orbit on the ball and cancels
  /// any running tour. It also snapshots the resettable objects, so a later death undoes back to
  /// this point.
  /// </summary>
  public void EnterPlayingState(bool afterFlybyCanceled) {
    SetState(GameState.Playing);
    GameCamera.Locked = false;
    GameCamera.OrbitPoint = CurrentBall.transform.position;
    flybyTour.CancelTour();
		ShotIsInProgress = false;

		// What we do is undesirable, but it's is a already a part of existing implementation
		// Making it leave as it is is a bit too dangerous atm. So, as a hack it is.
		float delay = 0f;
		// After a flyby the ball opens 0.8 s later instead of at the next frame.
		if(afterFlybyCanceled) delay = 0.8f;
		
		StartCoroutine(OpenBallCoroutine(delay));
		
		if(!Tutorial.AnyMessageShown
			&& !IsPaytowin //dirty hack. Pay to win flow should be completely rewritten
		  ) {
			Gui.ShowLevelTitle(true);
		}
    
		PlaythroughLogger.StartLevel();
		ResetableObject.SaveLevelState();
		BallHitReplayGenerator.Restart();
		// The real key-part counts are shown only from here. Awake shows 0 of 0, because parts
		// register during their own Awake.
		InitKeyParts();
  }

  IEnumerator OpenBallCoroutine(float seconds) {
  	yield return new WaitForSeconds(seconds);
		// Opens the ball only if it is still closed-idle when the delay ends, so a ball that was
		// already opened or shot is left alone.
		if(player.ball.IsInState(BallState.IdleClosed)) {
			player.ball.GoIdle();
		}
  }
	
  public void BallInHole(GameObject ball) {
		// Ignored while a death is counting down, so one shot cannot both die and finish the
		// level.
		if(IsDying) {
			return;
		}
		ResetableObject.SaveLevelState();
		
	 		BallHitReplayGenerator.EndShot(GameTime.time, GameCamera.RotationLeft);
		ResetableObject.ClearObjects();
		if(Hole != null && Hole.victoryInterestPoint != null) {
			interestPoints.Add(Hole.victoryInterestPoint);
			GameCamera.SetInterestPoint(Hole.victoryInterestPoint, 0f);
		}
		
		// With 0 or 1 feathers this shot, Update starts ShowVictory after 0.1 s. With 3 feathers
		// it waits 0.1 s plus the HUD's combo time for 3, so the combo display can run first.
		if(FeatherTakenThisShot <= 1) {
			timeToShowVictory = 0.1f;
		} else {
			timeToShowVictory = 0.1f + FeatherComboShowTime(FeatherTakenThisShot);
		}
		
		ShowAndResetFeatherCombo();
		Tutorial.FireEvent(TutorialEvent.BallInHole);

		SetState(GameState.Victory);

    // previous holds the stored stats, so the one-hit achievement is added only when the level had
    // not already been passed in one hit.
    bool oneHit = (player.shots <= 1);
    if(oneHit && !player.previous.passedInOneHit)
      Achievement.Add(EAchievement.OneHitPass, 1f);
  }

  float timeToShowVictory;

  public void OnBallCollision(Collision collision, GameObject collisionEffectCustom, float speedPercent) {
		if(Persistence.FlashEnabled) {
			// Maps speedPercent from 0.5–1 onto a flash strength of 0–1. At 0.75 the strength is
			// 0.5; at 0.5 or below no flash fires.
			float flash = (speedPercent-0.5f)*2f;
			if(flash > 0) {
    		FlashlightController.setOnForTime(0.01f, flash);
			}
		}
  	AddEffect(collision, collisionEffectCustom);
  }

  /// <summary>
  /// Compares PointsTotal with the level's star thresholds to set stars and the new-best flags, and
  /// writes the improved stats to persistence. ShowVictory calls it before it reads player.stars
  /// and isNewStarBest.
  /// </summary>
  void SetupScore() {
    int tier = ActiveLevelInfo.tierIndex;
    int level = ActiveLevelInfo.levelIndex;

    bool oneHit = player.shots <= 1;
    int[] pointsForStars = Profile.GetPointsForAllStars(tier, level);
    player.pointsForStars = pointsForStars;
    var currentStars = player.TotalStars(tier, level, PointsTotal);
    player.stars = currentStars;
    player.isNewStarBest = currentStars > player.previous.Stars(pointsForStars);

    player.current = Persistence.ImproveLevelStats(tier, level, PointsTotal, oneHit);
    player.isNewBestScore = player.current.score > player.previous.score;

    // Time is rounded up for reporting, so 12.1 s is sent as 13.
    int levelTime = Mathf.CeilToInt(TimePlayed);
    Statistics.Analytics.CompleteLevel(tier, level, levelTime, PointsTotal, player.CoinsEarned, player.collectedFeathers.Count, player.shots);

    PlaythroughLogger.FinishLevel(currentStars, PointsTotal, TimePlayed, player.collectedFeathers.Count);

    AchievementWindowManager.CloseWindow();
  }

  void AddEffect(Collision collision, GameObject collisionEffectCustom) {
    // Spawns at most one effect per collider for each collision. Ground contacts are skipped
    // unless the collider also counts as a wall.
    var animatedInPlacesAlready = new List<Collider>();
    foreach(var contact in collision.contacts) {
      var coll = contact.otherCollider;
      if(LayerManager.IsGround(coll.gameObject) && !LayerManager.IsWall(coll.gameObject))
        continue;
      if(animatedInPlacesAlready.Contains(contact.otherCollider))
        continue;
      animatedInPlacesAlready.Add(contact.otherCollider);
			CurrentBall.CheckRikochetAchievement();
			// An effect passed in by the caller replaces the default collisionEffect.
			GameObject anim = collisionEffectCustom ?? collisionEffect;
			if(anim != null) {
				Instantiate(anim, contact.point, Quaternion.LookRotation(contact.normal));
			}
    }
  }

	public IEnumerator ShowVictory() {
		SetState(GameState.Victory);
		ShotIsInProgress = false;
		// Scoring and the finish window wait until the end of the frame in which Victory was set.
		yield return new WaitForEndOfFrame();
    
    TierSoundBank.LevelCompleted();

    SetupScore();

    int tier = ActiveLevelInfo.tierIndex;
    int level = ActiveLevelInfo.levelIndex;

    var possibleRewards = Profile.GetRewardForLevel(tier, level);
    // Only stars first reached on this play pay out. With 1 star before and 3 now, the loop runs i
    // = 1 and 2, paying possibleRewards[1] and [2] while index 0 stays 0.
    var starRewards = new int[3];
    if(player.isNewStarBest){
      for(int i = Mathf.Clamp(player.previous.Stars(Profile.GetPointsForAllStars(tier, level)), 0, 3);
              i < player.stars;
        i++){
        starRewards[i] = possibleRewards[i];}
    }
    foreach(var reward in starRewards)
      Persistence.AddMoney(reward);

    // Clears the pay-to-win markers that PayToWinCoroutine wrote, once the level is finished.
    if(PlayerPrefs.GetInt("PLAY_TO_WIN_ACTIVE") == 1){
        PlayerPrefs.SetInt("PLAY_TO_WIN_ACTIVE", 0);
        PlayerPrefs.SetInt("TIER_INDEX", 0);
        PlayerPrefs.SetInt("LEVEL_INDEX", 0);
    }
    Gui.ShowFinishWindow(player, starRewards, TotalFeathers);
		ServerInteraction.Server.SendScore(tier, level, PointsTotal, Mathf.CeilToInt(TimePlayed), player.shots, null);

		Social.Facebook.FacebookProfile.PostOpenGraph_FinishedLevel (ActiveLevelInfo.tierIndex, ActiveLevelInfo.levelIndex);
	}

  int CalculateReward(int[] pointsForStars, int[] possibleRewards) {
    if(pointsForStars == null || possibleRewards == null || pointsForStars.Length != 3 || possibleRewards.Length != 3) {
		Debug.LogWarning("pointsForStar or possibleReward are null or length != 3");
      	return 0;
    }

    if(PointsTotal > pointsForStars[2])
      return possibleRewards[2];
    if(PointsTotal > pointsForStars[1])
      return possibleRewards[1];

    return possibleRewards[0];
  }

	/// <summary>
	/// With the fly-in effect on, it grabs the game and UI cameras into the book-texture area
	/// measured by a tester instance, and OnTextureReadyGotoFinish then loads the menu. Otherwise
	/// the menu loads at once.
	/// </summary>
	public void LoadMainmenuAfterGrabbingTextureForBook () {
		if(SceneManager.Instance.enableFlyinEffectInBook) {
			var go = Instantiate(coordsTesterPrefab) as GameObject; // RectTester game object is destroyed while a level scene is loaded
			var tester = go.GetComponent<AreaRectTester>();
			Rect area = tester.GetTextureAreaInBook();
			ScreenToTexture.Grab(OnTextureReadyGotoFinish, area, tester.bookTexture, new Camera[]{GameCamera.camera, Gui.UICamera});
		} else {
			SceneManager.Instance.LoadMainMenuAsync();
		}
	}

  void OnTextureReadyGotoFinish(Texture grabbed)
  {
    if(SceneManager.Instance.CurrentScene == null) return;
    
    //We already checked for null
    int level = SceneManager.Instance.CurrentScene.levelIndex; 
    int tier = SceneManager.Instance.CurrentScene.tierIndex;

    // Example with 3 tiers of 10 levels. Finishing level 9 of tier 0 opens the comic section of
    // tier 1. Level 9 of tier 2 opens the finale. Level 4 of tier 1 opens tier 1's section at page
    // 4 / LEVELS_PER_PAGE.
    int maxTierLevel = DataScript.Tiers[tier].levels.Count - 1;
    int maxTier = DataScript.Tiers.Count - 1;

    EBookSection section = EBookSection.MainMenu;
    int page = 0;
    if(level == maxTierLevel) {
			level = 0;
			if(tier >= maxTier) {
				section = EBookSection.ComicsFinale;
			} else {
				section = BookSectionManager.ComicSectionForSection(BookSectionManager.SectionForTier(tier + 1));
			}
		} else {
			section = BookSectionManager.SectionForTier(tier);
			page = level / Constants.GameConstants.LEVELS_PER_PAGE;
		}
		FromGameToVictoryTextureHolder.TransferTexture(grabbed, null, section, page);
		SceneManager.Instance.LoadMainMenuAsync();
  }

  public void PickupCollectionItem(CollectionItem item) {
    // Only an instance ID is stored, so a later pickup replaces an earlier one.
    player.collectedItemId = item.GetInstanceID();
		Gui.UpdateCollectedItem();
  }

  public void PickupBonusFeather(BonusPickup bonusPickup) {
		// The superfeather score is assigned, not added, so a second pickup does not raise the
		// total again.
		player.pointsForSuperfeather = Profile.GetScoreForSuperfeather();
		player.bonusFeatherId = bonusPickup.GetInstanceID();
		Gui.UpdateSuperfeatherIcon();
		Gui.UpdatePointsLabel(PointsTotal);
		
		CurrentBall.RemoveGrabbingFeather(bonusPickup.transform);
	}

	[SerializeField] PlayerInfo							player;
  
  /// <summary>
  /// Forwards the ball's state changes as OnBallStateChangedEvent, then readies the first shot.
  /// Awake calls this once.
  /// </summary>
  public void SpawnBall() {
    player = CreatePlayer();
    player.ball.OnBallStateChange += OnBallStateChange; 
		ShotIsInProgress = false;

    SetupForShot(player.ball);
  }

  public void OutOfBounds(EGameSound deathSound) {
		// Ignored while a death is already counting down or while the ball is being transported.
		if(IsDying) {
			return;
		}
		if(CurrentBall.IsTransporting) {
			return;
		}
		TierSoundBank.PlayDeathSound(deathSound, CurrentBall.transform.position);
		if(CurrentBall != null && SceneManager.Instance != null && SceneManager.Instance.CurrentScene != null) {
			Statistics.Analytics.FailPunch(CurrentBall.transform.position, SceneManager.Instance.CurrentScene.tierIndex, SceneManager.Instance.CurrentScene.levelIndex);
		}
		Achievement.Add(EAchievement.Deaths, 1f);
		Gui.ShowText(Text.Get(EText.TrickOutOfBounds), false, 0);
		// Passes false, so the ball stays visible during the death delay, unlike a water death.
		GenericDeathStart(false);
  }

  string skinUnlockThisShot;
  /// <summary>
  /// Commits any pending combo points and counts the shot, then hides the aiming arrow before
  /// notifying OnBallShotEvent listeners. Clearing skinUnlockThisShot ties a skin announcement to
  /// the shot that completed it.
  /// </summary>
  public void OnShoot(GameObject ball)
  {
		ResetFeatherCombo();
    player.shots++;
    ShotIsInProgress = true;
		Gui.ToState(GameHUD.State.HideAbilityPanelButton);
		EnableArrow(false);
		skinUnlockThisShot = null;
		OnBallShot();
  }

	/// <summary>
	/// Same as OnShoot, except the shot count and the feather combo are left unchanged.
	/// </summary>
	public void OnBallMovementFromExternalForce() {
		ShotIsInProgress = true;
		Gui.ToState(GameHUD.State.HideAbilityPanelButton);
		EnableArrow(false);
	}

	private void EnableArrow(bool enable) {
  		// The arrow is cleared before the object is deactivated, so no old aim remains when
  		// SetupForShot enables it again.
  		BallControl.ClearArrow();
  		BallControl.gameObject.SetActive(enable);
	}

  public void BallStoppedRolling(BallBehavior ball) {
		// A skin completed during the shot is announced only now that the ball has stopped.
		if(skinUnlockThisShot != null) {
			ShowSkinUnlock(skinUnlockThisShot);
			skinUnlockThisShot = null;
		}
		ShowAndResetFeatherCombo();
		Tutorial.FireEvent(TutorialEvent.BallStopped);
		abilitiesController.BallStopped();
    SetupForShot(ball);
		// During demonstrations neither the snapshot nor the replay recording is touched.
		// Otherwise the snapshot is saved only when the ball is neither in water nor flying.
		if(!IsDemonstrating()) {
			if(!ball.IsInWater && !ball.IsFlying) {
				ResetableObject.SaveLevelState();
			}
			BallHitReplayGenerator.EndShot(GameTime.time, Instance.GameCamera.RotationLeft);
		}
  }

  void ShowSkinUnlock(string skin) {
		Gui.ShowSkinUnlockNotification(skin);
		Achievement.Add(EAchievement.Skins, 1f);
		Persistence.PurchaseShopItem(skin, true);
		Social.Facebook.FacebookProfile.PostOpenGraph_BuySkin(skin);
  }

	float distanceThisShot = 0;
  /// <summary>
  /// Shared reset run at spawn, after the ball stops and after a death. It resets the per-shot
  /// distance, shows the arrow and idles the ball, passing whether the intro flyby is running.
  /// OnReadyForShotEvent fires last, so listeners see the finished setup.
  /// </summary>
  public void SetupForShot(BallBehavior ball) {
		distanceThisShot = 0;
		EnableArrow(true);
    ball.GoIdle(gameState == GameState.IntroFlyby);

    // The full HUD appears only outside the flyby, while not floating and outside demonstrations.
    if(gameState != GameState.IntroFlyby && !abilitiesController.IsFloat && !IsDemonstrating())
      Gui.ToState(GameHUD.State.All);

		ShotIsInProgress = false;
    BallControl.ReadyForShot(ball);
    abilitiesController.OnReadyForShot();
    GameCamera.OrbitPoint = ball.transform.position;
    CurrentBall.ResetDistance();
    prevDistanceTraveled = 0;
    OnReadyForShot();
  }

  public void ExitPauseState() {
    SetState(GameState.Playing);
  }

  public void QuitToMenu() {
  	// Time is resumed first, because the pause menu left it paused. With 10 levels in a tier,
  	// index 9 counts as last; a played last level shows the tier's comics, any other level opens
  	// the book on its spread.
  	GameTime.Pause(false);
  	Gui.HideAndStartLoadingMainMenu();
		var levelInfo = SceneManager.Instance.CurrentScene;
		bool currentLevelSolved = Persistence.IsLevelPlayed(levelInfo.tierIndex, levelInfo.levelIndex);
		bool currentLevelIsLast = levelInfo.levelIndex >= AppConfig.NUM_LEVELS(levelInfo.tierIndex)-1;
		if(currentLevelSolved && currentLevelIsLast) {
			BookStartPosition.ShowComicsAndTransition(levelInfo.tierIndex);
		} else {
			BookStartPosition.OpenBookOnCurrentLevelSpread(levelInfo);
		}
	}

  public void QuitToMenuAfterWinningTier() {
    GameTime.Pause(false);
		Gui.HideAndStartLoadingMainMenu();
    // Paid builds open the book on the level spread instead of showing comics.
    if(AppConfig.IS_PAID) {
      BookStartPosition.OpenBookOnCurrentLevelSpread(SceneManager.Instance.CurrentScene);
    } else {
      BookStartPosition.ShowComicsAndTransition(SceneManager.Instance.CurrentScene.tierIndex);
    }      
  }


  public void Pause() {
    Debug.Log("Pause");
    // Only a Playing game can pause; other states ignore the request.
    if(State == GameState.Playing) {
      SetState(GameState.Paused);
    }
  }

  public void PauseMenu() {
    Debug.Log("PauseMenu");
    if(State == GameState.Playing) {
      SetState(GameState.PauseMenu);
    }
  }

  public bool IsPaused() {
    return State == GameState.Paused || State == GameState.PauseMenu;
  }

  public bool IsVictory() {
    return State == GameState.Victory;
  }

	public bool IsPaytowin {
		get {
			return State == GameState.Paytowin;
		}
	}

  // We can only check on these two states if player is not physically controlling the ball
	public bool IsDemonstrating() {
		return State == GameState.TutorialReel
		|| State == GameState.Paytowin;
	}

  public bool IsIntroFlyby() {
    return State == GameState.IntroFlyby;
  }

	public bool IsPlaying() {
		return State == GameState.Playing;
	}

  /// <summary>
  /// Velocity is zeroed before SetupForShot and the rigidbody sleeps after it, so the respawned
  /// ball starts at rest. The ball is re-activated because a water death hides it.
  /// </summary>
  void StopAndSetupForShotAfterDeath() {
    var rigidbody = CurrentBall.rigidbody;
    rigidbody.velocity = Vector3.zero;
    rigidbody.angularVelocity = Vector3.zero;
    CurrentBall.gameObject.SetActive(true);
    CurrentBall.CloseOnDeath();

    CurrentBall.character.SetRotation(GameCamera.RotationForvard);

    CurrentPlayer.abilityEffects.RemoveEffects();

    SetupForShot(CurrentBall);
    rigidbody.Sleep();
		if(!IsDemonstrating()) {
      CurrentBall.character.PlaySadOnNextIdle();
		}
  }

  bool AllowedObjectForSpawn(Collider collider) {
    return collider.gameObject.GetComponent<Switcher>();
  }

  float prevDistanceTraveled;

  public void OnBreakWall() {
		abilitiesController.OnBreakWall();
  }

	
	/// <summary>
	/// Unlike OutOfBounds, this passes true, so the ball is hidden during the death delay except in
	/// a tutorial reel.
	/// </summary>
	public void OnWaterDie() {
		if(IsDying) {
			return;
		}
		Achievement.Add(EAchievement.Deaths, 1f);
		Achievement.Add(EAchievement.Drown, 1f);
		Gui.ShowText(Text.Get(EText.DieWater), false, 0);
		CurrentBall.StopFloating();
		GenericDeathStart(true);
	}

	
	public void ShowText(EText text, bool important) {
		Gui.ShowText(Text.Get(text), important, 0);
	}

  public void OnWaterBounce() {
    CurrentBall.AchievementWaterBounces++;
    Achievement.Check(EAchievement.WaterBounces, CurrentBall.AchievementWaterBounces);
  }
	bool hasPaidToWin = false;
  /// <summary>
  /// Example with total 5: 5 feathers give 500, 4 give 250, 3 give 100 and 2 give 50. One feather
  /// leaves 4 missing and gives 0, as does none.
  /// </summary>
  public static int CalcFeatherBonus(int feathers, int total) {
    if(feathers <= 0)
      return 0;

    int notTaken = total - feathers;
    switch(notTaken) {
      case 0:
        return 500;
      case 1:
        return 250;
      case 2:
        return 100;
      case 3:
        return 50;
    }
    return 0;
  }

  /// <summary>
  /// Runs at most once per level session. It is free when the price is zero or less; otherwise it
  /// continues only if the shop purchase returns true.
  /// </summary>
  public void PayToWin() {
		if(hasPaidToWin) {
			return; // don't need a third paytowin
		}
		int price = Profile.GetPriceForAutocompletion(ActiveLevelInfo.tierIndex);
		if(price <= 0) {
			PayToWinPurchased();
		} else {
			var purchased = ShopItemManager.Purchase(Gui.PauseMenuShowHide, price);
			if(purchased) {
				PayToWinPurchased();
			}
		}
	}

	void PayToWinPurchased(string id = null) {
		StartCoroutine(PayToWinCoroutine(id));
	}

  /// <summary>
  /// Waits for any running death to end, then rewinds resettable objects, clears tutorials and
  /// score, and starts a recorded replay. If no replay starts, a ball transporter is spawned
  /// instead. The state becomes Paytowin last.
  /// </summary>
  IEnumerator PayToWinCoroutine(string id){
    Gui.ToState(GameHUD.State.Game);
    Gui.ToState(GameHUD.State.Nothing);

    GameTime.Pause(false);

    while(IsDying){
      yield return new WaitForEndOfFrame();
    }
  
		Statistics.Analytics.BuyAutocomplete(ActiveLevelInfo.tierIndex, ActiveLevelInfo.levelIndex, id);

		abilitiesController.SelectAbility(EAbility.None);

    ResetableObject.ResetAllObjects();
		Tutorial.DestroyAll();

    if(!BallHitReplayManager.StartReplay()) {
    	Instantiate(ballTransporterPrefab);
    }

    TimePlayed = 0;
    player.shots = 0;
    PointsForCombo = 0;
    PointsForFeathers = 0;
    ResetFeatherCombo();

    CurrentPlayer.OnPayToWinStart();

    InitKeyParts();

    Gui.UpdateFeatherAndKeyPartsCount();
    hasPaidToWin = true;
    // Resets a pause before switching to Paytowin, since SetState(Paytowin) does not touch the HUD
    // or time itself.
    if(IsPaused())
      ExitPauseState();

    Gui.ShowLevelTitle(false);
    // Records which level is being auto-completed. ShowVictory resets these keys when the level
    // finishes.
    PlayerPrefs.SetInt("PLAY_TO_WIN_ACTIVE", 1);
    PlayerPrefs.SetInt("TIER_INDEX", ActiveLevelInfo.tierIndex);
    PlayerPrefs.SetInt("LEVEL_INDEX", ActiveLevelInfo.levelIndex);
    SetState(GameState.Paytowin);
  }

	public void PayToWinReplayFailed() {
		// A failed replay still finishes the level as if the ball reached the hole.
		BallInHole(CurrentBall.gameObject);
	}

  public void OnDialogClose() {
    GameTime.Pause(false);
    Gui.Show();
    EnterPlayingState(false);
  }

  public void ButtonUpSpeed() {
  }

  public void ButtonDownSpeed() {
  }

	public bool CameraHasInterestPoint() {
		return GameCamera.InterestPoint != null;
	}

  /// <summary>
  /// Each transform is added once, and none are added after pay-to-win. Adding one focuses the
  /// camera on it and pauses play until RemoveInterestPoint empties the list.
  /// </summary>
  public void AddInterestPoint(Transform t) {
    if(interestPoints.Contains(t))
      return;

    if(!InterestPointsEnabled())
      return;
    
    interestPoints.Add(t);
    GameCamera.InterestPoint = t;
    GameTime.Pause(true);
    Pause();
  }

  /// <summary>
  /// Passes the pause duration to the camera. Game time stops only through Pause(), so only when
  /// the state was Playing.
  /// </summary>
  public void AddInterestPoint(Transform t, float pause) {
    if(interestPoints.Contains(t))
      return;

    if(!InterestPointsEnabled())
      return;

    interestPoints.Add(t);
    GameCamera.SetInterestPoint(t, pause);
    Pause();
  }

  /// <summary>
  /// Focus falls back to the previous point. When the list empties, ExitPauseState returns to
  /// Playing.
  /// </summary>
  public void RemoveInterestPoint(Transform t) {
    if(!InterestPointsEnabled())
      return;
    interestPoints.Remove(t);
    if(interestPoints.Count > 0)
      GameCamera.InterestPoint = interestPoints[interestPoints.Count - 1];
    else {
      GameCamera.InterestPoint = null;
      ExitPauseState();
    }
  }

  public bool InterestPointsEnabled() { return !hasPaidToWin; }

	public         int FeatherTakenThisShot { get; private set; }
  
  /// <summary>
  /// Combo points join this total only when ResetFeatherCombo commits currentCombo into
  /// PointsForCombo. Both setters refresh the points label.
  /// </summary>
  public int         PointsTotal { get { return player.pointsForCombo + player.pointsForFeathers + player.pointsForSuperfeather; } }
  public int         PointsForCombo {
    get { 
      return player.pointsForCombo; 
    }
    set { 
      player.pointsForCombo = value;
      Gui.UpdatePointsLabel(PointsTotal);
    }
  }
  public int         PointsForFeathers {
    get { 
      return player.pointsForFeathers; 
    }
    set { 
      player.pointsForFeathers = value;
      Gui.UpdatePointsLabel(PointsTotal);
    }
  }

	public int LevelNumber {
		get {
			DataScript.LevelInfo info = ActiveLevelInfo;
			return Text.LevelNumberSequentially(info.tierIndex, info.levelIndex);
		}
	}

	/// <summary>
	/// Example: if GetScoreForFeather is 10 and GetScoreForNFeather(3) is 30, the third feather of
	/// a shot adds 10 feather points and 20 to currentCombo. The first feather adds no combo.
	/// </summary>
	public void PickedUpFeather(StarPickupScript feather) {
	    bool newFather = player.CollectFeather(feather.gameObject);
		if(newFather) {
			Achievement.Add(EAchievement.FeathersCollected, 1f);
		}
   		FeatherTakenThisShot++;
    	int pointsForFeather		= Profile.GetScoreForFeather();
    	int bonus					= Profile.GetScoreForNFeather(FeatherTakenThisShot)-pointsForFeather; 
		PointsForFeathers += pointsForFeather;
  
    	// comboCollected rises once per shot, on its second feather.
    	if(FeatherTakenThisShot == 2) {
      		player.comboCollected++;
    	}
  
    	if(FeatherTakenThisShot > 1)
      		currentCombo +=  bonus;
  
    	// Pitch rises 0.05 per feather and wraps every 7. Feathers 1 to 7 give 1.00 to 1.30, and
    	// the 8th starts again at 1.00.
    	float pitch = 1f + ((FeatherTakenThisShot-1) % 7) * 0.05f;
    	TierSoundBank.Play(EGameSound.FeatherPickup, pitch);
  
    	Gui.UpdateFeatherAndKeyPartsCount();

		CurrentBall.RemoveGrabbingFeather(feather.transform);
  	}

  	public int currentCombo = 0;

  	/// <summary>
  	/// Stops the combo display by name, matching how it was started, and then moves currentCombo
  	/// into the committed combo points. It runs at each shot, at each death and after a combo has
  	/// been shown.
  	/// </summary>
  	public void ResetFeatherCombo() {
		StopCoroutine(Utils.GetFunctionName(new System.Func<IEnumerator>(ShowComboCoroutine)));
		FeatherTakenThisShot = 0;
		PointsForCombo += currentCombo;
		currentCombo = 0;
		Gui.ResetCombo();
  	}

	void ShowAndResetFeatherCombo() {
		// Started by name so that ResetFeatherCombo can stop it with StopCoroutine by name.
		StartCoroutine(Utils.GetFunctionName(new System.Func<IEnumerator>(ShowComboCoroutine)));
	}
  
	/// <summary>
	/// Waits until the ball holds no grabbing feather, shows the combo for the HUD's time for this
	/// feather count, and then commits it.
	/// </summary>
	IEnumerator ShowComboCoroutine() {
    	while(CurrentBall.AnyFeatherGrabbing) {
      		yield return new WaitForEndOfFrame();
    	}

		if(!IsDemonstrating()) {
			CurrentBall.character.PlayHappyOnNextIdle(FeatherTakenThisShot);
		}
		
    	float time = Gui.ComboShowTime(FeatherTakenThisShot);
		Gui.StartCombo(FeatherTakenThisShot);
    	yield return new WaitForSeconds(time);
		ResetFeatherCombo();
  	}

  	float FeatherComboShowTime(int feathersCount) {
  		return Gui.ComboShowTime(feathersCount);
  	}

  public GameObject soundBank;

	/// <summary>
	/// Forwards ball state changes from the player's ball to this class's subscribers.
	/// </summary>
	private void OnBallStateChange(BallState previous, BallState current)
	{
		if (OnBallStateChangedEvent != null) {
			OnBallStateChangedEvent(previous, current);
		}
	}

	private void OnBallShot()
	{
		if (OnBallShotEvent != null) {
			OnBallShotEvent(this);
		}
	}

	private void OnReadyForShot()
	{
		if (OnReadyForShotEvent != null) {
			OnReadyForShotEvent(this);
		}
	}

	public bool IsDying {
		get {
 			return deathTimer > 0;
		}
	}
	public void StartDeath() {
		skinUnlockThisShot = null;
		ResetFeatherCombo();
		// Clears a pending skin announcement and commits the combo before the countdown starts.
		deathTimer = deathTimerDelay;
	}

	/// <summary>
	/// Update calls this every frame. Once the countdown crosses zero, GenericDeathEnd runs once.
	/// With a 1.0 s delay and 0.3 s frames, it runs on the fourth frame (0.7, 0.4, 0.1, -0.2).
	/// </summary>
	protected void UpdateDeath() {
		if(deathTimer > 0) {
			deathTimer -= Time.deltaTime;
			if(deathTimer <= 0) {
				GenericDeathEnd();
			}
		}
	}

	/// <summary>
	/// Shared start of a death. With disableBall set, the ball is hidden at once unless a tutorial
	/// reel is playing.
	/// </summary>
	private void GenericDeathStart(bool disableBall) {
		StartDeath();
		if(disableBall && CorrectStateForUndo()) {
			UnityEngine.Debug.LogWarning("Disable ball");
			CurrentBall.gameObject.SetActive(false);
		}
		ShotIsInProgress = false;
	}

	// We don't perform restoration to the state when ball is dying anyway
	// However, it it's dying while we are replaying the tutorial reel or paytowin reel
	// There is a possibility that it already transported
	// In such case we allow it only to disappear without affecting resetableobjects.
	private bool CorrectStateForUndo() {
		return State != GameState.TutorialReel;
	}
	/// <summary>
	/// Outside tutorial reels, the ball is hidden while resettable objects roll back to the last
	/// snapshot and floating stops, then it is shown again. Both paths then clear ability effects,
	/// reselect the ability and respawn through StopAndSetupForShotAfterDeath.
	/// </summary>
	private void GenericDeathEnd() {
		// The block of code that shouldn't be executed if the tutor reel is playing
		if(CorrectStateForUndo())
		{
			CurrentBall.gameObject.SetActive(false);
			ResetableObject.UndoLevelState();
			abilitiesController.StopFloating();
			CurrentBall.gameObject.SetActive(true);
		} else if(State == GameState.TutorialReel){ // hot fix
			UnityEngine.Debug.LogWarning("OnBallDeath");
			BallHitReplayManager.OnBallDeath();
		}
		CurrentPlayer.abilityEffects.RemoveEffects();
		abilitiesController.ReselectAbility();
		StopAndSetupForShotAfterDeath();
	}

  void Awake() {
    // The first instance becomes Instance, and later duplicates destroy their own component. Order
    // matters: the camera and start point must be found before InitialRotation and SpawnBall, and
    // Gui must exist before SetState.
    gameState = GameState.IntroFlyby;
    if(Instance == null) 
      Instance = this;
    else {
      Debug.LogWarning("There should only be one GameScript in the scene");
      Destroy(this);
      return;
    }

    FindOrCreateDirector();

    FindGameCamera();
    FindStartPoint();
    FindHole();

		BallControl = (BallControl)Instantiate(ballControlPrefab);
    Gui = (GameHUD)Instantiate(gameHUDPrefab);

    GameCamera.InitialRotation = startingPoint.rotation.eulerAngles.y;

    if(soundBank) {
      Instantiate(soundBank);
    } else {
      Debug.LogWarning("There is no sound bank!");
    }

    // Counts every StarPickupScript present at Awake as the level's feather total.
    TotalFeathers = FindObjectsOfType(typeof(StarPickupScript)).Length;

    SpawnBall();
    SetState(GameState.IntroFlyby, true);

    TierSoundBank.MuteAmbient(false);

    InputDirector.Instance.RegisterHandler(this, -1);

		HideKeyParts();
  }

	void HideKeyParts() {
		Gui.InitKeyParts(0, 0);
	}

  void InitKeyParts() {
	  Gui.InitKeyParts(CollectedKeyPartsOnThisLevel, TotalKeyPartsOnThisLevel);
  }

  /// <summary>
  /// Only the registered instance unregisters itself and resumes game time, so a destroyed
  /// duplicate changes nothing.
  /// </summary>
  void OnDestroy() {
	  if(Instance != this) {
		  return;
	  }
	  if(InputDirector.Instance)
		  InputDirector.Instance.UnregisterHandler(this);
	  Instance = null;
    GameTime.Pause(false);
  }

  void Start() {
    // Resets time scale, pause and audio so a previous scene's paused state does not carry over.
    GameTime.SetTimeScale(1);
    GameTime.Pause(false);
    AudioListener.pause = false;

    var positionsDeterminant = CollectionItemPositions.Instance;
    if(positionsDeterminant)
      positionsDeterminant.Spawn(ActiveLevelInfo.tierIndex, ActiveLevelInfo.levelIndex, LevelNumber);

    StartFlyby();
    TierSoundBank.LevelStarted();
    TimePlayed = 0;

    // Each non-kinematic rigidbody that is not under a StateDisplayer gets a ResetableRigidbody,
    // added only if it has none.
    var rigidbodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
    foreach (var rigidbody in rigidbodies)
    {
      if(rigidbody.isKinematic) continue;
      if(rigidbody.gameObject.GetComponentInParent<StateDisplayer>()) continue;
      rigidbody.gameObject.GetOrAddComponent<ResetableRigidbody>();
    }

    Gui.SetVisible(true);
  }

  void Update() {
    if(SceneManager.Instance.IsLoadingScene)
      return;
    // While the victory delay runs, Update returns early. Setting float.MinValue marks ShowVictory
    // as started, so the coroutine launches only once.
    if(State == GameState.Victory && timeToShowVictory > 0) {
      timeToShowVictory -= UnityEngine.Time.deltaTime;
      if(timeToShowVictory <= 0 && timeToShowVictory > float.MinValue) {
        timeToShowVictory = float.MinValue;
        StartCoroutine(ShowVictory());
      }
      return;
    }
    // Play time accumulates only in Playing and Paytowin.
    if(State == GameState.Playing || State == GameState.Paytowin) {
        TimePlayed += Time.deltaTime;
    }
		UpdateDeath();

    //nachislenie bonusnih pointov
    if(CurrentBall.IsReadyForShot) {
      if(idlePointsTimer > 1) {
        idlePointsTimer -= 1;
      } else
        idlePointsTimer += Time.deltaTime;
    }

    if(ShotIsInProgress) {
      // Adds only the distance gained since the last frame. The long-shot check therefore sees
      // this shot's running total, which SetupForShot resets.
      var deltaDist = CurrentBall.DistanceTraveled - prevDistanceTraveled;
      Achievement.Add(EAchievement.TotalDistance, deltaDist);
			distanceThisShot += deltaDist;
			Achievement.Check(EAchievement.LongShot, distanceThisShot);
      prevDistanceTraveled = CurrentBall.DistanceTraveled;

      abilitiesController.AbilityCheckAvailability(false);
    }

    flybyTour.Update();
    
    // During a death the orbit point stays where it was instead of following the ball.
    if(!IsDying) {
      GameCamera.OrbitPoint = CurrentBall.transform.position;
    }
  }

  void FindHole() {
    GameObject hole = GameObject.FindGameObjectWithTag("Hole");
  	// Hole stays null when nothing is tagged Hole; BallInHole checks for that.
  	if(hole == null) {
  		Debug.LogWarning("(hole == null)");
  	} else {
	  	Hole = hole.GetComponent<FakeHole>();
	}
  }

  void FindStartPoint() {
  	startingPoint = GameObject.FindGameObjectWithTag("Respawn").transform;
  	if (startingPoint == null) {
   		Debug.LogError("if(startingPoint == null)");
  	}
  }

  void FindGameCamera() {
  	GameObject gameCam = GameObject.FindWithTag("MainCamera");
  	if(gameCam == null) {
  		Debug.LogError("MainCamera not found!");
  	} else {
			GameCamera = gameCam.GetComponent<CameraScript>();
			if(GameCamera == null) {
				Debug.LogError("if (gameCamera == null) on " + gameCam.Hierarchy());
			}
		}
  }

  void FindOrCreateDirector() {
  	if(!GameObject.FindGameObjectWithTag("Director")) {
  		Instantiate(directorPrefab, Vector3.zero, Quaternion.identity);
  	}
  }

  public bool HandlerGesture(Gesture gesture) {
    // Gestures are never consumed here.
    return false;
  }

  public bool HandleFingerMove(FingerMotionEvent eventdata)
  {
    // While paused or in Victory nothing is consumed. Otherwise ball control gets the first chance
    // unless demonstrating, and the camera gets the rest.
    if(IsPaused() || State == GameState.Victory)
      return false;
    if(!IsDemonstrating()) {
      if(BallControl.HandleFingerMove(eventdata)) 
        return true;
    }
    return GameCamera.HandleFingerMove(eventdata);
  }

  public bool HandleFingerDown(FingerDownEvent eventdata)
  {
	  if(SceneManager.Instance.IsLoadingScene) {
		  return false;
	  }

    if(!BookLevelLoader.IsFinished)
      return false;      

		// A tap during the intro flyby skips it and is consumed. Otherwise the tap goes to the
		// HUD, then ball control (both skipped while demonstrating), then the camera.
		if(State == GameState.IntroFlyby) {
			FlybyTourEnded();
			return true;
    }else if(IsPaused()){
      return false;
    }else if(GameTime.isPaused){
			return false;
		}else if(State == GameState.Victory){
			return false;
		} else if(!IsDemonstrating()) {
			if(Gui.HandleFingerDown(eventdata)) {
				return true;
			}
			if(BallControl.HandleFingerDown(eventdata)) {
				return true;
			}
		}
    return GameCamera.HandleFingerDown(eventdata);
  }

	public bool HandleFingerUp(FingerEvent eventdata)
	{
    if(State == GameState.Victory)
      return false;
		if(!IsDemonstrating()) {
			if(BallControl.HandleFingerUp(eventdata)) {
				return true;
			}
		}
    return GameCamera.HandleFingerUp(eventdata);
	}

    // Instance methods
    internal void TutorialReelReplayStart(EAbility ability) {
		ResetableObject.SaveLevelState();
		ResetableObject.StateChanged();
		SetState(GameState.TutorialReel);

		ButtonMessage.Enable(false);
		oldBackground = GameCamera.camera.backgroundColor;
		
		ballStateOnStartTutorialReel = new ResetableObjectState();
		cameraAngle = GameCamera.RotationLeft;
		GameCamera.InputAllowed = false;
		CurrentBall.SaveState(ballStateOnStartTutorialReel);
		Debug.Log("Selected ability: " + abilitiesController.selected);
		abilitiesController.SaveState(ballStateOnStartTutorialReel);
		abilitiesController.ClearMagnet();
		abilitiesController.SelectAbility(EAbility.None);
		Gui.AbilitiesPanel.Open(false, true);

		Gui.ShowTutorialReelTitle(true);
		SceneManager.Instance.LoadAbilityTutorialAdditive(ability);
	}

	ResetableObjectState ballStateOnStartTutorialReel = null;

	float cameraAngle = 0;

	internal void TutorialReelReplayFinished() {
		StartCoroutine(TutorialReelReplayFinishedCoroutine());
	}
	/// <summary>
	/// Waits until the end of the frame in which the reel root was destroyed, then undoes the level
	/// state and restores the ball, camera and abilities. The state returns to Playing before the
	/// abilities load.
	/// </summary>
	IEnumerator TutorialReelReplayFinishedCoroutine() {
		TutorialReelRoot.Destroy();
		yield return new WaitForEndOfFrame();
		ResetableObject.UndoLevelState();
		ResetableObject.RemoveLastShots();
		CurrentBall.LoadState(ballStateOnStartTutorialReel);
		GameCamera.SetCurrentOrbitPoint(CurrentBall.rigidbody.position);
		GameCamera.SetRotationLeft(this.cameraAngle, true);
		GameCamera.InputAllowed = true;
		CurrentBall.character.SetRotation(GameCamera.RotationForvard);
		GameCamera.camera.backgroundColor = oldBackground;
		SetState(GameState.Playing);
		abilitiesController.LoadState(ballStateOnStartTutorialReel);
		abilitiesController.SelectAbility(EAbility.None);
		ButtonMessage.Enable(true);
		Gui.AbilitiesPanel.SetMagnetState(abilitiesController.MagnetLevel);
		Gui.AbilitiesPanel.Open(false, true);
		Gui.ShowTutorialReelTitle(false);
		ballStateOnStartTutorialReel = null;
		Tutorial.FireEvent(TutorialEvent.TutorialReelReplayFinished);
	}

	Color oldBackground;
  internal bool HasPlayer() {
    return players.Count > 0;
  }

	// relies on unity internals
	internal Vector3 GetBallPositionInUISpace(Vector3 uiDepthReference, float offset) {
		Vector3 ballPoint = CurrentBall.transform.position;
		Vector3 ballPosInGUIScreenSpace = this.GameCamera.camera.WorldToScreenPoint(ballPoint);

		Ray ray = Gui.UICamera.ScreenPointToRay(Gui.UICamera.WorldToScreenPoint(uiDepthReference));
		float depth = (uiDepthReference - ray.origin).magnitude;
		Ray ray2 = Gui.UICamera.ScreenPointToRay(ballPosInGUIScreenSpace);
		return ray2.GetPoint(depth + offset);
	}

	internal void OnPickupKeyPart(CollectableKeyPart part) {
		// Missing count data or an unknown key is logged and the pickup is ignored.
		if(DataScript.KeyPartCounts == null) {
			Debug.LogWarning("(DataScript.KeyPartCounts == null)");
			return;
		}

		var data = DataScript.KeyPartCounts;
		if(!data.ContainsKey(part.key)) {
			Debug.LogWarning("Unknown key " + part.key + " in OnPickupKeyPart");
			return;
		}
		int total = data[part.key];

		bool completed = false;
		Persistence.KeyPartOnPickup(part.key, part.index, total, out completed);

		Gui.UpdateFeatherAndKeyPartsCount();

		// A completed set is announced at once if the ball is idle. Otherwise it waits in
		// skinUnlockThisShot until BallStoppedRolling, and a death or new shot clears it.
		if(completed) {
			skinUnlockThisShot = part.key;
			if(CurrentBall.IsInState(BallState.Idle)){
				ShowSkinUnlock(skinUnlockThisShot);
				skinUnlockThisShot = null;
			}
		}
	}

	internal void EquipSkin(string skinId) {
		CurrentBall.character.SetSkin(skinId);
	}
}
