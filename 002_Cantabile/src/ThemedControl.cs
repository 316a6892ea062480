/*
 * Base view for themed controls that fill their parent, take focus and draw rasterized. Placed
 * directly in a FrameLayout it drops its border, and elsewhere it shows one; subclasses hear of
 * each change through OnShowBorderChanged. Every child that gains focus writes its InternalId to
 * the nearest ICounterSource ancestor, and TakeFocus reads that value back to return focus to the
 * same child. Left, Right and Tab move between tab stops, and Control+Left or Control+Right set
 * the checked state through an enclosing GroupedVirtualList. Drawing fills an optional background
 * colour and, while the border is shown, the theme background plus a one-pixel bottom line.
 */
using System.Linq;
using Cantabile;
using Topten.GuiKit;

public abstract class ThemedControl : ColumnLayoutView
{
    const int KeyTab = 9;
    const int KeyShift = 16;
    const int KeyControl = 17;
    const int KeyLeft = 37;
    const int KeyRight = 39;
    const ControlState HighlightedState = (ControlState)0x40000;

    protected bool showBorder = true;

    public ThemedControl(string themeClass)
    {
        ThemeClass = themeClass;
        Width = AutoSize.FillParent;
        Height = AutoSize.FillParent;
        TakesFocus = true;
        RenderMode = RenderMode.Rasterized;
    }

    protected override void OnSuperviewChanged()
    {
        // A null superview, as on removal, leaves showBorder unchanged.
        if (Superview != null)
        {
            if (Superview is Topten.GuiKit.FrameLayout)
            {
                // The callback fires only when the value actually flips.
                if (showBorder)
                {
                    showBorder = false;
                    OnShowBorderChanged();
                }
            }
            else
            {
                if (!showBorder)
                {
                    showBorder = true;
                    OnShowBorderChanged();
                }
            }
        }

        base.OnSuperviewChanged();
    }

    protected virtual void OnShowBorderChanged()
    {
    }

    public override bool TakeFocus(bool direction)
    {
        var pstv = SuperviewOfType<ICounterSource>();
        // The saved id is read before focus moves, because moving focus may rewrite the counter;
        // SetCount below puts the saved value back.
        var savedFocus = pstv.GetCount();

        // Find a view inside the guts to give focus
        var view = AllSubViews(false).LastOrDefault(v => v.TakesFocus && v.Visible && v.InternalId <= savedFocus && v.InternalId != 0 && savedFocus != 0);
        if (view == null)
        {
            view = AllSubViews(false).FirstOrDefault(v => v.TakesFocus && v.Visible);
        }
        if (view != null)
        {
            view.TakeFocus(direction);
        }
        pstv.SetCount(savedFocus);

        // The method reports success even when no subview took focus.
        return true;
    }

    protected override void OnPreviewKey(Key e)
    {
        if (e.EventKind == KeyEventKind.Press)
        {
            // Without Control, Left and Right move to the previous or next tab stop and Tab moves
            // both ways, while Shift+Left and Shift+Right break out to the base handler.
            if (!Keyboard.IsKeyPressed(KeyControl))
            {
                switch (e.KeyCode)
                {
                    case KeyLeft:
                        if (Keyboard.IsKeyPressed(KeyShift))
                        {
                            break;
                        }
                        FindNextTabStop(-1)?.TakeFocus(true);
                        return;

                    case KeyTab:
                        FindNextTabStop(Keyboard.IsKeyPressed(KeyShift) ? -1 : 1, true)?.TakeFocus(true);
                        return;

                    case KeyRight:
                        if (Keyboard.IsKeyPressed(KeyShift))
                        {
                            break;
                        }
                        FindNextTabStop(1)?.TakeFocus(true);
                        return;
                }
            }
            else
            {
                if (!Keyboard.IsKeyPressed(KeyShift))
                {
                    // With Control but no Shift, Right checks and Left unchecks this view in the
                    // enclosing GroupedVirtualList; with no such list, the key falls through to
                    // the base handler.
                    if (e.KeyCode == KeyLeft || e.KeyCode == KeyRight)
                    {
                        var item = SuperviewOfType<GroupedVirtualList>();
                        if (item != null)
                        {
                            item.SetCheckedForView(this, e.KeyCode == KeyRight);
                            return;
                        }
                    }
                }
            }
        }
        base.OnPreviewKey(e);
    }

    protected override void OnChildFocus(View v)
    {
        base.OnChildFocus(v);
        // Id 0 is the value TakeFocus treats as "nothing saved", so a focusable child must have a
        // nonzero id.
        if (v.InternalId == 0)
        {
            throw new System.InvalidOperationException(StringDecoder.GetString(1409900455));
        }

        var pstv = SuperviewOfType<ICounterSource>();
        if (pstv != null)
        {
            pstv.SetCount(v.InternalId);
        }
    }

    BasicColor backgroundColor;

    public BasicColor GetBackgroundColor()
    {
        return backgroundColor;
    }

    public void SetBackgroundColor(BasicColor value)
    {
        // An unchanged colour returns early to skip a redundant repaint.
        if (backgroundColor == value)
            return;
        backgroundColor = value;
        Invalidate();
    }

    bool highlighted;

    public bool GetHighlighted()
    {
        return highlighted;
    }

    public void SetHighlighted(bool value)
    {
        highlighted = value;
        // The highlight flag is set or cleared on this view and its whole subtree.
        SetControlStateRecursive(HighlightedState, highlighted ? HighlightedState : default(ControlState));
    }

    protected override void OnBroadcast(object kind)
    {
        // Only the int broadcast 1 triggers a repaint; other kinds are ignored and not passed to
        // the base class.
        if (kind is int && (int)kind == 1)
        {
            Invalidate();
        }
    }

    protected override void OnDraw(DrawingContext dc)
    {
        if (backgroundColor != BasicColor.Default)
        {
            // The enum value indexes ColorScheme.colors directly, and Default skips the fill.
            dc.FillRectangle(ContentBounds, ColorScheme.colors[(int)backgroundColor]);
        }

        if (showBorder)
        {
            // With the border hidden, the base drawing, and so the theme background, is skipped
            // too, leaving only the background colour.
            base.OnDraw(dc);

            if (themeData.BorderColor != null)
            {
                var bc = themeData.BorderColor.Resolve(ControlState);
                if (bc.A != 0)
                {
                    // The bottom line is one unit snapped to the display's DPI and is drawn only
                    // when the resolved colour is not fully transparent.
                    var bw = 1d.Snap(DpiContent);
                    dc.FillRectangle(new Rectangle(0, ContentBounds.Height - bw, ContentBounds.Width, bw), bc);
                }
            }
        }
    }

    class ThemeData
    {
        public IDrawable Background;
        public IColor BorderColor;
    }

    ThemeData themeData;

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        // OnDraw reads themeData, so the theme has to load before the first draw.
        themeData = GetThemeClass<ThemeData>();

        Background = themeData.Background;
    }

    public abstract override string OnGetClassName();
}
