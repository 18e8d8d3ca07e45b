/*
 * Holds the game's tunable numbers in a ScriptableObject asset that is reached through
 * Config.Instance. Most values sit in private serialized fields behind read-only properties, while
 * angleShotMin/Max, powerShotMin/Max and coinValue are public fields read directly. Bird,
 * SmallBird, FlightController and EffectController read it for bird speed and fall time, bird stop
 * percentages, physics bounce settings and effect offsets. Nothing here checks that a min value
 * stays at or below its max.
 */
using UnityEngine;

namespace RabbitFlight
{
    public class Config : ScriptableObject
    {
        /// <summary>
        /// FlightController.Start copies this into the rabbit collider's material bounciness; the
        /// default 0 gives no bounce from the material.
        /// </summary>
        [SerializeField] private float _materialBounciness = 0;
        /// <summary>
        /// This field has no initializer, so it is 0 unless the asset sets it. EffectController
        /// adds (EffectPositionOffsetX, this, 0) to the rabbit position, giving (5, 0, 0) by
        /// default.
        /// </summary>
        [SerializeField] private float _effectPositionOffsetY;
        [SerializeField] private int _maxRabbitHeight = 400;
        [SerializeField] private float _takenCoinFlySeconds = 1;
        [SerializeField] private float _maxUpMagnitude = 50f;
        [SerializeField] private float _maxForwardMagnitude = 150f;

        [SerializeField] private float _gameSpeed = 1;
        /// <summary>
        /// Bird.Fall divides elapsed seconds by this value to get its Slerp fraction, so it must
        /// stay above 0 for the fall to progress over time.
        /// </summary>
        [SerializeField] private float _birdFallSeconds = 5f;

        [SerializeField] private int _fuelStartPercents = 50;
        [SerializeField] private int _fuelBonusPercents = 25;
        [SerializeField] private int _fuelBurnPerSecondPercents = 10;

        [SerializeField] private int _jetPackPowerUp = 45;
        [SerializeField] private int _jetPackPowerForward = 45;
        [SerializeField] private int _minJumperPower = 5;
        [SerializeField] private int _maxJumperPower = 30;
        [SerializeField] private float _gravity = 9.8f;
        /// <summary>
        /// FlightController.Start writes this into the global Physics.bounceThreshold and restores
        /// the previous global value in its OnDestroy.
        /// </summary>
        [SerializeField] private float _bounceThreshold = 15;

        /// <summary>
        /// SmallBird returns this as Speed, and Bird.Update moves by Speed × GameTime.DeltaTime
        /// each frame.
        /// </summary>
        [SerializeField] private float _smallBirdSpeed = 20;
        [SerializeField] private float _bigBirdSpeed = 15;

        /// <summary>
        /// FlightController passes these to Rabbit.ReduceSpeedByPercents when the rabbit hits a
        /// SmallBird- or BigBird-tagged collider.
        /// </summary>
        [SerializeField] private int _smallBirdStopPercents = 50;
        [SerializeField] private int _bigBirdStopPercents = 90;

        /// <summary>
        /// These public serialized fields have no property wrapper, so callers read them, and can
        /// write them, directly through Instance.
        /// </summary>
        [SerializeField] public int angleShotMin = 5;
        [SerializeField] public int angleShotMax = 85;

        [SerializeField] public int powerShotMin = 10;
        [SerializeField] public int powerShotMax = 250;

        [SerializeField] public int coinValue = 5;

        /// <summary>
        /// Three separate rotation speeds: nothing here ties the plain speed to the min/max pair,
        /// though the default equals the min of 2.
        /// </summary>
        [SerializeField] private float _rotationOfObjectSpeed = 2.0f;
        [SerializeField] private float _maxRotationOfObjectSpeed = 10.0f;
        [SerializeField] private float _minRotationOfObjectSpeed = 2.0f;

        /// <summary>
        /// Stored as an int, but GroundWidth returns it as a float through implicit conversion.
        /// </summary>
        [SerializeField] private int _groundWidth = 450;
        [SerializeField] private float _skyRotationSpeed = 0.01f;
        [SerializeField] private float _skyRotationSpeedDependency = 0.001f;
        [SerializeField] private float _effectPositionOffsetX = 5f;

        [SerializeField] private float _fireDirectionAngleStep = 4f;
        [SerializeField] private float _firePowerStep = 20f;
        [SerializeField] private float _baseCatapultAnimSpeed = 0.5f;
        [SerializeField] private float _catapultFireSpeedCoef = 1.5f;

        [SerializeField] private float _rabbitIdleAnimSpeed = 1.5f;
        [SerializeField] private float _rabbitIdleAnimLengh = 3f;
        [SerializeField] private float _cameraOffsetAfterStartX = 20f;

        private static Config _instance = null;
        public static Config Instance
        {
            get
            {
                // Resources.Load runs for the asset named RabbitFlightConfig whenever _instance is
                // null; a missing asset yields null.
                return _instance ?? (Config)Resources.Load("RabbitFlightConfig");
            }
        }
        public int MaxRabbitHeight
        {
            get
            {
                return _maxRabbitHeight;
            }
        }

        public int FuelStartPercents
        {
            get
            {
                return _fuelStartPercents;
            }
        }
        public int FuelBonusPercents
        {
            get
            {
                return _fuelBonusPercents;
            }
        }
        public int FuelBurnPerSecondPercents
        {
            get
            {
                return _fuelBurnPerSecondPercents;
            }
        }

        public int JetPackPowerUp
        {
            get
            {
                return _jetPackPowerUp;
            }
        }
        public int JetPackPowerForward
        {
            get
            {
                return _jetPackPowerForward;
            }
        }
        public int MinJumperPower
        {
            get
            {
                return _minJumperPower;
            }
        }
        public int MaxJumperPower
        {
            get
            {
                return _maxJumperPower;
            }
        }
        public float GameSpeed
        {
            get
            {
                return _gameSpeed;
            }
        }
        public float Gravity
        {
            get
            {
                return _gravity;
            }
        }
        public float BounceThreshold
        {
            get
            {
                return _bounceThreshold;
            }
        }
        public float MaterialBounciness
        {
            get
            {
                return _materialBounciness;
            }
        }

        public int SmallBirdStopPercents
        {
            get
            {
                return _smallBirdStopPercents;
            }
        }
        public int BigBirdStopPercents
        {
            get
            {
                return _bigBirdStopPercents;
            }
        }
        public float SmallBirdSpeed
        {
            get 
            {
                return _smallBirdSpeed;
            }
        }
        public float BigBirdSpeed
        {
            get 
            {
                return _bigBirdSpeed;
            }
        }
        public float BirdFallSeconds
        {
            get 
            {
                return _birdFallSeconds;
            }
        }
        public float TakenCoinFlySeconds
        {
            get
            {
                return _takenCoinFlySeconds;
            }
        }

        public float RotationOfObjectSpeed
        {
            get
            {
                return _rotationOfObjectSpeed;
            }
        }
        public float MaxRotationOfObjectSpeed
        {
            get
            {
                return _maxRotationOfObjectSpeed;
            }
        }
        public float MinRotationOfObjectSpeed
        {
            get
            {
                return _minRotationOfObjectSpeed;
            }
        }

        public float MaxUpMagnitude
        {
            get
            {
                return _maxUpMagnitude;
            }
        }
        public float MaxForwardMagnitude
        {
            get
            {
                return _maxForwardMagnitude;
            }
        }

        public float GroundWidth
        {
            get
            {
                return _groundWidth;
            }
        }
        public float SkyRotationSpeed
        {
            get
            {
                return _skyRotationSpeed;
            }
        }
        public float SkyRotationSpeedDependency
        {
            get
            {
                return _skyRotationSpeedDependency;
            }
        }

        public float EffectPositionOffsetX
        {
            get
            {
                return _effectPositionOffsetX;
            }
        }
        public float EffectPositionOffsetY
        {
            get
            {
                return _effectPositionOffsetY;
            }
        }

        public float FireDirectionAngleStep
        {
            get
            {
                return _fireDirectionAngleStep;
            }
        }
        public float FirePowerStep
        {
            get
            {
                return _firePowerStep;
            }
        }
        public float BaseCatapultAnimSpeed
        {
            get
            {
                return _baseCatapultAnimSpeed;
            }
        }
        public float CatapultFireSpeedCoef
        {
            get
            {
                return _catapultFireSpeedCoef;
            }
        }

        public float RabbitIdleAnimSpeed
        {
            get
            {
                return _rabbitIdleAnimSpeed;
            }
        }
        public float RabbitIdleAnimLengh
        {
            get
            {
                return _rabbitIdleAnimLengh;
            }
        }

        public float CameraOffsetAfterStartX
        {
            get
            {
                return _cameraOffsetAfterStartX;
            }
        }
    }
}
