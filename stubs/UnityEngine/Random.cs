// Stand-in for the Unity engine (Random): an xorshift128 generator, reseeded with its fixed seed on Engine.Reset.
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Unity seeds its generator from an arbitrary value such as the clock at each start-up,
        /// but this fixed seed gives the same sequence on every run.
        /// </summary>
        const int DefaultSeed = 0;

        static uint s_X;
        static uint s_Y;
        static uint s_Z;
        static uint s_W;

        static Random()
        {
            Reseed(DefaultSeed);
            Engine.ResetHooks.Add(ResetToDefault);
        }

        // Inclusive of both 0 and 1.
        public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min inclusive, max exclusive; min when they are equal.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + (long)(NextUInt() % (ulong)((long)max - min)));
            }
            if (min > max)
            {
                return (int)(min - (long)(NextUInt() % (ulong)((long)min - max)));
            }
            return min;
        }

        static void ResetToDefault()
        {
            Reseed(DefaultSeed);
        }

        static void Reseed(int newSeed)
        {
            s_X = (uint)newSeed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
        }

        static uint NextUInt()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
            return s_W;
        }
    }
}
