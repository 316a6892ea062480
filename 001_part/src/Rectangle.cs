/*
 * A mutable value-type rectangle stored as a top-left corner plus width and height, with the right
 * and bottom edges always derived from those. Most operations return a new rectangle, while
 * SetLeft, SetTop, Intersect, Round and the property setters change this one in place; since it is
 * a struct, those changes reach only the variable they are called on. ApplyGravity places a size
 * inside the rectangle, and the intersection, union and containment members serve clipping and hit
 * testing.
 */
using System;
using System.Linq;

namespace Topten.GuiKit;

public struct Rectangle
{
	public double Left;
	public double Top;
	public double Width;
	public double Height;

	/// <summary>
	/// All four fields are zero, so IsEmpty is true for it.
	/// </summary>
	public static Rectangle Empty = new Rectangle();

	public Rectangle(double x, double y, double width, double height)
	{
		Left = x;
		Top = y;
		Width = width;
		Height = height;
	}

	public Rectangle(Vector pos, Size size)
	{
		Left = pos.X;
		Top = pos.Y;
		Width = size.Width;
		Height = size.Height;
	}

	/// <summary>
	/// Where Gravity.GoldenMean puts an item: this fraction of the spare height above it, the rest
	/// below.
	/// </summary>
	internal const double GoldenSection = 0.381966;

	public static Rectangle FromCoords(double left, double top, double right, double bottom)
	{
		// Edges are turned into extents: FromCoords(10, 20, 30, 50) gives width 20 and height 30,
		// and a right edge left of the left edge yields a negative width that IsEmpty reports.
		return new Rectangle(left, top, right - left, bottom - top);
	}

	public static Rectangle FromCoords(Vector topLeft, Vector bottomRight)
	{
		return FromCoords(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
	}

	/// <summary>
	/// A zero or negative extent on either axis counts as empty, so a zero-width line is empty.
	/// </summary>
	public bool IsEmpty => Width <= 0 || Height <= 0;

	/// <summary>
	/// Moves the left edge and keeps the right edge where it is.
	/// </summary>
	public void SetLeft(double value)
	{
		// Width must be taken from the old Right before Left moves: with Left 10 and Width 20,
		// SetLeft(15) gives Width 15 and Right stays 30.
		Width = Right - value;
		Left = value;
	}

	public Rectangle ApplyInsets(double left, double top, double right, double bottom)
	{
		// Insets larger than the size give a negative width or height rather than being clamped.
		return new Rectangle(Left + left, Top + top, Width - left - right, Height - top - bottom);
	}

	public double Bottom
	{
		get => Top + Height;
		// Setting Bottom changes Height and leaves Top alone.
		set => Height = value - Top;
	}

	public double Right
	{
		get => Left + Width;
		set => Width = value - Left;
	}

	/// <summary>
	/// Setting the centre moves the rectangle and keeps its size.
	/// </summary>
	public Vector Center
	{
		get => new Vector((Left + Right) / 2, (Top + Bottom) / 2);
		set
		{
			Left = value.X - Width / 2;
			Top = value.Y - Height / 2;
		}
	}

	public Rectangle ApplyInsets(EdgeInsets border)
	{
		return new Rectangle(Left + border.Left, Top + border.Top, Width - border.Width, Height - border.Height);
	}

	public Rectangle OffsetBy(Size offset)
	{
		return new Rectangle(Left + offset.Width, Top + offset.Height, Width, Height);
	}

	public Rectangle Offset(double x, double y)
	{
		return new Rectangle(Left + x, Top + y, Width, Height);
	}

	public Rectangle Offset(Vector offset)
	{
		return Offset(offset.X, offset.Y);
	}

	public Rectangle Inflate(double x, double y)
	{
		// The growth applies to both sides, so Inflate(5) on (10,10,20,20) gives (5,5,30,30);
		// negative amounts shrink it.
		return new Rectangle(Left - x, Top - y, Width + x * 2, Height + y * 2);
	}

	public Rectangle Inflate(double amount)
	{
		return Inflate(amount, amount);
	}

	/// <summary>
	/// Moves the top edge and keeps the bottom edge where it is.
	/// </summary>
	public void SetTop(double value)
	{
		// As in SetLeft, Height is computed from the old Bottom before Top changes.
		Height = Bottom - value;
		Top = value;
	}

	// The band of a given thickness just inside one edge
	public Rectangle IntrudeLeft(double thickness) => new Rectangle(Left, Top, thickness, Height);
	public Rectangle IntrudeTop(double thickness) => new Rectangle(Left, Top, Width, thickness);
	/// <summary>
	/// Example: Left 0, Width 100, thickness 10 gives the band from 90 to 100.
	/// </summary>
	public Rectangle IntrudeRight(double thickness) => new Rectangle(Right - thickness, Top, thickness, Height);
	public Rectangle IntrudeBottom(double thickness) => new Rectangle(Left, Bottom - thickness, Width, thickness);

	/// <summary>
	/// The overlap of two rectangles (empty if they don't overlap).
	/// </summary>
	public Rectangle Intersection(Rectangle rect)
	{
		var left = Math.Max(Left, rect.Left);
		var top = Math.Max(Top, rect.Top);
		var right = Math.Min(Right, rect.Right);
		var bottom = Math.Min(Bottom, rect.Bottom);
		// Rectangles that only touch along an edge return Empty here, not a zero-width strip.
		if (right <= left || bottom <= top)
			return Empty;
		return FromCoords(left, top, right, bottom);
	}

	public static Rectangle operator *(Rectangle a, double scale)
	{
		return a.Scale(scale);
	}

	/// <summary>
	/// Only the position comes from the gravity; the result takes the given size, even if
	/// larger than this rectangle, except along an axis the gravity fills.
	/// </summary>
	public Rectangle ApplyGravity(Size size, Gravity gravity)
	{
		double x;
		// Any horizontal value other than the three listed, including plain left, keeps the left
		// edge.
		switch (gravity & Gravity.MaskH)
		{
			case Gravity.Right:
				x = Right - size.Width;
				break;

			case Gravity.CenterHorizontal:
				// Example: Left 0, Right 100, width 40 gives x = 30.
				x = ((Left + Right) - size.Width) / 2;
				break;

			case Gravity.FillHorizontal:
				x = this.Left;
				size.Width = Width;
				break;

			default:
				x = this.Left;
				break;
		}

		double y;
		// Any GoldenMean bit in the gravity picks the golden-mean case, whatever other vertical
		// bits are set.
		switch ((gravity & Gravity.GoldenMean) != 0 ? Gravity.GoldenMean : gravity & Gravity.VerticalMask)
		{
			case Gravity.Bottom:
				y = Bottom - size.Height;
				break;

			case Gravity.CenterVertical:
				y = ((Top + Bottom) - size.Height) / 2;
				break;

			case Gravity.GoldenMean:
				// Example: Top 0, Height 200, item height 100 gives y = 38.1966; an item taller
				// than the rectangle makes the spare space negative and starts above Top.
				y = Top + (Height - size.Height) * GoldenSection;
				break;

			case Gravity.FillVertical:
				y = this.Top;
				size.Height = Height;
				break;

			default:
				y = this.Top;
				break;
		}

		return new Rectangle(x, y, size.Width, size.Height);
	}

	public Rectangle Scale(double scale)
	{
		// Position scales too, so the rectangle moves relative to the origin as well as resizing.
		return new Rectangle(Left * scale, Top * scale, Width * scale, Height * scale);
	}

	public bool Contains(Vector pt)
	{
		// Half-open test: points on the left and top edges are inside, points on the right and
		// bottom edges are not.
		return pt.X >= Left && pt.X < Right && pt.Y >= Top && pt.Y < Bottom;
	}

	public Vector TopLeft => new Vector(Left, Top);

	public Vector BottomRight => new Vector(Right, Bottom);

	public Vector TopRight => new Vector(Right, Top);

	public Vector BottomLeft => new Vector(Left, Bottom);

	/// <summary>
	/// Setting the size keeps the top-left corner.
	/// </summary>
	public Size Size
	{
		get => new Size(Width, Height);
		set
		{
			Width = value.Width;
			Height = value.Height;
		}
	}

	public static Rectangle operator +(Rectangle a, Vector b)
	{
		return new Rectangle(a.TopLeft + b, a.Size);
	}

	public static Rectangle operator -(Rectangle a, Vector b)
	{
		return new Rectangle(a.TopLeft - b, a.Size);
	}

	public override string ToString()
	{
		return string.Format("({0},{1})-({2},{3}) {4} x {5}", Left, Top, Right, Bottom, Width, Height);
	}

	public bool IntersectsWith(Rectangle rect)
	{
		// Touching edges count as intersecting here, unlike Intersection, which returns Empty for
		// them.
		if (rect.Right < Left)
			return false;
		if (rect.Left > Right)
			return false;
		if (rect.Top > Bottom)
			return false;
		if (rect.Bottom < Top)
			return false;
		return true;
	}

	public bool Intersect(Rectangle rect)
	{
		if (!IntersectsWith(rect))
			return false;

		// Right and Bottom are derived from Left and Top, so they are saved before those fields
		// change.
		double right = Right;
		double bottom = Bottom;

		Left = Math.Max(Left, rect.Left);
		Width = Math.Min(right, rect.Right) - Left;

		Top = Math.Max(Top, rect.Top);
		Height = Math.Min(bottom, rect.Bottom) - Top;

		return true;
	}

	public static Rectangle Union(Rectangle rc1, Rectangle rc2)
	{
		double x1 = Math.Min(rc1.Left, rc2.Left);
		double y1 = Math.Min(rc1.Top, rc2.Top);
		double x2 = Math.Max(rc1.Right, rc2.Right);
		double y2 = Math.Max(rc1.Bottom, rc2.Bottom);
		// Empty rectangles still take part by position, so a union with Empty stretches to the
		// origin.
		return new Rectangle(x1, y1, x2 - x1, y2 - y1);
	}

	public bool Contains(Rectangle rect)
	{
		// Edges may coincide, so every rectangle contains itself.
		return rect.Left >= Left && rect.Top >= Top && rect.Left + rect.Width <= Left + Width && rect.Top + rect.Height <= Top + Height;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		if (!(obj is Rectangle))
			return false;

		return this == (Rectangle)obj;
	}

	public override int GetHashCode()
	{
		return Left.GetHashCode() ^ Top.GetHashCode() ^ Width.GetHashCode() ^ Height.GetHashCode();
	}

	public static bool operator ==(Rectangle a, Rectangle b)
	{
		// Exact double comparison, so values that differ only by rounding error are unequal.
		return a.Left == b.Left && a.Top == b.Top && a.Width == b.Width && a.Height == b.Height;
	}

	public static bool operator !=(Rectangle a, Rectangle b)
	{
		return !(a == b);
	}

	public void Round(double unitlen)
	{
		// Each field is rounded separately, so the new right edge is the sum of two rounded values
		// and may differ from the rounded old right edge.
		Left = Left.MathRound(unitlen);
		Top = Top.MathRound(unitlen);
		Width = Width.MathRound(unitlen);
		Height = Height.MathRound(unitlen);
	}

	public Rectangle Rounded(double unitlen)
	{
		// The copy is rounded in place and returned, leaving this rectangle unchanged.
		Rectangle rc = this;
		rc.Round(unitlen);
		return rc;
	}
}
