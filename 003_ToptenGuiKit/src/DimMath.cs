using System.Runtime.CompilerServices;

namespace Topten.GuiKit;

/// <summary>
/// Infinity-aware integer arithmetic for Dim measurements (PixelsI convention).
/// </summary>
public static class DimMath
{
    /// <summary>
    /// Size marker: as large as the content needs (a view's Width or Height of -2)
    /// </summary>
    public const double WrapContent = -2;

    /// <summary>
    /// Size marker: all the space the parent gives (a view's Width or Height of -1)
    /// </summary>
    public const double FillWidth = -1;

    /// <summary>
    /// An unbounded size in points
    /// </summary>
    public const double Max = double.MaxValue;

    /// <summary>
    /// Adds two dimension values, treating int.MaxValue as infinity.
    /// </summary>
    public static int Add(int a, int b)
    {
        // Infinity absorbs any operand, so adding to it never overflows into a negative value.
        if (a == int.MaxValue || b == int.MaxValue)
            return int.MaxValue;
        return a + b;
    }

    /// <summary>
    /// Subtracts b from a, treating int.MaxValue as infinity.
    /// </summary>
    public static int Sub(int a, int b)
    {
        // Infinity minus anything stays infinite, and any value minus infinity also yields
        // infinity rather than a negative result.
        if (a == int.MaxValue || b == int.MaxValue)
            return int.MaxValue;
        return a - b;
    }

    /// <summary>
    /// Adds two sizes, treating int.MaxValue as infinity per axis.
    /// </summary>
    public static SizeI Add(SizeI a, SizeI b) => new SizeI(Add(a.Width, b.Width), Add(a.Height, b.Height));

    /// <summary>
    /// Subtracts b from a, treating int.MaxValue as infinity per axis.
    /// </summary>
    public static SizeI Sub(SizeI a, SizeI b) => new SizeI(Sub(a.Width, b.Width), Sub(a.Height, b.Height));

    /// <summary>
    /// Whether the value represents infinity (int.MaxValue).
    /// </summary>
    public static bool IsInfinite(int value) => value == int.MaxValue;

    /// <summary>
    /// Whether the value is a finite, known dimension (not infinity).
    /// </summary>
    public static bool IsFinite(int value) => value != int.MaxValue;

    /// <summary>
    /// True for a usable non-negative value. False for null, for negative
    /// marker values and for double.MaxValue.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsKnownSize(double? size) => size != null && size >= 0 && size != double.MaxValue;

    /// <summary>
    /// Applies min/preferred/max constraints to the parent size dimension.
    /// </summary>
    public static int ConstrainParentSize(ScaleFactor dpi, MeasureKind measureKind, double? min, double? preferred, double? max, double size, int val)
    {
        // A fixed size wins outright and ignores min, max and preferred.
        if (IsKnownSize(size))
            return dpi.ToPixels(size);

        if (min != null)
        {
            int minPixels = dpi.ToPixels(min.Value);
            // The minimum is applied before the maximum, so when min exceeds max the maximum wins.
            if (val < minPixels)
                val = minPixels;
        }

        if (max != null)
        {
            int maxPixels = dpi.ToPixels(max.Value);
            if (val > maxPixels)
                val = maxPixels;
        }

        // Fall back to the preferred size when the value is still infinite
        if (preferred != null && val == int.MaxValue)
            val = dpi.ToPixels(preferred.Value);

        return val;
    }

    /// <summary>
    /// Resolves a dimension value to a concrete pixel size, falling back through
    /// the min/preferred/max constraints when the explicit value is a marker.
    /// </summary>
    /// <param name="dpi">Scale factor to use for conversion from points to pixels.</param>
    /// <param name="measureKind">
    /// Determines which constraint is used as the fallback.
    /// </param>
    /// <param name="min">Minimum constraint in points (null if none).</param>
    /// <param name="preferred">Preferred size in points (null if none).</param>
    /// <param name="max">Maximum constraint in points (null if none).</param>
    /// <param name="size">
    /// The explicit dimension value. May be a real value or a negative marker:
    /// <list type="bullet">
    /// <item><description><c>&gt;= 0</c> — fixed size, returned immediately.</description></item>
    /// <item><description><c>&lt; 0</c> — marker, falls through the constraints.</description></item>
    /// </list>
    /// </param>
    /// <returns>
    /// The resolved size in pixels, or null if it can't be resolved.
    /// </returns>
    public static int? ResolvePointSize(
        ScaleFactor dpi, MeasureKind measureKind,
        double? min, double? preferred, double? max, double size)
    {
        // A non-negative explicit size is returned without consulting the measure kind.
        if (IsKnownSize(size))
            return dpi.ToPixels(size);

        switch (measureKind)
        {
            case MeasureKind.Minimum:
                if (min != null)
                    return dpi.ToPixels(min.Value);
                break;

            case MeasureKind.Preferred:
                if (preferred != null)
                    return dpi.ToPixels(preferred.Value);
                break;

            case MeasureKind.Maximum:
                if (max != null)
                    return dpi.ToPixels(max.Value);
                // A size of -2 resolves to no value, any other marker to infinity
                if (size == AutoSize.WrapContent)
                    return null;
                return int.MaxValue;
        }

        // Minimum or preferred requests without the matching constraint fall through here and
        // resolve to no value.
        return null;
    }

    /// <summary>
    /// Applies min/max constraints to a measured size dimension.
    /// </summary>
    /// <param name="dpi">Scale factor for point-to-pixel conversion.</param>
    /// <param name="min">Minimum constraint in points (null if none).</param>
    /// <param name="max">Maximum constraint in points (null if none).</param>
    /// <param name="parentSize">Parent size in pixels (0 = no constraint).</param>
    /// <param name="val">Measured value in pixels. int.MaxValue means infinity.</param>
    /// <returns>Constrained pixel value.</returns>
    public static int ConstrainMeasuredSize(ScaleFactor dpi, double? min, double? max, int parentSize, int val)
    {
        // The measured value is clamped to min first, then max, so max wins if the two conflict.
        if (min is double minVal)
        {
            int minPixels = dpi.ToPixels(minVal);
            if (val < minPixels)
                val = minPixels;
        }

        if (max is double maxVal)
        {
            int maxPixels = dpi.ToPixels(maxVal);
            if (val > maxPixels)
                val = maxPixels;
        }

        // A parent size of zero or less means no limit; otherwise the parent is a hard upper bound
        // applied last, after max.
        if (parentSize > 0 && val > parentSize)
            val = parentSize;

        return val;
    }
} // class DimMath
