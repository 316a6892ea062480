/*
 * Stacks a level meter, a gain slider and a non-interactive overlay into one control, with a
 * theme-supplied thumb drawn over the meter. The slider fills the content area and takes input and
 * focus. The meter sits inside DefaultInsets. The overlay paints the thumb on top and lets hits
 * pass through to the slider. Slider value changes are forwarded to OnValueChanged and repaint
 * only the overlay. OnLoadTheme must run before any control-state change, because
 * OnControlStateChanged reads _theme without a null check.
 */
using System;
using System.Text;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;

internal sealed class SliderView : View
{
    public Action<double> OnValueChanged;

    GainSlider _overlay;
    MeterView _beatsLight;
    SliderOverlay _overlayDraw;
    ThemeData _theme;

    public SliderView()
    {
        ThemeClass = StringDecoder.GetString(1410052203);
        _beatsLight = new MeterView();
        _overlay = new GainSlider()
        {
            RenderAlignment = Gravity.Fill,
        };
        _overlay.SetKind(ActivationMode2.Volume);
        _overlay.TakesFocus = true;
        _overlayDraw = new SliderOverlay(this);
        SubViews.Add(_beatsLight);
        SubViews.Add(_overlay);
        SubViews.Add(_overlayDraw);

        _overlay.ValueChanged += OnOverlayValueChanged;
    }

    public static EdgeInsets DefaultInsets = new EdgeInsets(5, 0, 2, 5);
    public Func<bool> GetPointerLock() => _overlay.PointerLock;
    public void SetPointerLock(Func<bool> value) => _overlay.PointerLock = value;
    public GainSlider GetSlider() => _overlay;
    public MeterView GetContentView() => _beatsLight;
    public int GetContentIndex() => _beatsLight.GetChannelLimit();
    public void SetContentIndex(int value) => _beatsLight.SetChannelLimit(value);
    public IAudioBuffer GetContentStyle() => _beatsLight.GetSource();
    public void SetContentStyle(IAudioBuffer value) => _beatsLight.SetSource(value);
    public double GetValue() => _overlay.Value;
    public void SetValue(double value) => _overlay.Value = value;

    #region Layout

    protected override void OnLayoutSubviews()
    {
        // The slider and overlay span the whole content area, so the thumb can be hit and drawn
        // anywhere. Only the meter is shrunk, by DefaultInsets converted to pixels for the current
        // DPI.
        _overlay.FramePixels = ContentBoundsPixels;
        _beatsLight.FramePixels = ContentBoundsPixels.ApplyInsets(DpiContent.ToPixels(DefaultInsets));
        _overlayDraw.FramePixels = ContentBoundsPixels;
        base.OnLayoutSubviews();
    }
    public override string GetTooltipPlaceholder(string toolTip) => _overlay.GetTooltipPlaceholder(toolTip);

    protected override void OnGeometryChanged(GeometryFlag flags)
    {
        // Any geometry change forces OnLayoutSubviews to run again, so the three subview frames
        // track the new bounds.
        InvalidateLayout();
        base.OnGeometryChanged(flags);
    }

    protected override SizeI OnMeasureContent(ScaleFactor scaleFactor, MeasureKind kind, int constraintW, int constraintH)
    {
        // The preferred size is the meter's own measured size plus the inset size. When
        // OnLayoutSubviews subtracts the same insets, the meter gets back exactly its natural
        // size.
        return _beatsLight.Measure(scaleFactor, kind, constraintW, constraintH) + DpiContent.ToPixels(DefaultInsets.Size);
    }

    protected override View FindViewToTakeFocus() => _overlay;
    #endregion

    #region Theme

    class ThemeData
    {
        public IDrawable Handle;
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        _theme = GetThemeClass<ThemeData>();
    }

    protected override void OnControlStateChanged(ControlState oldState)
    {
        // The control repaints only when the thumb drawable reports that it looks different in the
        // old and new control states.
        if (_theme.Handle.DoesNeedRedraw(oldState, ControlState))
            Invalidate();

        base.OnControlStateChanged(oldState);
    }

    #endregion

    #region Overlay View

    private sealed class SliderOverlay : View
    {
        SliderView _owner;

        public SliderOverlay(SliderView owner)
        {
            _owner = owner;
            // Drawn directly (not from a raster cache) because its drawing reads the owner's live
            // frame and slider position.
            RenderMode = RenderMode.Direct;
        }

        protected override void OnDraw(DrawingContext dc)
        {
            _owner.DrawOverlay(dc);
        }

        /// <summary>
        /// Returning null hides the overlay from hit testing, so pointer input reaches the slider
        /// underneath.
        /// </summary>
        public override View HitTest(PointerKind kind, VectorI point, bool secondary)
        {
            return null;
        }

    }

    void DrawOverlay(DrawingContext dc)
    {
        // Draw thumb
        if (_theme.Handle != null)
        {
            var handleSize = _theme.Handle.PointSize.Value;
            // The thumb is centred on a track that starts 2 px into the meter and is 3 px shorter
            // than it. For example, with meter Left 5, Width 103, Position 0.5 and a thumb 10
            // wide: 5 + 2 + 100 × 0.5 − 5 = 52. Vertically, the thumb rests on the bottom of the
            // content bounds.
            var handlePos = this._beatsLight.Frame.Left + 2 + (this._beatsLight.Frame.Width - 3) * _overlay.Position - handleSize.Width / 2;
            dc.DrawDrawable(_theme.Handle, new Rectangle(handlePos, ContentBounds.Height - handleSize.Height, handleSize.Width, handleSize.Height), ControlState);
        }
    }

    #endregion


    void OnOverlayValueChanged()
    {
        OnValueChanged?.Invoke(_overlay.Value);
        // The overlay is rendered directly, so it must be invalidated for the thumb to move to the
        // new position.
        _overlayDraw.Invalidate();
    }
}
