using System.Linq;

namespace Topten.GuiKit
{
	/// <summary>
	/// Metrics for each dimension of a GridLayout
	/// </summary>
	public class GridMetrics
	{
		/// <summary>
		/// The size of a row or column that takes the size of its content
		/// </summary>
		public const double Auto = DimMath.WrapContent;

		/// <summary>
		/// The alignment to use for each cell in this row or column
		/// </summary>
		/// <remarks>
		/// Defaults to <see cref="Gravity.Fill"/>
		/// </remarks>
		public Gravity alignment = Gravity.Fill;

		/// <summary>
		/// The ratio to used to distribute any remaining space between rows or columns.
		/// </summary>
		public double weight = 1;

		/// <summary>
		/// The minimum size for this row or column
		/// </summary>
		public double minSize = 0;

		/// <summary>
		/// The maximum size for this row or column
		/// </summary>
		public double maxSize = double.MaxValue;

		/// <summary>
		/// The size of this row or column
		/// </summary>
		/// <remarks>
		/// Can have the special values <see cref="DimMath.WrapContent"/> and <see cref="DimMath.FillWidth"/>
		/// </remarks>
		public double size = DimMath.WrapContent;


		/// <summary>
		/// Working pixel size written during measure and layout; it is shared with the caller's
		/// metrics objects.
		/// </summary>
		internal int resolvedSize = 0;

		/// <summary>
		/// Construct metrics
		/// </summary>
		/// <param name="size">The size of the row or column</param>
		/// <param name="alignment">The alignment for the row or column</param>
		/// <param name="weight">The weight used to distribute any remaining space</param>
		/// <param name="minSize">The minimum size of the row or column</param>
		/// <param name="maxSize">The maximum size of the row or column</param>
		public GridMetrics(double size = DimMath.WrapContent, Gravity alignment = Gravity.Fill, double weight = 1, double minSize = 0, double maxSize = double.MaxValue)
		{
			// Any size zero or above is fixed in device-independent pixels; the special negative
			// values mean wrap or fill.
			this.size = size;
			this.alignment = alignment;
			this.weight = weight;
			this.minSize = minSize;
			this.maxSize = maxSize;
		}

		/// <summary>
		/// Create the same grid metrics for a given number of rows/columns
		/// </summary>
		/// <param name="count">The number of rows or columns</param>
		/// <param name="size">The row or column size</param>
		/// <returns>Grid metrics</returns>
		public static GridMetrics[] Repeat(int count, double size)
		{
			// Each element is a separate object, so later edits to one row or column do not affect
			// the others.
			return Enumerable.Repeat(0, count).Select(x=>new GridMetrics() { size = size }).ToArray();
		}

		/// <summary>
		/// Create grid metrics from a set of sizes
		/// </summary>
		/// <param name="sizes">The size of each row or column</param>
		/// <returns>Grid metrics</returns>
		public static GridMetrics[] FromSizes(params double[] sizes)
		{
			return sizes.Select(x=>new GridMetrics() { size = x }).ToArray();
		}
	}
}
