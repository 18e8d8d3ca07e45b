/*
 * Stores spawn settings in a ScriptableObject asset reached through Instance. These are one float
 * chance per spawn kind, two Vector2 offsets, CameraFrustrumOffset, five pool sizes and min/max
 * void dimensions. Every value sits in a private serialized field behind a read-only property, so
 * the numbers change only by editing the asset. Nothing here normalizes the chances or checks that
 * the min values stay at or below their max values.
 */
using UnityEngine;

namespace RabbitFlight
{
    public class SpawnChanceConfig : ScriptableObject
    {
        /// <summary>
        /// Only _straightLineCoinChance has an initializer, and it is 0. The other chances are also
        /// 0 until the asset sets them, since float fields default to 0.
        /// </summary>
        [SerializeField] private float _singleCoinChance;
        [SerializeField] private float _straightLineCoinChance = 0;
        [SerializeField] private float _sineLineCoinChance;
        [SerializeField] private float _quadCoinChance;
        [SerializeField] private float _fuelChance;
        [SerializeField] private float _jumperChance;
        [SerializeField] private float _smallBirdChance;
        [SerializeField] private float _bigBirdChance;
        [SerializeField] private float _voidChance;

        /// <summary>
        /// Defaults are (5, 5) and (15, 10). Vector2 is a struct, so the properties return copies,
        /// and changing a returned value does not alter the config.
        /// </summary>
        [SerializeField] private Vector2 _segmentOffset = new Vector2(5, 5);
        [SerializeField] private Vector2 _maxRandomOffset = new Vector2(15, 10);
        [SerializeField] private int _cameraFrustrumOffset = 20;

        /// <summary>
        /// These initializers apply only when the asset has no saved value; values serialized in
        /// the asset override them.
        /// </summary>
        [SerializeField] private int _coinPoolSize = 30;
        [SerializeField] private int _fuelPoolSize = 10;
        [SerializeField] private int _smallBirdPoolSize = 10;
        [SerializeField] private int _bigBirdPoolSize = 5;
        [SerializeField] private int _jumperPoolSize = 5;

        /// <summary>
        /// Void bounds are int pairs, 5 to 10 by default for both width and height.
        /// </summary>
        [SerializeField] private int _voidMinWidth = 5;
        [SerializeField] private int _voidMaxWidth = 10;
        [SerializeField] private int _voidMinHeight = 5;
        [SerializeField] private int _voidMaxHeight = 10;

        private static SpawnChanceConfig _instance = null;
        public static SpawnChanceConfig Instance
        {
            get
            {
                // Resources.Load runs for the asset named SpawnChanceConfig whenever _instance is
                // null; a missing asset yields null.
                return _instance ?? (SpawnChanceConfig)Resources.Load("SpawnChanceConfig");
            }
        }
        public Vector2 SegmentOffset
        {
            get
            {
                return _segmentOffset;
            }
        }
        public Vector2 MaxRandomOffset
        {
            get
            {
                return _maxRandomOffset;
            }
        }
        public int CameraFrustrumOffset
        {
            get
            {
                return _cameraFrustrumOffset;
            }
        }


        public int CoinPoolSize
        {
            get
            {
                return _coinPoolSize;
            }
        }
        public int FuelPoolSize
        {
            get
            {
                return _fuelPoolSize;
            }
        }
        public int SmallBirdPoolSize
        {
            get
            {
                return _smallBirdPoolSize;
            }
        }
        public int BigBirdPoolSize
        {
            get
            {
                return _bigBirdPoolSize;
            }
        }
        public int JumperPoolSize
        {
            get
            {
                return _jumperPoolSize;
            }
        }

        public int VoidMinWidth
        {
            get
            {
                return _voidMinWidth;
            }
        }
        public int VoidMaxWidth
        {
            get
            {
                return _voidMaxWidth;
            }
        }
        public int VoidMinHeight
        {
            get
            {
                return _voidMinHeight;
            }
        }
        public int VoidMaxHeight
        {
            get
            {
                return _voidMaxHeight;
            }
        }


        public float SingleCoinChance
        {
            get
            {
                return _singleCoinChance;
            }
        }
        public float StraightLineCoinChance
        {
            get
            {
                return _straightLineCoinChance;
            }
        }
        public float SineLineCoinChance
        {
            get
            {
                return _sineLineCoinChance;
            }
        }
        public float QuadCoinChance
        {
            get
            {
                return _quadCoinChance;
            }
        }
        public float FuelChance
        {
            get
            {
                return _fuelChance;
            }
        }
        public float JumperChance
        {
            get
            {
                return _jumperChance;
            }
        }
        public float SmallBirdChance
        {
            get
            {
                return _smallBirdChance;
            }
        }
        public float BigBirdChance
        {
            get
            {
                return _bigBirdChance;
            }
        }
        public float VoidChance
        {
            get
            {
                return _voidChance;
            }
        }
    }
}
