using SkiaSharp;
using System;
using System.Text.RegularExpressions;
using Topten.RichTextKit;

namespace Topten.GuiKit
{
    /// <summary>
    /// A GroupBox provides a labelled or collapsible method of grouping controls.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class GroupBox : FrameLayout
    {
        private string _title;
        private bool _collapsible;
        private bool _collapsed;
        private ThemeData _themeData = new ThemeData();

        /// <summary>
        /// Creates a new GroupBox.
        /// </summary>
        /// <param name="title">The text to display for this group box.</param>
        public GroupBox(string title = null)
        {
            // The theme class name selects which ThemeData values OnLoadTheme receives.
            ThemeClass = "GroupBox";
            _title = title;
            
            // Rasterizing this makes shadows work properly in dark mode
            this.RenderMode = RenderMode.MustRasterize;
        }

        /// <summary>
        /// Gets or sets the text displayed for this group box.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this group box can be collapsed.
        /// </summary>
        public bool Collapsible
        {
            get => _collapsible;
            set
            {
                if (_collapsible != value)
                {
                    _collapsible = value;
                    // Only a collapsible box can hold focus, since focus here exists to drive the
                    // keyboard collapse and expand commands.
                    TakesFocus = _collapsible;
                    // StateChecked mirrors the expanded state so the themed arrow can draw open or
                    // closed; a box that cannot collapse is never checked.
                    StateChecked = value && !_collapsed;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the content view of the group box is collapsed (hidden).
        /// </summary>
        public bool Collapsed
        {
            get => _collapsed;
            set
            {
                // A box that cannot collapse is forced to stay expanded, so setting Collapsed to
                // true has no effect while Collapsible is false.
                if (!Collapsible)
                {
                    value = false;
                }

                if (_collapsed != value)
                {
                    // When collapsing while focus sits inside the content, focus moves to the box
                    // itself first; otherwise focus would stay on a view that is about to become
                    // gone.
                    if (!_collapsed && InactiveFocusPresence == Presence.PresentInSubview)
                    {
                        TakeFocus(false);
                    }

                    if (ContentView != null)
                    {
                        // The content view is hidden before UpdatePadding runs, because
                        // UpdatePadding reads ContentView.Gone to decide whether to drop the
                        // bottom padding.
                        ContentView.Gone = value;
                    }

                    _collapsed = value;
                    StateChecked = !value;
                    UpdatePadding();
                    InvalidateMeasure();
                    Invalidate();

                    // Expanding only passes focus back into the content when the box itself held
                    // focus.
                    if (!_collapsed && InactiveFocusPresence == Presence.Present)
                    {
                        ContentView?.TakeFocus(false);
                    }
                }
            }
        }

        /// <summary>
        /// Puts focus on the box when collapsed and on the content when expanded. This assumes a
        /// content view exists whenever the box is expanded.
        /// </summary>
        private void UpdateFocus()
        {
            if (_collapsed)
            {
                TakeFocus(false);
            }
            else
            {
                ContentView.TakeFocus(false);
            }
        }

        /// <summary>
        /// Called when the view is attached to a view host.
        /// </summary>
        /// <remarks>
        /// If overriding <see cref="OnHostAttached"/>, make sure to
        /// call the base implementation.
        /// </remarks>
        protected override void OnHostAttached()
        {
            // Set initial state of content view
            if (Collapsible)
            {
                // The Collapsed setter may have run before a content view existed, so the stored
                // state is applied again once a host is attached.
                ContentView.Gone = Collapsed;
            }

            base.OnHostAttached();
        }

        /// <summary>
        /// Handle touch events
        /// </summary>
        protected override void OnTouch(Touch touch)
        {
            // Only a primary-button press aimed at the box itself toggles it; touches on child
            // views pass straight to the base handler.
            if (_collapsible && object.ReferenceEquals(touch.TargetView, this) && touch.IsPrimary && touch.State == TouchState.Down)
            {
                if (_collapsed)
                {
                    // A collapsed box expands on a click anywhere in it, but an expanded box
                    // collapses only when the click lands in the caption strip.
                    Collapsed = false;
                }
                else
                {
                    // The caption strip is one line of the theme font tall. The large bound keeps
                    // the measurement from wrapping.
                    var szCaption = _themeData.Font.MeasureString("X", new Size(1000000, 1000000));
                    if (touch.ViewPoint(this).Y < szCaption.Height)
                    {
                        Collapsed = !Collapsed;
                    }
                }
                UpdateFocus();
            }
            base.OnTouch(touch);
        }

        /// <inheritdoc/>
        protected override void OnKey(Key key)
        {
            if (Collapsible && key.IsPress)
            {
                // Alt+Left collapses the box and Alt+Right expands it; the key is cancelled so it
                // does not also move focus.
                if (key.Modifiers == KeyModifier.Alt)
                {
                    if (key.KeyCode == KeyCode.Left)
                    {
                        Collapsed = true;
                        UpdateFocus();
                        key.Cancel();
                        return;
                    }
                    if (key.KeyCode == KeyCode.Right)
                    {
                        Collapsed = false;
                        UpdateFocus();
                        key.Cancel();
                        return;
                    }
                }
            }
            base.OnKey(key);
        }

        /// <summary>
        /// Draws this group box.
        /// </summary>
        /// <param name="ctx">A <see cref="DrawingContext"/> to be used for drawing.</param>
        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);

            // Work out caption text etc
            bool useCaption = !string.IsNullOrEmpty(_title) || Collapsible;
            var arrowSize = _themeData.ExpandArrow.PointSize ?? new Size(10, 10);
            // A box with no title still measures "X" so that the border sits at the same height as
            // it would with a caption.
            var szCaption = _themeData.Font.MeasureString(useCaption ? _title : "X", new Size(1000000, 1000000));
            int xmargin = 5;
            int ymargin = 3;

            // Calculate main box rect
            var rtBorder = VisibleBounds;
            // The top border line runs through the vertical middle of the caption. For a 16-pixel
            // caption the border starts 8 pixels down and loses 8 pixels of height.
            rtBorder.Top += (szCaption.Height / 2).Snap(DpiContent);
            rtBorder.Height -= (szCaption.Height / 2).Snap(DpiContent);
            // Shrinking by half a pixel centres a 1-pixel stroke on whole pixels.
            rtBorder = rtBorder.Inflate(-0.5);

            // Calculate space for text
            double width = 0;
            if (useCaption)
            {
                // The gap in the border covers the text plus a margin on each side, plus the arrow
                // and its spacing when the box can collapse. For text 60 wide and a 10-wide arrow,
                // the gap is 60 + 10 + 10 + 3 = 83.
                width = szCaption.Width + xmargin * 2;
                if (Collapsible)
                {
                    width += arrowSize.Width + ymargin;
                }
            }

            // Draw border
            using (var path = CreateBorderPath(rtBorder.ToSK(), (float)_themeData.CornerSize, (float)_themeData.TextIndent, (float)width))
            {
                ctx.Canvas.DrawPath(path, new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = _themeData.BorderColor.Resolve(ControlState).ToSK(),
                    StrokeWidth = (float)_themeData.BorderWidth,
                    IsAntialias = true
                });
            }

            // Draw the caption
            if (useCaption)
            {
                double x = _themeData.TextIndent + xmargin;
                if (Collapsible)
                {
                    ctx.DrawDrawable(_themeData.ExpandArrow, new Rectangle(_themeData.TextIndent + xmargin, 0, arrowSize.Width, szCaption.Height), ControlState);
                    // ymargin is also used as the horizontal space between the arrow and the text.
                    x += arrowSize.Width + ymargin;
                }
                ctx.DrawText(_title, new Vector(x, 0), _themeData.Font, _themeData.TextColor.Resolve(ControlState));
            }
        }

        /// <summary>
        /// Called when the theme has been changed
        /// </summary>
        protected override void OnLoadTheme()
        {
            _themeData = GetThemeClass<ThemeData>();
            UpdatePadding();
        }

        /// <summary>
        /// Invalidates the control if the its <see cref="View.ControlState"/> has changed.
        /// </summary>
        protected override void OnControlStateChanged(ControlState oldState)
        {
            // Redraw only when one of the state-dependent theme values actually looks different in
            // the new state.
            if (_themeData.BorderColor.DoesNeedRedraw(oldState, ControlState) ||
                _themeData.TextColor.DoesNeedRedraw(oldState, ControlState) ||
                _themeData.ExpandArrow.DoesNeedRedraw(oldState, ControlState))
            {
                Invalidate();
            }
        }

        class AutomationGroupBox : AutomationLayoutContainer, IAutomationPatternExpandCollapse
        {
            public AutomationGroupBox(GroupBox owner) : base(owner)
            {
            }

            protected override AutomationControlType GetControlType() => AutomationControlType.Group;
            GroupBox Owner => (GroupBox)base.Owner;
            /// <summary>
            /// An explicit Name takes priority; otherwise the title is used with its mnemonic
            /// markers removed.
            /// </summary>
            protected override string GetName() => Owner.Name ?? Mnemonic.CleanText(Owner.Title);
            protected override bool GetIsContent() => true;
            protected override bool GetIsControl() => true;

            public override AutomationPeer GetPattern(Type itf)
            {
                if (itf == typeof(IAutomationPatternExpandCollapse))
                {
                    // The expand and collapse pattern is only offered while the box can collapse.
                    if (Owner.Collapsible)
                        return this;
                    else
                        return null;
                }
                return base.GetPattern(itf);
            }

            void IAutomationPatternExpandCollapse.Expand()
            {
                if (Owner.IsInteractive)
                    Owner.Collapsed = false;
            }

            void IAutomationPatternExpandCollapse.Collapse()
            {
                if (Owner.IsInteractive)
                    Owner.Collapsed = true;
            }

            bool IAutomationPatternExpandCollapse.GetIsExpanded() => !Owner.Collapsed;
        }

        /// <summary>
        /// Creates an <see cref="AutomationPeerView"/> for this control and all of it's child controls.
        /// </summary>
        /// <returns>The root <see cref="AutomationPeerView"/> for the control tree.</returns>
        protected override AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationGroupBox(this);
        }

        /// <summary>
        /// Measure the content view.
        /// </summary>
        /// <param name="dpi">The DPI of the canvas being measured to.</param>
        /// <returns>The size (in pixels) required to render this content view.</returns>
        /// <remarks>
        /// If overriding <see cref="OnMeasureContent"/>, make sure to
        /// call the base implementation unless your content view will
        /// always completely cover the frame and you have no need to
        /// handle the padding property.
        /// </remarks>
        protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            parentWidth = DimMath.Sub(parentWidth, dpi.TotalWidth(Padding));
            parentHeight = DimMath.Sub(parentHeight, dpi.TotalHeight(Padding));

            var sz = ContentView?.Measure(dpi, measureKind, parentWidth, parentHeight) ?? SizeI.Empty;
            if (_collapsed)
            {
                // A collapsed box reserves no height for its content, leaving only the caption and
                // the padding.
                sz.Height = 0;
            }
            sz = DimMath.Add(sz, dpi.TotalSize(Padding));
            return sz;
        }

        private void UpdatePadding()
        {
            var spaceForTitle = _themeData.Font.MeasureString("X", new Size(1000, 1000)).Height;
            // When the content is hidden, the bottom padding is removed so a collapsed box is only
            // as tall as its caption strip.
            if (ContentView == null || ContentView.Gone)
            {
                // Add all padding, ensuring no space at the bottom
                var r = _themeData.Padding;
                r.Top = _themeData.Padding.Top + spaceForTitle;
                r.Bottom = 0;
                Padding = r;
            }
            else
            {
                // Just add space for the title at the top
                var r = _themeData.Padding;
                r.Top += spaceForTitle;
                Padding = r;
            }
        }

        SKPath CreateBorderPath(SKRect rect, float cornerSize, float gapX, float gapWidth)
        {
            var skPath = new SKPath();

            // The gap cannot start inside the rounded top-left corner, otherwise the top-left arc
            // would be cut off.
            if (gapX < cornerSize)
            {
                gapX = cornerSize;
            }

            // The path starts at the right end of the title gap and runs clockwise around the box,
            // ending at the left end of the gap, so the top edge is left open behind the caption.
            skPath.MoveTo(rect.Left + gapX + gapWidth, rect.Top);
            skPath.ArcTo(rect.Right, rect.Top, rect.Right, rect.Bottom, cornerSize);
            skPath.ArcTo(rect.Right, rect.Bottom, rect.Left, rect.Bottom, cornerSize);
            skPath.ArcTo(rect.Left, rect.Bottom, rect.Left, rect.Top, cornerSize);
            skPath.ArcTo(rect.Left, rect.Top, rect.Left + gapX, rect.Top, cornerSize);
            // When there is no caption, the path is closed into a complete rounded rectangle.
            if (gapWidth == 0)
            {
                skPath.Close();
            }
            else
            {
                skPath.LineTo(rect.Left + gapX, rect.Top);
            }

            return skPath;
        }

        /// <inheritdoc/>
        public override string OnGetClassName()
        {
            return "GroupBox";
        }

        /// <inheritdoc/>
        protected override View FindViewToTakeFocus()
        {
            return base.FindViewToTakeFocus();
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        class ThemeData
        {
            public double CornerSize;
            public Font Font = SystemMetrics.DefaultFont;
            public double TextIndent = 10;
            public double BorderWidth = 1;
            public IColor BorderColor = Color.White;
            public IColor TextColor = Color.White;
            public EdgeInsets Padding = new EdgeInsets(10, 10, 10, 10);
            public IDrawable ExpandArrow = Color.White;
        }
    }
}
