// Stand-in for Unity's static Random generator and its Random.State, written from the project's callers.
using System;

namespace UnityEngine
{
    // One shared xorshift128 sequence. Its whole position is the four words of State, so saving
    // state and assigning it back later resumes exactly the same draws.
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal int s0;
            internal int s1;
            internal int s2;
            internal int s3;
        }

        private static uint s_x;
        private static uint s_y;
        private static uint s_z;
        private static uint s_w;

        static Random()
        {
            InitState(unchecked(Environment.TickCount ^ (int)DateTime.UtcNow.Ticks));
        }

        // Spreads the seed over the four words with a multiplicative step; the added 1s keep the
        // words from all being zero, which xorshift never leaves.
        public static void InitState(int seed)
        {
            unchecked
            {
                s_x = (uint)seed;
                s_y = s_x * 1812433253u + 1u;
                s_z = s_y * 1812433253u + 1u;
                s_w = s_z * 1812433253u + 1u;
            }
        }

        public static State state
        {
            get
            {
                State s = new State();
                unchecked
                {
                    s.s0 = (int)s_x;
                    s.s1 = (int)s_y;
                    s.s2 = (int)s_z;
                    s.s3 = (int)s_w;
                }
                return s;
            }
            set
            {
                unchecked
                {
                    s_x = (uint)value.s0;
                    s_y = (uint)value.s1;
                    s_z = (uint)value.s2;
                    s_w = (uint)value.s3;
                }
                if ((s_x | s_y | s_z | s_w) == 0u)
                {
                    // An all-zero (default) State would stick at zero forever.
                    InitState(0);
                }
            }
        }

        private static uint NextUInt()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y;
            s_y = s_z;
            s_z = s_w;
            s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
            return s_w;
        }

        // A float in 0..1, both ends included.
        public static float value
        {
            get { return (NextUInt() & 0x7FFFFFu) / (float)0x7FFFFF; }
        }

        // An int from min up to, not including, max; min itself when max <= min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            long span = (long)maxExclusive - minInclusive;
            return (int)(minInclusive + (long)(NextUInt() % (ulong)span));
        }

        // A float from min to max, both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            // Weighted so that t = 0 and t = 1 give exactly min and max.
            return maxInclusive * t + minInclusive * (1f - t);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
