#nullable enable
using System;
using UnityEngine;

namespace VeltaTix
{
    [System.Serializable]
    public struct RangedInt
    {
        public int m_min;
        public int m_max;

        public RangedInt(int min, int max)
        {
            // Unlike RangedFloat, this constructor keeps the arguments in the order given.
            this.m_min = min;
            this.m_max = max;
        }

        /// <summary>
        /// returns the random value within range variable
        /// </summary>
        /// <param name="generator">random generator (if set to null [default], UnityEngine.Random.Range will be used to generate a value)</param>
        /// <returns>a value between min and max (included)</returns>
        public int GetRandomValue(System.Random generator = null)
        {
            // Both paths include m_max. Next(n) returns 0..n-1, and Unity's int Range excludes its
            // upper bound, so +1 is added to each. For example, 3..5 yields 3, 4 or 5. With no
            // generator, the ?. makes the sum null, so ?? falls back to Unity.
            return m_min + generator?.Next(m_max - m_min + 1) ?? UnityEngine.Random.Range(m_min, m_max + 1);
        }

        /// <summary>
        /// Tests if an int value is within the range.
        /// </summary>
        /// <returns>True if parameter is between Range values (is greater than or equal to min value and less than or equal to max value)</returns>
        public bool IsValueInRange(int value)
        {
            return value >= m_min && value <= m_max;
        }
    }
}
