#nullable enable
using System;
using UnityEngine;

namespace VeltaTix
{
    /// <summary>
    /// Serializable so Unity can show and save the bounds in the inspector.
    /// </summary>
    [System.Serializable]
    public struct RangedFloat
    {
        public float m_min;
        public float m_max;

        public RangedFloat(float min, float max)
        {
            // Swaps the arguments if they arrive reversed, so m_min is never greater than m_max
            // after this constructor.
            this.m_min = min < max ? min : max;
            this.m_max = max > min ? max : min;
        }

        /// <summary>
        /// returns the random value within range variable
        /// </summary>
        /// <param name="generator">random generator (if set to null [default], UnityEngine.Random.Range will be used to generate a value)</param>
        /// <returns>a value between min and max (included)</returns>
        public float GetRandomValue(System.Random generator = null)
        {
            // With a generator, NextDouble is below 1, so the result never reaches m_max. Without
            // one, Unity's float Range can return m_max itself.
            return generator != null ? m_min + (float)generator.NextDouble() * (m_max - m_min) : UnityEngine.Random.Range(m_min, m_max);
        }

        /// <summary>
        /// Returns the range equal to max-min.
        /// </summary>
        public float GetRange()
        {
            return m_max - m_min;
        }

        /// <summary>
        /// Allows you to perform a Lerp operation between the two Range float values. Useful for mapping a value from one range to another.
        /// </summary>
        public float GetLerp(float t)
        {
            // Unclamped: for example, with 10..20, t = 0.5 gives 15 and t = 2 gives 30.
            return m_min + t * (m_max - m_min);
        }

        /// <summary>
        /// Normalizes the inserted value from the Range.
        /// </summary>
        /// <param name="value"> The value to normalize.</param>
        /// <returns>The normalized value.</returns>
        public float GetNormalizedValueInRange(float value)
        {
            // Inverse of GetLerp: with 10..20, a value of 15 gives 0.5. When min equals max, the
            // float division gives NaN or Infinity.
            return (value - m_min) / GetRange();
        }

        /// <summary>
        /// Tests if a float value is within the range.
        /// </summary>
        /// <returns>True if parameter is between Range values.</returns>
        public bool IsValueInRange(float value)
        {
            return value >= m_min && value <= m_max;
        }
    }
}
