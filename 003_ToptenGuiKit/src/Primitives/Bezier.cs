using System;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// A cubic Bezier curve: from Start to End, pulled towards two control points
    /// </summary>
    public class Bezier
    {
        /// <summary>
        /// The curve through four points: start, first control point, second control point, end
        /// </summary>
        public Bezier(Vector[] points)
        {
            if (points.Length != 4)
                throw new ArgumentException("A cubic Bezier needs 4 points", nameof(points));
            Start = points[0];
            ControlPoint1 = points[1];
            ControlPoint2 = points[2];
            End = points[3];
        }

        public Vector Start { get; }
        public Vector ControlPoint1 { get; }
        public Vector ControlPoint2 { get; }
        public Vector End { get; }

        /// <summary>
        /// The point a fraction t (0 to 1) along the curve's parameter
        /// </summary>
        public Vector PointAt(double t)
        {
            double u = 1 - t;
            return Start * (u * u * u) + ControlPoint1 * (3 * u * u * t) + ControlPoint2 * (3 * u * t * t) + End * (t * t * t);
        }

        /// <summary>
        /// The smallest rectangle holding the curve
        /// </summary>
        public Rectangle AABB
        {
            get
            {
                double minX = Math.Min(Start.X, End.X), maxX = Math.Max(Start.X, End.X);
                double minY = Math.Min(Start.Y, End.Y), maxY = Math.Max(Start.Y, End.Y);
                foreach (var t in Extrema(Start.X, ControlPoint1.X, ControlPoint2.X, End.X))
                {
                    var x = PointAt(t).X;
                    minX = Math.Min(minX, x);
                    maxX = Math.Max(maxX, x);
                }
                foreach (var t in Extrema(Start.Y, ControlPoint1.Y, ControlPoint2.Y, End.Y))
                {
                    var y = PointAt(t).Y;
                    minY = Math.Min(minY, y);
                    maxY = Math.Max(maxY, y);
                }
                return Rectangle.FromCoords(minX, minY, maxX, maxY);
            }
        }

        /// <summary>
        /// The parameters in (0,1) where one coordinate of the curve turns (its derivative is zero)
        /// </summary>
        static IEnumerable<double> Extrema(double p0, double p1, double p2, double p3)
        {
            // The derivative is a t^2 + b t + c
            double a = 3 * (-p0 + 3 * p1 - 3 * p2 + p3);
            double b = 6 * (p0 - 2 * p1 + p2);
            double c = 3 * (p1 - p0);

            if (Math.Abs(a) < 1e-12)
            {
                if (Math.Abs(b) > 1e-12)
                {
                    var t = -c / b;
                    if (t > 0 && t < 1)
                        yield return t;
                }
                yield break;
            }

            var disc = b * b - 4 * a * c;
            if (disc < 0)
                yield break;
            var sq = Math.Sqrt(disc);
            foreach (var t in new[] { (-b + sq) / (2 * a), (-b - sq) / (2 * a) })
            {
                if (t > 0 && t < 1)
                    yield return t;
            }
        }

        /// <summary>
        /// True if a point is within a distance of the curve (measured against a polyline of the
        /// curve fine enough for hit testing)
        /// </summary>
        public bool HitTest(Vector pt, double tolerance)
        {
            const int segments = 32;
            if (!AABB.Inflate(tolerance).Contains(pt))
                return false;

            var prev = Start;
            for (int i = 1; i <= segments; i++)
            {
                var next = PointAt((double)i / segments);
                if (Line.DistancePointToSegment(prev, next, pt) < tolerance)
                    return true;
                prev = next;
            }
            return false;
        }
    }

    /// <summary>
    /// Straight line geometry
    /// </summary>
    public static class Line
    {
        /// <summary>
        /// The distance from a point to the nearest point of the segment from a to b
        /// </summary>
        public static double DistancePointToSegment(Vector a, Vector b, Vector pt)
        {
            var ab = b - a;
            double lengthSquared = ab.X * ab.X + ab.Y * ab.Y;
            if (lengthSquared == 0)
                return Vector.Distance(a, pt);

            var ap = pt - a;
            double t = Math.Clamp((ap.X * ab.X + ap.Y * ab.Y) / lengthSquared, 0, 1);
            return Vector.Distance(a + ab * t, pt);
        }
    }
}
