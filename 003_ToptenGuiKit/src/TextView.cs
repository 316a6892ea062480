using System;
using Topten.RichTextKit;

namespace Topten.GuiKit
{
    /// <summary>
    /// A logical text adorner
    /// </summary>
    public class TextView : View
    {
        /// <summary>
        /// Constructs a text box
        /// </summary>
        public TextView()
        {
            RenderMode = RenderMode.Rasterized;
            ThemeClass = "TextView";
        }

        /// <summary>
        /// Constructs a text box
        /// </summary>
        /// <param name="text">The text to be displayed</param>
        public TextView(string text) : this()
        {
            _plainText = text;
        }

        /// <summary>
        /// Constructs a text box
        /// </summary>
        /// <param name="text">The text to be displayed</param>
        public TextView(RichString text) : this()
        {
            _richText = text;
        }

        string _plainText;
        string _plainMeasurementText;
        RichString _richText;
        RichString _richMeasurementText;
        EdgeInsets _padding;
        Gravity _gravityUser;
        IColor _textColor2;
        int _minLines = 1;
        int _preferredLines = 0;
        int _maxLines = 0;
        double _maxMeasureWidth = double.MaxValue;
        bool _hasMnemonics;
        IFont _font;

        /// <summary>
        /// Gets or sets the text to be displayed.
        /// </summary>
        /// <remarks>
        /// If set to <see langword="null"/>, the <see cref="RichText"/> property will be used, instead.
        /// </remarks>
        /// <seealso cref="InvalidateLayoutOnTextChange"/>
        public string Text
        {
            get => _plainText;
            set
            {
                // Setting equal text is ignored, so no redraw or change notification fires.
                if (_plainText==value)
                    return;
                // Plain text clears rich text; only one of the two is ever set by these setters.
                _plainText = value;
                _richText = null;
                Invalidate();
                OnTextChanged();
            }
        }

        /// <summary>
        /// Gets or sets a string that will be used when measuring the size of the text view.
        /// </summary>
        /// <remarks>
        /// This isn't normally used - but can be useful for creating a fixed sized display that
        /// changes content (eg: to avoid banner jitter).
        /// </remarks>
        public string MeasurementText
        {
            get => _plainMeasurementText;
            set
            {
                if (_plainMeasurementText == value)
                    return;
                _plainMeasurementText = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets a rich text caption
        /// </summary>
        /// <remarks>
        /// If set to <see langword="null"/>, the <see cref="Text"/> property will be used instead.
        /// </remarks>
        /// <seealso cref="InvalidateLayoutOnTextChange"/>
        public RichString RichText
        {
            get => _richText;
            set
            {
                if (_richText == value)
                    return;
                _plainText = null;
                _richText = value;
                Invalidate();
                OnTextChanged();
            }
        }

        /// <summary>
        /// Gets or sets a rich string that will be used when measuring the size of the text view.
        /// </summary>
        /// <remarks>
        /// This isn't normally used - but can be useful for creating a fixed sized display that
        /// changes content (eg: to avoid banner jitter).
        /// </remarks>
        public RichString RichMeasurementText
        {
            get => _richMeasurementText;
            set
            {
                _plainMeasurementText = null;
                _richMeasurementText = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets whether the layout should be invalidated when the text changes.
        /// </summary>
        public bool InvalidateLayoutOnTextChange { get; set; }

        /// <summary>
        /// Called automatically after the text is changed.
        /// </summary>
        protected virtual void OnTextChanged()
        {
            if (InvalidateLayoutOnTextChange)
            {
                // Measurement is redone only when size follows content: wrapped width, or wrapped
                // height with a line limit.
                if (Width == DimMath.WrapContent || (Height == DimMath.WrapContent && MaxLines != 0))
                    InvalidateMeasure();
                InvalidateLayout();
            }
            if (HasAutomationPeer)
            {
                AutomationPeer.FireTextChanged();
                // The access key is refired because it is derived from the text.
                if (HasMnemonics)
                    AutomationPeer.FireAccessKeyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the padding around the text
        /// </summary>
        /// <value>
        /// The padding around the text
        /// </value>
        public EdgeInsets Padding
        {
            get => _padding;
            set
            {
                _padding = value;
                InvalidateMeasure();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets the padding around the text. Respecting both the user supplied padding, and the
        /// theme supplied padding.
        /// </summary>
        public EdgeInsets ResolvedPadding => _padding + (_themeData?.Padding ?? EdgeInsets.Zero);

        /// <summary>
        /// Gets or sets the alignment of the text within the button
        /// </summary>
        public Gravity Gravity
        {
            get => _gravityUser;
            set
            {
                _gravityUser = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the colour to use to draw text
        /// </summary>
        public IColor TextColor
        {
            get => _textColor2;
            set
            {
                if (_textColor2 != value)
                {
                    _textColor2 = value;
                    Invalidate();
                }
            }
        }

        ThemeData _themeData;

        /// <summary>
        /// Gets the resolved text color
        /// </summary>
        public IColor ResolvedTextColor => _textColor2 ?? _themeData?.TextColor ?? Color.Black;

        /// <summary>
        /// Gets the resolved gravity
        /// </summary>
        public Gravity ResolvedGravity => _gravityUser == 0 ? (_themeData?.Gravity ?? Gravity.Left | Gravity.CenterY) : _gravityUser;

        private class ThemeData
        {
            public IFont Font = SystemMetrics.DefaultFont;
            public IColor TextColor;
            public IDrawable Background;
            public EdgeInsets Padding;
            public Gravity Gravity = Gravity.Left | Gravity.CenterY;
        }

        /// <summary>
        /// Gets the max number of lines of text displayed in layout and measurement
        /// </summary>
        public int MaxLines
        {
            get => _maxLines;
            set
            {
                _maxLines = value;
                InvalidateMeasure();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the minimum number of lines this view should be made to accommodate
        /// </summary>
        public int MinLines
        {
            get => _minLines;
            set
            {
                _minLines = value;
                InvalidateMeasure();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the preferred number of lines this view should be made to accommodate
        /// </summary>
        public int PreferredLines
        {
            get => _preferredLines;
            set
            {
                _preferredLines = value;
                InvalidateMeasure();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the maximum width allowed when measuring multi-line text.
        /// </summary>
        public double MaxMeasureWidth
        {
            get => _maxMeasureWidth;
            set
            {
                _maxMeasureWidth = value;
                InvalidateMeasure();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the text box has mnemonics (an '&amp;' character) in the text
        /// </summary>
        public bool HasMnemonics
        {
            get => _hasMnemonics;
            set
            {
                _hasMnemonics = value;
                InvalidateMeasure();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets an override font
        /// </summary>
        public IFont Font
        {
            get => _font;
            set
            {
                _font = value;
                InvalidateMeasure();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets the resolved font
        /// </summary>
        public IFont ResolvedFont => _font ?? (_themeData?.Font) ?? SystemMetrics.DefaultFont;

        /// <summary>
        /// Gets the font defined by the currently loaded theme
        /// </summary>
        public IFont ThemeFont => _themeData?.Font;

        /// <summary>
        /// Resolves the ResolvedTextColor to a value based on the ControlState
        /// </summary>
        /// <returns>The resolved color</returns>
        protected virtual Color ResolveTextColor()
        {
            return ResolvedTextColor.Resolve(ControlState);
        }

        /// <inheritdoc/>
        protected override void OnControlStateChanged(ControlState oldState)
        {
            base.OnControlStateChanged(oldState);

            // Without a loaded theme no redraw decisions are made here.
            if (_themeData == null)
                return;

            // The first check that needs a redraw invalidates and returns, since one invalidate
            // covers the rest.
            if (_themeData.Background != null && _themeData.Background.DoesNeedRedraw(oldState, ControlState))
            {
                Invalidate();
                return;
            }

            if (ResolvedTextColor.DoesNeedRedraw(oldState, ControlState))
            {
                Invalidate();
                return;
            }

            // Font
            if (ResolvedFont.DoesNeedRedraw(oldState, ControlState))
            {
                Invalidate();
                return;
            }
        }

        /// <summary>
        /// Gets or sets the padding used to draw the text (along wiht the ResolvedPadding)
        /// </summary>
		public EdgeInsets? DrawPadding { get; set; }

        /// <summary>
        /// Draws the caption
        /// </summary>
        /// <param name="ctx">The drawing canvas</param>
        protected virtual void OnDrawCaption(DrawingContext ctx)
        {
            if (_plainText != null)
            {
                // DrawPadding, when set, replaces ResolvedPadding rather than adding to it.
                ctx.DrawText(_plainText, VisibleBounds.ApplyInsets(DrawPadding ?? ResolvedPadding), ResolvedFont.Resolve(ControlState), ResolveTextColor(), ResolvedGravity, _maxLines,
                                    ResolveMnemonicTextStyle());
            }
            else if (_richText != null)
            {
                ctx.DrawText(_richText, VisibleBounds.ApplyInsets(DrawPadding ?? ResolvedPadding), ResolvedFont.Resolve(ControlState), ResolveTextColor(), ResolvedGravity, _maxLines);
            }
        }

		/// <inheritdoc/>
		protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            // If no parent width, nothing to do
            if (parentWidth == 0)
                return SizeI.Empty;

            // Adjust size by padding
            var pad = dpi.ToPixels(ResolvedPadding);
            parentWidth = DimMath.Sub(parentWidth, pad.Width);
            parentHeight = DimMath.Sub(parentHeight, pad.Height);

            // If max lines, then always use unlimited width
            if (MaxLines==1)
                parentWidth = int.MaxValue;

            // Measure text
            var result = MeasureText(dpi, parentWidth, parentHeight);

            // Adjust sizes...
            if (Height == AutoSize.FillParent)
            {
                switch (measureKind)
                {
                    case MeasureKind.Minimum:
                        // Adjust to allow min lines
                        result.Height = MeasureLines(dpi, _minLines);
                        break;

                    case MeasureKind.Preferred:
                        // If there's a preferred block count, use it instead
                        if (_preferredLines != 0)
                            result.Height = MeasureLines(dpi, _preferredLines);
                        // Else if there's a max lines, use that instead
                        else if (_maxLines != 0)
                            result.Height = MeasureLines(dpi, _maxLines);
                        // Use min lines
                        else
                            result.Height = MeasureLines(dpi, _minLines);
                        break;

                    case MeasureKind.Maximum:
                        // Adjust to limit max blocks/lines
                        if (_maxLines != 0)
                            result.Height = MeasureLines(dpi, _maxLines);
                        else
                            result.Height = int.MaxValue;
                        break;
                }

            }

            return result;
        }

        protected override AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationTextView(this);
        }

        /// <summary>
        /// Automation peer implementation for text view
        /// </summary>
        public class AutomationTextView : AutomationPeerView<TextView>
        {
            /// <summary>
            /// Constructs a new TextView automwtion peer
            /// </summary>
            /// <param name="owner"></param>
            public AutomationTextView(TextView owner) : base(owner)
            {
            }

            protected override AutomationControlType GetControlType()
            {
                return AutomationControlType.Text;
            }

            protected override string GetName()
            {
                if (Owner != null)
                    return Owner.HasMnemonics ? Mnemonic.CleanText(Owner.Text) : Owner.Text;
                return null;
            }

            protected override bool GetIsContent()
            {
                return true;
            }

            protected override bool GetIsControl()
            {
                return true;
            }

            protected override string GetAccessKey()
            {
                // The access key is only reported when a mnemonic character is found in the text.
                if (Owner is TextView textView && textView.HasMnemonics)
                {
                    var mnemonic = Mnemonic.FromText(textView.Text);
                    if (mnemonic != '\0')
                        return string.Format(Translation.Translation.T("Alt+{0}"), mnemonic);
                }
                return base.GetAccessKey();
            }
        }

        /// <inheritdoc/>
        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);

            if (_themeData?.Background != null)
            {
                ctx.DrawDrawable(_themeData.Background, VisibleBounds, ControlState);
            }

            OnDrawCaption(ctx);
        }

        SizeI MeasureText(ScaleFactor dpi, int parentWidth, int parentHeight)
        {
            SizeI result;

            // Measurement text wins over the displayed text, rich before plain, so the size can
            // stay fixed while content changes.
            if (_richMeasurementText!=null)
            {
                result = dpi.ToPixelsCeiling(MeasureRich(_richMeasurementText, dpi.ToPoints(parentWidth), dpi.ToPoints(parentHeight)));
            }
            else if (_plainMeasurementText!=null)
            {
                result = dpi.ToPixelsCeiling(MeasurePlain(_plainMeasurementText, dpi.ToPoints(parentWidth), dpi.ToPoints(parentHeight)));
            }
            else if (_richText!=null)
            {
                result = dpi.ToPixelsCeiling(MeasureRich(_richText, dpi.ToPoints(parentWidth), dpi.ToPoints(parentHeight)));
            }
            else  
            {
                result = dpi.ToPixelsCeiling(MeasurePlain(_plainText, dpi.ToPoints(parentWidth), dpi.ToPoints(parentHeight)));
            }

            // Add 1 to width to avoid carefully calculated width becoming one
            // pixel too short when scaled to pixels.
            result.Width++; 

            return result;
        }

        /// <summary>
        /// A known parent width wins, then MaxMeasureWidth, then MaxWidth, then PreferredWidth,
        /// else unbounded.
        /// </summary>
        double ResolveMaxMeasureWidth(double parentWidth)
        {
            if (DimMath.IsKnownSize(parentWidth))
                return parentWidth;
            if (DimMath.IsKnownSize(_maxMeasureWidth))
                return _maxMeasureWidth;
            if (MaxWidth.HasValue)
                return MaxWidth.Value;
            if (PreferredWidth.HasValue)
                return PreferredWidth.Value;
            return double.MaxValue;
        }


        /// <summary>
        /// Measures the text size
        /// </summary>
        /// <param name="str">The text to measure</param>
        /// <param name="parentWidth">The max width (can be <c>double.MaxValue</c>)</param>
        /// <param name="parentHeight">The max height (can be <c>double.MaxValue</c>)</param>
        /// <returns>The size</returns>
        /// <remarks>
        /// This method adds padding and handles max width and max height
        /// </remarks>
        Size MeasurePlain(string str, double parentWidth, double parentHeight)
        {

            // If empty string, change to a space
            if (string.IsNullOrEmpty(str))
                str = " ";

            // Handle unknown widths
            double maxWidth = ResolveMaxMeasureWidth(parentWidth);

            // Measurement
            return (ResolvedFont.Resolve(ControlState.None).MeasureString(str, new Size(maxWidth, DimMath.Max), _maxLines, ResolveMnemonicTextStyle()) + ResolvedPadding.Size).Ceiling();
        }

		/// <summary>
		/// Measures the text size
		/// </summary>
		/// <param name="str">The text to measure</param>
		/// <param name="parentWidth">The max width (can be <c>double.MaxValue</c>)</param>
		/// <param name="parentHeight">The max height (can be <c>double.MaxValue</c>)</param>
		/// <returns>The size</returns>
		/// <remarks>
		/// This method adds padding and handles max width and max height
		/// </remarks>
		Size MeasureRich(RichString str, double parentWidth, double parentHeight)
        {
            // Update default paragraph style
            var font = ResolvedFont.Resolve(ControlState.None);
            // Measuring overwrites the rich string's default style, width, height, line limit and
            // alignment, so these are set on the caller's object.
            str.DefaultStyle = font.ToRTK(Color.Black);

            // Determine size
            var maxWidth = ResolveMaxMeasureWidth(parentWidth);

            // double.MaxValue means no limit and maps to null rather than a float bound.
            if (maxWidth == double.MaxValue)
                str.MaxWidth = null;
            else
                str.MaxWidth = (float)maxWidth;

            var maxHeight = parentHeight;
            // The smaller of parent height and MaxHeight bounds the rich text.
            if (MaxHeight.HasValue)
            {
                if (MaxHeight.Value < maxHeight)
                    maxHeight = MaxHeight.Value;
            }
            if (maxHeight == double.MaxValue)
                str.MaxHeight = null;
            else
                str.MaxHeight = (float)maxHeight;

            str.MaxLines = _maxLines == 0 ? null : _maxLines;

            // Set alignment
            str.DefaultAlignment = ResolvedGravity.ToRTK();

            return (new Size(str.MeasuredWidth, str.MeasuredHeight) + ResolvedPadding.Size).Ceiling();
        }

        /// <summary>
        /// Attempts to determine the mnemonic for this view
        /// </summary>
        /// <returns>The mnemonic</returns>
        public override char GetMnemonic()
        {
            if (HasMnemonics)
                return Mnemonic.FromText(Text);
            return base.GetMnemonic();
        }

        /// <summary>
        /// Gets a debug string that will be displayed by DrawingTracer
        /// </summary>
        /// <returns></returns>
        protected override string GetDebugAnnotations()
        {
            return $"\"{Text}\"";
        }

        int MeasureLines(ScaleFactor dpi, int lines)
        {
            // Zero lines measures as zero height and includes no padding.
            if (lines == 0)
                return 0;

            // Height of one line of text
            var font = ResolvedFont.Resolve(ControlState.None);
            // Height is one line of "X" scaled by the line count, plus padding, rounded up in
            // points before pixel conversion, e.g. 3 lines of 14.2 plus 4 padding gives ceil(46.6)
            // = 47.
            int lineHeight = dpi.ToPixels(Math.Ceiling((font.MeasureString("X", new Size(DimMath.Max, DimMath.Max), 1, MnemonicTextStyle.None) * lines).Height + ResolvedPadding.Height));
            return lineHeight;
        }

		/// <inheritdoc/>
		protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            _themeData = GetThemeClass<ThemeData>();
        }

		MnemonicTextStyle ResolveMnemonicTextStyle()
        {
            if (!HasMnemonics)
                return MnemonicTextStyle.None;

            if (!StateShowMnemonics)
                return MnemonicTextStyle.Hidden;

            return MnemonicTextStyle.Shown;
        }

        /// <summary>
        /// Gets the class name of this view. If not overriden, the c# class name will be used.
        /// </summary>
        /// <remarks>
        /// In the default implementation the class name defaults to the same as c#, but the style explicitly
        /// sets "TextView".
        /// </remarks>
        public override string OnGetClassName()
        {
            return "TextView";
        }
    }
}
