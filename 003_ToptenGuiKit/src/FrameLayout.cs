/*
 * Hosts a content view inside padding and fills its parent in both directions. Measurement reports
 * the largest width and the largest height among subviews that are not Gone, plus padding. Layout
 * hands every subview the same padded rectangle together with this layout's own Gravity, so the
 * subviews overlap rather than stack.
 */
using System.Linq;
namespace Topten.GuiKit;

public class FrameLayout : LayoutContainer
{
	public FrameLayout()
	{
		this.Width = AutoSize.FillParent;
		this.Height = AutoSize.FillParent;
	}

	private View _contentView;
	public View ContentView
	{
		get => _contentView;
		set
		{
			// Reassigning the current view returns early, so it is not removed and re-added.
			if (_contentView == value)
				return;
			if (_contentView != null)
				_contentView.RemoveFromSuperview();
			_contentView = value;
			if (ContentView != null)
				SubViews.Add(_contentView);
		}
	}

	protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
	{
		// Remove padding
		parentWidth = DimMath.Sub(parentWidth, dpi.TotalWidth(Padding));
		parentHeight = DimMath.Sub(parentHeight, dpi.TotalHeight(Padding));

		// Calc size
		return DimMath.Add(MeasureInternal(dpi, measureKind, parentWidth, parentHeight), dpi.TotalSize(Padding));
	}

	SizeI MeasureInternal(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
	{
		// Gone subviews are left out of measurement; with none left the content size is empty, so
		// only padding remains.
		var subviews = SubViews.Where(x => !x.Gone).ToList();

		if (subviews.Count() == 0)
		{
			return SizeI.Empty;
		}
		else
		{
			var width = 0;
			var height = 0;
			foreach (var v in subviews)
			{
				var sz = v.Measure(dpi, measureKind, parentWidth, parentHeight);

				if (sz.Width > width)
					width = sz.Width;
				if (sz.Height > height)
					height = sz.Height;
			}

			return new SizeI(width, height);
		}
	}

	protected override void OnLayoutSubviews()
	{
		var bounds = ContentBoundsPixels.ApplyInsets(DpiContent.ToPixels(Padding.Left), DpiContent.ToPixels(Padding.Top), DpiContent.ToPixels(Padding.Right), DpiContent.ToPixels(Padding.Bottom));
		// Layout is skipped when padding leaves no positive width or height.
		if (bounds.Width <= 0 || bounds.Height <= 0)
			return;
		foreach (var v in SubViews)
			v.Layout(bounds, this.Gravity);
	}
}
