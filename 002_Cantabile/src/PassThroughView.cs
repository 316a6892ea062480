using System;
using Topten.GuiKit;

sealed class PassThroughView : View
{
    public PassThroughView()
    {
        Id = "DragBar";
        Name = "DragBar";
        ThemeClass = "DragBar";
        Width = 28;
        // -1 height is passed to the layout rather than a fixed size.
        Height = -1;
    }

    /// <summary>
    /// Capturing the touch keeps later moves routed here even when the pointer leaves the narrow
    /// bar.
    /// </summary>
    protected override void OnTouch(Touch touch)
    {
        base.OnTouch(touch);
        touch.Flags = touch.Flags | TouchFlags.Captured;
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
