/*
 * Integer grid coordinate where x is the column and y the row, with implicit conversions to and
 * from Unity vectors. Float input is truncated toward zero by the int cast, so (2.9, -0.7) becomes
 * (2, 0), and a Vector3's z is dropped.
 */
using UnityEngine;

namespace BBreaker
{
    namespace Math
    {
        [System.Serializable]
        public struct Point
        {
            public int x;
            public int y;

            public Point(int x, int y)
            {
                this.x = x;
                this.y = y;
            }

            public Point(float x, float y)
            {
                this.x = (int)x;
                this.y = (int)y;
            }

            /// <summary>
            /// row and column are other names for y and x; slot code writes these names while
            /// SetBrick reads x and y, and both reach the same fields.
            /// </summary>
            public int row {
                get { return y; }
                set { y = value; }
            }

            public int column {
                get { return x; }
                set { x = value; }
            }

            public void Set(int x, int y)
            {
                this.x = x;
                this.y = y;
            }

            public override string ToString()
            {
                return x + ", " + y;
            }

            public static implicit operator Point(Vector2 v)
            {
                return new Point(v.x, v.y);
            }

            public static implicit operator Point(Vector3 v)
            {
                return new Point(v.x, v.y);
            }

            public static implicit operator Vector2(Point v)
            {
                return new Vector2(v.x, v.y);
            }

            /// <summary>
            /// The resulting Vector3 has a z of 0.
            /// </summary>
            public static implicit operator Vector3(Point v)
            {
                return new Vector3(v.x, v.y);
            }

            public static bool operator ==(Point p1, Point p2)
            {
                // Equal only when both coordinates match; LevelData relies on this to find the
                // reserved slots linked to a brick's anchor.
                return p1.x == p2.x && p1.y == p2.y;
            }

            public static bool operator !=(Point p1, Point p2)
            {
                return p1.x != p2.x || p1.y != p2.y;
            }
        }
    }
}
