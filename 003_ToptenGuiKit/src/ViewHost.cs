using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit.DataTransfer;

namespace Topten.GuiKit
{
    /// <summary>
    /// The window client that hosts a tree of views: it sizes the root view to the window, lays
    /// out and draws the tree, and routes pointer, wheel and key input, focus and drops to the
    /// views.
    /// </summary>
    public partial class ViewHost : SkiaClient, IDropHandler
    {
        public ViewHost(View rootView)
        {
            _rootView = rootView;
            _topView = rootView;
        }

        readonly View _rootView;

        // The view the host lays out, draws and hit-tests: the root, or a frame with the menu bar
        // above it
        View _topView;
        View _menuBarView;

        /// <summary>
        /// The view filling the window
        /// </summary>
        public View RootView => _rootView;

        /// <summary>
        /// The window's menu bar, if it has one
        /// </summary>
        public View MenuBarView
        {
            get => _menuBarView;
            set
            {
                var host = _topView.Host;
                _topView.Host = null;
                if (_topView != _rootView)
                    _topView.SubViews.Clear();
                _menuBarView = value;
                _topView = value == null ? _rootView : new MenuBarFrame(value, _rootView);
                _topView.Host = host;
                UpdateRootFrame();
            }
        }

        /// <summary>
        /// Holds the menu bar above the root view: the bar as tall as it measures, the root in the
        /// rest (in all of it while the bar is gone, or shown over it excluded from layout)
        /// </summary>
        class MenuBarFrame : View
        {
            public MenuBarFrame(View menuBar, View rootView)
            {
                // The root stays the navigation root it was (Tab moves among its views)
                rootView.IsNavigationRoot = rootView.IsNavigationRoot;
                IsNavigationRoot = false;
                SubViews.Add(rootView);
                SubViews.Add(menuBar);
            }

            protected override void OnLayoutSubviews()
            {
                var bounds = ContentBoundsPixels;
                var bar = SubViews[1];
                var height = bar.Measure(DpiContent, MeasureKind.Preferred, bounds.Width, bounds.Height).Height;
                bar.FramePixels = new RectangleI(bounds.Left, bounds.Top, bounds.Width, height);
                SubViews[0].FramePixels = bar.Gone ? bounds : new RectangleI(bounds.Left, bounds.Top + height, bounds.Width, bounds.Height - height);
            }
        }

        /// <summary>
        /// Set to tint each redrawn area (red: rasterized this frame, green: reused)
        /// </summary>
        public static bool HighlightRedraws { get; set; }

        public new WindowCore WindowCore => base.WindowCore as WindowCore;

        public override object GetContentObject() => _rootView;

        #region Window

        protected override void OnAttachWindow()
        {
            base.OnAttachWindow();
            _topView.Host = this;
            UpdateRootFrame();
        }

        protected override void OnDetachWindow()
        {
            CancelTouches();
            _topView.Host = null;
            base.OnDetachWindow();
        }

        protected override void OnThemeChanged()
        {
            base.OnThemeChanged();
            if (_topView.Host == this)
                _topView.BroadcastThemeChanged(GetTheme());
        }

        protected override void OnSizeChanged()
        {
            base.OnSizeChanged();
            UpdateRootFrame();
        }

        protected override void OnScaleChanged()
        {
            base.OnScaleChanged();
            _topView.HandleGeometryChange(View.GeometryFlag.Scale);
            UpdateRootFrame();
        }

        void UpdateRootFrame()
        {
            if (WindowCore == null)
                return;
            _topView.FramePixels = new RectangleI(VectorI.Zero, DpiScale.ToPixels(Size));
            _topView.InvalidateLayout();
        }

        /// <summary>
        /// The theme of the window (or the application's default)
        /// </summary>
        internal Theme GetTheme()
        {
            return WindowCore?.Theme ?? Application.DefaultTheme;
        }

        protected override Size? OnMeasureSize(ScaleFactor dpi, MeasureKind measureKind)
        {
            // The root view fills its window: it limits the window's size only by a maximum of its own
            if (measureKind == MeasureKind.Maximum && _rootView.MaxWidth == null && _rootView.MaxHeight == null)
                return null;
            var size = _rootView.Measure(dpi, measureKind, int.MaxValue, int.MaxValue);
            return dpi.ToPoints(size);
        }

        #endregion

        #region Layout

        bool _layoutRequested;
        List<Action> _postLayoutCallbacks = new List<Action>();

        /// <summary>
        /// Whether a layout pass has been asked for and not yet run
        /// </summary>
        public bool IsLayoutPending => _layoutRequested;

        /// <summary>
        /// Asks for a layout pass before the next draw
        /// </summary>
        internal void RequestLayout(View view)
        {
            if (_layoutRequested)
                return;
            _layoutRequested = true;
            Invalidate();
        }

        /// <summary>
        /// Runs an action once the next layout pass is done
        /// </summary>
        internal void PostLayoutCallback(Action callback)
        {
            _postLayoutCallbacks.Add(callback);
            RequestLayout(null);
        }

        /// <summary>
        /// Performs any pending layout
        /// </summary>
        public void UpdateLayout()
        {
            // Laying out can ask for more layout (eg: a view resizing itself), so go until settled
            for (int pass = 0; _layoutRequested && pass < 10; pass++)
            {
                _layoutRequested = false;
                _topView.LayoutSubviews();
            }

            if (_postLayoutCallbacks.Count > 0)
            {
                var callbacks = _postLayoutCallbacks.ToArray();
                _postLayoutCallbacks.Clear();
                foreach (var cb in callbacks)
                    cb();
            }
        }

        #endregion

        #region Drawing

        internal void InvalidatePixelRect(RectangleI rectPixels)
        {
            InvalidateRect(DpiScale.ToPoints(rectPixels));
        }

        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);

            UpdateLayout();

            var dpi = DpiScale;
            using (var rc = new RenderContext(ctx, new RectangleI(VectorI.Zero, dpi.ToPixels(Size)), dpi, HighlightRedraws))
            {
                rc.IsRectDirty = r => IsRectDirty(dpi.ToPoints(r));
                rc.RenderView(_topView, RenderContext.RenderCycle.Draw);
            }

            // The tap overlay is drawn over every view, centred on its touch
            if (_tapOverlayTouch != null)
            {
                _tapOverlay ??= new DrawableEllipse() { FillColor = Color.Gray.WithAlpha(0.4f) };
                var pt = _rootView.FromHostPixels(_tapOverlayTouch.HostPixels);
                ctx.DrawDrawable(_tapOverlay, new Rectangle(pt.X - 30, pt.Y - 30, 60, 60));
            }
        }

        Touch _tapOverlayTouch;
        DrawableEllipse _tapOverlay;

        /// <summary>
        /// Shows a marker under a touch (a long tap that starts a drag), until called with null
        /// </summary>
        public void ShowTapOverlay(Touch touch)
        {
            if (_tapOverlayTouch == touch)
                return;
            _tapOverlayTouch = touch;
            Invalidate();
        }

        List<View> _clippedBoundsViews = new List<View>();
        List<View> _nativeHandleViews = new List<View>();

        internal void RegisterForOnClippedBoundsChanged(View view, bool register)
        {
            if (register)
                _clippedBoundsViews.Add(view);
            else
                _clippedBoundsViews.Remove(view);
        }

        internal void RegisterViewWithNativeHandle(View view, bool register)
        {
            if (register)
                _nativeHandleViews.Add(view);
            else
                _nativeHandleViews.Remove(view);
        }

        /// <summary>
        /// A view's geometry changed, which changes what's visible of the registered views inside it
        /// </summary>
        internal void FireClippedBoundsChange(View view)
        {
            foreach (var v in _clippedBoundsViews.ToArray())
            {
                if (v != view && view.IsSuperviewOf(v))
                    (v as IViewWithClippedBounds)?.OnClippedBoundsChanged();
            }
        }

        #endregion

        #region Shared control state

        ControlState _sharedControlState;

        /// <summary>
        /// Control state bits that every view in the window shares (eg: showing mnemonics)
        /// </summary>
        public ControlState GetSharedControlState() => _sharedControlState;

        public void SetSharedControlState(ControlState state)
        {
            state &= ControlState.SharedMask;
            if (state == _sharedControlState)
                return;
            var old = _sharedControlState;
            _sharedControlState = state;
            if (_topView.Host == this)
                _topView.BroadcastHostControlStateChanged(old);
        }

        #endregion

        #region Focus

        View _focusView;

        /// <summary>
        /// True when the window has the keyboard focus
        /// </summary>
        public bool IsHostFocused() => HasFocus;

        /// <summary>
        /// The view with the focus, whether or not the window has it
        /// </summary>
        public View GetInactiveFocus() => _focusView;

        /// <summary>
        /// Moves the focus to a view (null for none); active also focuses the window
        /// </summary>
        public void SetFocus(View view, bool active)
        {
            if (view != null && view.Host != this)
                return;

            if (view != _focusView)
            {
                using (EnterDetectAutomationFocusChange())
                {
                    var old = _focusView;
                    _focusView = view;
                    PresenceResolver.ChangeFocusPresence(view, old);
                }
            }

            if (active && !HasFocus)
                TakeFocus();
        }

        protected override void OnSetFocus()
        {
            base.OnSetFocus();
            if (_focusView == null)
                _rootView.TakeFocus(false);
            _focusView?.OnHostFocusChanged();
        }

        protected override void OnKillFocus()
        {
            base.OnKillFocus();
            _focusView?.OnHostFocusChanged();
        }

        /// <summary>
        /// A view is leaving the window: it drops the focus and pointer presence it holds
        /// </summary>
        internal void ViewDetaching(View view)
        {
            if (_focusView != null && view.IsSuperviewOrSame(_focusView))
            {
                var old = _focusView;
                _focusView = null;
                PresenceResolver.ChangeFocusPresence(null, old);
            }

            if (_mouseView != null && view.IsSuperviewOrSame(_mouseView))
            {
                var old = _mouseView;
                _mouseView = null;
                PresenceResolver.ChangeMousePresence(null, old);
            }

            foreach (var t in _touches.Values)
                t.CancelView(view);
        }

        #endregion

        #region Keyboard

        class KeyboardFilter
        {
            public Action<Key> filter;
            public bool receiveCancelled;
            public int priority;
        }

        List<KeyboardFilter> _keyboardFilters = new List<KeyboardFilter>();

        /// <summary>
        /// Registers a function that sees every key before the focused view does (and may cancel
        /// it); lower priorities go first. Unless receiveCancelled, a filter isn't given keys
        /// already cancelled.
        /// </summary>
        public void RegisterKeyboardFilter(Action<Key> filter, bool receiveCancelled = false, int priority = 0)
        {
            var entry = new KeyboardFilter() { filter = filter, receiveCancelled = receiveCancelled, priority = priority };
            int pos = _keyboardFilters.FindIndex(x => x.priority > priority);
            if (pos < 0)
                _keyboardFilters.Add(entry);
            else
                _keyboardFilters.Insert(pos, entry);
        }

        public void RevokeKeyboardFilter(Action<Key> filter)
        {
            _keyboardFilters.RemoveAll(x => x.filter == filter);
        }

        protected override void OnKeyEvent(Key key)
        {
            var target = _focusView ?? _rootView;
            key.TargetView = target;

            foreach (var f in _keyboardFilters.ToArray())
            {
                if (key.IsCancelled && !f.receiveCancelled)
                    continue;
                f.filter(key);
            }

            if (key.IsCancelled)
                return;

            target.DispatchKey(key);
        }

        protected override bool OnImeStart(bool canCompose)
        {
            return _focusView?.DispatchImeStart(canCompose) ?? false;
        }

        protected override void OnImeEnd()
        {
            _focusView?.DispatchImeEnd();
        }

        protected override void OnImeComposition(ImeCompositionString str)
        {
            _focusView?.DispatchImeComposition(str);
        }

        #endregion

        #region Pointer

        Dictionary<int, Touch> _touches = new Dictionary<int, Touch>();
        View _mouseView;
        Touch _mouseOverTouch;

        VectorI ToPixels(Vector pt) => DpiScale.ToPixels(pt);

        View HitTest(PointerKind kind, VectorI pixels)
        {
            return _topView.HitTest(kind, pixels, true);
        }

        protected override void OnPointerEvent(PointerEvent pev, int pointerId, Vector pt)
        {
            var pixels = ToPixels(pt);
            var pointerKind = PointerId.GetPointerKind(pointerId);

            // Hover tracking for the mouse
            if (pointerKind == PointerKind.Mouse)
                UpdateMousePresence(pixels, pev == PointerEvent.Over);

            switch (pev)
            {
                case PointerEvent.PrimaryDown:
                case PointerEvent.PrimaryDouble:
                case PointerEvent.AltDown:
                case PointerEvent.AltDouble:
                {
                    // A new press ends any touch still open for this pointer
                    if (_touches.TryGetValue(pointerId, out var previous))
                    {
                        _touches.Remove(pointerId);
                        previous.Update(TouchState.Cancelled);
                    }

                    var kind = pev == PointerEvent.AltDown || pev == PointerEvent.AltDouble ? TouchKind.RightMouse :
                               pointerKind == PointerKind.Touch ? TouchKind.Touch :
                               pointerKind == PointerKind.Pen ? TouchKind.Pen : TouchKind.LeftMouse;

                    var touch = new Touch(this, kind, pointerId);
                    if (pev == PointerEvent.PrimaryDouble || pev == PointerEvent.AltDouble)
                        touch.TapCount = 2;
                    _touches[pointerId] = touch;
                    touch.Update(TouchState.Down, pixels);

                    var view = HitTest(pointerKind, pixels);
                    view?.DispatchTouchEvent(touch);
                    break;
                }

                case PointerEvent.Drag:
                    if (_touches.TryGetValue(pointerId, out var dragTouch))
                        dragTouch.Update(TouchState.Move, pixels);
                    break;

                case PointerEvent.PrimaryUp:
                case PointerEvent.AltUp:
                    if (_touches.TryGetValue(pointerId, out var upTouch))
                    {
                        _touches.Remove(pointerId);
                        var captured = upTouch.IsCaptured;
                        upTouch.Update(TouchState.Up, pixels);

                        // A release that no gesture took goes to the view under it, as its press
                        // did (a menu item runs on it)
                        if (!captured)
                            HitTest(pointerKind, pixels)?.DispatchTouchEvent(upTouch);
                    }
                    break;

                case PointerEvent.Cancel:
                    if (_touches.TryGetValue(pointerId, out var cancelTouch))
                    {
                        _touches.Remove(pointerId);
                        cancelTouch.Update(TouchState.Cancelled, pixels);
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps the mouse presence and the mouse-over touch on the view under the mouse
        /// </summary>
        void UpdateMousePresence(VectorI pixels, bool moved)
        {
            var view = HitTest(PointerKind.Mouse, pixels);
            if (view != _mouseView)
            {
                var old = _mouseView;
                _mouseView = view;
                PresenceResolver.ChangeMousePresence(view, old);

                // The mouse-over touch follows the view under the mouse
                if (_mouseOverTouch != null)
                {
                    var t = _mouseOverTouch;
                    _mouseOverTouch = null;
                    t.Update(TouchState.Leave, pixels);
                }
                if (view != null)
                {
                    _mouseOverTouch = new Touch(this, TouchKind.MouseOver, PointerId.Mouse);
                    _mouseOverTouch.Update(TouchState.Enter, pixels);
                    view.DispatchTouchEvent(_mouseOverTouch);
                }
            }
            else if (moved && _mouseOverTouch != null)
            {
                _mouseOverTouch.Update(TouchState.Move, pixels);
            }
        }

        /// <summary>
        /// Takes over a touch moved here from another host, sending it to a view (or the view
        /// under it)
        /// </summary>
        internal void TransferTouchInternal(Touch touch, View targetView)
        {
            _touches[touch.Id] = touch;
            var view = targetView ?? HitTest(touch.PointerKind, touch.HostPixels);
            view?.DispatchTouchEvent(touch);
        }

        void CancelTouches()
        {
            var touches = _touches.Values.ToArray();
            _touches.Clear();
            foreach (var t in touches)
                t.Update(TouchState.Cancelled);

            if (_mouseOverTouch != null)
            {
                var t = _mouseOverTouch;
                _mouseOverTouch = null;
                t.Update(TouchState.Leave);
            }
        }

        protected override void OnCancelMode()
        {
            base.OnCancelMode();
            CancelTouches();
        }

        protected override void OnMouseEnterLeave(bool enter)
        {
            base.OnMouseEnterLeave(enter);
            if (!enter)
            {
                var old = _mouseView;
                _mouseView = null;
                PresenceResolver.ChangeMousePresence(null, old);
                if (_mouseOverTouch != null)
                {
                    var t = _mouseOverTouch;
                    _mouseOverTouch = null;
                    t.Update(TouchState.Leave);
                }
            }
        }

        protected override void OnWheelEvent(Vector point, Vector wheel)
        {
            var pixels = ToPixels(point);
            HitTest(PointerKind.Mouse, pixels)?.DispatchWheel(pixels, wheel);
        }

        protected override void OnSetCursor(Vector point)
        {
            var pixels = ToPixels(point);
            var view = HitTest(PointerKind.Mouse, pixels);
            if (view != null)
                view.DispatchSetCursor(pixels);
            else
                base.OnSetCursor(point);
        }

        protected override void OnContextMenu(PointerKind pointerKind, Vector? pt)
        {
            if (pt == null)
            {
                // From the keyboard: the focused view's menu
                (_focusView ?? _rootView).DispatchContextMenu(pointerKind, null, null);
                return;
            }

            var pixels = ToPixels(pt.Value);
            var view = HitTest(pointerKind, pixels) ?? _rootView;
            view.DispatchContextMenu(pointerKind, view, pixels);
        }

        #endregion

        #region Drag and drop

        Dictionary<string, int> _dropFormats = new Dictionary<string, int>();

        /// <summary>
        /// Counts the views accepting each drop format; the window accepts drops while any do
        /// </summary>
        internal void UpdateDropFormats(string[] formats, bool add)
        {
            if (formats == null)
                return;

            foreach (var f in formats)
            {
                _dropFormats.TryGetValue(f, out var count);
                count += add ? 1 : -1;
                if (count > 0)
                    _dropFormats[f] = count;
                else
                    _dropFormats.Remove(f);
            }

            var handler = _dropFormats.Count > 0 ? this : null;
            if (DropHandler != handler)
                DropHandler = handler;
        }

        IDropHandler _currentDropHandler;

        /// <summary>
        /// The drop handler of the view under a point, or of the nearest superview that takes the data
        /// </summary>
        IDropHandler FindDropHandler(IDragOperation op)
        {
            for (var v = HitTest(PointerKind.Mouse, ToPixels(op.Point)); v != null; v = v.Superview)
            {
                var handler = v.GetDropHandler(op.DataBundle);
                if (handler != null)
                    return handler;
            }
            return null;
        }

        DragAction IDropHandler.OnDragEnter(IDragOperation op)
        {
            _currentDropHandler = FindDropHandler(op);
            return _currentDropHandler?.OnDragEnter(op) ?? DragAction.None;
        }

        DragAction IDropHandler.OnDragOver(IDragOperation op)
        {
            var handler = FindDropHandler(op);
            if (handler != _currentDropHandler)
            {
                _currentDropHandler?.OnDragLeave();
                _currentDropHandler = handler;
                return _currentDropHandler?.OnDragEnter(op) ?? DragAction.None;
            }
            return _currentDropHandler?.OnDragOver(op) ?? DragAction.None;
        }

        void IDropHandler.OnDragLeave()
        {
            _currentDropHandler?.OnDragLeave();
            _currentDropHandler = null;
        }

        bool IDropHandler.OnDrop(IDragOperation op)
        {
            var handler = _currentDropHandler ?? FindDropHandler(op);
            _currentDropHandler = null;
            if (handler == null)
                return false;
            if (handler is View v && !v.OnWillDrop(op))
                return false;
            return handler.OnDrop(op);
        }

        #endregion
    }
}
