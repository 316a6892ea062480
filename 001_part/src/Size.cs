/*
 * A mutable value type holding a width and height, with arithmetic, scaling, rounding and equality
 * helpers used alongside Rectangle.
 */
namespace Topten.GuiKit;

public struct Size
{
	public double Width;
	public double Height;
	public static Size Empty = new Size();

	public Size(double width, double height)
	{
		Width = width;
		Height = height;
	}

	public static Size operator +(Size a, Size b)
	{
		return new Size(a.Width + b.Width, a.Height + b.Height);
	}

	public Size Scale(double scale)
	{
		return new Size(Width * scale, Height * scale);
	}

	/// <summary>
	/// Rounds each dimension up to a whole number.
	/// </summary>
	public Size Ceiling()
	{
		// Example: (10.2, 3) becomes (11, 3); negative values move toward zero, so -1.5 becomes
		// -1.
		return new Size(System.Math.Ceiling(Width), System.Math.Ceiling(Height));
	}

	public override string ToString()
	{
		return string.Format("{0},{1}", Width, Height);
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		if (!(obj is Size))
			return false;

		return this == (Size)obj;
	}

	public override int GetHashCode()
	{
		// Swapped dimensions such as (3,5) and (5,3) give the same hash.
		return Width.GetHashCode() ^ Height.GetHashCode();
	}

	public static bool operator ==(Size a, Size b)
	{
		return a.Width == b.Width && a.Height == b.Height;
	}

	public static bool operator !=(Size a, Size b)
	{
		return !(a == b);
	}

	public static Size operator *(Size a, double b)
	{
		return new Size(a.Width * b, a.Height * b);
	}

	public static Size operator /(Size a, double b)
	{
		// Dividing by zero follows double rules and yields infinities or NaN rather than throwing.
		return new Size(a.Width / b, a.Height / b);
	}

	public void Quantize(double scale)
	{
		// Quantize changes this size in place; Quantized does the same per dimension on a copy.
		Width = Width.MathFloor(scale);
		Height = Height.MathFloor(scale);
	}

	public Size Quantized(double scale)
	{
		return new Size(Width.MathFloor(scale), Height.MathFloor(scale));
	}

	public void Round(double scale)
	{
		Width = Width.MathRound(scale);
		Height = Height.MathRound(scale);
	}

	public Size Rounded(double scale)
	{
		return new Size(Width.MathRound(scale), Height.MathRound(scale));
	}
}
