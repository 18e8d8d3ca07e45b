using UnityEngine;
using RabbitFlight;

namespace RabbitFlight
{
    /// <summary>
    /// Provide sweet extension methods to use the cache pool.
    /// Best off when coupled with `using RabbitFlight`.
    /// </summary>
    public static class ObjectPoolExtensions
    {

        /// <summary>
        /// Lazy init a pool of <paramref name="prefab"/>. Calling this is not necessary, but
        /// you might want to use it to keep pools initialized.
        /// </summary>
        public static void CreatePool<T>(this T prefab) where T : Component
        {
            // Each method only forwards to ObjectPool with the same prefab or object.
            ObjectPool.CreatePool<T>(prefab);
        }

        /// <summary>
        /// Spawn a copy of prefab at the position and rotation.
        /// </summary>
        public static T Spawn<T>(this T prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            return ObjectPool.Spawn<T>(prefab, position, rotation);
        }

        /// <summary>
        /// Spawn a copy of prefab at the position with the identity rotation.
        /// </summary>
        public static T Spawn<T>(this T prefab, Vector3 position) where T : Component
        {
            // The Spawn overloads differ only in the defaults they fill in for position and
            // rotation.
            return ObjectPool.Spawn<T>(prefab, position, Quaternion.identity);
        }

        /// <summary>
        /// Spawn a copy of prefab at (0, 0, 0) with the unity identity Quaternion (0, 0, 0, 1).
        /// </summary>
        public static T Spawn<T>(this T prefab) where T : Component
        {
            return ObjectPool.Spawn<T>(prefab, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// Move obj back to its generator pool.
        /// </summary>
        public static void Recycle<T>(this T obj) where T : Component
        {
            ObjectPool.Recycle<T>(obj);
        }

        /// <summary>
        /// Return the amount of prefab available (ready for use).
        /// </summary>
        public static int Count<T>(T prefab) where T : Component
        {
            // Count has no this, so it is called as ObjectPoolExtensions.Count(prefab), not
            // prefab.Count().
            return ObjectPool.Count<T>(prefab);
        }
    }
}
