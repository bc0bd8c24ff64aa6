// Part of the engine stand-in: Rect, a 2D rectangle given by its corner (x, y) and its size.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Stores a corner and a size, and works out the centre, the edges and the point test from
    /// them.
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        private float m_x;
        private float m_y;
        private float m_width;
        private float m_height;

        public Rect(float x, float y, float width, float height)
        {
            m_x = x;
            m_y = y;
            m_width = width;
            m_height = height;
        }

        public float x
        {
            get { return m_x; }
            set { m_x = value; }
        }

        public float y
        {
            get { return m_y; }
            set { m_y = value; }
        }

        public float width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public float height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public Vector2 center
        {
            get { return new Vector2(m_x + m_width / 2f, m_y + m_height / 2f); }
        }

        public float xMin
        {
            // Takes the smaller of the two edges, so a negative width still gives the left edge,
            // unlike Unity, where xMin is simply x.
            get { return MathF.Min(m_x, m_x + m_width); }
        }

        public float yMin
        {
            get { return MathF.Min(m_y, m_y + m_height); }
        }

        public float xMax
        {
            get { return MathF.Max(m_x, m_x + m_width); }
        }

        public float yMax
        {
            get { return MathF.Max(m_y, m_y + m_height); }
        }

        /// <summary>The low edges are inside, the high edges are not.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Equals(Rect other)
        {
            return m_x.Equals(other.m_x) && m_y.Equals(other.m_y) && m_width.Equals(other.m_width) && m_height.Equals(other.m_height);
        }

        public override bool Equals(object other)
        {
            return other is Rect r && Equals(r);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(m_x, m_y, m_width, m_height);
        }

        public override string ToString()
        {
            return "(x:" + m_x.ToString("F2", CultureInfo.InvariantCulture) + ", y:" + m_y.ToString("F2", CultureInfo.InvariantCulture) + ", width:" + m_width.ToString("F2", CultureInfo.InvariantCulture) + ", height:" + m_height.ToString("F2", CultureInfo.InvariantCulture) + ")";
        }
    }
}
