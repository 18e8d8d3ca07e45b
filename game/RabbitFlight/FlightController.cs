/*
 * Handles the rabbit's input and collision outcomes during flight. Start hooks the rabbit's
 * Collided and RabbitStopped events, applies the Config bounce settings, and finds the UI camera
 * and the coin target. OnGUI draws two jetpack buttons in the bottom corners and burns fuel while
 * either is held. Collisions play ground sounds, turn coins into TakenCoin copies on the UI
 * camera, slow the rabbit on birds and add fuel on bonuses. When the rabbit stops, the component
 * disables itself, which ends its OnGUI calls.
 */
using UnityEngine;

namespace RabbitFlight {
    class FlightController : ControllerBase {
        [SerializeField] private Stats _stats;
        [SerializeField] private JetPack _jetPack;
        [SerializeField] private TakenCoin _takenCoinPrefab;
        /// <summary>
        /// If this is left at zero in the inspector, Start replaces it with the
        /// AMiniGameConnector's FinalPoint position; a non-zero value is kept.
        /// </summary>
        [SerializeField] private Vector3 _coinTarget;
        [SerializeField] private Camera _flightCamera;

        [SerializeField] private GUIStyle noGasButtonStyle;
        [SerializeField] private GUIStyle addGasButtonStyle;
        [SerializeField] private Texture noGasButtonTexture;
        [SerializeField] private Texture gasButtonTexture;

        private Camera _uiCamera;
        private float defaultBounceThreshold;
        /// <summary>
        /// Button side as a fraction of screen height: 0.15 × 1080 gives a 162 px square.
        /// </summary>
        private float _sizeCoefficient = 0.15f;

        public void Start()
        {
            _rabbit.Collided += OHandleRabbitCollided;
            _rabbit.RabbitStopped += Handle_rabbitStopped;
            // Physics.bounceThreshold is global, so the old value is saved here and written back
            // in OnDestroy.
            defaultBounceThreshold = Physics.bounceThreshold;
            Physics.bounceThreshold = Config.Instance.BounceThreshold;
            _rabbit.collider.material.bounciness = Config.Instance.MaterialBounciness;

            // Needs an active object tagged UICamera that has a Camera, or this line throws.
            _uiCamera = GameObject.FindGameObjectWithTag("UICamera").camera;

            if(_coinTarget == Vector3.zero) {
                _coinTarget = FindObjectOfType<AMiniGameConnector>().FinalPoint.position;
            }
        }

        public void ShowControls(bool showFlag)
        {
            // Deactivating the GameObject stops OnGUI and hides the buttons, but the rabbit event
            // handlers stay subscribed.
            this.gameObject.SetActive(showFlag);
        }

        private void OnDestroy()
        {
            Physics.bounceThreshold = defaultBounceThreshold;
        }

        private void Handle_rabbitStopped()
        {
            // A disabled MonoBehaviour gets no OnGUI calls, so the buttons vanish and the jetpack
            // is no longer driven from here.
            enabled = false;
        }

        private void OnGUI()
        {
            float buttonSize = _sizeCoefficient * Screen.height;

            // OnGUI runs once per GUI event, which can be several times a frame; each run that
            // sees a held button calls Use with GameTime.DeltaTime.
            if (_jetPack.FuelPercents > 0) {
                bool leftPush = GUI.RepeatButton(new Rect(0,Screen.height - buttonSize,
                                                    buttonSize, buttonSize),
                                                    gasButtonTexture, addGasButtonStyle);

                bool rightPush = GUI.RepeatButton(new Rect(Screen.width - buttonSize,Screen.height - buttonSize,
                                                    buttonSize, buttonSize),
                                                    gasButtonTexture, addGasButtonStyle);

                if(leftPush || rightPush) {
                    float delta = 240f;
                    _jetPack.Use(GameTime.DeltaTime, NormalizeInput(delta));
                }
                else {
                    _jetPack.Stop();
                }
            } 
            else {
                GUI.RepeatButton(new Rect(0, Screen.height - buttonSize,
                                                    buttonSize, buttonSize),
                                                    noGasButtonTexture, noGasButtonStyle);

                GUI.RepeatButton(new Rect(Screen.width - buttonSize, Screen.height - buttonSize,
                                                    buttonSize, buttonSize),
                                                    noGasButtonTexture, noGasButtonStyle);

                _jetPack.Stop();
            }
        }

        private void Update()
        {
        }

        private float NormalizeInput(float delta)
        {
            // Screen.height / 4 is integer division: 240 / (1080 / 4) = 240 / 270 ≈ 0.89, so
            // taller screens give a smaller value.
            return delta / (Screen.height / 4);
        }

        private void OHandleRabbitCollided(Collider collidedObject)
        {
            switch (collidedObject.tag) {
                case "Ground":
                    collidedObject.audio.Play();
                    break;
                case "Coin":
                    collidedObject.gameObject.SetActive(false);
                    Vector3 position = collidedObject.transform.position;
                    // Converts through viewport coordinates so that the TakenCoin starts, under
                    // the UI camera, where the coin showed on screen; z is then fixed at -5.
                    position = _flightCamera.WorldToViewportPoint(position);
                    position = _uiCamera.ViewportToWorldPoint(position);
                    position.z = -5;
                    TakenCoin coin = (TakenCoin) Instantiate(_takenCoinPrefab);
                    coin.Init(position, _coinTarget, _stats);
                    break;
                case "SmallBird":
                    _rabbit.ReduceSpeedByPercents(Config.Instance.SmallBirdStopPercents);
                    break;
                case "BigBird":
                    _rabbit.ReduceSpeedByPercents(Config.Instance.BigBirdStopPercents);
                    break;
                case "FuelBonus":
                    _jetPack.AddBonusFuel();
                    collidedObject.transform.root.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
