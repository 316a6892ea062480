/*
 * Splits the width of a fixed-height header row between its columns and tells subscribers when the
 * split changes. The constructor and every geometry change run the same relayout, so column widths
 * always follow the current visible width. Weighted columns get their width overwritten on each
 * pass, while fixed columns are never changed. The stored count is separate state and takes no
 * part in the layout.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;

/// <summary>
/// Header row whose columns are either fixed-width (Weight 0) or share the leftover width in
/// proportion to Weight. Listeners added through OnColumnLayoutChanged are told after every relayout.
/// </summary>
sealed class ColumnHeaderLayout : FrameLayout, ICounterSource, IColumnIndexed
{
	int _count;
	Action _columnChanged;
	/// <summary>
	/// The widths given to the weighted columns here are replaced by the first UpdateColumns call
	/// from the constructor.
	/// </summary>
	List<Column> _columns = new List<Column>()
		{
			new Column(null, 100) { Resizeable = false },
			new Column(null, 25) { Resizeable = true, Weight = 25 },
			new Column(null, 25) { Resizeable = true, Weight = 25 },
			new Column(null, 245) { Resizeable = false },
			new Column(null, 160) { Resizeable = false },

            new Column(null, 50) { Resizeable = true, Weight = 50 },
        };

	public ColumnHeaderLayout()
	{
		Width = AutoSize.FillParent;
		Height = 30;
		UpdateColumns();
	}
	protected override void OnGeometryChanged(GeometryFlag flags)
	{
		base.OnGeometryChanged(flags);
		UpdateColumns();
	}
	void UpdateColumns()
	{
		// Only fixed columns are subtracted, so running the layout twice in a row gives the same
		// widths. For example, with a width of 705, the fixed 100+245+160 leave 200, which the
		// weights 25/25/50 split into 50, 50 and 100.
		double available = VisibleBounds.Width;
		double totalWeight = 0;
		foreach (var i in _columns)
		{
			if (i.Weight == 0)
				available -= i.Width;
			else
				totalWeight += i.Weight;
		}

		// The weighted columns never shrink below 40 in total. A width of 500 leaves -5, which is
		// raised to 40, giving 10, 10 and 20.
		if (available < 40)
			available = 40;

		foreach (var i in _columns)
		{
			// When no column has a weight, this branch never runs, so a zero totalWeight is never
			// divided by.
			if (i.Weight != 0)
			{
				i.Width = available * i.Weight / totalWeight;
			}
		}

		// Listeners run after every relayout, even when the widths came out unchanged.
		_columnChanged?.Invoke();
	}

	public IColumnIndexed GetBlock()
	{
		return this;
	}
	public int GetCount()
	{
		return _count;
	}
	public void SetCount(int value)
	{
		_count = value;
	}

	public IList<Column> GetColumns() => _columns;
	public void OnColumnLayoutChanged(Action handler)
	{
		_columnChanged += handler;
	}
	public void RemoveOnColumnLayoutChanged(Action handler)
	{
		_columnChanged -= handler;
	}

	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();
		Background = GetThemeClass<ThemeData>().Background;
	}
	class ThemeData
	{
		public IDrawable Background;
	}
}
