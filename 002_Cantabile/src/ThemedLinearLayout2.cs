/*
 * Lays out its children vertically with 3-unit padding and spacing, fills its parent's height, and
 * draws a themed background after the base drawing. Its name is the text of its TextView children,
 * joined with a separator.
 */
using System;
using System.Collections;
using System.Linq;
using Topten.GuiKit;

public class ThemedLinearLayout2 : LinearLayout
{
	private ThemeData theme;

	public ThemedLinearLayout2()
	: base(Orientation.Vertical)
	{
		ThemeClass = StringDecoder.GetString(1410044572);
		RenderMode = RenderMode.Rasterized;
		Height = AutoSize.FillParent;
		Padding = new EdgeInsets(3.0);
		Spacing = 3.0;
	}

	public override string OnGetClassName()
	{
		return StringDecoder.GetString(1410044593);
	}

	public override string OnGetName()
	{
		return string.Join(StringDecoder.GetString(1410044274), Enumerable.Select<TextView, string>(Enumerable.OfType<TextView>(SubViews), (TextView a) => a.Text));
	}

	protected override void OnDraw(DrawingContext dc)
	{
		base.OnDraw(dc);
		// The theme field is only assigned by OnLoadTheme, so drawing relies on the theme having
		// been loaded first.
		if (theme.Background != null)
		{
			dc.DrawDrawable(theme.Background, VisibleBounds, ControlState);
		}
	}

	protected override void OnLoadTheme()
	{
		theme = GetThemeClass<ThemeData>();
	}

	private class ThemeData
	{
		public IDrawable Background;
	}
}
