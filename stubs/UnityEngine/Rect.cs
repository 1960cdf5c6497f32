// Stand-in for Unity's Rect value type, written from the project's callers.
using System;
using System.Globalization;

namespace UnityEngine
{
    // An axis-aligned rectangle from (x, y) with a width and height (which may be negative).
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        /// <summary>
        /// In this stub x is read-only, and so are y, width, height and the min and max edges.
        /// Unity's Rect lets each of them be set.
        /// </summary>
        public float x
        {
            get { return m_XMin; }
        }

        public float y
        {
            get { return m_YMin; }
        }

        public float width
        {
            get { return m_Width; }
        }

        public float height
        {
            get { return m_Height; }
        }

        public Vector2 size
        {
            get { return new Vector2(m_Width, m_Height); }
        }

        public float xMin
        {
            get { return m_XMin; }
        }

        public float yMin
        {
            get { return m_YMin; }
        }

        public float xMax
        {
            get { return m_XMin + m_Width; }
        }

        public float yMax
        {
            get { return m_YMin + m_Height; }
        }

        public bool Equals(Rect other)
        {
            return m_XMin.Equals(other.m_XMin) && m_YMin.Equals(other.m_YMin) && m_Width.Equals(other.m_Width) && m_Height.Equals(other.m_Height);
        }

        public override bool Equals(object other)
        {
            return other is Rect && Equals((Rect)other);
        }

        public override int GetHashCode()
        {
            return m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return ToString("F2");
        }

        public string ToString(string format)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + m_XMin.ToString(format, c) + ", y:" + m_YMin.ToString(format, c) + ", width:" + m_Width.ToString(format, c) + ", height:" + m_Height.ToString(format, c) + ")";
        }
    }
}
