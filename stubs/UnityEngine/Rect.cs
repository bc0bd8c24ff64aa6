// Part of the engine stand-in: Rect, a 2D rectangle given by its corner (x, y) and its size.
using System;
using System.Globalization;

namespace UnityEngine
{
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

        /// <summary>Setting it moves the rectangle and keeps its size.</summary>
        public Vector2 center
        {
            get { return new Vector2(m_x + m_width / 2f, m_y + m_height / 2f); }
            set
            {
                m_x = value.x - m_width / 2f;
                m_y = value.y - m_height / 2f;
            }
        }

        /// <summary>Setting a side moves that side only, so the size changes.</summary>
        public float xMin
        {
            get { return MathF.Min(m_x, m_x + m_width); }
            set
            {
                float oldMax = xMax;
                m_x = value;
                m_width = oldMax - m_x;
            }
        }

        public float yMin
        {
            get { return MathF.Min(m_y, m_y + m_height); }
            set
            {
                float oldMax = yMax;
                m_y = value;
                m_height = oldMax - m_y;
            }
        }

        public float xMax
        {
            get { return MathF.Max(m_x, m_x + m_width); }
            set { m_width = value - m_x; }
        }

        public float yMax
        {
            get { return MathF.Max(m_y, m_y + m_height); }
            set { m_height = value - m_y; }
        }

        /// <summary>The low edges are inside, the high edges are not.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.m_x == b.m_x && a.m_y == b.m_y && a.m_width == b.m_width && a.m_height == b.m_height;
        }

        public static bool operator !=(Rect a, Rect b)
        {
            return !(a == b);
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
