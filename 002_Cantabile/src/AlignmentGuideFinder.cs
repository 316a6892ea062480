/*
 * Works out where a dragged rectangle should snap on a design surface, and which guide lines to
 * draw for it. GetSnapOffset returns an x/y correction that moves the rectangle onto a grid cell,
 * a static rectangle's edge, a position one gap away from a static rectangle, or the grid origin,
 * as long as the move stays under the snap threshold. GetMergedGuides lists the alignments that
 * hold within 0.01 for a rectangle already in place, and joins guides that lie on the same line.
 * Both use the same grid settings and the static rectangles added through AddRectangle.
 */
using Topten.GuiKit;
using System.Collections.Generic;
using System.Linq;
using System;

internal sealed class AlignmentGuideFinder
{
	/// <summary>
	/// Largest correction, per axis, that GetSnapOffset will apply; candidates at or beyond this
	/// value are ignored.
	/// </summary>
	double _snapThreshold = 10;
	double _rowGap = 100;
	double _columnGap = 150;
	/// <summary>
	/// With the defaults the grid repeats every 300 units across (column width plus column gap)
	/// starting at x 150, and every 150 units down (row height plus row gap) starting at y 100.
	/// </summary>
	double _gridOriginY = 100;
	double _gridOriginX = 150;
	double _columnWidth = 150;
	double _rowHeight = 50;

	/// <summary>
	/// Rectangles that the moving one aligns against; both snapping and guide building read them,
	/// and nothing here removes them.
	/// </summary>
	List<Rectangle> _staticRects = new List<Rectangle>();
	public void AddRectangle(Rectangle r)
	{
		_staticRects.Add(r);
	}

	public double GetSnapThreshold()
	{
		return _snapThreshold;
	}

	public void SetSnapThreshold(double value)
	{
		_snapThreshold = value;
	}

	public double GetRowGap()
	{
		return _rowGap;
	}

	public void SetRowGap(double value)
	{
		_rowGap = value;
	}

	public double GetColumnGap()
	{
		return _columnGap;
	}

	public void SetColumnGap(double value)
	{
		_columnGap = value;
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

	public double GetColumnWidth()
	{
		return _columnWidth;
	}

	public void SetColumnWidth(double value)
	{
		_columnWidth = value;
	}

	public double GetRowHeight()
	{
		return _rowHeight;
	}

	public void SetRowHeight(double value)
	{
		_rowHeight = value;
	}

	public enum GuideKind
	{
		Vertical,
		Horizontal,
		VerticalSpacing,
		HorizontalSpacing,
	}

	public struct Guide
	{
		public Vector From;
		public Vector End;
		public GuideKind Kind;
	}

	/// <summary>
	/// Guides for r, with collinear edge guides merged so that a line shared by several rectangles
	/// is drawn once across their full span.
	/// </summary>
	public IEnumerable<Guide> GetMergedGuides(Rectangle r)
	{
		List<Guide> lines = GetAllLines(r).ToList();

		Guide combined = default(Guide);

		for (int i=0; i<lines.Count-1; i++)
		{
			for (int j=i+1; j<lines.Count; j++)
			{
				if (Combine(lines[i], lines[j], ref combined))
				{
					lines[i] = combined;
					lines.RemoveAt(j);
					// After a merge, lines[i] holds the combined guide and the list shifts left,
					// so j steps back to test the element that moved into slot j; one guide can
					// therefore absorb several others.
					j--;
				}
			}
		}

		return lines;
	}

	/// <summary>
	/// Each axis is chosen on its own as the smallest candidate correction below the threshold, or
	/// 0 when no candidate qualifies.
	/// </summary>
	public Vector GetSnapOffset(Rectangle r)
	{
		// double.MaxValue means no candidate yet, so the first candidate under the threshold is
		// always taken.
		double best_x = double.MaxValue;
		double best_y = double.MaxValue;

		// Snap to grid
		double grid_x, grid_y;
		double cost_x = 0;
		double cost_y = 0;

		// Nearest grid column start. With the defaults, Left 455 gives (455-150)/300 = 1.02, which
		// rounds to 1, so grid_x = 450 and the candidate correction is -5.
		grid_x = Math.Round((r.Left - GetGridOriginX()) / (GetColumnWidth() + GetColumnGap())) * (GetColumnWidth() + GetColumnGap()) + GetGridOriginX();
		grid_y = Math.Round((r.Top - GetGridOriginY()) / (GetRowHeight() + GetRowGap())) * (GetRowHeight() + GetRowGap()) + GetGridOriginY();

		// The grid snap applies only when both axes are within the threshold, so a rectangle near
		// a column but far from a row is not pulled onto the grid.
		SnapValue(ref best_x, grid_x, r.Left, ref best_y, grid_y, r.Top);

		foreach (var sr in _staticRects)
		{
			// Snap sides
			SnapValue(ref best_x, sr.Left, r.Left);
			SnapValue(ref best_x, sr.Right, r.Right);

			SnapValue(ref best_y, sr.Top, r.Top);
			SnapValue(ref best_y, sr.Bottom, r.Bottom);

			// Snap x-axis
			if (GetYOverlap(sr, r, ref cost_y))
			{
				// Gap snaps need the rectangles to share some vertical extent. They place r's
				// right edge one column gap left of sr, or r's left edge one column gap right of
				// sr.
				SnapValue(ref best_x, sr.Left - GetColumnGap(), r.Right);
				SnapValue(ref best_x, sr.Right + GetColumnGap(), r.Left);
			}

			// Snap Y-Axis
			if (GetXOverlap(sr, r, ref cost_x))
			{
				SnapValue(ref best_y, sr.Top - GetRowGap(), r.Bottom);
				SnapValue(ref best_y, sr.Bottom + GetRowGap(), r.Top);
			}
		}

		// Snap top/left edges of design surface
		SnapValue(ref best_x, GetGridOriginX(), r.Left);
		// The grid origin stands in for the left and top edges of the design surface.
		SnapValue(ref best_y, GetGridOriginY(), r.Top);

		if (best_x == double.MaxValue)
			best_x = 0;
		if (best_y == double.MaxValue)
			best_y = 0;

		return new Vector(best_x, best_y);
	}

	/// <summary>
	/// The candidate correction is snap_to minus move. For example, 200 - 194 = 6 replaces cur_val
	/// only if it is strictly smaller in magnitude and under the threshold, so on a tie the earlier
	/// candidate is kept.
	/// </summary>
	void SnapValue(ref double cur_val, double snap_to, double move)
	{
		double new_val = snap_to - move;
		if (Math.Abs(new_val) < Math.Abs(cur_val) && Math.Abs(new_val) < GetSnapThreshold())
		{
			cur_val = new_val;
		}
	}

	/// <summary>
	/// Both corrections must pass the same tests; otherwise neither axis changes.
	/// </summary>
	void SnapValue(ref double cur_val_x, double snap_to_x, double move_x, ref double cur_val_y, double snap_to_y, double move_y)
	{
		double new_val_x = snap_to_x - move_x;
		double new_val_y = snap_to_y - move_y;
		if (Math.Abs(new_val_x) < Math.Abs(cur_val_x) && Math.Abs(new_val_x) < GetSnapThreshold()
			&& Math.Abs(new_val_y) < Math.Abs(cur_val_y) && Math.Abs(new_val_y) < GetSnapThreshold())
		{
			cur_val_x = new_val_x;
			cur_val_y = new_val_y;
		}
	}

	bool GetYOverlap(Rectangle a, Rectangle b, ref double cost)
	{
		// Giving b the horizontal extent of a makes Intersect depend only on whether the vertical
		// ranges meet. On success, cost receives a's vertical center, which GetAllLines uses as
		// the position of a spacing guide.
		b.Left = a.Left;
		b.Width = a.Width;
		if (!a.Intersect(b))
			return false;

		cost = a.Center.Y;
		return true;
	}

	bool GetXOverlap(Rectangle a, Rectangle b, ref double cost)
	{
		b.Top = a.Top;
		b.Height = a.Height;
		if (!a.Intersect(b))
			return false;

		cost = a.Center.X;
		return true;
	}

	static bool AreRoughlyEqual(double a, double b)
	{
		return Math.Abs(a - b) < 0.01;
	}

	/// <summary>
	/// Merges two guides of the same Kind that are Vertical at the same x or Horizontal at the same
	/// y, whether or not their spans overlap. The result keeps a's fixed coordinate and runs from
	/// the lowest to the highest end. For example, x=10 guides over y 0–50 and y 40–120 become one
	/// guide over y 0–120. Spacing kinds are never merged.
	/// </summary>
	bool Combine(Guide a, Guide b, ref Guide o)
	{
		if (a.Kind != b.Kind)
			return false;

		if (a.Kind == GuideKind.Vertical && AreRoughlyEqual(a.From.X, b.From.X))
		{
			double minY = Math.Min(Math.Min(Math.Min(a.From.Y, b.From.Y), a.End.Y), b.End.Y);
			double maxY = Math.Max(Math.Max(Math.Max(a.From.Y, b.From.Y), a.End.Y), b.End.Y);
			a.From.Y = minY;
			a.End.Y = maxY;
			o = a;
			return true;
		}

		else if (a.Kind == GuideKind.Horizontal && AreRoughlyEqual(a.From.Y, b.From.Y))
		{
			double minX = Math.Min(Math.Min(Math.Min(a.From.X, b.From.X), a.End.X), b.End.X);
			double maxX = Math.Max(Math.Max(Math.Max(a.From.X, b.From.X), a.End.X), b.End.X);
			a.From.X = minX;
			a.End.X = maxX;
			o = a;
			return true;
		}

		return false;

	}

	/// <summary>
	/// Lazily yields every guide that holds for r's current position: the grid cell outline, edge
	/// and gap alignments with each static rectangle, and the origin borders.
	/// </summary>
	IEnumerable<Guide> GetAllLines(Rectangle r)
	{
		// Are we on the grid?
		double grid_x = Math.Round((r.Left - GetGridOriginX()) / (GetColumnWidth() + GetColumnGap())) * (GetColumnWidth() + GetColumnGap()) + GetGridOriginX();
		double grid_y = Math.Round((r.Top - GetGridOriginY()) / (GetRowHeight() + GetRowGap())) * (GetRowHeight() + GetRowGap()) + GetGridOriginY();
		// The four cell edges appear only when r sits on a grid cell, and each edge extends 10
		// units past the cell's corners.
		if (AreRoughlyEqual(grid_x, r.Left) && AreRoughlyEqual(grid_y, r.Top))
		{
			yield return new Guide() { From = new Vector(grid_x, grid_y - 10), End = new Vector(grid_x, grid_y + GetRowHeight() + 10), Kind = GuideKind.Vertical };
			yield return new Guide() { From = new Vector(grid_x + GetColumnWidth(), grid_y - 10), End = new Vector(grid_x + GetColumnWidth(), grid_y + GetRowHeight() + 10), Kind = GuideKind.Vertical };
			yield return new Guide() { From = new Vector(grid_x - 10, grid_y), End = new Vector(grid_x + GetColumnWidth() + 10, grid_y), Kind = GuideKind.Horizontal };
			yield return new Guide() { From = new Vector(grid_x - 10, grid_y + GetRowHeight()), End = new Vector(grid_x + GetColumnWidth() + 10, grid_y + GetRowHeight()), Kind = GuideKind.Horizontal };
		}

		// Other rectangles...
		foreach (var sr in _staticRects)
		{
			// Snap sides
			var u = Rectangle.Union(sr, r);

			// Edge guides run along the union of sr and r, so each one spans both rectangles.
			if (AreRoughlyEqual(sr.Left, r.Left))
				yield return new Guide() { From = u.TopLeft, End = u.BottomLeft, Kind = GuideKind.Vertical };

			if (AreRoughlyEqual(sr.Right, r.Right))
				yield return new Guide() { From = u.TopRight, End = u.BottomRight, Kind = GuideKind.Vertical };

			if (AreRoughlyEqual(sr.Top, r.Top))
				yield return new Guide() { From = u.TopLeft, End = u.TopRight, Kind = GuideKind.Horizontal };

			if (AreRoughlyEqual(sr.Bottom, r.Bottom))
				yield return new Guide() { From = u.BottomLeft, End = u.BottomRight, Kind = GuideKind.Horizontal };


			// Snap x-axis
			double center = 0;
			// A spacing guide is drawn at sr's vertical center, between the facing edges, when
			// they are one column gap apart.
			if (GetYOverlap(sr, r, ref center))
			{
				if (AreRoughlyEqual(sr.Left - GetColumnGap(), r.Right))
					yield return new Guide() { From = new Vector(r.Right, center), End = new Vector(sr.Left, center), Kind = GuideKind.HorizontalSpacing };
				if (AreRoughlyEqual(sr.Right + GetColumnGap(), r.Left))
					yield return new Guide() { From = new Vector(sr.Right, center), End = new Vector(r.Left, center), Kind = GuideKind.HorizontalSpacing };
			}

			// Snap Y-Axis
			if (GetXOverlap(sr, r, ref center))
			{
				if (AreRoughlyEqual(sr.Top - GetRowGap(), r.Bottom))
					yield return new Guide() { From = new Vector(center, r.Bottom), End = new Vector(center, sr.Top), Kind = GuideKind.VerticalSpacing };
				if (AreRoughlyEqual(sr.Bottom + GetRowGap(), r.Top))
					yield return new Guide() { From = new Vector(center, r.Top), End = new Vector(center, sr.Bottom), Kind = GuideKind.VerticalSpacing };
			}
		}

		// Design surface border
		if (AreRoughlyEqual(GetGridOriginX(), r.Left))
		{
			// When r's left edge is at the origin, a line is drawn from x 0 to r through r's
			// vertical center.
			yield return new Guide() { From = new Vector(0, r.Center.Y), End = new Vector(r.Left, r.Center.Y), Kind = GuideKind.VerticalSpacing };
		}

		if (AreRoughlyEqual(GetGridOriginY(), r.Top ))
		{
			yield return new Guide() { From = new Vector(r.Center.X, 0), End = new Vector(r.Center.X, r.Top), Kind = GuideKind.VerticalSpacing };
		}
	}
}
