/*
 * A full-width horizontal row, 28 high with 3 units of side padding, that calls the optional
 * GeometryChangedCallback after the base class handles each geometry change.
 */
using System;
using System.Text;
using Topten.GuiKit;
using static Topten.GuiKit.View;

internal sealed class GeometryAwareRow : LinearLayout
{
    public GeometryAwareRow()
        : base(Orientation.Horizontal)
    {
        ThemeClass = StringDecoder.GetString(1409972581);
        Width = AutoSize.FillParent;
        Height = 28;
        Padding = new EdgeInsets(3, 0, 3, 0);
    }

    protected override void OnGeometryChanged(GeometryFlag flags)
    {
        base.OnGeometryChanged(flags);
        GeometryChangedCallback?.Invoke();
    }

    public Action GeometryChangedCallback;
}
