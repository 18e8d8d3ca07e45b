/*
 * Fills the space ahead of the rabbit with pooled prefab instances and empty gaps, one vertical
 * column at a time. Awake builds the pools and the weighted spawner list. Start waits for launch
 * speed and then runs SpawnCoroutine, which frees objects that left the view and picks a column
 * start below the camera. It waits until the camera's right edge nears that start, then stacks
 * randomly chosen spawner outputs upward until the column passes the top of the view or the height
 * cap. The widest footprint in the column sets where the next column begins.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RabbitFlight
{
    public class DynamicSpawner : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody _rabbitRigidbody;

        [SerializeField]
        private Camera _flightCamera;

        [SerializeField]
        private Transform _coinPrefab;

        [SerializeField]
        private Transform _fuelPrefab;

        [SerializeField]
        private Transform _smallBirdPrefab;

        [SerializeField]
        private Transform _bigBirdPrefab;

        [SerializeField]
        private Transform _jumperPrefab;

        /// <summary>
        /// Objects above the view are recycled only while the rabbit's vertical velocity is below
        /// this value.
        /// </summary>
        [SerializeField]
        private float _recycleVelocityY;

        [SerializeField]
        private float _startVelocityThreshold = 10;

        [SerializeField]
        private float _minSpawnY = 10;

        [SerializeField]
        private float _minSpawnYOffset = 5;

        [SerializeField]
        private float _maxSpawnYOffset = 50;

        [SerializeField]
        private float _recycleObjectX = -0.05f;

        [SerializeField]
        private float _recycleObjectViewportY = 1.05f;

        /// <summary>
        /// Viewport y range for a column start before the velocity shift. The values -1.1 to -1 lie
        /// about one screen height below the bottom edge.
        /// </summary>
        [SerializeField]
        private float _minNextStackY = -1.1f;

        [SerializeField]
        private float _maxNextStackY = -1f;

        private List<ISpawner> _spawners = new List<ISpawner>();

        /// <summary>
        /// Every pooled instance made in Awake, each one tested for recycling by CollectOldObjects.
        /// </summary>
        private List<Transform> _spawnedObjects = new List<Transform>();

        void Awake()
        {
            var config = SpawnChanceConfig.Instance;

            // Pool sizes come from SpawnChanceConfig. All created instances are kept in one list
            // so they can be checked later.
            _spawnedObjects.AddRange(ObjectPool.CreatePool(_coinPrefab, config.CoinPoolSize));
            _spawnedObjects.AddRange(ObjectPool.CreatePool(_fuelPrefab, config.FuelPoolSize));
            _spawnedObjects.AddRange(ObjectPool.CreatePool(_smallBirdPrefab, config.SmallBirdPoolSize));
            _spawnedObjects.AddRange(ObjectPool.CreatePool(_bigBirdPrefab, config.BigBirdPoolSize));
            _spawnedObjects.AddRange(ObjectPool.CreatePool(_jumperPrefab, config.JumperPoolSize));

            // List order sets the cumulative ranges for the weighted pick. The jumper comes first,
            // so a rejected second jumper falls through to the single-coin spawner.
            _spawners.Add(new JumperSpawner(_jumperPrefab, config.JumperChance));
            _spawners.Add(new SingleCoinSpawner(_coinPrefab, config.SingleCoinChance));
            _spawners.Add(new StraightLineCoinSpawner(_coinPrefab, config.StraightLineCoinChance));
            _spawners.Add(new SineLineCoinSpawner(_coinPrefab, config.SineLineCoinChance));
            _spawners.Add(new QuadCoinSpawner(_coinPrefab, config.QuadCoinChance));
            _spawners.Add(new SingleObjectSpawner(_fuelPrefab, config.FuelChance));
            _spawners.Add(new SingleObjectSpawner(_smallBirdPrefab, config.SmallBirdChance));
            _spawners.Add(new SingleObjectSpawner(_bigBirdPrefab, config.BigBirdChance));
            _spawners.Add(new VoidSpawner(
                config.VoidMinWidth,
                config.VoidMaxWidth,
                config.VoidMinHeight,
                config.VoidMaxHeight,
                config.VoidChance)
            );
        }

        System.Collections.IEnumerator Start()
        {
            // Spawning begins only once the rabbit moves right faster than
            // _startVelocityThreshold. The check runs once per frame.
            while (_rabbitRigidbody.velocity.x <= _startVelocityThreshold)
            {
                yield return null;
            }
            StartCoroutine(SpawnCoroutine());
        }

        private Vector2 GetScreenLimitRight()
        {
            // Viewport point (1, 0.5) is the middle of the right screen edge. A depth of minus the
            // camera's z reaches the z = 0 plane for a camera looking along +z.
            return _flightCamera.ViewportToWorldPoint(new Vector3(1, 0.5f, -_flightCamera.transform.position.z));
        }

        private Vector2 NextStackPosition(Vector2 nextPosition)
        {
            // Only y is chosen here and x is kept. Adding the rabbit's vertical velocity makes
            // columns start higher while it rises.
            var position = _flightCamera.ViewportToWorldPoint(new Vector3(0.5f, 
                    Random.Range(_minNextStackY, _maxNextStackY), 
                    -_flightCamera.transform.position.z));

            position.y += _rabbitRigidbody.velocity.y;

            // A start that is too low is clamped into [_minSpawnY, _minSpawnY + _minSpawnYOffset],
            // which is 10 to 15 with the defaults. One that is too high goes into the top
            // _maxSpawnYOffset below MaxRabbitHeight.
            if (position.y < _minSpawnY)
            {
                position.y = Random.Range(_minSpawnY, _minSpawnY + _minSpawnYOffset);            
            }

            if (position.y > Config.Instance.MaxRabbitHeight)
            {
                position.y = Random.Range(Config.Instance.MaxRabbitHeight - _maxSpawnYOffset, Config.Instance.MaxRabbitHeight);
            }

            nextPosition.y = position.y;

            return nextPosition;
        }

        private void CollectOldObjects()
        {
            for (var i = 0; i < _spawnedObjects.Count; i++)
            {
                var spawned = _spawnedObjects[i];

                var screenPosition = _flightCamera.WorldToViewportPoint(spawned.position);

                // Viewport x below -0.05 means the object is past the left edge. Viewport y above
                // 1.05 means it is above the top, and that counts only under the velocity
                // condition.
                if ((screenPosition.x < _recycleObjectX) ||
                    ((_rabbitRigidbody.velocity.y < _recycleVelocityY) && (screenPosition.y > _recycleObjectViewportY)))
                {
                    spawned.Recycle();
                }
            }
        }

        private System.Collections.IEnumerator SpawnCoroutine()
        {
            var nextPosition = GetScreenLimitRight();
            nextPosition.x += SpawnChanceConfig.Instance.CameraFrustrumOffset;

            // The total weight is summed once, so later changes to a spawner's chance are not
            // reflected in it.
            var spawnChancesSum = 0.0f;
            for (var i = 0; i < _spawners.Count; i++)
            {
                spawnChancesSum += _spawners[i].Chance;
            }

            while (true)
            {
                CollectOldObjects();

                nextPosition = NextStackPosition(nextPosition);

                float diffXPosition;
                // Waits one physics step at a time until the camera's right edge is within twice
                // CameraFrustrumOffset of the column's x.
                do
                {
                    diffXPosition = nextPosition.x - GetScreenLimitRight().x;
                    yield return new WaitForFixedUpdate();
                }
                while (diffXPosition > SpawnChanceConfig.Instance.CameraFrustrumOffset * 2);

                // sectionWidth tracks the widest footprint plus its x offset in this column.
                var sectionWidth = 0.0f;
                var lastBounds = new Rect(nextPosition.x, nextPosition.y, 0, 0);


                bool jumperSpawned = false;

                Vector3 pos;
                do
                {
                    // Weighted pick: with chances 1, 2 and 3 and rnd = 2.5, the running sums are 1
                    // and then 3, so the second spawner is chosen.
                    var rnd = UnityEngine.Random.Range(0.0f, spawnChancesSum);
                    var chanceSum = 0.0f;

                    for (var i = 0; i < _spawners.Count; i++)
                    {
                        var spawner = _spawners[i];
                        chanceSum += spawner.Chance;

                        if (rnd < chanceSum)
                        {
                            if (spawner is JumperSpawner)
                            {
                                // Only one jumper is allowed per column. continue moves on to the
                                // next spawner, whose running sum is also above rnd.
                                if (jumperSpawned)
                                {
                                    continue;
                                }
                                jumperSpawned = true;
                            }

                            int randomXOffset = 0;
                            int randomYOffset = 0;

                            // Retries until the spawner accepts. Each try re-rolls the offsets,
                            // moves the column start right if the view has passed it, frees
                            // off-screen objects and waits a physics step.
                            while (true)
                            {
                                Vector2 rightPos = GetScreenLimitRight();
                                if (nextPosition.x < rightPos.x)
                                {
                                    nextPosition.x = rightPos.x + SpawnChanceConfig.Instance.CameraFrustrumOffset;
                                }

                                randomXOffset = Mathf.FloorToInt(Random.Range(0, SpawnChanceConfig.Instance.MaxRandomOffset.x));
                                randomYOffset = Mathf.FloorToInt(Random.Range(0, SpawnChanceConfig.Instance.MaxRandomOffset.y));

                                Vector2 posWithOffset = nextPosition;
                                posWithOffset.x += randomXOffset;
                                posWithOffset.y += randomYOffset;

                                // The spawner receives the pool count for its prefab and refuses
                                // when that count is below what it needs.
                                if (spawner.Spawn(posWithOffset, ObjectPool.Count(spawner.Prefab), out lastBounds))
                                {
                                    break;
                                }

                                CollectOldObjects();
                                yield return new WaitForFixedUpdate();
                            }

                            // The next item is placed above this one, raised by its height, the
                            // vertical segment gap and the same y offset.
                            nextPosition.y += lastBounds.height + SpawnChanceConfig.Instance.SegmentOffset.y + randomYOffset;

                            if (lastBounds.width + randomXOffset > sectionWidth)
                            {
                                sectionWidth = lastBounds.width + randomXOffset;
                            }

                            break;
                        }
                    }

                    yield return new WaitForFixedUpdate();

                    // The column ends when its next y reaches the top of the view or goes beyond
                    // MaxRabbitHeight + _maxSpawnYOffset.
                    pos = _flightCamera.WorldToViewportPoint(new Vector3(nextPosition.x, nextPosition.y, -_flightCamera.transform.position.z));
                }
                while (pos.y < 1f && nextPosition.y < Config.Instance.MaxRabbitHeight + _maxSpawnYOffset);

                // The next column starts after the last item's left edge, plus the widest
                // footprint and the horizontal segment gap.
                nextPosition.x = lastBounds.x + sectionWidth + SpawnChanceConfig.Instance.SegmentOffset.x;

                yield return new WaitForFixedUpdate();
            }
        }
    }
}
