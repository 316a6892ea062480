/*
 * Places a borderless popup window relative to an anchor rectangle and routes input to it while it
 * is tracked. Callers anchor it with AnchorToView or AnchorToMonitor, which set the anchor
 * container, rectangle and gravity. Opening the popup, or calling Reposition, measures the client,
 * and the platform layer then calls PositionOnAnchor with the bounds of the monitor.
 * PositionOnAnchor tries every flip and slide combination that the PlacementStrategy flags allow,
 * building each candidate with CalculatePosition. It keeps the first candidate that fits wholly,
 * otherwise the one with the largest visible area, which the resize flags can then clip. The
 * explicit ITrackablePopupWindow members forward hit tests, activation and input to the client.
 */
using System;
using Topten.GuiKit.Interop;
using Topten.RichTextKit.Editor;

namespace Topten.GuiKit
{
    /// <summary>
    /// Bit flags read by PositionOnAnchor: the four flip and slide bits (values 1 to 8) combine
    /// into the 16 placements it tries, while the two resize bits only clip the best placement when
    /// none fits.
    /// </summary>
    public enum PopupPlacementStrategy
    {
        None = 0,

        // Flip on horizontal/vertical overflow
        FlipLeftRight = 1 << 0,
        FlipTopBottom = 1 << 1,

        // Slide on horizontal/vertical overflow
        SlideLeftRight = 1 << 2,
        SlideTopBottom = 1 << 3,

        // Resize horizontally/vertically
        ResizeLeftRight = 1 << 4,
        ResizeTopBottom = 1 << 5,

        // Shortcuts
        All = 0x3f,
        FlipAll = FlipLeftRight | FlipTopBottom,
        SlideAll = SlideLeftRight | SlideTopBottom,
        ResizeAll = ResizeLeftRight | ResizeTopBottom,
    }

    public partial class PopupWindow : WindowCore, ILayeredWindow, ITrackablePopupWindow
    {
        /// <summary>
        /// The drop-shadow choice is passed to native window creation; tooltips are turned off and
        /// the theme class is Popup.
        /// </summary>
        public PopupWindow(bool dropShadow = false)
        {
            impl_PopupWindow(dropShadow);
            EnableTooltips = false;
            ThemeClass = "Popup";
        }

        protected override void OnOwnerChanged()
        {
            // The popup takes the owner's theme each time the owner changes; a null owner leaves
            // the current theme in place.
            if (Owner != null)
                Theme = Owner.Theme;
        }

        // Anchoring
        public void AnchorToView(View view, Gravity anchorPoint)
        {
            // Anchors to the whole visible part of the view.
            AnchorToView(view, view.VisibleBounds, anchorPoint);
        }

        /// <summary>
        /// The owner window becomes both owner and anchor container, and the rectangle is converted
        /// into its host coordinates. AnchorRectangle and the owner-relative check in
        /// IsInAnchorRect therefore share one coordinate space.
        /// </summary>
        public void AnchorToView(View view, Rectangle rectInView, Gravity anchorPoint)
        {
            Owner = view.ContainingWindow;
            AnchorContainer = Owner;
            AnchorRectangle = view.ToHost(rectInView);
            AnchorPoint = anchorPoint;
        }

        /// <summary>
        /// Anchors inside the monitor that holds the given window, with the monitor area shrunk by
        /// the insets. The owner is left unchanged, and placement is limited to sliding, so no flip
        /// or resize is tried.
        /// </summary>
        public void AnchorToMonitor(WindowCore window, EdgeInsets insets, Gravity anchorPoint)
        {
            AnchorContainer = window.MonitorContainer;
            AnchorRectangle = new Rectangle(Vector.Zero, AnchorContainer.ContainerSize).ApplyInsets(insets);
            AnchorPoint = anchorPoint;
            PlacementStrategy = PopupPlacementStrategy.SlideAll;
        }
        
        public IAnchorContainer AnchorContainer { get; set; }
        public Rectangle AnchorRectangle { get; set; }
        /// <summary>
        /// Added to the anchor point; it is mirrored together with the gravities when a placement
        /// flips.
        /// </summary>
        public Vector AnchorOffset { get; set; }
        public Gravity AnchorPoint { get; set; } = Gravity.Center;
        /// <summary>
        /// The point of the popup that is placed on the anchor point; when left at 0 it defaults to
        /// AnchorPoint mirrored on both axes.
        /// </summary>
        public Gravity PopupPoint { get; set; }
        /// <summary>
        /// The resolved values record the flipped gravity pair that PositionOnAnchor ended up
        /// using.
        /// </summary>
        public Gravity ResolvedPopupPoint { get; set; }
        public Gravity ResolvedAnchorPoint { get; set; }
        public PopupPlacementStrategy PlacementStrategy { get; set; } = PopupPlacementStrategy.All;

        public bool ClickThrough
        {
            get { return _clickThrough; }
            set 
            {
                // The platform style is only updated when the value actually changes; Transparent
                // below follows the same rule.
                if (_clickThrough != value)
                {
                    _clickThrough = value;
                    impl_SetClickThrough();
                }
            }
        }

        public bool Transparent
        {
            get { return _transparent; }
            set
            {
                if (_transparent!=value)
                {
                    _transparent = value;
                    impl_SetTransparent();
                }
            }
        }

        public Rectangle Position
        {
            get 
            {
                // With no anchor container there is nothing to convert through. The top-left is
                // then held in _positionTemp and reported with the current Size, using the origin
                // if it was never set. With a container, values are mapped between container and
                // screen coordinates.
                if (AnchorContainer==null)
                    return new Rectangle(_positionTemp ?? Vector.Zero, Size);

                return AnchorContainer.ScreenToContainer(impl_GetScreenPosition());
            }
            set
            {
                if (AnchorContainer==null)
                {
                    _positionTemp = value.TopLeft;
                    Size = value.Size;
                    return;
                }

                impl_SetScreenPosition(AnchorContainer.ContainerToScreen(value));
            }
        }
        /// <summary>
        /// Pending top-left, used while no anchor container exists; the Win32 owner change applies
        /// it to the native window.
        /// </summary>
        private Vector? _positionTemp;

        /// <summary>
        /// Measures the client's preferred size again before placing, so a popup whose content
        /// changed is positioned at its new size; window clients are then redrawn.
        /// </summary>
        public void Reposition()
        {
            Size = _client.MeasureSize(DpiScale, MeasureKind.Preferred).Value;
            impl_Reposition();
            (_client as WindowClient)?.Redraw();
        }

        // Tracked popups
        public void Track()
        {
            PopupTracking.Instance.Track(this);
        }

        /// <summary>
        /// Hands tracking back to the owner popup, so a nested popup returns control to the popup
        /// it came from. If the owner is not a PopupWindow, the cast yields null, which ends all
        /// tracking just as EndTrackAll does. Nothing happens if this popup is not being tracked.
        /// </summary>
        public void EndTrack()
        {
            if (PopupTracking.Instance.IsTracking(this))
                PopupTracking.Instance.Track(Owner as PopupWindow);
        }

        public void Track(View view, Gravity edge)
        {
            AnchorToView(view, edge);
            Track();
        }

        public void Track(View view, Rectangle rectInView, Gravity edge)
        {
            AnchorToView(view, rectInView, edge);
            Track();
        }

        internal ITrackablePopupWindow TrackablePopupOwner
        {
            get { return _trackablePopupOwner; }
            set { _trackablePopupOwner = value; }
        }

        public bool IsTracking
        {
            get { return PopupTracking.Instance.IsTracking(this); }
        }

        public static ITrackablePopupWindow ActivePopup
        {
            get { return PopupTracking.Instance.ActivePopup; }
        }

        public static void EndTrackAll()
        {
            PopupTracking.Instance.Track(null);
        }

        /// <summary>
        /// Ends all tracking, but allow further popups that are displaying OS native menus 
        /// tool menus on top of them.
        /// </summary>
        internal static void EndTrackOSMenus()
        {
            impl_EndTrackOSMenus();
        }

        // Overriden Window methods
        protected override void OnWillOpen()
        {
            // A size that was set explicitly wins; otherwise the client's preferred size is used
            // when the client reports one. The size is settled before impl_OnInitialShow because
            // positioning uses it.
            if (!_sizeSet)
            {
                var sz = _client.MeasureSize(DpiScale, MeasureKind.Preferred);
                if (sz!=null)
                    Size = sz.Value;
            }
            impl_OnInitialShow();
        }

        protected override void OnWillClose()
        {
            // A tracked popup must be released through EndTrack first; closing it while tracking
            // throws.
            if (IsTracking)
                throw new InvalidOperationException("Tracked popups should be closed via EndTrack, not Hide()");
            base.OnWillClose();
        }

        protected override void OnDidClose()
        {
            // Raised before the base class finishes its close handling.
            PopupClosed?.Invoke();
            base.OnDidClose();
        }

        internal override bool IsTransparent()
        {
            return _transparent;
        }

        private void PositionOnAnchor(Rectangle workBounds, ScaleFactor dpi)
        {
            // Convert everything to screen coordinates
            var screenAnchorRect = AnchorContainer.ContainerToScreen(AnchorRectangle);

            // Get padding from PopupWindowClient
            double padding = 0;
            // Frame padding, when the root view provides it, is passed to CalculatePosition for
            // every candidate.
            if (Client is ViewHost host)
            {
                if (host.RootView is IPopupFramePadding pad)
                {
                    padding = pad.GetPadding(dpi);
                }
            }

            // Try each allowed placement
            Rectangle best = new Rectangle();
            double bestArea = 0;
            // Values 0 to 15 cover every combination of the two flip and two slide bits. A
            // combination is tried only if all of its bits are enabled, so 0 (no flip, no slide)
            // always goes first. With the default All, the order is: as given, flipped
            // horizontally, flipped vertically, flipped both ways, then those four with horizontal
            // sliding, and so on.
            for (int i=0; i<16; i++)
            {
                var stg = (PopupPlacementStrategy)i;
                if ((this.PlacementStrategy & stg) != stg)
                    continue;

                Gravity anchorPoint = AnchorPoint;
                Vector anchorOffset = AnchorOffset;
                // With PopupPoint unset, the popup point is the anchor point mirrored on both
                // axes; for example, Bottom|Left gives Top|Right. Centred parts are not changed by
                // the flips.
                Gravity popupPoint = PopupPoint==0 ? FlipVertical(FlipHorizontal(anchorPoint)) : PopupPoint;

                // A flip mirrors the anchor point, the offset and the popup point together, so the
                // popup moves to the opposite side of the anchor as one unit.
                if (stg.HasFlag(PopupPlacementStrategy.FlipLeftRight))
                {
                    anchorPoint = FlipHorizontal(anchorPoint);
                    anchorOffset = FlipHorizontal(anchorOffset);
                    popupPoint = FlipHorizontal(popupPoint);
                }

                if (stg.HasFlag(PopupPlacementStrategy.FlipTopBottom))
                {
                    anchorPoint = FlipVertical(anchorPoint);
                    anchorOffset = FlipVertical(anchorOffset);
                    popupPoint = FlipVertical(popupPoint);
                }

                var candidate = CalculatePosition(
                    workBounds, 
                    screenAnchorRect, 
                    Size,
                    anchorPoint,  
                    anchorOffset,
                    popupPoint, 
                    stg.HasFlag(PopupPlacementStrategy.SlideLeftRight),
                    stg.HasFlag(PopupPlacementStrategy.SlideTopBottom),
                    padding);

                // The first candidate lying wholly inside the work area is used at once, which
                // favours the earlier, less altered placements.
                if (workBounds.Contains(candidate))
                {
                    ResolvedAnchorPoint = anchorPoint;
                    ResolvedPopupPoint = popupPoint;
                    Position = AnchorContainer.ScreenToContainer(candidate);
                    return;
                }

                var overlap = candidate.Intersection(workBounds);
                var area = overlap.Width * overlap.Height;
                // Otherwise the candidate showing the most area is kept, and a tie keeps the
                // earlier one. If no candidate overlaps the work area at all, best stays an empty
                // rectangle.
                if (area > bestArea)
                {
                    ResolvedAnchorPoint = anchorPoint;
                    ResolvedPopupPoint = popupPoint;
                    bestArea = area;
                    best = candidate;
                }
            }

            // If in here, none fitted so apply resizing
            var overlap2 = best.Intersection(workBounds);
            // Resizing clips the best candidate to its overlap with the work area on the enabled
            // axes. For example, a popup spanning y 900 to 1200 on a monitor covering 0 to 1080
            // becomes 900 to 1080.
            if ((this.PlacementStrategy & PopupPlacementStrategy.ResizeTopBottom) != 0)
            {
                best.SetTop(overlap2.Top);
                best.Bottom = overlap2.Bottom;
            }
            if ((this.PlacementStrategy & PopupPlacementStrategy.ResizeLeftRight) != 0)
            {
                best.SetLeft(overlap2.Left);
                best.Right = overlap2.Right;
            }

            Position = AnchorContainer.ScreenToContainer(best);
        }


        // Helpers
        static Gravity FlipHorizontal(Gravity gravity)
        {
            // Swaps Left and Right and keeps the vertical bits; any other horizontal value is
            // returned unchanged. FlipVertical does the same with Top and Bottom.
            switch (gravity & Gravity.MaskH)
            {
                case Gravity.Left:
                    return (gravity & Gravity.MaskV) | Gravity.Right;
                case Gravity.Right:
                    return (gravity & Gravity.MaskV) | Gravity.Left;
                default:
                    return gravity;
            }
        }

        static Gravity FlipVertical(Gravity gravity)
        {
            switch (gravity & Gravity.MaskV)
            {
                case Gravity.Top:
                    return (gravity & Gravity.MaskH) | Gravity.Bottom;
                case Gravity.Bottom:
                    return (gravity & Gravity.MaskH) | Gravity.Top;
                default:
                    return gravity;
            }
        }

        /// <summary>
        /// An offset is mirrored by negating one of its components.
        /// </summary>
        static Vector FlipHorizontal(Vector vector)
        {
            return new Vector(-vector.X, vector.Y);
        }

        static Vector FlipVertical(Vector vector)
        {
            return new Vector(vector.X, -vector.Y);
        }

        /// <summary>
        /// Builds one candidate in screen coordinates. It takes the anchor point on the anchor
        /// rectangle plus the offset, aligns a popup of the given size to that point by popupPoint,
        /// applies the padding, then slides the result back inside workBounds on the enabled axes.
        /// </summary>
        private static Rectangle CalculatePosition(Rectangle workBounds, Rectangle screenAnchorRect, Size size, Gravity anchorPoint, Vector anchorOffset, Gravity popupPoint, bool slideX, bool slideY, double padding)
        {
            // Work out the anchor position
            var anchor = screenAnchorRect.ApplyGravity(Size.Empty, anchorPoint).TopLeft + anchorOffset;

            // Work out anchor rect and popup sizes
            screenAnchorRect = screenAnchorRect.ApplyInsets(padding, padding, padding, padding);

            // Position the popup
            Rectangle rcPopup = (new Rectangle(anchor, Size.Empty)).ApplyGravity(size, popupPoint);
            // The negated padding insets make the padded frame, not just the content, the
            // rectangle that is slid and tested against the work area.
            rcPopup = rcPopup.ApplyInsets(-padding, -padding, -padding, -padding);

            // Slide popup if needed
            if (slideX)
            {
                // Right overflow is removed first; for example, a right edge of 1050 against a
                // work-area right of 1000 lowers Left by 50. The left check runs afterwards, so
                // when the popup is wider than the work area its left edge is pinned to the work
                // area's left.
                if (rcPopup.Right > workBounds.Right)
                {
                    rcPopup.Left -= rcPopup.Right - workBounds.Right;
                }
                
                if (rcPopup.Left < workBounds.Left)
                {
                    rcPopup.Left = workBounds.Left;
                }
            }

            if (slideY)
            {
                // The same order applies vertically, so the top edge wins when the popup is taller
                // than the work area.
                if (rcPopup.Bottom > workBounds.Bottom)
                {
                    rcPopup.Top -= rcPopup.Bottom - workBounds.Bottom;
                }

                if (rcPopup.Top < workBounds.Top)
                {
                    rcPopup.Top = workBounds.Top;
                }
            }

            // Done
            return rcPopup;
        }

        // ITrackablePopupWindow

        ITrackablePopupWindow ITrackablePopupWindow.Owner
        {
            // An explicit TrackablePopupOwner takes precedence over the window owner; either one
            // may be null.
            get { return _trackablePopupOwner ?? Owner as ITrackablePopupWindow; }
        }

        bool ITrackablePopupWindow.Contains(ScreenCoord coord)
        {
            // Check within bounds
            var pt = coord.Get(this);
            var bounds = new Rectangle(Vector.Zero, Size);
            if (!bounds.Contains(pt))
                return false;

            // Check not in padding region
            if (Client is ViewHost host)
            {
                if (host.RootView is IPopupFramePadding hit)
                {
                    return hit.Contains(host.RootView.FromHost(pt));
                }
            }

            // Inside popup window!
            return true;
        }

        bool ITrackablePopupWindow.IsInAnchorRect(ScreenCoord coord)
        {
            // AnchorRectangle is in the anchor container's coordinates and is compared with the
            // point in Owner coordinates; after AnchorToView these are the same window.
            return AnchorRectangle.Contains(coord.Get(Owner));
        }

        void ITrackablePopupWindow.CancelMode()
        {
            // Client may be null, and then each of these forwarders does nothing.
            Client?.OnCancelMode();
        }

        void ITrackablePopupWindow.Show()
        {
            Open();
        }

        void ITrackablePopupWindow.Hide()
        {
            Close();
        }

        void ITrackablePopupWindow.OnDeactivate()
        {
            on_Deactivate();
        }

        void ITrackablePopupWindow.OnActivate()
        {
            on_Activate();
        }

        void ITrackablePopupWindow.OnKey(Key key)
        {
            Client?.OnKeyEvent(key);
        }

        void ITrackablePopupWindow.OnPointer(PointerEvent pev, int pointerId, ScreenCoord coord)
        {
            Client?.OnPointerEvent(pev, pointerId, coord);
        }

        void ITrackablePopupWindow.OnWheel(ScreenCoord coord, Vector wheel)
        {
            Client?.OnWheelEvent(coord, wheel);
        }

        void ITrackablePopupWindow.OnMouseEnterLeave(bool enter)
        {
            Client?.OnMouseEnterLeave(enter);
        }

        /// <summary>
        /// Invoked from OnDidClose with no arguments; it is null when nothing has subscribed.
        /// </summary>
        public Action PopupClosed;
    }
}
