/*
 * Runs one round of the rabbit flight mini-game from framework callbacks. OnStarted moves a small
 * state machine from Start into the launch. OnPaused pauses and unpauses. OnRestarted, or a start
 * after the round has ended, fades to white and reloads the scene. Start subscribes to the launch,
 * stats, rabbit and jet pack events, then InitGame resets points and time scale and hides the fuel
 * bar until the launch push. When the rabbit stops, the best scores are saved and sent, and the
 * reward and stars go to the win screen.
 */
namespace RabbitFlight
{
    using UnityEngine;

    /// <summary>
    /// Links the mini-game framework's start, pause and restart events to the launch, the fuel HUD
    /// and the end-of-game results.
    /// </summary>
    class RabbitFlightUIController : AMiniGameConnector
    {
        [SerializeField]
        private AudioPlayer _audioPlayer;
        [SerializeField]
        private AmbientPlayer _ambientPlayer;

        [SerializeField]
        LaunchController launchController;
        [SerializeField]
        JetPack _jetPack;

        [SerializeField]
        Transform fuelValue;
        [SerializeField]
        Transform fuelBar;

        [SerializeField]
        Stats _stats;

        [SerializeField]
        private FadeInController fadeController;

        enum GameState
        {
            Start,
            LaunchRabbit,
            Pause,
            End
        }

        /// <summary>
        /// Holds the state to return to, and is only meaningful while paused.
        /// </summary>
        GameState _lastState;
        /// <summary>
        /// Starts as Start, the enum's first member, so the first OnStarted call begins the launch.
        /// </summary>
        GameState _state;

        const float HIDE_ALPHA_TRANSPARENT = 0.0f;
        const float SHOW_ALPHA_TRANSPARENT = 1.0f;
        const float FADE_IN_SPEED = -0.01f;
        const float FADE_OUT_SPEED = 0.03f;


        /// <summary>
        /// Fuel bar visibility saved when pausing, so unpausing shows it only if it was visible
        /// before.
        /// </summary>
        private bool fuelBarCachedActiveStateFlag;

        void Start()
        {
            launchController.Pushed += OnPushed;
            _stats.PointsChanged += OnStatsPointsChanged;

            // The first Rabbit found in the loaded scene is used, so the scene must contain one.
            var rabbit = FindObjectOfType<Rabbit>();
            rabbit.RabbitStopped += OnRabbitStopped;

            _jetPack.FuelChange += HandleJetPackFuelChange;
            // Draws the fuel bar once at the configured start fuel, before any FuelChange event
            // fires.
            HandleJetPackFuelChange(Config.Instance.FuelStartPercents);

            InitGame();   
        }

        private void OnPushed()
        {
            fuelBar.gameObject.SetActive(true);
        }

        private void OnStatsPointsChanged (int points)
        {
            SetPoints(points);
        }
        
        private void OnRabbitStopped()
        {
            _ambientPlayer.gameObject.SetActive(false);

            _audioPlayer.Victory();

            // With End set, the next OnStarted call takes the End branch of PlayState and replays.
            _state = GameState.End;
     
            // Index 0 holds coins and index 1 holds distance; the best values are read back after
            // saving, so a new record is already counted.
            int currentCoins = _stats.Coins;

            Persistence.SetBestScoreForMiniGame(3, currentCoins, 0);
            Persistence.SetBestScoreForMiniGame(3, _stats.Distance, 1);

            float bestScore = Persistence.GetBestScoreForMiniGame(3, 0);
            float bestDistance = Persistence.GetBestScoreForMiniGame(3, 1);

            int bonus = 0;
            // Seconds since the level loaded, rounded up; 12.2 s is sent as 13.
            int playTime = Mathf.CeilToInt(Time.timeSinceLevelLoad);
            ServerInteraction.Server.SendScore(Constants.GameConstants.MINI_GAME_TIER, 3, (int)bestScore, playTime, bonus, null);

            int reward = MiniGameRewardCalculator.Calculate(
                currentCoins, bestScore, 1f, Persistence.MiniGameRewardTotalForToday);
            // The reward is added to today's running total, which is then passed back into the
            // calculator on the next run.
            Persistence.MiniGameRewardTotalForToday += reward;

            // Stars compare coins with the best score: with a best of 20, 15 coins (over 14) gives
            // 3 stars, 11 coins (over 10) gives 2, and 10 or fewer gives 1.
            var results = new MiniGameResults
            {
                points = currentCoins,
                distance = _stats.Distance,
                bestPoints = (int)bestScore,
                bestDistance = (int)bestDistance,
                Stars = currentCoins > (bestScore * 0.7f)
                    ? 3 : currentCoins > (bestScore * 0.5f)
                        ? 2 : 1,
                Reward = reward
            };

            // The 3 is the same mini-game number used in the persistence and server calls above.
            ShowWin(results, 3);
            LaunchController.SetDefaultGravity();
            fuelBar.gameObject.SetActive(false);
        }

        private void InitGame()
        {
            fuelBar.gameObject.SetActive (false);
            // Sets the configured game speed as the time scale; the reload after a replay runs
            // this again.
            GameTime.SetTimeScale(Config.Instance.GameSpeed);
            _stats.ResetPoints();
            SetDistance(_stats.Distance);
            fadeController.WhiteFadeOut();
        }

        /// <summary>
        /// The pause stores the previous state and whether the fuel bar was visible, so unpausing
        /// restores both.
        /// </summary>
        private void ChangePauseState(bool isPause)
        {
            if (isPause)
            {
                _lastState = _state;
                _state = GameState.Pause;
                fuelBarCachedActiveStateFlag = fuelBar.gameObject.activeSelf;
                fuelBar.gameObject.SetActive(false);
            }
            else
            {
                _state = _lastState;
                fuelBar.gameObject.SetActive(fuelBarCachedActiveStateFlag);
            }

            // Launch controls are hidden while paused and shown again on unpause.
            launchController.ShowControls(!isPause);
        }

        private void PlayState()
        {
            // Only Start and End react; starting during LaunchRabbit or Pause does nothing.
            switch (_state)
            {
                case GameState.Start:
                {                    
                    launchController.ChangeState(LaunchController.LaunchState.SelectAngle);
                    _state = GameState.LaunchRabbit;
                    break;
                }

                  case GameState.End:
                {
                      fuelBar.gameObject.SetActive(false);
                      Replay();
                    break;
                }

                default:
                {
                    break;
                }
            }
        }

        private void Replay()
        {
            // ReloadLevel is passed to the white fade-in as its callback.
            fadeController.WhiteFadeIn(ReloadLevel);
        }

        private void ReloadLevel()
        {
            // Reloading the scene by name rebuilds this controller, so every field returns to its
            // default.
            Application.LoadLevel(Application.loadedLevelName);
        }

        void HandleJetPackFuelChange(float _fuelPercents)
        {           
            // Converts 0–100 percents to a 0–1 scale factor.
            var fuelPercent = _fuelPercents / 100.0f;

            // Centres a bar scaled from the left edge; at 40% fuel the scale is 0.4 and x is -0.3.
            var valueX = -0.5f + fuelPercent / 2.0f;

            fuelValue.localScale = new Vector3(fuelPercent, 1, 1);
            fuelValue.localPosition = new Vector3(valueX, 0, 1);
        }

        void Update ()
        {
            // Passes the current distance to SetDistance every frame.
            SetDistance(_stats.Distance);
        }

        protected override void OnRestarted()
        {
            Replay();
        }

        protected override void OnStarted()
        {
            PlayState();
        }

        protected override void OnPaused(bool isPause)
        {
            ChangePauseState(isPause);
        }           
    }
}
