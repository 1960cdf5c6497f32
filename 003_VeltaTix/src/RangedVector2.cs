#nullable enable
using System;
using UnityEngine;

namespace VeltaTix
{
    [System.Serializable]
    public struct RangedVector2
    {
        public Vector2 m_min;
        public Vector2 m_max;

        public RangedVector2(Vector2 min, Vector2 max)
        {
            this.m_min = min;
            this.m_max = max;
        }

        /// <summary>
        /// Returns the random value within range variable
        /// </summary>
        /// <param name="generator">random generator (if set to null [default], UnityEngine.Random.Range will be used to generate a value)</param>
        /// <returns>Random Vector2 generated</returns>
        public Vector2 GetRandomValue(System.Random generator = null)
        {
            // Draws x and y independently, giving a point in the axis-aligned box between m_min
            // and m_max. The generator path never reaches max; Unity's float Range can.
            return generator != null ? new Vector2(m_min.x + (float)generator.NextDouble() * (m_max.x - m_min.x), m_min.y + (float)generator.NextDouble() * (m_max.y - m_min.y)) : new Vector2(UnityEngine.Random.Range(m_min.x, m_max.x), UnityEngine.Random.Range(m_min.y, m_max.y));
        }

        /// <summary>
        /// Returns the range variable between the Vector2 min and max variable variable
        /// </summary>
        /// <returns>Vector2 with this range</returns>
        public Vector2 GetRange()
        {
            // Returns the per-axis extent and may contain negative components, because the
            // constructor does not reorder the bounds.
            return m_max - m_min;
        }

        /// <summary>
        /// Performs a Lerp operation between the two Vector2 values. Useful for mapping a value from one range to another.
        /// </summary>
        /// <param name="t">The t to lerp between the min and max values.</param>
        /// <returns>Lerped Vector2</returns>
        public Vector2 GetLerp(float t)
        {
            // Both Vector2 values widen to Vector3 with z = 0 and the result narrows back, so this
            // behaves as a 2D unclamped lerp.
            return Vector3.LerpUnclamped(m_min, m_max, t);
        }
    }
}
