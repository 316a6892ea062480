using System;
using System.Collections.Generic;

namespace Topten.GuiKit.OpenGL
{
    /// <summary>
    /// Splits a simple polygon into triangles (ear clipping)
    /// </summary>
    static class Tesselate
    {
        /// <summary>
        /// Appends the triangles of a polygon to a list, three points each; returns false if
        /// the polygon can't be split (fewer than three points, or self-intersecting)
        /// </summary>
        public static bool Process(List<Vector> contour, List<Vector> result)
        {
            int n = contour.Count;
            if (n < 3)
                return false;

            // Work on the points in counter-clockwise order
            var V = new int[n];
            if (Area(contour) > 0)
            {
                for (int v = 0; v < n; v++)
                    V[v] = v;
            }
            else
            {
                for (int v = 0; v < n; v++)
                    V[v] = (n - 1) - v;
            }

            int nv = n;
            // Each pass removes an ear; give up if a full loop finds none
            int count = 2 * nv;
            for (int v = nv - 1; nv > 2;)
            {
                if (0 >= (count--))
                    return false;

                int u = v;
                if (nv <= u)
                    u = 0;
                v = u + 1;
                if (nv <= v)
                    v = 0;
                int w = v + 1;
                if (nv <= w)
                    w = 0;

                if (IsEar(contour, u, v, w, nv, V))
                {
                    result.Add(contour[V[u]]);
                    result.Add(contour[V[v]]);
                    result.Add(contour[V[w]]);

                    for (int s = v, t = v + 1; t < nv; s++, t++)
                        V[s] = V[t];
                    nv--;
                    count = 2 * nv;
                }
            }

            return true;
        }

        // Twice the signed area (positive when counter-clockwise)
        static double Area(List<Vector> contour)
        {
            int n = contour.Count;
            double a = 0;
            for (int p = n - 1, q = 0; q < n; p = q++)
                a += contour[p].X * contour[q].Y - contour[q].X * contour[p].Y;
            return a * 0.5;
        }

        static bool IsEar(List<Vector> contour, int u, int v, int w, int n, int[] V)
        {
            var A = contour[V[u]];
            var B = contour[V[v]];
            var C = contour[V[w]];

            // Must be convex
            if (1e-10 > (((B.X - A.X) * (C.Y - A.Y)) - ((B.Y - A.Y) * (C.X - A.X))))
                return false;

            // No other point may lie inside
            for (int p = 0; p < n; p++)
            {
                if (p == u || p == v || p == w)
                    continue;
                if (InsideTriangle(A, B, C, contour[V[p]]))
                    return false;
            }
            return true;
        }

        static bool InsideTriangle(Vector A, Vector B, Vector C, Vector P)
        {
            double aCROSSbp = (C.X - B.X) * (P.Y - B.Y) - (C.Y - B.Y) * (P.X - B.X);
            double cCROSSap = (B.X - A.X) * (P.Y - A.Y) - (B.Y - A.Y) * (P.X - A.X);
            double bCROSScp = (A.X - C.X) * (P.Y - C.Y) - (A.Y - C.Y) * (P.X - C.X);
            return aCROSSbp >= 0 && bCROSScp >= 0 && cCROSSap >= 0;
        }
    }
}
