/*
 * Computes snapping for a dragged rectangle against a repeating grid, a set of obstacle rectangles
 * and the grid origin coordinates. FindSnapPosition returns, for each axis, the smallest offset
 * within the snap distance. GetMergedGuides builds the guide lines to draw for a rectangle already
 * in place and merges guides that lie on the same line. Both test the same candidates: the nearest
 * grid cell corner, matching obstacle edges, obstacles one gap away when they overlap on the other
 * axis, and the origin coordinates. Settings are plain fields read through getters, so a change
 * applies to the next computation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

public sealed class GuideSnapper
{
    /// <summary>
    /// Exclusive limit on the absolute difference SnapTest will accept as a snap.
    /// </summary>
    double _snapDistance = 10;
    double _verticalGap = 100;
    double _horizontalGap = 150;
    double _gridOriginY = 100;
    double _gridOriginX = 150;
    /// <summary>
    /// Grid pitch is cell size plus gap: with the defaults, columns repeat every 150 + 150 = 300
    /// from x 150, and rows every 50 + 100 = 150 from y 100.
    /// </summary>
    double _cellWidth = 150;
    double _cellHeight = 50;

    /// <summary>
    /// Obstacles only accumulate; this class has no way to remove one.
    /// </summary>
    List<Rectangle> _snapObjects = new List<Rectangle>();

    public GuideSnapper()
    {
    }

    public void AddObstacle(Rectangle rect)
    {
        _snapObjects.Add(rect);
    }

    public double GetSnapDistance()
    {
        return _snapDistance;
    }

    public void SetSnapDistance(double value)
    {
        _snapDistance = value;
    }

    public double GetVerticalGap()
    {
        return _verticalGap;
    }

    public void SetVerticalGap(double value)
    {
        _verticalGap = value;
    }

    public double GetHorizontalGap()
    {
        return _horizontalGap;
    }

    public void SetHorizontalGap(double value)
    {
        _horizontalGap = value;
    }

    public double GetGridOriginY()
    {
        return _gridOriginY;
    }

    public void SetGridOriginY(double value)
    {
        _gridOriginY = value;
    }

    public double GetGridOriginX()
    {
        return _gridOriginX;
    }

    public void SetGridOriginX(double value)
    {
        _gridOriginX = value;
    }

    public double GetCellWidth()
    {
        return _cellWidth;
    }

    public void SetCellWidth(double value)
    {
        _cellWidth = value;
    }

    public double GetCellHeight()
    {
        return _cellHeight;
    }

    public void SetCellHeight(double value)
    {
        _cellHeight = value;
    }

    /// <summary>
    /// Keeps dif (candidate minus dragged value, i.e. the offset to add) only if it is strictly
    /// smaller in magnitude than the best so far and than the snap distance. Because callers start
    /// at Double.MaxValue, the first in-range candidate wins. E.g. best 4, snap 10, candidate 102
    /// and dragged 100 give dif 2, so distance becomes 2.
    /// </summary>
    void SnapTest(ref double distance, double targetRectVal, double overlapRectVal)
    {
        double dif = targetRectVal - overlapRectVal;
        if (Math.Abs(dif) < Math.Abs(distance) && Math.Abs(dif) < GetSnapDistance())
        {
            distance = dif;
        }
    }

    /// <summary>
    /// Both offsets are accepted together or not at all, so a grid corner only snaps when X and Y
    /// are each in range and each better than the current best.
    /// </summary>
    void SnapTest(ref double distance, double targetRectVal1, double overlapRectVal1, ref double distance2, double targetRectVal2, double overlapRectVal2)
    {
        double dif = targetRectVal1 - overlapRectVal1;
        double dif2 = targetRectVal2 - overlapRectVal2;

        if (Math.Abs(dif) < Math.Abs(distance) && Math.Abs(dif) < GetSnapDistance() &&
            Math.Abs(dif2) < Math.Abs(distance2) && Math.Abs(dif2) < GetSnapDistance())
        {
            distance = dif;
            distance2 = dif2;
        }
    }

    /// <summary>
    /// Gives targetRect the obstacle's vertical span, so the Intersect result depends only on the X
    /// ranges. On overlap, centre receives the obstacle's horizontal centre; otherwise centre is
    /// left unchanged.
    /// </summary>
    bool HorizontalOverlap(Rectangle overlapRect, Rectangle targetRect, ref double centre)
    {
        targetRect.Top = overlapRect.Top;
        targetRect.Height = overlapRect.Height;

        if (!overlapRect.Intersect(targetRect))
            return false;

        centre = overlapRect.Center.X;
        return true;
    }

    /// <summary>
    /// Mirror of HorizontalOverlap: it copies the obstacle's horizontal span, so only the Y ranges
    /// decide the result, and on overlap it reports the obstacle's vertical centre.
    /// </summary>
    bool VerticalOverlap(Rectangle overlapRect, Rectangle targetRect, ref double centre)
    {
        targetRect.Left = overlapRect.Left;
        targetRect.Width = overlapRect.Width;

        if (!overlapRect.Intersect(targetRect))
            return false;

        centre = overlapRect.Center.Y;
        return true;
    }

    static bool Converged(double a, double b)
    {
        // allow an error of one-hundredth of a pixel
        return Math.Abs(a - b) < 0.01;
    }

    /// <summary>
    /// Guides merge only when they share a kind and a line. Horizontal guides must share X (checked
    /// through Start.X) and are stretched over the combined Y span; Vertical guides must share Y
    /// and are stretched over the combined X span. rect1 is a struct copy, so the caller's guide is
    /// untouched, and on false combinedEdge is not written.
    /// </summary>
    public bool MergeGuides(Guide rect1, Guide rect2, ref Guide combinedEdge)
    {
        if (rect1.Kind != rect2.Kind)
        {
            return false;
        }

        if (rect1.Kind == GuideKind.Horizontal && Converged(rect1.Start.X, rect2.Start.X))
        {
            // E.g. spans from 0 to 50 and from 40 to 120 give top 0 and bottom 120.
            double top = Math.Min(Math.Min(Math.Min(rect1.Start.Y, rect2.Start.Y), rect1.End.Y), rect2.End.Y);
            double bottom = Math.Max(Math.Max(Math.Max(rect1.Start.Y, rect2.Start.Y), rect1.End.Y), rect2.End.Y);
            rect1.Start.Y = top;
            rect1.End.Y = bottom;
            combinedEdge = rect1;
            return true;
        }

        if (rect1.Kind == GuideKind.Vertical && Converged(rect1.Start.Y, rect2.Start.Y))
        {
            double left = Math.Min(Math.Min(Math.Min(rect1.Start.X, rect2.Start.X), rect1.End.X), rect2.End.X);
            double right = Math.Max(Math.Max(Math.Max(rect1.Start.X, rect2.Start.X), rect1.End.X), rect2.End.X);
            rect1.Start.X = left;
            rect1.End.X = right;
            combinedEdge = rect1;
            return true;
        }

        // Spacing and Consecutive guides, and same-kind guides on different lines, are never
        // merged.
        return false;
    }

    public IEnumerable<Guide> GetMergedGuides(Rectangle target)
    {
        // Each time lst[j] folds into lst[i], j is removed and stepped back, so the element that
        // slid into slot j is still checked, and lst[i] keeps absorbing later matches. With zero
        // or one guide, no merging happens.
        var lst = GatherEdgesInternal(target).ToList();
        Guide combined = default(Guide);

        for (int i=0; i<lst.Count-1; i++)
        {
            for (int j=i+1; j<lst.Count; j++)
            {
                if (MergeGuides(lst[i], lst[j], ref combined))
                {
                    lst[i] = combined;
                    lst.RemoveAt(j);
                    j--;
                }
            }
        }

        return lst;
    }

    IEnumerable<Guide> GatherEdgesInternal(Rectangle target)
    {
        double left, top;

        // Snaps Left to the nearest column origin: with the defaults, Left 440 gives round(290 /
        // 300) = 1, so left = 300 + 150 = 450.
        left = Math.Round((target.Left - GetGridOriginX())/(GetCellWidth() + GetHorizontalGap())) * (GetCellWidth() + GetHorizontalGap()) + GetGridOriginX();
        top = Math.Round((target.Top - GetGridOriginY())/(GetCellHeight() + GetVerticalGap())) * (GetCellHeight() + GetVerticalGap()) + GetGridOriginY();

        // Cell outline guides appear only when the target sits on a cell corner, and each is
        // extended 10 units past both ends.
        if (Converged(left, target.Left) && Converged(top, target.Top))
        {
            yield return new Guide()
            {
                Start = new Vector(left, top - 10),
                End = new Vector(left, top + GetCellHeight() + 10),
                Kind = GuideKind.Horizontal
            };
            yield return new Guide()
            {
                Start = new Vector(left + GetCellWidth(), top - 10),
                End = new Vector(left + GetCellWidth(), top + GetCellHeight() + 10),
                Kind = GuideKind.Horizontal
            };

            yield return new Guide()
            {
                Start = new Vector(left - 10, top),
                End = new Vector(left + GetCellWidth() + 10, top),
                Kind = GuideKind.Vertical
            };
            yield return new Guide()
            {
                Start = new Vector(left - 10, top + GetCellHeight()),
                End = new Vector(left + GetCellWidth() + 10, top + GetCellHeight()),
                Kind = GuideKind.Vertical
            };
        }

        double coord;

        foreach (var snap in _snapObjects)
        {
            // An aligned edge guide spans the union, so it stretches across both rectangles.
            var rect = Rectangle.Union(snap, target);

            if (Converged(snap.Left, target.Left))
                yield return new Guide()
                {
                    Start = rect.TopLeft,
                    End = rect.BottomLeft,
                    Kind = GuideKind.Horizontal
                };

            if (Converged(snap.Right, target.Right))
                yield return new Guide()
                {
                    Start = rect.TopRight,
                    End = rect.BottomRight,
                    Kind = GuideKind.Horizontal
                };
            
            if (Converged(snap.Top, target.Top))
                yield return new Guide()
                {
                    Start = rect.TopLeft,
                    End = rect.TopRight,
                    Kind = GuideKind.Vertical
                };

            if (Converged(snap.Bottom, target.Bottom))
                yield return new Guide()
                {
                    Start = rect.BottomLeft,
                    End = rect.BottomRight,
                    Kind = GuideKind.Vertical
                };

            // coord is reset for each obstacle, and each overlap test overwrites it only when it
            // reports overlap.
            coord = 0;

            // Consecutive guides mark an obstacle exactly one horizontal gap to either side of the
            // target, drawn at the obstacle's vertical centre.
            if (VerticalOverlap(snap, target, ref coord))
            {
                if (Converged(snap.Left - GetHorizontalGap(), target.Right))
                    yield return new Guide()
                    {
                        Start = new Vector(target.Right, coord),
                        End = new Vector(snap.Left, coord),
                        Kind = GuideKind.Consecutive,
                    };

                if (Converged(snap.Right + GetHorizontalGap(), target.Left))
                    yield return new Guide()
                    {
                        Start = new Vector(snap.Right, coord),
                        End = new Vector(target.Left, coord),
                        Kind = GuideKind.Consecutive
                    };
            }

            // Spacing guides here mark an obstacle exactly one vertical gap above or below the
            // target, drawn at the obstacle's horizontal centre.
            if (HorizontalOverlap(snap, target, ref coord))
            {
                if (Converged(snap.Top - GetVerticalGap(), target.Bottom))
                    yield return new Guide()
                    {
                        Start = new Vector(coord, target.Bottom),
                        End = new Vector(coord, snap.Top),
                        Kind = GuideKind.Spacing,
                    };

                if (Converged(snap.Bottom + GetVerticalGap(), target.Top))
                    yield return new Guide()
                    {
                        Start = new Vector(coord, target.Top),
                        End = new Vector(coord, snap.Bottom),
                        Kind = GuideKind.Spacing
                    };
            }
        }

        // When the target lies on an origin coordinate, the guide runs from 0 to the target's edge
        // through the target's centre.
        if (Converged(GetGridOriginX(), target.Left))
        {
            yield return new Guide()
            {
                Start = new Vector(0, target.Center.Y),
                End = new Vector(target.Left, target.Center.Y),
                Kind = GuideKind.Spacing
            };
        }
        
        if (Converged(GetGridOriginY(), target.Top))
        {
            yield return new Guide()
            {
                Start = new Vector(target.Center.X, 0),
                End = new Vector(target.Center.X, target.Top),
                Kind = GuideKind.Spacing
            };
        }
    }

    /// <summary>
    /// A value type, so copies such as those in MergeGuides do not alias. Horizontal and
    /// Consecutive guides built here keep X constant; Vertical guides keep Y constant.
    /// </summary>
    public struct Guide
    {
        public Vector Start;
        public Vector End;
        public GuideKind Kind;
    }

    /// <summary>
    /// Returns the offset to add to target, chosen per axis as the smallest-magnitude in-range
    /// candidate; an axis with no candidate gets 0. The grid corner is tried first, and later
    /// candidates replace it only when strictly closer. E.g. with snap 10, obstacle Left 200 and
    /// target Left 195, sx is 5.
    /// </summary>
    public Vector FindSnapPosition(Rectangle target)
    {
        double sx = Double.MaxValue;
        double sy = Double.MaxValue;
        double hp;

        double left, top;

        left = Math.Round((target.Left - GetGridOriginX())/(GetCellWidth() + GetHorizontalGap()))*(GetCellWidth() + GetHorizontalGap()) + GetGridOriginX();
        top = Math.Round((target.Top - GetGridOriginY())/(GetCellHeight() + GetVerticalGap()))*(GetCellHeight() + GetVerticalGap()) + GetGridOriginY();
        SnapTest(ref sx, left, target.Left, ref sy, top, target.Top);

        // hp only receives overlap centres, and its value is never read.
        hp = 0;
        foreach (var rect in _snapObjects)
        {
            SnapTest(ref sx, rect.Left, target.Left);
            SnapTest(ref sx, rect.Right, target.Right);
            SnapTest(ref sy, rect.Top, target.Top);
            SnapTest(ref sy, rect.Bottom, target.Bottom);

            if (VerticalOverlap(rect, target, ref hp))
            {
                SnapTest(ref sx, rect.Left - GetHorizontalGap(), target.Right);
                SnapTest(ref sx, rect.Right + GetHorizontalGap(), target.Left);
            }

            if (HorizontalOverlap(rect, target, ref hp))
            {
                SnapTest(ref sy, rect.Top - GetVerticalGap(), target.Bottom);
                SnapTest(ref sy, rect.Bottom + GetVerticalGap(), target.Top);
            }
        }

        SnapTest(ref sx, GetGridOriginX(), target.Left);
        SnapTest(ref sy, GetGridOriginY(), target.Top);

        // Double.MaxValue still in place means no candidate was within range.
        if (sx == Double.MaxValue)
            sx = 0;
        if (sy == Double.MaxValue)
            sy = 0;

        return new Vector(sx, sy);
    }

    public enum GuideKind
    {
        Horizontal,
        Vertical,
        Spacing,
        Consecutive,
    }
}
