/*
 * Works out how far a dragged rectangle should move so it lines up with one of several targets: a
 * fixed grid, the edges of registered rectangles, a set spacing from those rectangles, or fixed
 * gaps from the origin. A second path describes the guide lines that hold at the rectangle's
 * current position. CalculateSnap offers every candidate to UpdateSnap, which keeps, per axis, the
 * smallest offset that is under SnapThreshold. GetConstructionLinesInternal goes through the same
 * candidates but emits a line only where an alignment already holds within 0.01.
 * GetConstructionLines then merges edge lines that lie on the same X or Y. Rectangles registered
 * with AddStaticRectangle feed both paths.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Wiring
{
    /// <summary>
    /// Snaps a rectangle so that it aligns with dynamic "construction"
    /// lines, such as the grid or other user supplied rectangles
    /// </summary>
    public class BoxSnap
    {
        /// <summary>
        /// Largest distance a snap may move an edge. The test is strict, so a candidate exactly
        /// this far away is rejected.
        /// </summary>
        public double SnapThreshold { get; set; } = 10;

        /// <summary>
        /// Gap expected between neighbouring boxes. It is used for the spacing snaps and, added to
        /// the matching size, gives the grid pitch: 50 + 100 = 150 vertically and 150 + 150 = 300
        /// horizontally with the defaults.
        /// </summary>
        public double VerticalSpacing { get; set; } = 100;
        public double HorizontalSpacing { get; set; } = 150;

        /// <summary>
        /// Offset of the first grid cell from the origin. These values are also fixed snap targets
        /// for the rectangle's top and left edges.
        /// </summary>
        public double TopGap { get; set; } = 100;
        public double LeftGap { get; set; } = 150;

        /// <summary>
        /// Size of one grid cell. The grid formula adds it to the matching spacing to get the
        /// distance between cell origins.
        /// </summary>
        public double HorizontalSize { get; set; } = 150;
        public double VerticalSize { get; set; } = 50;

        /// <summary>
        /// Rectangles added through AddStaticRectangle. No member shown here removes them.
        /// </summary>
        List<Rectangle> _rectangles = new List<Rectangle>();

        public BoxSnap()
        {
        }

        /// <summary>
        /// Supplies a rectangle that the snap calculator should align with
        /// </summary>
        /// <param name="staticRectangle">The rectangle to align with</param>
        public void AddStaticRectangle(Rectangle staticRectangle)
        {
            _rectangles.Add(staticRectangle);
        }

        /// <summary>
        /// Takes delta as the new best only if it is closer than the current best and strictly
        /// under SnapThreshold, so on a tie the earlier candidate stays. Because callers start from
        /// double.MaxValue, the first candidate in range always wins.
        /// </summary>
        private void UpdateSnap(ref double currentBestSnap, double snapPosition, double userPosition)
        {
            double delta = snapPosition - userPosition;
            if (System.Math.Abs(delta) < System.Math.Abs(currentBestSnap) && System.Math.Abs(delta) < SnapThreshold)
            {
                currentBestSnap = delta;
            }
        }

        /// <summary>
        /// Joins two axes so a candidate counts only if both deltas qualify together. It is used
        /// for the grid corner, so a rectangle snaps to the grid only when its left and top edges
        /// are both within threshold of the same cell corner.
        /// </summary>
        private void UpdateSnap(ref double currentBestSnapA, double snapPositionA, double userPositionA, ref double currentBestSnapB, double snapPositionB, double userPositionB)
        {
            double deltaA = snapPositionA - userPositionA;
            double deltaB = snapPositionB - userPositionB;

            if (System.Math.Abs(deltaA) < System.Math.Abs(currentBestSnapA) && System.Math.Abs(deltaA) < SnapThreshold && System.Math.Abs(deltaB) < System.Math.Abs(currentBestSnapB) && System.Math.Abs(deltaB) < SnapThreshold)
            {
                currentBestSnapA = deltaA;
                currentBestSnapB = deltaB;
            }
        }

        /// <summary>
        /// Determines if two rectangles horizontally intersect, if they do, calculates the X position of the
        /// center of the first rectangle
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="center"></param>
        /// <returns></returns>
        bool DoRectangleHIntersect(Rectangle a, Rectangle b, ref double center)
        {
            // Giving b the vertical extent of a makes the intersect test depend only on whether
            // the two overlap horizontally.
            b.Top = a.Top;
            b.Height = a.Height;
            if (!a.Intersect(b))
                return false;

            center = a.Center.X;
            return true;
        }

        bool DoRectangleVIntersect(Rectangle a, Rectangle b, ref double center)
        {
            // Giving b the horizontal extent of a makes the intersect test depend only on whether
            // the two overlap vertically. The returned center is the middle of a on the Y axis.
            b.Left = a.Left;
            b.Width = a.Width;
            if (!a.Intersect(b))
                return false;

            center = a.Center.Y;
            return true;
        }

        /// <summary>
        /// A tolerance of 0.01 treats values as equal despite floating-point error.
        /// </summary>
        static bool IsNear(double a, double b)
        {
            return System.Math.Abs(a - b) < 0.01;            
        }

        /// <summary>
        /// Combines two edge lines of the same kind that lie on the same X (vertical) or the same Y
        /// (horizontal) into one line spanning the lowest to highest coordinate of both. Distance
        /// lines match neither branch, so they are never merged.
        /// </summary>
        public bool Merge(ConstructionLine a, ConstructionLine b, ref ConstructionLine newLine)
        {
            if (a.kind != b.kind)
                return false;

            if (a.kind == ConstructionLineKind.VerticalEdge && IsNear(a.start.X, b.start.X))
            {
                // Example: a vertical line from Y 0 to 50 and another from 40 to 120 at the same X
                // become one line from 0 to 120.
                var newStartY = System.Math.Min(System.Math.Min(System.Math.Min(a.start.Y, b.start.Y), a.end.Y), b.end.Y);
                var newEndY = System.Math.Max(System.Math.Max(System.Math.Max(a.start.Y, b.start.Y), a.end.Y), b.end.Y);
                a.start.Y = newStartY;
                a.end.Y = newEndY;
                newLine = a;
                return true;
            }

            if (a.kind == ConstructionLineKind.HorizontalEdge && IsNear(a.start.Y, b.start.Y))
            {
                var newStartX = System.Math.Min(System.Math.Min(System.Math.Min(a.start.X, b.start.X), a.end.X), b.end.X);
                var newEndX = System.Math.Max(System.Math.Max(System.Math.Max(a.start.X, b.start.X), a.end.X), b.end.X);
                a.start.X = newStartX;
                a.end.X = newEndX;
                newLine = a;
                return true;
            }

            return false;
        }

        public IEnumerable<ConstructionLine> GetConstructionLines(Rectangle userRectangle)
        {
            // The lines are collected into a list so entries can be replaced and removed during
            // the pairwise scan.
            var allLines = GetConstructionLinesInternal(userRectangle).ToList();
            var newLine = new ConstructionLine();
            for (int i = 0; i < allLines.Count - 1; i++)
            {
                for (int j = i + 1; j < allLines.Count; j++)
                {
                    if (Merge(allLines[i], allLines[j], ref newLine))
                    {
                        allLines[i] = newLine;
                        // After a merge the line at i has grown and the next line shifts into slot
                        // j. Stepping j back tests that line against the merged one.
                        allLines.RemoveAt(j);
                        j--;
                    }
                }
            }

            return allLines;
        }

        public enum ConstructionLineKind
        {
            VerticalEdge,
            HorizontalEdge,
            VerticalDistance,
            HorizontalDistance,
        }

        /// <summary>
        /// One guide line from start to end. The kind tells edge alignment from spacing lines.
        /// </summary>
        public struct ConstructionLine
        {
            public Vector start;
            public Vector end;
            public ConstructionLineKind kind;
        }

        /// <summary>
        /// Offers the same candidates as CalculateSnap, but yields a line only where the rectangle
        /// already sits on its target within 0.01. The result describes the current alignment
        /// rather than proposing a move.
        /// </summary>
        private IEnumerable<ConstructionLine> GetConstructionLinesInternal(Rectangle userRectangle)
        {
            // Return the snap-to grid
            var snapX = System.Math.Round((userRectangle.Left - LeftGap) / (HorizontalSize + HorizontalSpacing)) * (HorizontalSize + HorizontalSpacing) + LeftGap;
            // Example with the defaults: Top 245 gives (245 - 100) / 150 ≈ 0.97, which rounds to
            // 1, so snapY = 100 + 150 = 250.
            var snapY = System.Math.Round((userRectangle.Top - TopGap) / (VerticalSize + VerticalSpacing)) * (VerticalSize + VerticalSpacing) + TopGap;

            if (IsNear(snapX,  userRectangle.Left) && IsNear(snapY, userRectangle.Top))
            {
                // Outlines the grid cell with four lines, each reaching 10 past the cell's
                // corners. They appear only when both the left and top edges are on the grid.
                yield return new ConstructionLine {  start = new Vector(snapX, snapY - 10), end = new Vector (snapX, snapY + VerticalSize + 10), kind= ConstructionLineKind.VerticalEdge}; 
                yield return new ConstructionLine {  start = new Vector(snapX + HorizontalSize, snapY - 10), end = new Vector (snapX + HorizontalSize, snapY + VerticalSize + 10), kind= ConstructionLineKind.VerticalEdge};

                yield return new ConstructionLine {  start = new Vector(snapX - 10, snapY), end = new Vector (snapX + HorizontalSize + 10, snapY), kind= ConstructionLineKind.HorizontalEdge}; 
                yield return new ConstructionLine {  start = new Vector(snapX - 10, snapY + VerticalSize), end = new Vector(snapX + HorizontalSize + 10, snapY + VerticalSize), kind = ConstructionLineKind.HorizontalEdge};
            }

            // Loop over all the static rectangles
            foreach (var r in _rectangles)
            {
                // The union makes each edge guide run across both rectangles.
                var unionRect = Rectangle.Union(r, userRectangle);
                if (IsNear(r.Left, userRectangle.Left))
                {
                    // Vertical line for left edge
                    yield return new ConstructionLine { start = unionRect.TopLeft, end = unionRect.BottomLeft, kind = ConstructionLineKind.VerticalEdge };
                }
                
                if (IsNear(r.Right, userRectangle.Right))
                {
                    // Vertical line for right edge
                    yield return new ConstructionLine { start = unionRect.TopRight, end = unionRect.BottomRight, kind = ConstructionLineKind.VerticalEdge };
                }

                if (IsNear(r.Top, userRectangle.Top))
                {
                    // Horizontal line for top edge
                    yield return new ConstructionLine { start = unionRect.TopLeft, end = unionRect.TopRight, kind = ConstructionLineKind.HorizontalEdge};
                }

                if (IsNear(r.Bottom, userRectangle.Bottom))
                {
                    // Horizontal line for bottom edge
                    yield return new ConstructionLine { start = unionRect.BottomLeft, end= unionRect.BottomRight, kind = ConstructionLineKind.HorizontalEdge  };
                }

                // center receives the middle of the static rectangle, so spacing lines are drawn
                // through it. The second test below overwrites it before use.
                var center = 0.0;
                // Spacing snaps apply only when the two rectangles overlap vertically, meaning one
                // sits beside the other.
                if (DoRectangleVIntersect(r, userRectangle, ref center))
                {
                    // Left to right
                    if (IsNear(r.Left - HorizontalSpacing, userRectangle.Right))
                    {
                        // Runs across the gap from the user rectangle's right edge to r's left
                        // edge.
                        yield return new ConstructionLine { start = new Vector(userRectangle.Right, center), end = new Vector(r.Left, center), kind = ConstructionLineKind.HorizontalDistance };
                    }

                    // Right to left
                    if (IsNear(r.Right + HorizontalSpacing, userRectangle.Left))
                    {
                        yield return new ConstructionLine { start = new Vector(r.Right, center), end = new Vector(userRectangle.Left, center), kind = ConstructionLineKind.HorizontalDistance  };
                    }
                }

                // Spacing snaps on this axis apply only when the two rectangles overlap
                // horizontally, meaning one sits above the other.
                if (DoRectangleHIntersect(r, userRectangle,  ref center))
                {
                    // Top to Bottom
                    if (IsNear(r.Top - VerticalSpacing, userRectangle.Bottom))
                    {
                        yield return new ConstructionLine { start = new Vector(center, userRectangle.Bottom), end = new Vector(center, r.Top ), kind = ConstructionLineKind.VerticalDistance  };
                    }

                    // Bottom to Top
                    if (IsNear(r.Bottom + VerticalSpacing, userRectangle.Top))
                    {
                        yield return new ConstructionLine { start = new Vector(center, userRectangle.Top ), end = new Vector(center, r.Bottom ), kind = ConstructionLineKind.VerticalDistance  };
                    }
                }
            }

            // Guides show the fixed gap from the origin when the left or top edge sits on LeftGap
            // or TopGap.
            if (IsNear(LeftGap, userRectangle.Left))
            {
                yield return new ConstructionLine { start = new Vector(0, userRectangle.Center.Y), end = new Vector(userRectangle.Left, userRectangle.Center.Y), kind = ConstructionLineKind.VerticalDistance};
            }

            if (IsNear(TopGap, userRectangle.Top))
            {
                yield return new ConstructionLine { start = new Vector(userRectangle.Center.X, 0), end = new Vector(userRectangle.Center.X, userRectangle.Top ), kind = ConstructionLineKind.VerticalDistance};
            }
        }        


        /// <summary>
        /// Returns a vector of how much the rectangle should be moved to snap it
        /// into alignment with any construction lines
        /// </summary>
        /// <param name="userRectangle">The user rectangle to snap</param>
        /// <returns>Vector of how much the rectangle needs to be moved to align with any intsecting construction lines</returns>
        public Vector CalculateSnap(Rectangle userRectangle)
        {
            // double.MaxValue marks that no candidate has been accepted on that axis yet.
            var bestDeltaX = double.MaxValue;
            var bestDeltaY = double.MaxValue;
            double center = 0;

            // Snap to the grid
            var snapX = System.Math.Round((userRectangle.Left - LeftGap) / (HorizontalSize + HorizontalSpacing)) * (HorizontalSize + HorizontalSpacing) + LeftGap;
            var snapY = System.Math.Round((userRectangle.Top - TopGap) / (VerticalSize + VerticalSpacing)) * (VerticalSize + VerticalSpacing) + TopGap;
            // Example with the defaults: Left 455 gives (455 - 150) / 300 ≈ 1.02, which rounds to
            // 1, so snapX = 450 and the delta is -5. Top 245 gives snapY = 250 and a delta of 5.
            // Both are under 10, so the corner is taken unless a later candidate is closer.
            UpdateSnap(ref bestDeltaX, snapX, userRectangle.Left, ref bestDeltaY, snapY, userRectangle.Top);

            // Loop over all the static rectangles
            foreach (var r in _rectangles)
            {
                // Edge-to-edge alignment with each static rectangle. Each axis competes on its
                // own.
                UpdateSnap(ref bestDeltaX, r.Left, userRectangle.Left);                
                UpdateSnap(ref bestDeltaX, r.Right, userRectangle.Right);
                UpdateSnap(ref bestDeltaY, r.Top, userRectangle.Top);
                UpdateSnap(ref bestDeltaY, r.Bottom, userRectangle.Bottom);

                if (DoRectangleVIntersect(r, userRectangle, ref center))
                {
                    // Places the user rectangle's right edge HorizontalSpacing to the left of r,
                    // or its left edge HorizontalSpacing to the right of r.
                    UpdateSnap(ref bestDeltaX, r.Left - HorizontalSpacing, userRectangle.Right);
                    UpdateSnap(ref bestDeltaX, r.Right + HorizontalSpacing, userRectangle.Left);
                }

                if (DoRectangleHIntersect(r, userRectangle, ref center))
                {
                    // Places the user rectangle's bottom edge VerticalSpacing above r, or its top
                    // edge VerticalSpacing below r.
                    UpdateSnap(ref bestDeltaY, r.Top - VerticalSpacing, userRectangle.Bottom);
                    UpdateSnap(ref bestDeltaY, r.Bottom + VerticalSpacing, userRectangle.Top);
                }
            }

            // Snap to gaps from edge
            UpdateSnap(ref bestDeltaX, LeftGap, userRectangle.Left);
            UpdateSnap(ref bestDeltaY, TopGap, userRectangle.Top);

            // An axis with no candidate within threshold gets no movement.
            if (bestDeltaX == double.MaxValue)
                bestDeltaX = 0;
            if (bestDeltaY == double.MaxValue)
                bestDeltaY = 0;

            return new Vector(bestDeltaX, bestDeltaY);
        }
    }
}
