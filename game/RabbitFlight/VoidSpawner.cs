/*
 * Reserves an empty rectangle in a column. It has no prefab and spawns nothing, so it only takes
 * up space that moves the next position.
 */
using UnityEngine;

namespace RabbitFlight
{
    public class VoidSpawner : BaseSpawner, ISpawner
    {
        private int _minWidth;
        private int _maxWidth;
        private int _minHeight;
        private int _maxHeight;

        /// <summary>
        /// Width and height limits are in world units, and both ends are inclusive.
        /// </summary>
        public VoidSpawner(
            int minWidth, 
            int maxWidth, 
            int minHeight,
            int maxHeight,
            float chance) : base(null, chance)
        {
            this._minWidth = minWidth;
            this._maxWidth = maxWidth;
            this._minHeight = minHeight;
            this._maxHeight = maxHeight;
        }

        Transform ISpawner.Prefab
        {
            get { return this.Prefab; }
        }

        float ISpawner.Chance
        {
            get { return this.Chance; }
        }

        /// <summary>
        /// Spawns nothing and always succeeds: the area is only kept empty.
        /// </summary>
        bool ISpawner.Spawn(Vector2 position, int objectsNumber, out Rect bounds)
        {
            // Integer Random.Range excludes its maximum, so the + 1 makes every value from min to
            // max possible, for example 2, 3 or 4 for limits 2 and 4.
            bounds = new Rect(position.x, position.y,
                Random.Range(this._minWidth, this._maxWidth + 1),
                Random.Range(this._minHeight, this._maxHeight + 1));
            return true;
        }
    }
}
