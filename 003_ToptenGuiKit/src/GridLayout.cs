using System;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// Arrange subviews in a grid
    /// </summary>
    public class GridLayout : LayoutContainer
	{
		private GridMetrics[]? _rows;
		private GridMetrics[]? _columns;
		private GridLayoutDirection _layoutDirection;
		private double _columnSpacing;
		private double _rowSpacing;

		/// <summary>
		/// Constructor
		/// </summary>
		public GridLayout()
		{
			Width = DimMath.FillWidth;
			Height = DimMath.WrapContent;
		}

		/// <summary>
		/// Gets or sets the layout direction
		/// </summary>
		public GridLayoutDirection LayoutDirection
		{
			get => _layoutDirection;
			set
			{
				_layoutDirection = value;
				InvalidateLayout();
			}
		}


		/// <summary>
		/// Gets or sets the metrics for the rows
		/// </summary>
		/// <remarks>
		/// If <see cref="Rows"/> is null, the grid must use across->down layout
		/// and the number of columns must be manually specified using <see cref="ColumnWidths"/>, 
		/// <see cref="ColumnAlignments"/> or <see cref="Columns"/>.
		/// </remarks>
		public GridMetrics[]? Rows
		{
			get => _rows;
			set
			{
				_rows = value;
				InvalidateLayout();
			}
		}

		/// <summary>
		/// Gets or sets the number of rows.
		/// </summary>
		public int RowCount { 
			// Reports zero when no rows are set, so zero configured rows and an unset row array
			// read the same here.
			get => _rows?.Length ?? 0;
			// Replaces every existing row with default metrics, discarding sizes and alignments,
			// and does not invalidate layout.
			set => _rows = Enumerable.Range(0, value).Select(x=>new GridMetrics()).ToArray();
		}

		/// <summary>
		/// Gets or sets the size of the rows in device-independent pixels.
		/// </summary>
		public double[]? RowHeights
		{
			get => _rows?.Select(x => x.size).ToArray();

			set
			{
				// When no rows exist yet, the array length sets the row count; afterwards it must
				// match exactly.
				if (_rows == null)
				{
					_rows = value.Select(x => new GridMetrics(x)).ToArray();
				}
				else
				{
					if (_rows.Length!=value.Length)
						throw new ArgumentException("Passed array doesn't match current number of rows");
					for (int i=0; i<_rows.Length; i++)
					{
						// Edits the shared metrics objects in place, so no layout invalidation
						// happens from this setter.
						_rows[i].size = value[i];
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the alignment of items of each row
		/// </summary>
		public Gravity[]? RowAlignments
		{
			get => _rows?.Select(x => x.alignment).ToArray();

			set
			{
				if (_rows == null)
				{
					// A size of -2 is passed with the alignment, the same value the constructor
					// would otherwise default to.
					_rows = value.Select(x => new GridMetrics(AutoSize.WrapContent, x)).ToArray();
				}
				else
				{
					if (_rows.Length != value.Length)
						throw new ArgumentException("Passed array doesn't match current number of rows");
					for (int i = 0; i < _rows.Length; i++)
					{
						_rows[i].alignment = value[i];
					}
				}
			}
		}


		/// <summary>
		/// Gets or sets the metrics for the columns
		/// </summary>
		/// <remarks>
		/// If <see cref="Columns"/> is null, the grid must use down->across layout
		/// and the number of rows must be manually specified using <see cref="RowHeights"/>, 
		/// <see cref="RowAlignments"/> or <see cref="Rows"/>.
		/// </remarks>
		public GridMetrics[]? Columns
		{
			get => _columns;
			set
			{
				_columns = value;
				InvalidateLayout();
			}
		}

		/// <summary>
		/// Gets or sets the number of columns.
		/// </summary>
		public int ColumnCount
		{
			get => _columns?.Length ?? 0;
			// Replaces every existing column with default metrics and does not invalidate layout.
			set => _columns = Enumerable.Range(0, value).Select(x=>new GridMetrics()).ToArray();
		}

		/// <summary>
		/// Gets or sets the size of the columns in device-independent pixels.
		/// </summary>
		public double[]? ColumnWidths
		{
			get => _columns?.Select(x=>x.size).ToArray();

			set
			{
				if (_columns == null)
				{
					// When no columns exist yet, the array length sets the column count;
					// afterwards it must match exactly.
					_columns = value.Select(x => new GridMetrics(x)).ToArray();
				}
				else
				{
					if (_columns.Length != value.Length)
						throw new ArgumentException("Passed array doesn't match current number of columns");
					for (int i = 0; i < _columns.Length; i++)
					{
						_columns[i].size = value[i];
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the alignment of items of each column
		/// </summary>
		public Gravity[]? ColumnAlignments
		{
			get => _columns?.Select(x => x.alignment).ToArray();

			set
			{
				if (_columns == null)
				{
					// A size of -2 is passed with the alignment, the same value the constructor
					// would otherwise default to.
					_columns = value.Select(x => new GridMetrics(AutoSize.WrapContent, x)).ToArray();
				}
				else
				{
					if (_columns.Length != value.Length)
						throw new ArgumentException("Passed array doesn't match current number of columns");
					for (int i = 0; i < _columns.Length; i++)
					{
						_columns[i].alignment = value[i];
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the spacing between adjacent columns in device independent pixels
		/// </summary>
		public double ColumnSpacing
		{
			get => _columnSpacing;
			set
			{
				_columnSpacing = value;
				InvalidateLayout();
			}
		}

		/// <summary>
		/// Gets or sets the spacing between adjacent rows in device independent pixels
		/// </summary>
		public double RowSpacing
		{
			get => _rowSpacing;
			set
			{
				_rowSpacing = value;
				InvalidateLayout();
			}
		}

		/// <summary>
		/// Implementation of measurement
		/// </summary>
		/// <param name="dpi">The current scaling factor</param>
		/// <param name="measureKind">The type of measure being performed</param>
		/// <param name="parentWidth">The width of the parent container</param>
		/// <param name="parentHeight">The height of the parent container</param>
		/// <returns>The required size in device pixels</returns>
		protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
		{
			// Padding is removed before measuring the cells and added back to the result, so the
			// grid sees only its content area.
			parentWidth = DimMath.Sub(parentWidth, dpi.TotalWidth(Padding));
			parentHeight = DimMath.Sub(parentHeight, dpi.TotalHeight(Padding));
			return DimMath.Add(MeasureInternal(dpi, measureKind, parentWidth, parentHeight), dpi.TotalSize(Padding));
		}

		/// <summary>
		/// Do the actual measurement
		/// </summary>
		/// <param name="dpi">The current scaling factor</param>
		/// <param name="measureKind">The type of measure being performed</param>
		/// <param name="parentWidth">The width of the parent container</param>
		/// <param name="parentHeight">The height of the parent container</param>
		/// <returns>The required size in device pixels</returns>
		private SizeI MeasureInternal(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
		{
			// Cell assignment is rebuilt on every measure, so changes to subviews or spans take
			// effect without extra bookkeeping.
			GridCells cells = new GridCells(this);

			// Nothing?
			if (cells.colMetrics.Length == 0 | cells.rowMetrics.Length == 0)
				return SizeI.Empty;

			// Measure cells
			if (DimMath.IsFinite(parentWidth) && measureKind == MeasureKind.Preferred)
			{
				// With a finite width and a preferred measure, columns share the width by weight;
				// otherwise each column is measured on its own.
				DistributeSpaceToColumns(dpi, cells, parentWidth);
			}
			else
			{
				for (int c=0; c<cells.colMetrics.Length; c++)
				{
					cells.colMetrics[c].resolvedSize = MeasureColumn(dpi, measureKind, cells, c);
				}
			}

			// Rows are measured after columns so each cell is offered its column's resolved width.
			for (int r =0; r<cells.rowMetrics.Length; r++)
			{
				cells.rowMetrics[r].resolvedSize = MeasureRow(dpi, measureKind, cells, r);
			}

			// Calculate total width
			int width = dpi.ToPixels(_columnSpacing) * (cells.colMetrics.Length-1);
			// Spacing counts only between columns, for example 3 columns of 50 with 4 spacing give
			// 3*50 + 2*4 = 158.
			cells.colMetrics.ForEach(x=>width = DimMath.Add(width, x.resolvedSize));

			// Calculate total height
			int height = dpi.ToPixels(_rowSpacing) * (cells.rowMetrics.Length-1);
			cells.rowMetrics.ForEach(x=>height = DimMath.Add(height, x.resolvedSize));

			return new SizeI(width, height);
		}

		/// <summary>
		/// Fixed columns take their pixel size; flexible columns start at their minimum and grow
		/// toward preferred and maximum from what is left.
		/// </summary>
		private void DistributeSpaceToColumns(ScaleFactor dpi, GridCells cells, int parentWidth)
		{
			// Collect column columns and sizes
			var sd = new SpaceDistributor<GridMetrics>();
			int fixedWidth = 0;
			for (int c=0; c<cells.colMetrics.Length; c++)
			{
				var col = cells.colMetrics[c];
				// A negative size marks wrap or fill, so any size of zero or more is taken as
				// fixed.
				if (col.size>=0)
				{
					col.resolvedSize = dpi.ToPixels(col.size);
					fixedWidth += col.resolvedSize;
				}
				else
				{
					int minColSize = MeasureColumn(dpi, MeasureKind.Minimum, cells, c);
					int preferredColSize = MeasureColumn(dpi, MeasureKind.Preferred, cells, c);
					int maxColSize = MeasureColumn(dpi, MeasureKind.Maximum, cells, c);

					col.resolvedSize = minColSize;
					fixedWidth += col.resolvedSize;
					// Columns that cannot grow past their minimum stay out of the distributor and
					// keep the minimum.
					if (preferredColSize>minColSize || maxColSize>minColSize)
					{
						sd.Add(col, col.resolvedSize, preferredColSize, maxColSize, col.weight);
					}
				}
			}

			// Width left after fixed columns, minimums and spacing; it can be negative when the
			// content already overflows.
			int owned = parentWidth - fixedWidth - (cells.colMetrics.Length-1) * dpi.ToPixels(_columnSpacing);
			foreach (var r in sd.Distribute(owned))
			{
				// Only columns that were added to the distributor are overwritten here.
				r.Item1.resolvedSize = r.Item2;
			}
		}

		/// <summary>
		/// Unlike columns, every row is measured against its metrics, and a fixed row size returns
		/// its own pixels as the preferred measure.
		/// </summary>
		private void DistributeSpaceToRows(ScaleFactor dpi, GridCells cells, int parentHeight)
		{
			// Collect row columns and sizes
			var sd = new SpaceDistributor<GridMetrics>();
			int fixedHeight = 0;
			for (int r =0; r<cells.rowMetrics.Length; r++)
			{
				var row = cells.rowMetrics[r];
				int minRowSize = MeasureRow(dpi, MeasureKind.Minimum, cells, r);
				int preferredRowSize = MeasureRow(dpi, MeasureKind.Preferred, cells, r);
				int maxRowSize = MeasureRow(dpi, MeasureKind.Maximum, cells, r);

				row.resolvedSize = minRowSize;
				fixedHeight += row.resolvedSize;
				if (preferredRowSize > minRowSize || maxRowSize > minRowSize)
				{
					sd.Add(row, row.resolvedSize, preferredRowSize, maxRowSize, row.weight);
				}
			}

			// Height left after row minimums and spacing; it can be negative when the content
			// already overflows.
			int owned = parentHeight - fixedHeight - (cells.rowMetrics.Length - 1) * dpi.ToPixels(_rowSpacing);
			foreach (var r in sd.Distribute(owned))
			{
				r.Item1.resolvedSize = r.Item2;
			}
		}

		/// <summary>
		/// Only views that start in this column and span exactly one column count, so spanning
		/// views do not widen a single column.
		/// </summary>
		private int MeasureColumn(ScaleFactor dpi, MeasureKind measureKind, GridCells cells, int column)
		{
			return MeasureAxis(dpi, measureKind, cells.colMetrics[column],
				() => cells.GetColumnCells(column).Where(x=>x.originView!=null && x.originView.ColumnSpan==1), 
				size=>size.Width,
				col=>cells.colMetrics[col].resolvedSize,
				row=>int.MaxValue);
		}

		/// <summary>
		/// Only views that start in this row and span exactly one row count; each cell gets the
		/// resolved width of its column.
		/// </summary>
		private int MeasureRow(ScaleFactor dpi, MeasureKind measureKind, GridCells cells, int row)
		{
			return MeasureAxis(dpi, measureKind, cells.rowMetrics[row],
				() => cells.GetRowCells(row).Where(x => x.originView != null && x.originView.RowSpan==1), 
				size => size.Height, 
				col=>cells.colMetrics[col].resolvedSize, 
				r => int.MaxValue);
		}



		/// <summary>
		/// Explicit min, size and max on the metrics override content measurement; otherwise the
		/// widest or tallest contributing cell wins, clamped to the metric limits.
		/// </summary>
		private int MeasureAxis(
			ScaleFactor dpi, 
			MeasureKind measureKind, 
			GridMetrics gridMetrics, 
			Func<IEnumerable<CellInfo>> getCells, 
			Func<SizeI, int> selectMeasurement, 
			Func<int, int> getColumnWidth, 
			Func<int, int> getRowHeight)
		{
			// Fixed?
			if (measureKind == MeasureKind.Minimum && gridMetrics.minSize > 0)
				return dpi.ToPixels(gridMetrics.minSize);

			// A size of zero falls through to content measurement rather than giving a zero-sized
			// row or column.
			if (measureKind == MeasureKind.Preferred && gridMetrics.size > 0)
				return dpi.ToPixels(gridMetrics.size);

			if (measureKind == MeasureKind.Maximum && gridMetrics.maxSize != double.MaxValue)
				return dpi.ToPixels(gridMetrics.maxSize);

			// Fill?
			if (gridMetrics.size == DimMath.FillWidth)
				return measureKind == MeasureKind.Minimum ? 0 : int.MaxValue;

			// Measure each cell and return the maximum size
			int maxSize = 0;
			// An empty row or column measures as zero.
			foreach (var cell in getCells())
			{
				// Get the available size
				SizeI avail = new SizeI(getColumnWidth(cell.column), getRowHeight(cell.column));

				// Get measure size in this direction
				int itemSize = selectMeasurement(cell.originView.Measure(dpi, measureKind, avail.Width, avail.Height));
				// Clamps each cell to the row or column min and max before taking the maximum.
				itemSize = DimMath.ConstrainMeasuredSize(dpi, gridMetrics.minSize, gridMetrics.maxSize, selectMeasurement(avail), itemSize);

				// Track max
				if (itemSize > maxSize)
					maxSize = itemSize;
			}

			return maxSize;
		}

		/// <summary>
		/// Each grid slot records the view that starts there and the view that covers it; a view's
		/// own origin slot is also marked as spanned by it.
		/// </summary>
		private class CellInfo
		{
			public View? originView;
			public View? spannedView;
			public int column;
			public int row;
		}

		/// <summary>
		/// Builds the slot map for one pass; the axis left unset grows as views are placed.
		/// </summary>
		private class GridCells
		{
			private GridLayout _owner;
			private List<CellInfo[]> CellInfos = new List<CellInfo[]>();
			public GridMetrics[] colMetrics;
			public GridMetrics[] rowMetrics;
			private int rowCount;
			private int colCount;

			public GridCells(GridLayout owner)
			{
				_owner = owner;
				// -1 marks an axis left unset, to be sized from the placed views.
				colCount = owner.Columns == null ? -1 : owner.Columns.Count();
				rowCount = owner.Rows == null ? -1 : owner.Rows.Count();

				// Sanity check
				if (owner.LayoutDirection== GridLayoutDirection.AcrossThenDown)
				{
					if (colCount<0)
						throw new InvalidOperationException($"Grid layout across then down must specify a column count");
				}
				else
				{
					if (rowCount<0)
						throw new InvalidOperationException($"Grid layout down then across must specify a row count");
				}

				// Views marked Gone take no slot.
				AssignViews(owner.SubViews.Where(x=>!x.Gone));

				// An unset axis gets default metrics, one per row or column discovered during
				// assignment.
				colMetrics = (owner.Columns ?? Enumerable.Repeat(0, colCount).Select(x=>new GridMetrics())).ToArray();
				rowMetrics = (owner.Rows ?? Enumerable.Repeat(0, rowCount).Select(x=>new GridMetrics())).ToArray();

				// Unresolved sizes start at int.MaxValue, so a cell measured before its column is
				// resolved is offered unbounded space.
				colMetrics.ForEach(x => x.resolvedSize = int.MaxValue);
				rowMetrics.ForEach(x => x.resolvedSize = int.MaxValue);
			}

			private void AssignViews(IEnumerable<View> views)
			{
				int col = 0;
				int row = 0;

				if (_owner.LayoutDirection==GridLayoutDirection.AcrossThenDown)
				{
					if (rowCount>=0)
					{
						for (int i=0; i<rowCount; i++)
						{
							CellInfos.Add(new CellInfo[colCount]);
						}
					}

					foreach (var sv in views)
					{
						while (true)
						{
							// Wraps to the next row once past the last column; a view's span can
							// carry the cursor past it.
							if (col>=colCount)
							{
								col=0;
								row++;
							}

							var ci = GetCellInfo(col, row);
							// Occupied slots are skipped one at a time until a free slot is found
							// for the view.
							if (ci.spannedView==null)
							{
								AssignView(col, row, sv);
								// The cursor jumps over the whole span; the slots below are left
								// marked for later rows.
								col += sv.ColumnSpan;
								break;
							}
							else
							{
								col++;
							}
						}
					}

					if (rowCount<0)
					{
						rowCount = CellInfos.Count;
					}
				}
				else
				{
					if (colCount>=0)
					{
						for (int i=0; i<colCount; i++)
						{
							CellInfos.Add(new CellInfo[rowCount]);
						}
					}

					foreach (var sv in views)
					{
						while (true)
						{
							if (row>=rowCount)
							{
								row=0;
								col++;
							}

							var ci = GetCellInfo(col, row);
							if (ci.spannedView==null)
							{
								AssignView(col, row, sv);
								row += sv.RowSpan;
								break;
							}
							else
							{
								row++;
							}
						}
					}

					if (colCount<0)
					{
						colCount = CellInfos.Count;
					}
				}
			}

			private void AssignView(int col, int row, View view)
			{
				// Set primary cell
				GetCellInfo(col, row).originView = view;

				// Spanned cells
				for (int cc = 0; cc < view.ColumnSpan; cc++)
				{
					for (int cr = 0; cr < view.RowSpan; cr++)
					{
						// A span reaching past a fixed axis throws; along the growing axis it adds
						// new rows or columns.
						GetCellInfo(col + cc, row + cr).spannedView = view;
					}
				}
			}

			public IEnumerable<CellInfo> GetColumnCells(int column)
			{
				for (int i = 0; i < rowCount; i++)
				{
					yield return GetCellInfo(column, i);
				}
			}

			public IEnumerable<CellInfo> GetRowCells(int row)
			{
				for (int i = 0; i < colCount; i++)
				{
					yield return GetCellInfo(i, row);
				}
			}

			public CellInfo GetCellInfo(int col, int row)
			{
				if (_owner.LayoutDirection==GridLayoutDirection.AcrossThenDown)
				{
					// The fixed axis bounds the index; the unset axis grows storage on demand.
					if (col>=colCount)
						throw new InvalidOperationException($"Grid layout failed, column index out of range");

					if (rowCount<0)
					{
						while (row>CellInfos.Count-1)
						{
							CellInfos.Add(new CellInfo[colCount]);
						}
					}
					else
					{
						if (row>=rowCount)
							throw new InvalidOperationException($"Grid layout failed, row index out of range");
					}

					// Slots are created lazily, so unreached slots inside an allocated row stay
					// null until asked for.
					if (CellInfos[row][col]==null)
					{
						CellInfos[row][col] = new CellInfo()
						{
							column = col,
							row = row,
						};

					}
					return CellInfos[row][col];
				}
				else
				{
					if (row>=rowCount)
						throw new InvalidOperationException($"Grid layout failed, row index out of range");
					if (colCount<0)
					{
						while (col>CellInfos.Count-1)
						{
							CellInfos.Add(new CellInfo[rowCount]);
						}
					}
					else
					{
						if (col>=colCount)
							throw new InvalidOperationException($"Grid layout failed, column index out of range");
					}
					if (CellInfos[col][row]==null)
					{
						CellInfos[col][row] = new CellInfo()
						{
							column = col,
							row = row,
						};

					}
					return CellInfos[col][row];
				}
			}
		}

		/// <summary>
		/// Layout the contents of this container
		/// </summary>
		protected override void OnLayoutSubviews()
		{
			// Exclude padding
			var contentBounds = ContentBoundsPixels.ApplyInsets(
				DpiContent.ToPixels(Padding.Left),
				DpiContent.ToPixels(Padding.Top),
				DpiContent.ToPixels(Padding.Right),
				DpiContent.ToPixels(Padding.Bottom)
			);

			// Collect cells
			GridCells cells = new GridCells(this);

			// Nothing?
			if (cells.colMetrics.Length == 0 | cells.rowMetrics.Length == 0)
				return;

			// Measure the grid
			DistributeSpaceToColumns(DpiContent, cells, contentBounds.Width);
			// Columns are resolved before rows so row heights are measured against final column
			// widths.
			DistributeSpaceToRows(DpiContent, cells, contentBounds.Height);

			// Calculate grid size
			int gridWidth = cells.colMetrics.Sum(x => x.resolvedSize);
			// Total grid size may be smaller or larger than the content bounds; gravity positions
			// it within them.
			int gridHeight = cells.rowMetrics.Sum(x => x.resolvedSize);
			int columnSpacingPixels = DpiContent.ToPixels(_columnSpacing);
			int rowSpacingPixels = DpiContent.ToPixels(_rowSpacing);
			gridWidth += columnSpacingPixels * (cells.colMetrics.Length - 1);
			gridHeight += rowSpacingPixels * (cells.rowMetrics.Length - 1);

			// Gravitate the grid
			var boundsForGrid = contentBounds.ApplyGravity(new SizeI(gridWidth, gridHeight), Gravity);

			// Work out position of columns
			var colPos = new(int left, int right)[cells.colMetrics.Length];
			{
				int pos = boundsForGrid.Left;
				for (int i=0; i<cells.colMetrics.Length; i++)
				{
					// Each column occupies [left, right) and the next starts after the spacing
					// gap.
					colPos[i].left = pos;
					colPos[i].right = pos + cells.colMetrics[i].resolvedSize;
					pos += cells.colMetrics[i].resolvedSize + columnSpacingPixels;
				}
			}

			// Work out position of rows
			var rowPos = new(int top, int bottom)[cells.rowMetrics.Length];
			{
				int pos = boundsForGrid.Top;
				for (int i=0; i<cells.rowMetrics.Length; i++)
				{
					// Each row occupies [top, bottom) and the next starts after the spacing gap.
					rowPos[i].top = pos;
					rowPos[i].bottom = pos + cells.rowMetrics[i].resolvedSize;
					pos += cells.rowMetrics[i].resolvedSize + rowSpacingPixels;
				}
			}

			// Layout the views
			for (int r =0; r<cells.rowMetrics.Length; r++)
			{
				for (int c=0; c<cells.colMetrics.Length; c++)
				{
					// Walks every slot and lays out each view once, at the slot where it starts.
					var cell = cells.GetCellInfo(c, r);
					if(cell.originView!=null)
					{
						// Calculate bounds
						RectangleI bounds = RectangleI.FromCoords(
							colPos[c].left, 
							rowPos[r].top,
							colPos[c+cell.originView.ColumnSpan-1].right,
							rowPos[r + cell.originView.RowSpan - 1].bottom);

						// Work out alignment
						var alignment = (Gravity)(((int)cells.colMetrics[c].alignment & (int)Gravity.MaskH) | ((int)cells.rowMetrics[r].alignment & (int)Gravity.MaskV));

						// Layout
						cell.originView.Layout(bounds, alignment);
					}
				}
			}
		}
	}
}
