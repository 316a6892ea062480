/*
 * A button that can show a second, smaller popup button at its right edge. SetPopupButtonEnabled
 * creates or removes that popup button, and OnLayoutSubviews pins it to the right of the content
 * bounds. It becomes visible while the button has focus, or once the mouse has rested on the
 * button for 0.15 seconds, and while visible the button reserves matching right padding. Pressing
 * it runs SubmitPopup, which calls PopupAction. Click suppression makes single clicks do nothing
 * and lets a primary double tap fire Click instead. The context menu and accelerator checks are
 * delegated to the ContextMenu and ShouldHandleAccelerator callbacks.
 */
using System;
using Topten.RichTextKit;
using Topten.GuiKit;
using static Topten.GuiKit.Platform;

public class DropDownButton : Topten.GuiKit.Button, IPathChecker
{
    /// <summary>
    /// When true, OnClick ignores clicks, and OnTouch fires Click only on a primary double tap.
    /// </summary>
    private bool _blockClick;

    /// <summary>
    /// SubmitPopup runs this when the popup button tracks its popup, and does nothing while it is
    /// null.
    /// </summary>
    public Action PopupAction;
    /// <summary>
    /// OnContextMenu uses this; a null delegate or a null menu falls back to the base context menu.
    /// </summary>
    public Func<Menu> ContextMenu;
    /// <summary>
    /// Backs IPathChecker.IsValidPath; while it is null, no key is accepted.
    /// </summary>
    public Func<string, bool> ShouldHandleAccelerator;

    public DropDownButton(string content) : base(content)
    {
        ThemeClass = "GridControl.ActionButton";
        Height = 24;
        Gravity = Gravity.Left|Gravity.Middle;
        MaxLines = 1;
        MinWidth = 0;
        HasMnemonics = false;
    }
       
    public bool IsClickSuppressed()
    {
        return _blockClick;
    }

    public void SetClickSuppressed(bool value)
    {
        _blockClick = value;
    }

    public override void OnClick()
    {
        if (IsClickSuppressed())
            return;

        Click?.Invoke();
    }

    /// <summary>
    /// A KeyClick handler takes precedence, and Click runs only when there is none; click
    /// suppression is not checked on this path.
    /// </summary>
    public override void OnKeyClick()
    {
        if (KeyClick != null)
        {
            KeyClick();
            return;
        }
        Click?.Invoke();
    }

    protected override void OnTouch(Touch touch)
    {
        if (touch.State == TouchState.Down)
        {
            if (TakesFocus && TakesFocusOnClick)
            {
                TakeFocus(true);
            }

            // While suppressed, a primary double tap marks the touch cancelled, fires Click
            // directly and returns, so base.OnTouch never sees this touch.
            if (IsClickSuppressed() && touch.IsPrimary && touch.TapCount == 2)
            {
                touch.Update(TouchState.Cancelled);
                Click?.Invoke();
                return;
            }
        }

        base.OnTouch(touch);
    }

    private Button _popupButton;

    public bool HasPopupButton() => _popupButton != null;

    /// <summary>
    /// Does nothing when the popup button already matches the requested state. A new popup button
    /// starts hidden, and UpdatePopupButton decides when to show it.
    /// </summary>
    public void SetPopupButtonEnabled(bool enable)
    {
        if (HasPopupButton() == enable)
            return;

        if (enable)
        {
            _popupButton = new Button("\ue10e")
            {
                ThemeClass = "GridControl.MenuButton1",
                Width = 20,
                Height = 22,
                TakesFocus = false,
                Visible = false,
                PointerLock = QueryPointerLock,
                TrackPopup = () => SubmitPopup()
            };
            SubViews.Add(_popupButton);
            LayoutSubviews();
        }
        else
        {
            _popupButton.RemoveFromSuperview();
            _popupButton = null;
        }
    }

    /// <summary>
    /// The popup button borrows this button's PointerLock delegate and gets false when none is set.
    /// </summary>
    private bool QueryPointerLock()
    {
        if (base.PointerLock == null)
            return false;
        return base.PointerLock();
    }

    private bool IsPopupVisible()
    {
        return _popupButton != null && _popupButton.Visible;
    }

    private void SetPopupButtonVisible(bool visible)
    {
        // Button visible?
        if (_popupButton == null)
            return;

        // Right padding equals the popup width only while it is shown, so a width of 20 gives
        // padding of 20; layout is invalidated only when visibility actually changes.
        if (_popupButton.Visible != visible)
        {
            _popupButton.Visible = visible;
            Padding = new EdgeInsets(0, 0, _popupButton.Visible ? _popupButton.Width : 0, 0);
            InvalidateLayout();
        }

    }

    /// <summary>
    /// The popup shows when the mouse is present and the idle timer has finished (the timer is
    /// null), or whenever focus is present.
    /// </summary>
    private void UpdatePopupButton()
    {
        if (_popupButton == null)
        {
            Padding = EdgeInsets.Zero;
            return;
        }

        // Notify popup button
        _popupButton.SetControlStateRecursive(ControlState.ContainerFocused, ActiveFocusPresence == Presence.Absent ? ControlState.None : ControlState.ContainerFocused);

        // Update visibility
        SetPopupButtonVisible(
            (MousePresence != Presence.Absent && _popupButtonIdleTimer == null) ||
            ActiveFocusPresence != Presence.Absent
            );
    }

    public override View HitTest(PointerKind effectivePointerKind, VectorI relativeToMe, bool wantKeyboardCaptureTest)
    {
        // A button that is not visible is never hit, so its subviews are not tested either.
        if (Visibility != Visibility.Visible)
            return null;

        // Check if any sub views hit
        View hit = base.HitTest(effectivePointerKind, relativeToMe, wantKeyboardCaptureTest);
        if (hit != null)
            return hit;

        // If the point refers to an x coordinate within our frame return rt-click menu
        if (relativeToMe.X >= FramePixels.Left && relativeToMe.X < FramePixels.Right)
            return this;

        // No hit
        return null;
    }
    

    protected override void OnFocusPresenceChanged()
    {
        base.OnFocusPresenceChanged();
        UpdatePopupButton();
    }

    /// <summary>
    /// Converts the popup width to pixels and places the popup flush with the right of the content
    /// bounds at full content height; if ToPixels turns 20 into 30, the frame starts at r.Right -
    /// 30.
    /// </summary>
    protected override void OnLayoutSubviews()
    {
     
        if (_popupButton!=null)
        {
            var r = ContentBoundsPixels;
            var dpiView = DpiContent;

            int width = dpiView.ToPixels(_popupButton.Width);
            _popupButton.FramePixels = new RectangleI(r.Right - width, 0, width, r.Height);
        }
    
        base.LayoutSubviews();
       
    }

    protected override void OnGeometryChanged(GeometryFlag flags)
    {
        base.OnGeometryChanged(flags);
        // Any geometry change requests a new layout, so the popup frame follows the button's size.
        InvalidateLayout();
    }

    /// <summary>
    /// Non-null only while the 0.15 second hover delay is running, which is what keeps the popup
    /// hidden during that delay.
    /// </summary>
    Timer _popupButtonIdleTimer;
    protected override void OnMousePresenceChanged()
    {
        if (MousePresence != Presence.Absent)
        {
            // Entering again while the timer runs does not restart it.
            if (_popupButtonIdleTimer==null)
            {
                _popupButtonIdleTimer = new Timer(0.15, OnIdlePopupTimer);
                _popupButtonIdleTimer.Start();
            }
        }
        else
        {
            if (_popupButtonIdleTimer != null)
            {
                _popupButtonIdleTimer.Dispose();
                _popupButtonIdleTimer = null;
            }

            // Leaving cancels any pending timer and refreshes the popup, which hides it unless
            // focus is present.
            UpdatePopupButton();
        }

        base.OnMousePresenceChanged();
    }

    protected override void OnKey(Key key)
    {
        // While a popup button exists, every key is forwarded to it and the base class sees none.
        if (_popupButton != null)
        {
            _popupButton.SendKey(key);
            return;
        }

        base.OnKey(key);
    }

    protected override void OnContextMenu(PointerKind effectivePointerKind, View popupViewPrototype, Vector? popupPosition)
    {
        // A selected button skips the custom menu; the menu opens at the given position or,
        // without one, at the centre of the content.
        if (ContextMenu != null && !StateSelected)
        {
            var menu = ContextMenu();
            if (menu != null)
            {
                TrackPopupMenu(menu, popupPosition ?? ContentBounds.Center, effectivePointerKind);
                return;
            }
        }

        base.OnContextMenu(effectivePointerKind, popupViewPrototype, popupPosition);
    }

    bool IPathChecker.IsValidPath(string key)
    {
        return ShouldHandleAccelerator != null && ShouldHandleAccelerator(key);
    }

    protected override void OnDraw(DrawingContext dc)
    {
        // Text
        base.OnDraw(dc);
    }
    
    /// <summary>
    /// Focus is taken first, and the pressed state lasts only while PopupAction runs.
    /// </summary>
    private void SubmitPopup()
    {
        if (PopupAction != null)
        {
            TakeFocus(true);
            StatePressed =true;
            PopupAction();
            StatePressed = false;
        }
    }

    
    private void OnIdlePopupTimer(Timer timer)
    {
        // Clearing the field before UpdatePopupButton lets the popup appear if the mouse is still
        // present.
        _popupButtonIdleTimer.Dispose();
        _popupButtonIdleTimer = null;
        UpdatePopupButton();
    }

}
