/*
 * Implements a themed knob control that stores one double, draws it as a tile picked from a tiled
 * drawable, and changes it from touch, wheel and keys. Every change goes through SetValue, which
 * clamps to the range given by MouseMapToInternal(0) and MouseMapToInternal(1), redraws, and may
 * raise ValueCommittedInternal. A primary touch or Return/Space opens a nested popup holding a
 * text editor. While the popup is open, a drag on the editor or the navigation keys change the
 * value, and UpdateKnobEntry keeps the editor text in step. The popup registers itself in
 * _knobEntryPopup and clears it on close, and touch handling checks that field, so only one popup
 * opens at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Topten.GuiKit;
using Topten.JsonKit;

class KnobControl : View, IPathChecker
{
    double _defaultValue = 0.0;
    string _label = null;
    /// <summary>
    /// Raised only from SetValue, when fPostEvent is true and the stored value actually changed.
    /// The public SetValue(double) and SetNormalized(double) pass false, so setting the value from
    /// code never raises it.
    /// </summary>
    public Action<double> ValueCommittedInternal;
    /// <summary>
    /// Used for the popup editor text, the tooltip placeholder and, by formatting 1, the fallback
    /// measurement text.
    /// </summary>
    public Func<double, string> TextFormFunc = x => x.ToString("0.00");
    public Func<string, double> TextParseFunc = x => double.Parse(x);
    /// <summary>
    /// MouseMapToInternal turns a 0..1 position into a stored value, and its results at 0 and 1
    /// bound SetValue. MapFromInternal goes the other way, for drawing, GetNormalized and the range
    /// check on typed text. With the identity defaults the stored value is itself 0..1.
    /// </summary>
    public Func<double, double> MouseMapToInternal = x => x;
    public Func<double, double> MapFromInternal = x => x;

    public KnobControl()
    {
        ThemeClass = "knob";
        Width = AutoSize.WrapContent;
        Height = AutoSize.WrapContent;
        TakesFocus = true;
        TabStop = true;
        // The fine step is used by plain arrow keys and by Shift with the wheel. The coarse step
        // is used by Ctrl with the arrows, PageUp/PageDown and the plain wheel.
        SetFineStep(0.01);
        SetStep(0.1);
    }

    class ThemeData
    {
        public IDrawable Knob = Color.Black;
    }


    public double GetNormalized() => MapFromInternal(_value);
    public void SetNormalized(double value) => SetNormalized(value, false);

    public double GetValue() => _value;
    /// <summary>
    /// Clamps but raises no commit event and leaves an open popup's text unchanged.
    /// </summary>
    public void SetValue(double value) => SetValue(value, false);

    public double GetDefaultValue() => _defaultValue;
    public void SetDefaultValue(double value) => _defaultValue = value;

    public string GetLabel() => _label;
    public void SetLabel(string value) => _label = value;

    /// <summary>
    /// Sizes the popup editor. When nothing is set, the formatted value 1 is used, which is "1.00"
    /// with the default formatter.
    /// </summary>
    public string GetMeasurementText() => _measurementText ?? TextFormFunc(1);
    public void SetMeasurementText(string value) => _measurementText = value;

    /// <summary>
    /// Static, so one setting applies to every knob.
    /// </summary>
    public static MouseWheelMode MouseWheelMode = MouseWheelMode.OnlyWithKey;

    public double GetSensitivity() => _sensitivity;
    public void SetSensitivity(double value) => _sensitivity = value;

    public double GetFineStep() => _fineStep;
    public void SetFineStep(double value) => _fineStep = value;

    public double GetStep() => _step;
    public void SetStep(double value) => _step = value;

    public override View HitTest(PointerKind pointerKind, VectorI framePoint, bool fElaborate)
    {
        // For the stylus, hit test a couple more pixels so knobs easier to hit
        if (pointerKind == Topten.GuiKit.PointerKind.Pen)
        {
            var r = FramePixels;
            // For a pen, the frame is grown by 10 units on every side before the test, so a near
            // miss still lands on this knob.
            if (r.Inflate(DpiFrame.ToPixels(10), DpiFrame.ToPixels(10)).Contains(framePoint))
                return this;
        }

        return base.HitTest(pointerKind, framePoint, fElaborate);
    }

    protected override SizeI OnMeasureContent(ScaleFactor scaleFactor, MeasureKind metricsKind, int clientWidthPixels, int clientHeightPixels)
    {
        // Falls back to 32x32 points when the theme or its drawable is not loaded yet.
        return scaleFactor.ToPixels(_themeData?.Knob?.PointSize ?? new Size(32, 32));
    }

    protected override void OnDraw(DrawingContext dc)
    {
        base.OnDraw(dc);

        // Work out number of tiles
        SizeI sizeInTiles = _themeData.Knob.TryGetSizeInTiles() ?? new SizeI(1, 1);
        int totalTiles = sizeInTiles.Width * sizeInTiles.Height;
        // The normalized value picks a tile in row-major order. For example, with 4x4 tiles (16 in
        // all) and a value of 0.5, (int)(15*0.5)=7, which gives TileX 7%4=3 and TileY 7/4=1.
        int callTile = ((int)((totalTiles - 1) * GetNormalized()));
        var options = new DrawableOptions()
        {
            ControlState = ControlState,
            TileX = (callTile % sizeInTiles.Width),
            TileY = (callTile / sizeInTiles.Width) % sizeInTiles.Height,
        };

        dc.DrawDrawable(_themeData.Knob, ContentBounds, options);
    }

    protected override void OnControlStateChanged(ControlState oldState)
    {
        // Redraws only when the drawable reports that the state change alters its look.
        if (_themeData!=null && _themeData.Knob.DoesNeedRedraw(oldState, ControlState))
            Invalidate();
    }

    /// <summary>
    /// Optional callback checked on touch-down. When it returns true, it claims the click and the
    /// knob does nothing further.
    /// </summary>
    Func<bool> _backClickAction;

    public Func<bool> GetTouchGuard()
    {
        return _backClickAction;
    }

    public void SetTouchGuard(Func<bool> value)
    {
        _backClickAction = value;
    }

    protected override void OnTouch(Touch touch)
    {
        base.OnTouch(touch);

        // Only a primary touch going down acts, and only while no popup is open.
        if (touch.IsPrimary && touch.State == TouchState.Down && _knobEntryPopup == null)
        {
            // Take focus
            TakeFocus(true);

            // Check if back click function requests priority for click
            if (GetTouchGuard()!=null && GetTouchGuard()())
            {
                // Cancelling the touch stops it from becoming a drag while the guard handles the
                // click.
                touch.Update(TouchState.Cancelled);
                return;
            }

            // Ctrl + Click to reset
            if (Keyboard.IsKeyPressed(KeyCode.Control))
            {
                // Ctrl+click restores the default and raises the commit event.
                SetValue(GetDefaultValue(), true);
                return;
            }

            // The popup constructor hands this touch to its text editor. The touch is then
            // cancelled here so the knob itself does not go on tracking it.
            HandleDrag(touch);
            touch.Update(TouchState.Cancelled);
        }
    }

    bool IPathChecker.IsValidPath(string text)
    {
        // Typed text is accepted only if it parses and maps into 0..1. A parse failure is rethrown
        // as InvalidOperationException. On success the value is set at once with a commit event.
        double value;
        try
        {
            value = TextParseFunc(text);
        }
        catch
        {
            throw new InvalidOperationException(StringDecoder.GetString(1410000660));
        }

        double normalized = MapFromInternal(value);
        if (normalized < 0 || normalized > 1)
            throw new InvalidOperationException(StringDecoder.GetString(1410000680));

        SetValue(value, true);
        return true;
    }

    protected override void OnWheel(Vector position, Vector delta)
    {
        // In Disabled mode, and in OnlyWithKey mode without Ctrl, the event goes to the base view.
        // Any other mode falls through and adjusts the value.
        switch (MouseWheelMode)
        {
            case MouseWheelMode.Disabled:
                base.OnWheel(position, delta);
                return;

            case MouseWheelMode.OnlyWithKey:
                if (!Keyboard.IsKeyPressed(KeyCode.Control))
                {
                    base.OnWheel(position, delta);
                    return;
                }
                break;
        }

        // Vertical scroll is used unless there is horizontal movement. Each unit moves a quarter
        // step: with delta 1 and step 0.1 the change is 0.025, or 0.0025 with Shift and the 0.01
        // fine step.
        if (delta.X == 0)
        {
            AdjustValue((Keyboard.IsKeyPressed(KeyCode.Shift) ? delta.Y * GetFineStep() : delta.Y * GetStep()) / 4);
            return;
        }

        AdjustValue((Keyboard.IsKeyPressed(KeyCode.Shift) ? delta.X * GetFineStep() : delta.X * GetStep()) / 4);
    }

    protected override void OnKey(Key key)
    {
        if (key.IsPress)
        {
            switch (key.KeyCode)
            {
                // Opens the popup with no touch, so no touch is handed on and the popup anchors
                // above and to the left of the knob.
                case KeyCode.Return:
                case KeyCode.Space:
                    HandleDrag(null);
                    return;
            }

            if (HandleNavigationKey(key))
                return;
        }

        base.OnKey(key);
    }

    public override string GetTooltipPlaceholder(string key)
    {
        if (key == StringDecoder.GetString(1410058483))
            return TextFormFunc(GetValue());

        return base.GetTooltipPlaceholder(key);
    }

    protected override void OnLoadTheme()
    {
        // OnDraw reads _themeData.Knob, so it relies on this having run.
        _themeData = GetThemeClass<ThemeData>();
        base.OnLoadTheme();
    }

    /// <summary>
    /// Shared with the popup editor, so arrows, paging, Home and End work both on the focused knob
    /// and while typing. Home goes to the minimum, or to the default with Ctrl. End goes to the
    /// maximum.
    /// </summary>
    bool HandleNavigationKey(Key key)
    {
        switch (key.KeyCode)
        {
            case KeyCode.Up:
            case KeyCode.Right:
                AdjustValue(Keyboard.IsKeyPressed(KeyCode.Control) ? GetStep() : GetFineStep());
                return true;

            case KeyCode.Left:
            case KeyCode.Down:
                AdjustValue(Keyboard.IsKeyPressed(KeyCode.Control) ? -GetStep() : -GetFineStep());
                return true;

            case KeyCode.PageUp:
                AdjustValue(GetStep());
                return true;

            case KeyCode.PageDown:
                AdjustValue(-GetStep());
                return true;

            case KeyCode.Home:
                if (Keyboard.IsKeyPressed(KeyCode.Control))
                    SetValue(GetDefaultValue(), true);
                else
                    SetNormalized(0, true);
                return true;

            case KeyCode.End:
                SetNormalized(1, true);
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Popup with a label and a text editor, anchored next to the knob. It lets the user type a
    /// value or drag on the editor.
    /// </summary>
    class KnobPopup : PopupWindow
    {
        KnobControl _knob;
        TextView _textEntry;

        public KnobPopup(KnobControl knob, Touch fromTouch) : base(false)
        {
            _knob = knob;
            // Registered before it opens so the knob can refresh its text and refuse a second
            // popup.
            _knob._knobEntryPopup = this;

            Content = new PopupBackgroundView()
            {
                ContentScale = knob.DpiContent / knob.HostDpiScale,

                ContentView = new LinearLayout(Orientation.Horizontal)
                {
                    Padding = new EdgeInsets(3, 3, 3, 3),
                    Spacing = string.IsNullOrEmpty(_knob.GetLabel()) ? 0 : 5,
                    Width = AutoSize.WrapContent,
                    Height = AutoSize.WrapContent,

                    InitSubViews = new View[]
                    {
                        new TextView(_knob.GetLabel())
                        {
                             Gravity = Gravity.Center
                        },

                        _textEntry = new PopupEditor("textEntry", this)
                        {
                            MeasurementText = _knob.GetMeasurementText(),
                            TakesFocus = true,
                        },
                    }
                },
            };

            // Attach to a point off the edge of the knob and track
            Transparent = true;

            // With a pen the popup's top-left sits at the knob's bottom-right. Otherwise its
            // bottom-right sits at the knob's top-left, which keeps the knob visible.
            if (fromTouch != null && fromTouch.Kind == TouchKind.Pen)
            {
                AnchorToView(knob, Gravity.Bottom | Gravity.Right);
                AnchorPoint = Gravity.Top | Gravity.Left;
            }
            else
            {
                AnchorToView(knob, Gravity.Top | Gravity.Left);
                AnchorPoint = Gravity.Bottom | Gravity.Right;
            }

            // Starts tracking the popup. The touch, if any, is then handed to the editor so the
            // press that opened the popup continues there.
            Track();

            // Transfer to the text box
            fromTouch?.Transfer(_textEntry);
        }

        protected override void OnWillOpen()
        {
            base.OnWillOpen();
            // The text is filled before the editor takes focus, so it opens showing the current
            // value.
            RefreshText();
            _textEntry.TakeFocus(true);
        }

        protected override void OnDidClose()
        {
            // Cleared so the knob accepts a new touch-down and stops refreshing a closed popup.
            _knob._knobEntryPopup = null;
            base.OnDidClose();
        }

        public void RefreshText()
        {
            _textEntry.Text = _knob.TextFormFunc(_knob.GetValue());
        }

        internal class PopupEditor : TextView
        {
            public PopupEditor(string name, KnobPopup popup) : base(name)
            {
                _popup = popup;
            }

            Gesture _gesture;
            KnobPopup _popup;

            protected override void OnKey(Key key)
            {
                if (key.EventKind == KeyEventKind.Press)
                {
                    switch (key.KeyCode)
                    {
                        case KeyCode.Return:
                        // Both keys only close the popup. Escape does not restore the earlier
                        // value.
                        case KeyCode.Escape:
                            _popup._knob.CloseKnobEntry();
                            return;
                    }

                    if (_popup._knob.HandleNavigationKey(key))
                        return;
                }

                base.OnKey(key);
            }

            protected override void OnTouch(Touch touch)
            {
                // The drag gesture is created on the first Up touch, then every later touch is fed
                // to it. The first drag therefore starts only after the opening press is released.
                if (_gesture == null && touch.State == TouchState.Up)
                {
                    _gesture = _popup._knob.CreateEntryGesture();
                }

                _gesture?.Update(touch);
                base.OnTouch(touch);
            }
        }
    }


    /// <summary>
    /// Drag state lives in captured locals, so each gesture has its own start point, start value
    /// and Shift state.
    /// </summary>
    Gesture CreateEntryGesture()
    {
        bool prevShiftState = false;
        double startValue = 0;
        Vector startDrag = Vector.Zero;

        return new GestureDrag(this)
        {
            TakeCapture = true,

            StartDrag = (touch) =>
            {
                prevShiftState = Keyboard.IsKeyPressed(KeyCode.Shift);
                startValue = GetNormalized();
                startDrag = touch.ViewPoint(this);
            },

            ContinueDrag = (touch) =>
            {
                var shiftState = Keyboard.IsKeyPressed(KeyCode.Shift);
                // When Shift changes mid-drag, the start point and start value are reset to the
                // current ones. The switch of scale therefore changes only the speed and the value
                // does not jump.
                if (shiftState!=prevShiftState)
                {
                    startDrag = touch.ViewPoint(this);
                    startValue = GetNormalized();
                    prevShiftState = shiftState;
                }

                var delta = startDrag.Y - touch.ViewPoint(this).Y;
                double mul = touch.PointerKind == PointerKind.Pen ? 2.5 : 1;
                // Upward movement raises the value. With sensitivity 1, a 50-pixel mouse drag
                // moves 50/100 = 0.5. With a pen it moves 50/250 = 0.2, and with Shift 50/1000 =
                // 0.05.
                SetNormalized(startValue + delta / (_sensitivity * mul * 100 * (shiftState ? 10 : 1)), true);
            },

            Finished = (touch) =>
            {
                // When the drag ends, every tracked popup is closed, which also closes this knob's
                // popup.
                CloseKnobEntry();
            },
        };
    }


    void HandleDrag(Touch fromTouch)
    {
        _knobEntryPopup = new KnobPopup(this, fromTouch);
    }

    /// <summary>
    /// The input is clamped to 0..1. When the position equals the current one, nothing happens, so
    /// no duplicate commit event is raised.
    /// </summary>
    void SetNormalized(double v, bool fPostEvent)
    {
        if (v < 0)
            v = 0;
        if (v > 1)
            v = 1;

        if (GetNormalized() == v)
            return;

        SetValue(MouseMapToInternal(v), fPostEvent);
        UpdateKnobEntry();
    }


    void SetValue(double value, bool fPostEvent)
    {
        // Clamped to the mapped ends. With the identity maps, 1.3 becomes 1 and -0.2 becomes 0.
        if (value < MouseMapToInternal(0))
            value = MouseMapToInternal(0);
        if (value > MouseMapToInternal(1))
            value = MouseMapToInternal(1);

        // An unchanged value neither redraws nor raises the commit event.
        if (_value == value)
            return;

        _value = value;
        Invalidate();

        if (fPostEvent && ValueCommittedInternal!=null)
            ValueCommittedInternal(value);
    }

    void CloseKnobEntry()
    {
        // Static call, so it ends tracking for all popup windows, not only this knob's.
        PopupWindow.EndTrackAll();
    }

    void UpdateKnobEntry()
    {
        _knobEntryPopup?.RefreshText();
    }

    void AdjustValue(double direction)
    {
        // Adds the delta to the stored value, commits, and updates the popup text. Past either end
        // the value stops at the limit.
        double newValue = GetValue() + direction;
        SetValue(newValue, true);
        UpdateKnobEntry();
    }


    double _value;
    ThemeData _themeData;
    string _measurementText;
    double _step;
    double _fineStep;
    /// <summary>
    /// Divisor in the drag formula: larger values make dragging slower.
    /// </summary>
    double _sensitivity = 1;
    KnobPopup _knobEntryPopup;
}
