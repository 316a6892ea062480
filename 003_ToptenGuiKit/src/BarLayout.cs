/*
 * Arranges up to three optional views (left, center and right) in a horizontal bar that fills its
 * parent's width and wraps its content height. Each slot property swaps its view into SubViews.
 * Measurement sums the child widths and takes the tallest height. OnLayoutSubviews then picks one
 * of three strategies: a lone slot takes the whole visible bounds, a roomy bar gets equal side
 * columns that keep the center view centered, and a crowded bar starts from minimum widths and
 * shares out any leftover space by weight.
 */
using System;
namespace Topten.GuiKit;

public class BarLayout : LayoutContainer
{
	/// <summary>
	/// Backing fields for the three slots; a non-null view stored here has also been added to
	/// SubViews by its setter.
	/// </summary>
	View _leftContainer;
	View _rightContainer;
	View _centerContainer;

	public BarLayout()
	{
		Width = AutoSize.FillParent;
		Height = AutoSize.WrapContent;
		Background = Color.Black;
	}

	public View LeftContainer
	{
		get => _leftContainer;
		set
		{
			// The old view is detached before the new one is stored, so assigning null just
			// empties the slot and a replaced view does not linger in SubViews.
			_leftContainer?.RemoveFromSuperview();
			_leftContainer = value;
			if (_leftContainer != null)
				SubViews.Add(_leftContainer);
		}
	}

	public View CenterContainer
	{
		get => _centerContainer;
		set
		{
			_centerContainer?.RemoveFromSuperview();
			_centerContainer = value;
			if (_centerContainer != null)
				SubViews.Add(_centerContainer);
		}
	}

	public View RightContainer
	{
		get => _rightContainer;
		set
		{
			_rightContainer?.RemoveFromSuperview();
			_rightContainer = value;
			if (_rightContainer != null)
				SubViews.Add(_rightContainer);
		}
	}

	public double Spacing { get; set; }

	protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
	{
		// Remove padding
		parentWidth = DimMath.Sub(parentWidth, dpi.TotalWidth(Padding));
		parentHeight = DimMath.Sub(parentHeight, dpi.TotalHeight(Padding));

		// Measure content
		int height = 0;
		int width = 0;
		// Children sit side by side, so their widths add up while the bar's height is that of its
		// tallest child.
		foreach (var c in SubViews)
		{
			var measurement = c.Measure(dpi, measureKind, parentWidth, parentHeight);
			if (measurement.Height > height)
				height = measurement.Height;

			width = DimMath.Add(width, measurement.Width);
		}

		return DimMath.Add(new SizeI(width, height), dpi.ToPixels(Padding.Size));
	}

	protected override void OnLayoutSubviews()
	{
		// No children?
		if (_centerContainer == null && _leftContainer == null && _rightContainer == null)
			return;

		// Setup
		var r = ContentBoundsPixels.ApplyInsets(DpiContent.ToPixels(Padding.Left), DpiContent.ToPixels(Padding.Top), DpiContent.ToPixels(Padding.Right), DpiContent.ToPixels(Padding.Bottom));
		int spacingPixels = DpiContent.ToPixels(Spacing);
		int totalSpacing = 0;
		// n views have n - 1 gaps; with three subviews and a 5 px spacing this is 10 px.
		if (SubViews.Count > 1)
			totalSpacing = spacingPixels * (SubViews.Count - 1);

		// Only contents left
		if (_leftContainer != null && _centerContainer == null && _rightContainer == null)
		{
			// A lone view gets the visible bounds rather than the padded rectangle r, and only the
			// right slot is aligned to the right edge.
			_leftContainer.Layout(VisibleBoundsPixels, Gravity.Left | Gravity.Top);
			return;
		}

		// Only contents center
		if (_leftContainer == null && _centerContainer != null && _rightContainer == null)
		{
			_centerContainer.Layout(VisibleBoundsPixels, Gravity.Left | Gravity.Top);
			return;
		}

		// Only contents right
		if (_leftContainer == null && _centerContainer == null && _rightContainer != null)
		{
			_rightContainer.Layout(VisibleBoundsPixels, Gravity.Right | Gravity.Top);
			return;
		}

		// Calculate preferred space requirements
		var prefLeftSize = _leftContainer?.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue) ?? SizeI.Empty;
		var prefRightSize = _rightContainer?.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue) ?? SizeI.Empty;
		var prefCenterSize = _centerContainer?.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue) ?? SizeI.Empty;

		// Can we use preferred sizes?
		if ((Math.Max(prefLeftSize.Width, prefRightSize.Width) * 2 + prefCenterSize.Width + totalSpacing) < r.Width)
		{
			// With r.Width 300 and a center of 100, halfWidth is (300 - 100) / 2 = 100; after
			// subtracting 5 px of spacing each side column is 95 wide, leaving a 5 px gap beside
			// the center. Without a center, the two sides split the width in half.
			int halfWidth = _centerContainer != null ? (r.Width - prefCenterSize.Width) / 2 : _leftContainer != null && _rightContainer != null ? r.Width / 2 : r.Width;
			// Derived from halfWidth so that an odd pixel left by the integer division goes to the
			// center: 301 - 100 gives halfWidth 100 and centerWidth 101.
			int centerWidth = r.Width - halfWidth * 2;
			halfWidth -= spacingPixels;

			if (_leftContainer!=null)
				_leftContainer.Layout(new RectangleI(r.Left, r.Top, halfWidth, r.Height), Gravity.Left);
			if (_rightContainer != null)
				_rightContainer.Layout(new RectangleI(r.Right - halfWidth, r.Top, halfWidth, r.Height), Gravity.Right);
			if (_centerContainer != null)
				_centerContainer.Layout(new RectangleI(r.Center.X - centerWidth / 2, r.Top, centerWidth, r.Height), Gravity.Center | Gravity.Top);

			return;
		}

		// Calculate min content sizes
		var minLeftSize = _leftContainer?.Measure(DpiContent, MeasureKind.Minimum, int.MaxValue, int.MaxValue) ?? SizeI.Empty;
		var minRightSize = _rightContainer?.Measure(DpiContent, MeasureKind.Minimum, int.MaxValue, int.MaxValue) ?? SizeI.Empty;
		var minCenterSize = _centerContainer?.Measure(DpiContent, MeasureKind.Minimum, int.MaxValue, int.MaxValue) ?? SizeI.Empty;

		// Do we have extra up available to distribute
		int availableSpace = r.Width - (minLeftSize.Width + minRightSize.Width + minCenterSize.Width + totalSpacing);
		// Each present view is handed to the distributor with its minimum, its preferred width
		// twice, and its Weight, and the returned widths replace the minimums; when nothing is
		// left over, the views keep their minimum widths.
		if (availableSpace > 0)
		{
			var sd = new SpaceDistributor<View>();
			if (_leftContainer != null)
				sd.Add(_leftContainer, minLeftSize.Width, prefLeftSize.Width, prefLeftSize.Width, _leftContainer.Weight);
			if (_centerContainer != null)
				sd.Add(_centerContainer, minCenterSize.Width, prefCenterSize.Width, prefCenterSize.Width, _centerContainer.Weight);
			if (_rightContainer != null)
				sd.Add(_rightContainer, minRightSize.Width, prefRightSize.Width, prefRightSize.Width, _rightContainer.Weight);

			foreach (var distributed in sd.Distribute(availableSpace))
			{
				if (distributed.Item1 == _leftContainer)
					minLeftSize.Width = distributed.Item2;
				if (distributed.Item1 == _centerContainer)
					minCenterSize.Width = distributed.Item2;
				if (distributed.Item1 == _rightContainer)
					minRightSize.Width = distributed.Item2;
			}
		}

		// Layout laft and center in order
		int left = r.Left;
		if (_leftContainer != null)
		{
			_leftContainer.Layout(new RectangleI(left, r.Top, minLeftSize.Width, r.Height), Gravity.Left);
			left += minLeftSize.Width + spacingPixels;
		}

		if (_centerContainer != null)
		{
			_centerContainer.Layout(new RectangleI(left, r.Top, minCenterSize.Width, r.Height), Gravity.Center | Gravity.Top);
			left += minCenterSize.Width + spacingPixels;
		}


		// Layout right last
		if (_rightContainer != null)
		{
			// The right view takes whatever remains up to r.Right but never less than its minimum
			// width, so it can run past the right edge when space is short.
			_rightContainer.Layout(new RectangleI(left, r.Top, Math.Max(r.Right - left, minRightSize.Width), r.Height), Gravity.Right);
		}
	}
}
