#nullable enable
using System;
using UnityEngine;

namespace VeltaTix
{
    [System.Serializable]
    public struct RangedVector3
    {
        public Vector3 m_min;
        public Vector3 m_max;

        public RangedVector3(Vector3 min, Vector3 max)
        {
            this.m_min = min;
            this.m_max = max;
        }

        /// <summary>
        /// Returns the random value within range variable
        /// </summary>
        /// <param name="generator">random generator (if set to null [default], UnityEngine.Random.Range will be used to generate a value)</param>
        /// <returns>Random Vector3 generated</returns>
        public Vector3 GetRandomValue(System.Random generator = null)
        {
            // Draws each axis independently, so the point is uniform within the box. With the
            // generator, three values are consumed per call in x, y, z order.
            return generator != null ? new Vector3(m_min.x + (float)generator.NextDouble() * (m_max.x - m_min.x), m_min.y + (float)generator.NextDouble() * (m_max.y - m_min.y), m_min.z + (float)generator.NextDouble() * (m_max.z - m_min.z)) : new Vector3(UnityEngine.Random.Range(m_min.x, m_max.x), UnityEngine.Random.Range(m_min.y, m_max.y), UnityEngine.Random.Range(m_min.z, m_max.z));
        }

        /// <summary>
        /// Returns the range variable between the Vector3 min and max variable variable
        /// </summary>
        /// <returns>Vector3 with this range</returns>
        public Vector3 GetRange()
        {
            // Returns the per-axis extent; components are negative where m_max is below m_min.
            return m_max - m_min;
        }

        /// <summary>
        /// Performs a Lerp operation between the two Vector3 values. Useful for mapping a value from one range to another.
        /// </summary>
        /// <param name="t">The t to lerp between the min and max values.</param>
        /// <returns>Lerped Vector3</returns>
        public Vector3 GetLerp(float t)
        {
            // Unclamped, so t outside 0..1 extrapolates past the bounds.
            return Vector3.LerpUnclamped(m_min, m_max, t);
        }
    }
}
