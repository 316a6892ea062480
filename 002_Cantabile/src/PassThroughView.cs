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
        Height = AutoSize.FillParent;
    }

    /// <summary>
    /// A touch on the bar is a move handle's: dragging it moves the row in its list, selected or
    /// not.
    /// </summary>
    protected override void OnTouch(Touch touch)
    {
        base.OnTouch(touch);
        touch.Flags = touch.Flags | TouchFlags.MoveHandle;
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
