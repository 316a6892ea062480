using System;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit.Primitives
{
    /// <summary>
    /// A closed polygon given by its corner points in order
    /// </summary>
    public class Polygon
    {
        public Polygon(Vector[] points)
        {
            Points = points;
        }

        /// <summary>
        /// The four corners of a rectangle, clockwise from the top left
        /// </summary>
        public Polygon(Rectangle rect)
            : this(new[] { rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft })
        {
        }

        public Vector[] Points { get; }

        /// <summary>
        /// Fewer than three points enclose nothing
        /// </summary>
        public bool IsEmpty => Points.Length < 3;

        /// <summary>
        /// True when every turn along the outline goes the same way
        /// </summary>
        public bool IsConvex
        {
            get
            {
                int sign = 0;
                for (int i = 0; i < Points.Length; i++)
                {
                    var a = Points[i];
                    var b = Points[(i + 1) % Points.Length];
                    var c = Points[(i + 2) % Points.Length];
                    var cross = (b.X - a.X) * (c.Y - b.Y) - (b.Y - a.Y) * (c.X - b.X);
                    if (cross == 0)
                        continue;
                    int s = Math.Sign(cross);
                    if (sign != 0 && s != sign)
                        return false;
                    sign = s;
                }
                return true;
            }
        }

        public Polygon Transform(Affine transform) => new Polygon(Points.Select(transform.Transform).ToArray());

        /// <summary>
        /// The part of this polygon inside a convex clip polygon (Sutherland-Hodgman)
        /// </summary>
        public Polygon Clip(Polygon clip)
        {
            var output = new List<Vector>(Points);
            if (clip.IsEmpty)
                return new Polygon(Array.Empty<Vector>());

            // Inside is the side the clip polygon's own points turn to
            double orientation = Math.Sign(SignedArea(clip.Points));

            for (int i = 0; i < clip.Points.Length && output.Count > 0; i++)
            {
                var e0 = clip.Points[i];
                var e1 = clip.Points[(i + 1) % clip.Points.Length];
                double side(Vector p) => ((e1.X - e0.X) * (p.Y - e0.Y) - (e1.Y - e0.Y) * (p.X - e0.X)) * orientation;

                var input = output;
                output = new List<Vector>();
                for (int j = 0; j < input.Count; j++)
                {
                    var cur = input[j];
                    var prev = input[(j + input.Count - 1) % input.Count];
                    double sc = side(cur), sp = side(prev);
                    if (sc >= 0)
                    {
                        if (sp < 0)
                            output.Add(Intersect(prev, cur, sp, sc));
                        output.Add(cur);
                    }
                    else if (sp >= 0)
                    {
                        output.Add(Intersect(prev, cur, sp, sc));
                    }
                }
            }

            return new Polygon(output.ToArray());
        }

        static Vector Intersect(Vector a, Vector b, double sa, double sb)
        {
            double t = sa / (sa - sb);
            return new Vector(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
        }

        static double SignedArea(Vector[] pts)
        {
            double area = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                var a = pts[i];
                var b = pts[(i + 1) % pts.Length];
                area += a.X * b.Y - b.X * a.Y;
            }
            return area / 2;
        }
    }
}
