/*
 * Runs one endless-runner session. Start prepares both characters, starts the difficulty timer and
 * has LevelGenerator lay out parts ahead of the start part; after that, the egg's collision
 * callbacks drive the run. Each time the egg enters a new part, the oldest part is unloaded after
 * a delay and a new one is generated, so the number of parts ahead stays the same. Swipes arrive
 * through InputDirector only between StartGame (or an unpause) and a pause or wall hit, and become
 * jumps and lane changes. A wall hit ends the run: it stops input and movement, stores and sends
 * scores, computes the reward and shows results.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

namespace EggRun
{
    public class GameController : MonoBehaviour, IInputHandler
    {
        /// <summary>
        /// Seconds between entering a new part and unloading the oldest queued part;
        /// UnloadPartAfterDelay waits this long.
        /// </summary>
        private const float TIME_UNLOAD_LEVEL = 1.5f;
        private const float TIME_NEXT_SEARCH_FREE_ZONE = 0.3f;
        /// <summary>
        /// Identifier passed to Persistence and the score upload; best points are stored under slot
        /// 0 and best distance under slot 1.
        /// </summary>
        private const int EGG_RUN_GAME_ID = 2;

        /// <summary>
        /// Set by the first Awake; any later instance destroys its own GameObject.
        /// </summary>
        public static GameController Instance { get; private set; }
        public GameObject InputTarget
        {
            get
            {
                if (inputController != null)
                {
                    return inputController.gameObject;
                }
                else
                {
                    Debug.LogWarning("inputController == null");
                    return null;
                }
            }
        }
        
        /// <summary>
        /// How many parts Start generates beyond the start part; each later part entry adds one
        /// part and unloads one, so this many stay ahead.
        /// </summary>
        [SerializeField]
        private int generateAheadPartsCount = 2;
        public LevelPart CurrentPart { get;  private set; }
        public bool IsRunning { get; set; }
        
        [SerializeField]
        private List<Transform> lines;
        public List<Transform> Lines { get { return lines; } }

        /// <summary>
        /// Index into lines; the CurrentLine setter keeps it between 0 and lines.Count - 1.
        /// </summary>
        [SerializeField]
        private int currentLine = 1;
        /// <summary>
        /// Barrier density percent for the initial parts only; later parts use a percent derived
        /// from LevelDifficulty.
        /// </summary>
        [SerializeField]
        private int startdensityBarriers = 30;

        private int levelDifficulty = 1;
        /// <summary>
        /// Straight-line distance from where the egg stood in Start, so vertical shifts between
        /// parts add to it, not only forward travel.
        /// </summary>
        public float RunningDistance { get { return Vector3.Distance(eggCharacter.transform.position, startPosition); } }
        private int coinsCollected;
        public int CoinsCollected
        {
            get { return coinsCollected; }
            // The setter also pushes the value to the UI, so every change, including the reset in
            // PrepareGame, updates the display.
            private set { coinsCollected = value; uiController.SetPoints(value); }
        }
        [SerializeField]
        private LevelPart startLevelPart;
        [SerializeField]
        private LevelGenerator levelGenerator;

        [SerializeField]
        private EggCharacterSimple eggCharacter;
        [SerializeField]
        private RabbitCharacter rabbitCharacter;
        [SerializeField]
        private EggRunInputContoller inputController;
        [SerializeField]
        private RunEggCameraController cameraController;
        [SerializeField]
        private EggRunInitializer initializer;
        public EggRunInitializer Initializer { get { return initializer; } }
        [SerializeField]
        private EggRunUIController uiController;
        [SerializeField]
        private FadeInController fadeController;

        public int CurrentLine
        {
            get { return currentLine; }
            // Clamps rather than wraps: with three lines, decrementing from 0 stays at 0 and the
            // egg is sent to the same line again.
            set { currentLine = Mathf.Clamp(value, 0, lines.Count - 1); }
        }

        public int LevelDifficulty
        {
            get { return levelDifficulty; }
            // Kept within 1 to MAX_LEVEL_DIFFICULTY, which is also the bound that ends
            // IncreaseDifficultyCoroutine's loop.
            private set { levelDifficulty = Mathf.Clamp(value, 1, MiniGameConstants.EggRun.MAX_LEVEL_DIFFICULTY); }
        }

        private float moveSpeed;
        /// <summary>
        /// Lets one drag gesture produce only one swipe action; see OnDragGesture.
        /// </summary>
        private bool canStartEvent = true;
        
        private Vector3 startPosition;
        
        private float gameTimer;
        private int swipesCount;

        private void Awake()
        {
            if (Instance == null) 
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // Characters are prepared and the start position recorded before anything moves, so
            // RunningDistance starts from zero.
            eggCharacter.Prepare();
            rabbitCharacter.Prepare();

            startPosition = eggCharacter.transform.position;
            
            cameraController.SetGround(startLevelPart.transform.position);

            moveSpeed = MiniGameConstants.EggRun.BASE_SPEED;
            // The difficulty timer starts here, at scene start, not in StartGame.
            StartCoroutine(IncreaseDifficultyCoroutine(MiniGameConstants.EggRun.TIME_INCREMENT_DIFFICULTY_LEVEL));

            // The start part is queued first, so the first UnloadOldPart removes it and
            // CreateNextPart has a part to chain from.
            levelGenerator.SetStartPart(startLevelPart);

            eggCharacter.OnCollisionPart = HandlerCollisionPart;
            eggCharacter.OnCollisionWall = HandleWallCollision;

            // Only the first generated part (i == 0) is placed flush with the start part; later
            // ones may get a gap and always get a height shift.
            for (int i = 0; i < generateAheadPartsCount; i++)
            {
                levelGenerator.CreateNextPart(moveSpeed, startdensityBarriers, i == 0);
            }
        }

        void OnDestroy() 
        {
            if (this == null)
                return;
            
            if (InputDirector.Instance != null) 
            {
                InputDirector.Instance.UnregisterHandler(this);
            }

            // Delegates are cleared so the egg no longer calls back into this destroyed
            // controller.
            if (eggCharacter != null)
            {
                eggCharacter.ClearDelegates();
            }
        }
        
        public void AddCoin()
        {
            CoinsCollected += 1;
        }

        public void PrepareGame()
        {
            // Reset through the property, so the UI shows 0.
            CoinsCollected = 0;
            uiController.GuiEnabled(true);
			cameraController.StartFirsReview();

            // Both characters start at BASE_SPEED; afterwards Update raises only the egg's speed.
            var speed = MiniGameConstants.EggRun.BASE_SPEED;
			rabbitCharacter.MoveSpeed = speed;
            eggCharacter.MoveSpeed = speed;
        }

        public void StartGame()
        {
            IsRunning = true;
            
            eggCharacter.StartRun();
            rabbitCharacter.StartRun();
            
            cameraController.IsFollow = true;

            // Registered here and again on unpause; SetPauseState(true) and a wall hit unregister
            // it.
            InputDirector.Instance.RegisterHandler(this, -1);

            rabbitCharacter.isMoving = true;
            eggCharacter.isMoving = true;

            Tutorial.FireEvent(TutorialEvent.FlyIsOver);
            
            // Timer and swipe count feed the score upload in HandleWallCollision.
            gameTimer = 0f;
            swipesCount = 0;
        }

        public void RestartGame()
        {
            // GameTime is unpaused first so the restarted run is not left paused by an earlier
            // SetPauseState(true).
            GameTime.Pause(false);
            initializer.RestartGame();

            gameTimer = 0f;
            swipesCount = 0;
        }

        public void SetPauseState(bool isPause) 
        {
            IsRunning = !isPause;
            // Movement flags, Sleep/WakeUp and input registration switch together with GameTime,
            // so a paused game also ignores swipes.
            eggCharacter.isMoving = rabbitCharacter.isMoving = !isPause;
            
            GameTime.Pause(isPause);
            
            if (isPause) 
            {
                eggCharacter.Sleep();
                rabbitCharacter.Sleep();

                InputDirector.Instance.UnregisterHandler(this);
            } 
            else 
            {
                eggCharacter.WakeUp();
                rabbitCharacter.WakeUp();

                InputDirector.Instance.RegisterHandler(this, -1);
            }
        }
        
        private void Update()
        {
            // These keyboard controls are read before the IsRunning check, so they act even when
            // the run is stopped or paused.
            if (Input.GetKeyDown(KeyCode.W))
            {
                eggCharacter.Jump();
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                CurrentLine--;
                eggCharacter.ChangeLine(lines[CurrentLine]);
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                CurrentLine++;
                eggCharacter.ChangeLine(lines[CurrentLine]);
            }

            if (!IsRunning)
                return;

            // Speed is recomputed every frame from the previous speed and the current difficulty;
            // only the egg receives it, and the same value is passed on when new parts are spaced.
            moveSpeed = MiniGameConstants.EggRun.CalculateSpeed(moveSpeed, LevelDifficulty);
            eggCharacter.MoveSpeed = moveSpeed;
            
            // Counts only while IsRunning; it is rounded up to whole seconds when the score is
            // sent.
            gameTimer += GameTime.DeltaTime;
        }

        internal void HideUI(bool hide)
        {
            uiController.ShowUI(!hide);
        }
        
        private void HandlerCollisionPart(LevelPart part)
        {
            // Recorded for every part entered, including the start part, because the light-probe
            // anchors below use it.
            CurrentPart = part;
            
            // Entering the start part generates nothing, since Start already built the parts
            // ahead.
            if (part != startLevelPart) 
            {
                // Integer percent of the maximum difficulty, used as barrier density: difficulty 3
                // with a maximum of 10 gives 30.
                int percentLevelDifficulty = LevelDifficulty * 100 / MiniGameConstants.EggRun.MAX_LEVEL_DIFFICULTY;
                // Each entry dequeues one part and enqueues one, so the oldest queued part is
                // always the one just left; it is unloaded after TIME_UNLOAD_LEVEL seconds.
                StartCoroutine(UnloadPartAfterDelay(TIME_UNLOAD_LEVEL));
                levelGenerator.CreateNextPart(moveSpeed, percentLevelDifficulty, false);
                
                // The camera's ground follows the part just entered.
                cameraController.SetGround(CurrentPart.transform.position);
            }
            
            // Places each light-probe anchor at the character's offset from the part, measured
            // from BasePosition: part at (10, 0, 0), rabbit at (12, 1, 0) and base (0, 0, 0) give
            // an anchor at (2, 1, 0).
            rabbitCharacter.LightProbesAnchor.position = CurrentPart.BasePosition - (CurrentPart.transform.position - rabbitCharacter.transform.position);
            eggCharacter.LightProbesAnchor.position = CurrentPart.BasePosition - (CurrentPart.transform.position - eggCharacter.transform.position);
            
        }
        
        private void HandleWallCollision() 
        {
            // Stops a second wall hit from ending the run twice.
            if (!IsRunning)
                return;

            IsRunning = false;

            eggCharacter.isMoving = false;
            cameraController.targetObject = null; // Disable camera tracking

            StopCoroutine("UnloadPartAfterDelay");
            eggCharacter.Kill();
            // Unsubscribes so later wall collisions do not reach this method.
            eggCharacter.OnCollisionWall -= HandleWallCollision;          

            InputDirector.Instance.UnregisterHandler(this);

            fadeController.WhiteFadeFast();

            // Current points and distance are captured once and used both for the saved bests and
            // for the results.
            int points = CoinsCollected;
            float distance = RunningDistance;

            Persistence.SetBestScoreForMiniGame(EGG_RUN_GAME_ID, distance, 1);
            Persistence.SetBestScoreForMiniGame(EGG_RUN_GAME_ID, points, 0);

            var bestScore = Persistence.GetBestScoreForMiniGame(EGG_RUN_GAME_ID, 0);
            var bestDistance = Persistence.GetBestScoreForMiniGame(EGG_RUN_GAME_ID, 1);

            // Sends the stored best points rather than this run's points, with elapsed time
            // rounded up (12.2 s becomes 13) and the swipe count.
            ServerInteraction.Server.SendScore(Constants.GameConstants.MINI_GAME_TIER, EGG_RUN_GAME_ID, (int)bestScore, Mathf.CeilToInt(gameTimer), swipesCount, null);
            
            // The reward uses this run's points, the best score and today's running total, and
            // that total is then increased by the reward.
            int reward = MiniGameRewardCalculator.Calculate(points, bestScore, 1f,
                Persistence.MiniGameRewardTotalForToday);
            Persistence.MiniGameRewardTotalForToday += reward;

            var results = new MiniGameResults()
            {
                points = points,
                bestPoints = (int)bestScore,
                bestDistance = (int)bestDistance,
                distance = (int)distance,
                Stars = GetStars(points, bestScore),
                Reward = reward
            };

            uiController.ShowWin(results, EGG_RUN_GAME_ID);
            
            Tutorial.FireEvent(TutorialEvent.EggRun_BirdDeath);
        }

        /// <summary>
        /// Maps points to 0–3 stars against the best score. Above 80% gives 3. From 60% to 80%
        /// gives 2 plus the fraction; the divisor is the band width, so this band rises to 3.
        /// Example: best 100, points 70 gives 2 + 10/20 = 2.5.
        /// </summary>
        private float GetStars(float points, float bestScore) 
        {
            float firstStarPoints = bestScore * 0.8f;
            float secondStarPoints = bestScore * 0.6f;
            float thirdStarPoints = bestScore * 0.2f;

            if (points > firstStarPoints)
            {
                return 3f; //It is possible to beat by more than 80% but fill the stars to the fullest
            }
            else if (points > secondStarPoints)
            {
                return 2f + (points - secondStarPoints) / (firstStarPoints - secondStarPoints);
            }
            else if (points > thirdStarPoints)
            {
                // Band from 20% to 60%: best 100 and points 40 give 1 + 20/40 = 1.5.
                return 1f + (points - thirdStarPoints) / (secondStarPoints - thirdStarPoints);
            }
            else
            {
                // With a best score of 0 the threshold is 0, so that case returns no stars
                // rather than dividing by 0.
                if (thirdStarPoints <= 0f)
                    return 0f;
                Debug.Log(points / thirdStarPoints);
                // Below 20%, stars rise linearly from 0: best 100 and points 10 give 10/20 = 0.5.
                return points / thirdStarPoints;
            }
        }

        /// <summary>
        /// Returns true when the swipe was used: up jumps, left and right shift one line, and any
        /// other direction, down included, is reported as unhandled. Swipes are counted only for
        /// these three directions.
        /// </summary>
        private bool HandlerPlayerInput(FingerGestures.SwipeDirection direction)
        {
            switch (direction)
            {
                case FingerGestures.SwipeDirection.Up:
                    Tutorial.FireEvent(TutorialEvent.EggRun_PlayerSwipedUp);
                    swipesCount++;

                    eggCharacter.Jump();

                    return true;
                case FingerGestures.SwipeDirection.Left:
                    Tutorial.FireEvent(TutorialEvent.EggRun_PlayerSwipedLeft);

                    // The line index changes before the character moves, and clamping means a
                    // swipe at the edge still calls ChangeLine with the current line.
                    CurrentLine--;
                    swipesCount++;
                    
                    eggCharacter.ChangeLine(lines[CurrentLine]);                   

                    return true;
                case FingerGestures.SwipeDirection.Right:
                    Tutorial.FireEvent(TutorialEvent.EggRun_PlayerSwipedRight);

                    CurrentLine++;
                    swipesCount++;
                    
                    eggCharacter.ChangeLine(lines[CurrentLine]); 

                    return true;
                default:
                    return false;
            }
        }

        private IEnumerator IncreaseDifficultyCoroutine(float delay)
        {
            // Raises difficulty by one every delay seconds until the maximum; if difficulty is
            // already at the maximum, the loop ends at once.
            while (LevelDifficulty < MiniGameConstants.EggRun.MAX_LEVEL_DIFFICULTY)
            {
                yield return new WaitForSeconds(delay);
                LevelDifficulty += 1;
            }
        }

        private IEnumerator UnloadPartAfterDelay(float delay)
        {
            // Unloads whatever part is oldest in the queue when the wait ends, not a specific
            // part.
            yield return new WaitForSeconds(delay);
            levelGenerator.UnloadOldPart();
        }

        /// <summary>
        /// Turns a drag into one of four straight directions: a diagonal resolves to the axis with
        /// the larger movement, and straight results pass through unchanged. TotalMove (30, 10)
        /// classed as upper-right becomes Right; (10, 30) becomes Up.
        /// </summary>
        public static FingerGestures.SwipeDirection ConvertDirection(DragGesture gesture)
        {
            FingerGestures.SwipeDirection dir = FingerGestures.GetSwipeDirection(gesture.TotalMove);
            switch (dir)
            {
                case FingerGestures.SwipeDirection.UpperRightDiagonal:
                {
                    if (gesture.TotalMove.x > gesture.TotalMove.y)
                    {
                        return FingerGestures.SwipeDirection.Right;
                    }
                    else
                    {
                        return FingerGestures.SwipeDirection.Up;
                    }
                }
                case FingerGestures.SwipeDirection.UpperLeftDiagonal:
                {
                    if (System.Math.Abs(gesture.TotalMove.x) > gesture.TotalMove.y)
                    {
                        return FingerGestures.SwipeDirection.Left;
                    }
                    else
                    {
                        return FingerGestures.SwipeDirection.Up;
                    }
                }
                case FingerGestures.SwipeDirection.LowerLeftDiagonal:
                {
                    if (Mathf.Abs(gesture.TotalMove.x) > Mathf.Abs(gesture.TotalMove.y))
                    {
                        return FingerGestures.SwipeDirection.Left;
                    }
                    else
                    {
                        return FingerGestures.SwipeDirection.Down;
                    }
                }
                case FingerGestures.SwipeDirection.LowerRightDiagonal:
                {
                    if (gesture.TotalMove.x > Mathf.Abs(gesture.TotalMove.y))
                    {
                        return FingerGestures.SwipeDirection.Right;
                    }
                    else
                    {
                        return FingerGestures.SwipeDirection.Down;
                    }
                }
                default:
                    return dir;
            }
        }

        #region INPUT
        /// <summary>
        /// Acts only on the first event of a drag; later events return false until the Ended phase
        /// re-arms canStartEvent for the next drag.
        /// </summary>
        private bool OnDragGesture(DragGesture gesture) 
        {
            if (canStartEvent) 
            {
                canStartEvent = false;
                return HandlerPlayerInput(ConvertDirection(gesture));
            } 
            if (gesture.Phase == ContinuousGesturePhase.Ended) 
            {   
                canStartEvent = true;
                return true;
            }
            return false;
        }
              
        public bool HandlerGesture(Gesture gesture) 
        {
            // Only drag gestures are handled; other gestures and the raw finger events below
            // return false.
            if (gesture is DragGesture) return OnDragGesture(gesture as DragGesture);
            return false;
        }

        public bool HandleFingerMove( FingerMotionEvent eventdata ) { return false; } 
        public bool HandleFingerDown( FingerDownEvent eventdata ) { return false; } 
        public bool HandleFingerUp( FingerEvent eventdata ) { return false; }
        #endregion
    }
}
