/*
 * Runs the catapult launch as a state machine that goes from WaitStart through SelectAngle and
 * SelectPower to Pushed. ChangeState leaves WaitStart and shows the power indicator. While
 * selecting, Update swings the angle or the power between the configured limits, and either
 * on-screen button fixes the current value and advances the state. Pushing starts the catapult
 * animation with the rabbit parented to the grab. GrabAnimationEnd then launches the rabbit with
 * the chosen angle and power and enables the flight controller. Physics gravity is replaced for
 * the controller's lifetime.
 */
using System;
using UnityEngine;

namespace RabbitFlight
{
    class LaunchController : ControllerBase
    {
        [SerializeField]
        private FlightController _flightController;

        [SerializeField]
        private FlightCamera _flightCamera;

        public enum LaunchState
        {
            WaitStart = 0,
            SelectAngle,
            SelectPower,
            Pushed,
        }

        enum Direction
        {
            Up,
            Down,
        }

        [SerializeField]
        Transform _power;
        [SerializeField]
        Transform _powerBar;
        [SerializeField]
        Transform _grab;

        public GUIStyle selectAnglePowerButtonStyle;
        public Texture selectAngleButtonTexture;
        public Texture selectPowerButtonTexture;

        LaunchState launchState = LaunchState.WaitStart;

        Direction _angleDirection = Direction.Up;
        Direction _powerDirection = Direction.Up;

        private float angleValue = 0;
        private float powerValue = 0;
        private float powerPercent = 0;

        /// <summary>
        /// Static so that SetDefaultGravity works without an instance. It holds the gravity saved
        /// by the latest Start.
        /// </summary>
        private static Vector3 defaultGravity;

        /// <summary>
        /// Full width of the power bar, and the factor that turns its scale into a local x position
        /// in Update.
        /// </summary>
        private const float POWER_BAR_SIZE_X = 1.35f;
        private const float POWER_BAR_X_NORMALIZATION_COEF = 5;

        /// <summary>
        /// Side length of each button as a share of screen height.
        /// </summary>
        private float _sizeCoefficient = 0.15f;

        /// <summary>
        /// Local position given to the rabbit when it is attached to the grab at launch.
        /// </summary>
        private Vector3 positionOnStart = new Vector3(-10.8f, 4.8f, 0f);
       
        private Texture tmpButtonTexture;

        public event Action Pushed;
        protected virtual void FirePushed()
        {
            // The delegate is copied before the null check so that a handler removed in between
            // cannot lead to a null call.
            Action handler = Pushed;

            if (handler != null)
            {
                handler();
            }
        }

        void Start()
        {
            // The default gravity is saved before it is replaced by Config.Instance.Gravity
            // pointing down. OnDestroy restores it.
            defaultGravity = Physics.gravity;

            Physics.gravity = Vector3.down * Config.Instance.Gravity;
            
            _power.gameObject.SetActive(false);           
        }

        public void ShowControls(bool showFlag)
        {
            this.gameObject.SetActive(showFlag);
            _flightController.ShowControls(showFlag);
        }

        void OnGUI()
        {
            // Both buttons are squares in the bottom corners, 15% of the screen height by default.
            // Only the angle and power states draw them, and either button advances the state.
            float cellSize = _sizeCoefficient * Screen.height;

            if ((launchState == LaunchState.SelectAngle)
                || (launchState == LaunchState.SelectPower))
            {
                if (launchState == LaunchState.SelectAngle)
                {
                    tmpButtonTexture = selectAngleButtonTexture;
                }
                else if (launchState == LaunchState.SelectPower)
                {
                    tmpButtonTexture = selectPowerButtonTexture;
                }

                if (GUI.Button(
                    new Rect(0, Screen.height - cellSize, cellSize, cellSize),
                    tmpButtonTexture,
                    selectAnglePowerButtonStyle)
                    ||
                    GUI.Button(
                    new Rect(Screen.width - cellSize, Screen.height - cellSize, cellSize, cellSize),
                    tmpButtonTexture,
                    selectAnglePowerButtonStyle))
                {
                    if (launchState == LaunchState.SelectAngle)
                    {
                        launchState = LaunchState.SelectPower;
                    }
                    else if (launchState == LaunchState.SelectPower)
                    {
                        launchState = LaunchState.Pushed;
                        FirePushed();

                        // Animation speed grows with the chosen power. powerPercent 0 gives
                        // BaseCatapultAnimSpeed, and 1 adds the full CatapultFireSpeedCoef.
                        var animSpeed = Config.Instance.BaseCatapultAnimSpeed + Config.Instance.CatapultFireSpeedCoef * powerPercent;
                        _rabbit.StartJump(animSpeed);
                        _grab.animation["CatapultFire"].speed = animSpeed;
                        _grab.animation.Play();

                        // Parenting the rabbit to the grab makes it ride the catapult until
                        // GrabAnimationEnd detaches it.
                        _rabbit.transform.position = positionOnStart;
                        _rabbit.transform.parent = _grab.transform;                
                    }
                }
            }
        }

        void OnDestroy()
        {
            SetDefaultGravity();
        }

        public static void SetDefaultGravity()
        {
            Physics.gravity = defaultGravity;
        }

        public void ChangeState(LaunchState newState)
        {           
            // Leaving WaitStart shows the indicator and resets angle and power to their minimums.
            // Later calls only change the state.
            if (launchState == LaunchState.WaitStart)
            {
                _power.gameObject.SetActive(true);
                
                _power.eulerAngles = Vector3.up * Config.Instance.angleShotMin;
                angleValue = Config.Instance.angleShotMin;
                powerValue = Config.Instance.powerShotMin;
            }
            
            launchState = newState;
        }

        public void Update()
        {          
            switch (launchState)
            {                
                case LaunchState.SelectAngle:
                    // Each frame the angle moves one step scaled by GameTime.TimeScale and
                    // reverses at the limits. Because it steps while still below the max, it can
                    // pass the max by up to one step before turning.
                    if ((_angleDirection == Direction.Up) && (angleValue < Config.Instance.angleShotMax))
                    {
                        angleValue += Config.Instance.FireDirectionAngleStep * GameTime.TimeScale;
                    }
                    else if ((_angleDirection == Direction.Up) && (angleValue >= Config.Instance.angleShotMax))
                    {
                        _angleDirection = Direction.Down;
                    }
                    else if ((_angleDirection == Direction.Down) && (angleValue > Config.Instance.angleShotMin))
                    {
                        angleValue -= Config.Instance.FireDirectionAngleStep * GameTime.TimeScale;
                    }
                    else if ((_angleDirection == Direction.Down) && (angleValue <= Config.Instance.angleShotMin))
                    {
                        _angleDirection = Direction.Up;
                    }
                    
                    _power.eulerAngles = Vector3.forward * angleValue; 
                    
                    break;

                case LaunchState.SelectPower:

                    // Power swings the same way between powerShotMin and powerShotMax.
                    if ((_powerDirection == Direction.Up) && (powerValue < Config.Instance.powerShotMax))
                    {               
                        powerValue += Config.Instance.FirePowerStep * GameTime.TimeScale;
                    }
                    else if ((_powerDirection == Direction.Up) && (powerValue >= Config.Instance.powerShotMax))
                    {
                        _powerDirection = Direction.Down;
                    }
                    else if ((_powerDirection == Direction.Down) && (powerValue > Config.Instance.powerShotMin))
                    {
                        powerValue -= Config.Instance.FirePowerStep * GameTime.TimeScale;
                    }
                    else if ((_powerDirection == Direction.Down) && (powerValue <= Config.Instance.powerShotMin))
                    {
                        _powerDirection = Direction.Up;
                    }

                    // Normalizes power to 0..1. With limits 10 and 30, a value of 25 gives 0.75.
                    powerPercent = (powerValue - Config.Instance.powerShotMin) / 
                        (Config.Instance.powerShotMax - Config.Instance.powerShotMin);
                    // At 0.75 the bar scale is -1.0125 and its x is 5.0625. The texture offset
                    // runs from -1 when empty to 0 when full.
                    _powerBar.localScale = new Vector3(-POWER_BAR_SIZE_X * powerPercent, 1, 1);
                    _powerBar.localPosition = -Vector3.right * _powerBar.localScale.x * POWER_BAR_X_NORMALIZATION_COEF;
                    _powerBar.renderer.material.mainTextureOffset =
                        -Vector2.right + Vector2.right * powerPercent;

                    break;
            }
        }       

        /// <summary>
        /// Launches with the values selected before Pushed. Detaching last keeps the rabbit at its
        /// current world position.
        /// </summary>
        public void GrabAnimationEnd()
        {
            _grab.audio.Play();
            _rabbit.StartFlight(angleValue, powerValue);
            _flightCamera.TargetPointPositionX += Config.Instance.CameraOffsetAfterStartX; 
            _flightController.enabled = true;
            _rabbit.transform.parent = null;
        }
    }
}
