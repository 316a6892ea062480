using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit;

/// <summary>
/// Places its children one after another along its orientation, with Spacing between them.
/// </summary>
/// <remarks>
/// Each child gets a slot as long as it measures (margins included) along the orientation and as
/// wide as the layout across it; the child places itself in its slot with the layout's gravity
/// (or its own GravityOverride). Children sized to fill (-1) along the orientation share the space
/// the others leave, in proportion to their Weight. The layout's gravity along the orientation
/// places the run of children as a whole: at the start, centered or at the end. Gone children
/// take no slot. Like a FrameLayout, a linear layout fills its parent both ways (-1) unless its
/// Width or Height is set (-2 sizes it to its content).
/// </remarks>
public class LinearLayout : LayoutContainer
{
	public LinearLayout()
		: this(Orientation.Vertical)
	{
	}

	public LinearLayout(Orientation orientation)
	{
		_orientation = orientation;
		Width = AutoSize.FillParent;
		Height = AutoSize.FillParent;
	}

	Orientation _orientation;
	double _spacing;

	public Orientation Orientation
	{
		get => _orientation;
		set
		{
			_orientation = value;
			InvalidateMeasure();
		}
	}

	/// <summary>
	/// Space in points between neighbouring children
	/// </summary>
	public double Spacing
	{
		get => _spacing;
		set
		{
			_spacing = value;
			InvalidateMeasure();
		}
	}

	bool Horizontal => _orientation == Orientation.Horizontal;

	protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
	{
		// Remove padding
		parentWidth = DimMath.Sub(parentWidth, dpi.TotalWidth(Padding));
		parentHeight = DimMath.Sub(parentHeight, dpi.TotalHeight(Padding));

		var subviews = SubViews.Where(x => !x.Gone).ToList();

		// Along the orientation the children add up (with spacing between); across it the largest
		// one sets the size
		int along = subviews.Count > 1 ? dpi.ToPixels(Spacing) * (subviews.Count - 1) : 0;
		int across = 0;
		foreach (var v in subviews)
		{
			var sz = v.Measure(dpi, measureKind, parentWidth, parentHeight);
			along = DimMath.Add(along, Horizontal ? sz.Width : sz.Height);
			int a = Horizontal ? sz.Height : sz.Width;
			if (a > across)
				across = a;
		}

		var size = Horizontal ? new SizeI(along, across) : new SizeI(across, along);
		return DimMath.Add(size, dpi.TotalSize(Padding));
	}

	protected override void OnLayoutSubviews()
	{
		var dpi = DpiContent;
		var bounds = OnGetLayoutBounds().ApplyInsets(dpi.ToPixels(Padding.Left), dpi.ToPixels(Padding.Top), dpi.ToPixels(Padding.Right), dpi.ToPixels(Padding.Bottom));
		if (bounds.Width <= 0 || bounds.Height <= 0)
			return;

		var subviews = SubViews.Where(x => !x.Gone).ToList();
		if (subviews.Count == 0)
			return;

		int spacing = dpi.ToPixels(Spacing);
		int available = Horizontal ? bounds.Width : bounds.Height;

		// Measure the children that don't fill
		var sizes = new int[subviews.Count];
		int used = spacing * (subviews.Count - 1);
		double fillWeight = 0;
		for (int i = 0; i < subviews.Count; i++)
		{
			var v = subviews[i];
			if (IsFill(v))
			{
				fillWeight += v.Weight;
				continue;
			}
			var sz = v.Measure(dpi, MeasureKind.Preferred, bounds.Width, bounds.Height);
			sizes[i] = Horizontal ? sz.Width : sz.Height;
			used += sizes[i];
		}

		// Share what's left between the children that fill, by weight; the last one takes what
		// rounding leaves
		if (fillWeight > 0)
		{
			int left = System.Math.Max(available - used, 0);
			int given = 0;
			int lastFill = subviews.FindLastIndex(IsFill);
			for (int i = 0; i < subviews.Count; i++)
			{
				if (!IsFill(subviews[i]))
					continue;
				sizes[i] = i == lastFill ? left - given : (int)(left * subviews[i].Weight / fillWeight);
				given += sizes[i];
			}
			used += left;
		}

		// Place the run of children by the gravity along the orientation
		var gravityAlong = Horizontal ? Gravity & Gravity.MaskH : Gravity & Gravity.MaskV;
		int pos = Horizontal ? bounds.Left : bounds.Top;
		if (gravityAlong == (Horizontal ? Gravity.Right : Gravity.Bottom))
			pos += available - used;
		else if (gravityAlong == (Horizontal ? Gravity.Center : Gravity.Middle))
			pos += (available - used) / 2;

		// Each child places itself across its slot by the gravity across the orientation
		var gravityAcross = Horizontal ? Gravity & Gravity.MaskV : Gravity & Gravity.MaskH;
		for (int i = 0; i < subviews.Count; i++)
		{
			var slot = Horizontal
				? new RectangleI(pos, bounds.Top, sizes[i], bounds.Height)
				: new RectangleI(bounds.Left, pos, bounds.Width, sizes[i]);
			OnLayoutView(subviews[i], slot, gravityAcross);
			pos += sizes[i] + spacing;
		}
	}

	/// <summary>
	/// The area the children are laid out in, before the padding; a derived layout may lay them out
	/// in another area (a scrolled view in its visible part).
	/// </summary>
	protected virtual RectangleI OnGetLayoutBounds()
	{
		// A layout whose content is not its frame (a scroll view's content) is as large as its
		// children measure, and at least its frame
		if (!UseFrameForContentSize)
		{
			var measured = DpiContent.ToPoints(OnMeasureContent(DpiContent, MeasureKind.Preferred, FramePixels.Width, FramePixels.Height));
			ContentSize = new Size(System.Math.Max(measured.Width, AvailableContentSize.Width), System.Math.Max(measured.Height, AvailableContentSize.Height));
		}
		return ContentBoundsPixels;
	}

	/// <summary>
	/// Places one child in its slot; a derived layout may adjust the child after the default
	/// placement.
	/// </summary>
	protected virtual void OnLayoutView(View view, RectangleI bounds, Gravity defaultGravity)
	{
		view.Layout(bounds, defaultGravity);
	}

	bool IsFill(View v) => (Horizontal ? v.Width : v.Height) == DimMath.FillWidth;

	public override string OnGetClassName() => "LinearLayout";
}
