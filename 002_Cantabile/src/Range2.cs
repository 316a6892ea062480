using Topten.JsonKit;
using System;

/// <summary>
/// Struct for holding limit values
/// </summary>
public struct Range2
{
    /// <summary>
    /// Minimum Value
    /// </summary>
	[JsonAttribute("min")]
	public double Min;

    /// <summary>
    /// Maximum Value
    /// </summary>
	[JsonAttribute("max")]
	public double Max;

    public Range2(double flMin, double flMax)
    {
        Min = flMin;
        Max = flMax;
    }
    /// <summary>
    /// This is a mutable static field, not a constant, so any assignment to it changes Zero for
    /// every caller.
    /// </summary>
    public static Range2 Zero = new Range2(0, 0);

    /// <summary>
    /// Test if this limit is zero
    /// </summary>
    /// <returns>True if both values are zero</returns>
    public bool IsZero()
    {
        return Min == 0 && Max == 0;
    }

    /// <summary>
    /// Uses exact double comparison. As with double.Equals, two NaN values compare as equal here,
    /// so == and != on Range2 behave the same way.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is Range2)
        {
            Range2 other = (Range2)obj;
            if (Min == other.Min)
                return Max == other.Max;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Combines both fields, so it stays consistent with Equals, which compares both.
        return HashCode.Combine(Min, Max);
    }

    public static bool operator ==(Range2 a, Range2 b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(Range2 a, Range2 b)
    {
        return !(a == b);
    }
}
