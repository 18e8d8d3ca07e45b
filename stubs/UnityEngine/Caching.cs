// Stand-in for the Unity engine (Caching): the bundle cache, in memory: what LoadFromCacheOrDownload fetched,
// by URL and version.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Caching
    {
        static readonly Dictionary<string, Dictionary<int, byte[]>> cache = new Dictionary<string, Dictionary<int, byte[]>>();

        static Caching()
        {
            Engine.ResetHooks.Add(() =>
            {
                lock (cache)
                {
                    cache.Clear();
                }
            });
        }

        public static bool ready
        {
            // Always true in this stub, unlike Unity, which gives false until its cache is ready.
            get { return true; }
        }

        public static bool IsVersionCached(string url, int version)
        {
            return Find(url, version) != null;
        }

        public static bool DeleteFromCache(string url)
        {
            lock (cache)
            {
                return cache.Remove(url);
            }
        }

        internal static byte[] Find(string url, int version)
        {
            lock (cache)
            {
                Dictionary<int, byte[]> versions;
                byte[] bytes;
                return cache.TryGetValue(url, out versions) && versions.TryGetValue(version, out bytes) ? bytes : null;
            }
        }

        internal static void Store(string url, int version, byte[] bytes)
        {
            lock (cache)
            {
                Dictionary<int, byte[]> versions;
                if (!cache.TryGetValue(url, out versions))
                {
                    versions = new Dictionary<int, byte[]>();
                    cache[url] = versions;
                }
                versions[version] = bytes;
            }
        }
    }
}
