using System.Collections.Generic;
using UnityEngine;

namespace RabbitFlight
{
    /// <summary>
    /// Copies of prefabs kept for reuse: Spawn hands out a waiting copy (or makes one when none
    /// waits), Recycle switches a copy off and puts it back, Count tells how many wait. The pools
    /// live on one object of the scene, made on first use, so a reloaded scene starts with new ones.
    /// </summary>
    public class ObjectPool : MonoBehaviour
    {
        private static ObjectPool _instance;

        /// <summary>
        /// Waiting copies per prefab, and the prefab of every copy made, waiting or spawned.
        /// </summary>
        private Dictionary<Component, List<Component>> _waiting = new Dictionary<Component, List<Component>>();
        private Dictionary<Component, Component> _prefabOfCopy = new Dictionary<Component, Component>();

        private static ObjectPool Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("ObjectPool").AddComponent<ObjectPool>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Makes the prefab's pool if it has none and adds size switched-off copies to it; returns
        /// the copies made.
        /// </summary>
        public static List<T> CreatePool<T>(T prefab, int size = 0) where T : Component
        {
            List<Component> waiting = Instance.GetWaiting(prefab);

            List<T> created = new List<T>();
            for (int i = 0; i < size; i++)
            {
                T copy = Instance.MakeCopy(prefab);
                copy.gameObject.SetActive(false);
                waiting.Add(copy);
                created.Add(copy);
            }
            return created;
        }

        public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            List<Component> waiting = Instance.GetWaiting(prefab);

            T copy;
            if (waiting.Count > 0)
            {
                copy = (T)waiting[waiting.Count - 1];
                waiting.RemoveAt(waiting.Count - 1);
            }
            else
            {
                copy = Instance.MakeCopy(prefab);
            }

            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.gameObject.SetActive(true);
            return copy;
        }

        /// <summary>
        /// A copy already waiting stays as it is; an object that no pool made is destroyed.
        /// </summary>
        public static void Recycle<T>(T obj) where T : Component
        {
            Component prefab;
            if (!Instance._prefabOfCopy.TryGetValue(obj, out prefab))
            {
                Destroy(obj.gameObject);
                return;
            }

            List<Component> waiting = Instance._waiting[prefab];
            if (waiting.Contains(obj))
                return;

            obj.gameObject.SetActive(false);
            waiting.Add(obj);
        }

        /// <summary>
        /// Copies of the prefab waiting to be spawned; 0 for a prefab without a pool, or for no
        /// prefab at all (a VoidSpawner has none).
        /// </summary>
        public static int Count<T>(T prefab) where T : Component
        {
            List<Component> waiting;
            if (prefab == null || !Instance._waiting.TryGetValue(prefab, out waiting))
            {
                return 0;
            }
            return waiting.Count;
        }

        private List<Component> GetWaiting(Component prefab)
        {
            List<Component> waiting;
            if (!_waiting.TryGetValue(prefab, out waiting))
            {
                waiting = new List<Component>();
                _waiting.Add(prefab, waiting);
            }
            return waiting;
        }

        private T MakeCopy<T>(T prefab) where T : Component
        {
            T copy = (T)Instantiate(prefab);
            _prefabOfCopy.Add(copy, prefab);
            return copy;
        }
    }
}
