/*
 * Public face of a window client: it holds the renderer and the attached IWindowCore, forwards
 * IWindowClient and IInputHandler calls to protected virtual On* hooks for derived clients, and
 * leaves native work to the impl_ methods of the platform half of the class. Rendering runs
 * through on_Render, which brackets OnRender with renderer and timing hooks and ignores reentrant
 * calls. Pointer moves and drags may be held back, one per pointer, while an invalidation is
 * pending, and are sent once a non-move event arrives or after a render posts a flush.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Topten.GuiKit.Interop;
using Topten.GuiKit.DataTransfer;
using Topten.GuiKit.OpenGL;

namespace Topten.GuiKit
{
    public partial class WindowClient : IDisposable, IWindowClient, IInputHandler
	{
        /// <summary>
        /// The native window is created at construction, so a client has a handle before any window
        /// is attached.
        /// </summary>
        public WindowClient()
        {
            impl_WindowClient();
        }
        /// <summary>
        /// The finalizer passes false, which impl_Dispose hands on to the renderer's Dispose.
        /// </summary>
        ~WindowClient()
        {
            Dispose(false);
        }
	        
	    // Implement IDisposable.
	    public void Dispose()
	    {
	        Dispose(true);
	    }

	    /// <summary>
	    /// Dispose implementation
	    /// </summary>
	    /// <param name="disposing">True if Dispose is called directly by user code, false if called in Destructor</param>
        /// 
	    protected virtual void Dispose(bool disposing)
	    {
            impl_Dispose(disposing);
	        if (disposing)
	        {
	            // Tell the GC that the Finalize process no longer needs to be run for this object.
	            GC.SuppressFinalize(this);
	        }
	    }
	    

		public IntPtr Handle => impl_Handle();
		public bool DebugFlag { get; set; }
		public ScaleFactor DpiScale => (ScaleFactor)impl_GetDpiScale();
		public Size Size => impl_Size();
		
        public IWindowCore WindowCore { get { return _window; } }

        public Color BackgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }
        Color _backgroundColor = Color.Clear;

		/// <summary>
		/// The renderer is attached only while a window is attached; a swap detaches the old
		/// renderer first, and the whole client is invalidated in every case.
		/// </summary>
		public IClientRenderer Renderer
        {
            get => _renderer;
            set
            {
                if (_renderer!=null && _window!=null)
                    _renderer.Detach(this);

                _renderer = value;

                if (_renderer!=null && _window!=null)
                    _renderer.Attach(this);

                impl_InvalidateRect(null);
            }
        }

		public void Update()
		{
            impl_UpdateWindow();
		}

		/// <summary>
		/// Marks the renderer dirty and stamps the time only for the first invalidation before a
		/// render; later calls leave the stamp alone, so pointer throttling measures from the first
		/// one. This path does not call impl_InvalidateRect.
		/// </summary>
		public void Invalidate()
		{
            // Destoyed window?
			if (Handle == IntPtr.Zero)
				return;

            _renderer?.Invalidate(null);
            if (!_invalidatePending)
            {
				_timeOfLastInvalidate = Environment.TickCount;
                _invalidatePending = true;
            }
		}

        /// <summary>
        /// Same as Invalidate, but passes only the given rectangle to the renderer.
        /// </summary>
        public void InvalidateRect(Rectangle rect)
        {
            // Destoyed window?
            if (Handle == IntPtr.Zero)
                return;

            _renderer?.Invalidate(rect);
            if (!_invalidatePending)
            {
				_timeOfLastInvalidate = Environment.TickCount;
                _invalidatePending = true;
            }
		}
			

		/// <summary>
		/// Checks WindowCore rather than Handle, so a detached client skips the redraw.
		/// </summary>
		public void Redraw()
		{
            // Fully destroyed window?
			if (WindowCore == null)
				return;	
						
			using (DpiContext.EnterModeForWindow(Handle))
			{
				_renderer?.Redraw();
			}
		}

		public bool IsRectDirty(Rectangle rect)
		{
			return _renderer?.IsRectDirty(rect) ?? false;
		}

		/// <summary>
		/// A popup reports focus from being the active popup rather than from native focus.
		/// </summary>
		public bool HasFocus
		{
			get
			{
				if (_window is PopupWindow popoupWindow)
					return PopupWindow.ActivePopup == popoupWindow;

                return impl_HasFocus();
			}
		}

		public bool ContainsFocus
		{
			get
			{
				if (_window is PopupWindow popoupWindow)
					return PopupWindow.ActivePopup == popoupWindow;

                return impl_ContainsFocus();
			}
		}

		/// <summary>
		/// For a popup, taking focus means calling Track while it is tracking; a popup that is not
		/// tracking does nothing.
		/// </summary>
		public void TakeFocus()
		{
			if (_window is PopupWindow popupWindow)
			{
                if (popupWindow.IsTracking)
                     popupWindow.Track();
			}
			else
            {
                impl_TakeFocus();
			}
		}

        public IDropHandler DropHandler
        {
            get => _dropHandler;
            set
            {
                // impl_SetDropHandler runs before the field is set because it compares the old
                // handler with the new one.
                impl_SetDropHandler(value);
                _dropHandler = value;
            }
        }

		public Vector CursorPosition
		{
			get => impl_GetCursorPosition();
            set => impl_SetCursorPosition(value);
        }

        public void SetImeFont(Font font)
        {
            impl_SetImeFont(font);
        }

        public void SetImePosition(Rectangle? rect)
        {
            impl_SetImePosition(rect);
        }

        IDropHandler _dropHandler;

		protected virtual void OnSizeChanged()
		{
		}

		protected virtual void OnScaleChanged()
		{
		}

		protected virtual void OnSetFocus()
		{
		}

		protected virtual void OnKillFocus()
		{
		}

		/// <summary>
		/// The default sets the arrow cursor each time the pointer is over the client area.
		/// </summary>
		protected virtual void OnSetCursor(Vector point)
		{
            Application.CursorKind = CursorKind.Arrow;
		}

		// Raised after TranslateMessage
		protected virtual void OnKeyEvent(Key key)
		{
		}

        protected virtual void OnImeComposition(ImeCompositionString str)
        {
        }

        /// <summary>
        /// Returning false declines custom composition, so the IME keeps its own composition
        /// window.
        /// </summary>
        protected virtual bool OnImeStart(bool canCompose)
        {
            return false;
        }

        protected virtual void OnImeEnd()
        {
        }

		// Raised after TranslateMessage
		protected virtual void OnPointerEvent(PointerEvent pev, int pointerId, Vector pt)
		{
		}

		public bool ThrottlePointerEvents
		{
			get => _throttlePointerEvents;
			set => _throttlePointerEvents = value;
		}
		bool _throttlePointerEvents = true;

        Stopwatch sw = new Stopwatch();
		/// <summary>
		/// While an invalidation has been pending for more than 3 ms, an Over or Drag event is held
		/// per pointer instead of sent, replacing any earlier held event but keeping its first
		/// time. A held event older than 50 ms, or a move of another kind, is dropped and the new
		/// move sent at once. Any other event sends the held move first, keeping order.
		/// </summary>
		private void OnUnthrottledPointerEvent(PointerEvent pev, int pointerId, Vector pt)
		{
			if (_throttlePointerEvents)
			{
				int now = Environment.TickCount;

				// Convert moves to unthrottled + throttled so that the user can see some intermediate state
				if (pev == PointerEvent.Over || pev==PointerEvent.Drag)
				{
					bool found = _throttledPointerEvents.TryGetValue(pointerId, out ThrottledPointerEvent tpev);
					if (found)
					{
						// E.g. with an invalidation at t=100, moves at 104 and 120 are held as one
						// entry timed 104; a move at 160 finds 56 ms elapsed and is sent directly.
						if (now - tpev.time > 50 || tpev.pev != pev)
						{
                            _throttledPointerEvents.Remove(pointerId);

                            // Send unthrottled move
                            OnPointerEvent(pev, pointerId, pt);
                            return;
						}
                    }

                    // Throttle events until the next Invalidate is processed
                    if (_invalidatePending && now - _timeOfLastInvalidate > 3)
                    {
                        _throttledPointerEvents[pointerId] = new ThrottledPointerEvent
                        {
                            time = found ? tpev.time : now,
                            pev = pev,
                            pointerId = pointerId,
                            pt = pt,
                        };
                        return;
                    }
                }
                else
                {
                    // Any non-move event will flush any existing move events
                    if (_throttledPointerEvents.TryGetValue(pointerId, out ThrottledPointerEvent tpev))
                    {
                        OnPointerEvent(tpev.pev, pointerId, tpev.pt);
                        _throttledPointerEvents.Remove(pointerId);
                    }
				}
            }

            // Send unthrottled move
            OnPointerEvent(pev, pointerId, pt);
		}

        /// <summary>
        /// Held move per pointer id; emptied by on_ThrottledPointerFlush.
        /// </summary>
        Dictionary<int, ThrottledPointerEvent> _throttledPointerEvents = new Dictionary<int, ThrottledPointerEvent>();


		protected virtual void OnCancelMode()
		{
		}

		protected virtual void OnMouseEnterLeave(bool enter)
		{
		}

		protected virtual void OnWheelEvent(Vector point, Vector wheel)
		{
		}


		protected virtual void OnContextMenu(PointerKind pointerKind, Vector? pt)
		{
		}

		protected virtual void OnAttachWindow()
		{
		}

		protected virtual void OnDetachWindow()
		{
		}

		protected virtual void OnThemeChanged()
		{
		}

		protected virtual void OnWindowWillShow()
		{
		}

		protected virtual void OnWindowDidShow()
		{
		}

		protected virtual void OnWindowWillHide()
		{
		}

		protected virtual void OnWindowDidHide()
		{
		}

		protected virtual void OnWindowActivate()
		{
		}

		protected virtual void OnWindowDeactivate()
		{
		}

		protected virtual void OnWillCreateOpenGLContext()
		{
		}

        private DeviceContext OpenGLDeviceContext => (_renderer as OpenGLClientRenderer)?.OpenGLDeviceContext;

        protected virtual void OnDidCreateOpenGLContext()
		{
		}

		protected virtual void OnWillDestroyOpenGLContext()
		{
		}

        /// <summary>
        /// Restarts the stopwatch that OnDidRender reads; an override that skips base leaves it
        /// unreset.
        /// </summary>
        protected virtual void OnWillRender()
		{
            _sw.Restart();
        }

        public double AvgRenderTime { get { return _maRender.Value; } }
        MovingAverage _maRender = new MovingAverage(10);
        Stopwatch _sw = new Stopwatch();

        public double FrameRate { get { return _frameRate.Value; } }
        FrameRateCalculator _frameRate = new FrameRateCalculator();

        protected virtual void OnDidRender()
		{
			_maRender.Add((double)_sw.Elapsed.Ticks / Stopwatch.Frequency);
            _frameRate.Update();
            impl_FlushWheelEvents();
		}

        protected virtual void OnRender()
        {
            OnDraw(_renderer.GetDrawingContext());
        }

        protected virtual void OnDraw(DrawingContext ctx)
        {
            // A window that is not layered has an opaque ground (white, unless a colour is set) where no view draws one
            ctx.Clear(BackgroundColor == Color.Clear && !_layeredRendering ? Color.White : BackgroundColor);

        }

        protected virtual Size? OnMeasureSize(ScaleFactor dpi, MeasureKind measureKind)
        {
            return null;
        }

		protected virtual bool OnPreviewKeyEvent(Key key)
		{
			return false;
		}

        public virtual object GetContentObject()
        {
            return null;
        }

        /// <summary>
        /// The window is stored first, then theme and attach hooks run, then the renderer attaches,
        /// and the native attach goes last because in layered mode it renders at once and needs the
        /// renderer attached.
        /// </summary>
        void IWindowClient.AttachWindow(IWindowCore window)
        {
            _window = window;
            OnThemeChanged();
            OnAttachWindow();
            _renderer?.Attach(this);
            impl_OnAttachWindow();
        }

        /// <summary>
        /// Reverse of AttachWindow: native detach revokes drag-drop, then the renderer and hooks
        /// detach, and the window is cleared last.
        /// </summary>
        void IWindowClient.DetachWindow()
        {
            impl_OnDetachWindow();
            _renderer?.Detach(this);
            OnDetachWindow();
            _window = null;
        }

        void IWindowClient.WindowDidChangeScale()
        {
            on_ScaleChanged();
        }

        void IWindowClient.ThemeChanged()
        {
            OnThemeChanged();
        }

        void IWindowClient.WindowWillOpen()
        {
            OnWindowWillShow();
        }

        void IWindowClient.WindowDidOpen()
        {
            OnWindowDidShow();
        }

        void IWindowClient.WindowWillClose()
        {
            OnWindowWillHide();
        }

        void IWindowClient.WindowDidClose()
        {
            OnWindowDidHide();
        }

        void IWindowClient.WindowActivate()
        {
            OnWindowActivate();
        }

        void IWindowClient.WindowDeactivate()
        {
            OnWindowDeactivate();
        }

        Size? IWindowClient.MeasureSize(ScaleFactor dpi, MeasureKind measureKind)
        {
            return OnMeasureSize(dpi, measureKind);
        }


        /// <summary>
        /// Popup activation stands in for native focus changes.
        /// </summary>
        void IWindowClient.OnContainingPopupActive(bool active)
        {
            if (active)
                OnSetFocus();
            else
                OnKillFocus();
        }

        bool IWindowClient.OnPreviewKeyEvent(Key key)
        {
            return OnPreviewKeyEvent(key);
        }


		internal void on_WillCreateOpenGLContext()
		{
            OnWillCreateOpenGLContext();
		}

        internal void on_DidCreateOpenGLContext()
		{
            OnDidCreateOpenGLContext();
		}

        internal void on_WillDestroyOpenGLContext()
		{
            OnWillDestroyOpenGLContext();
		}

			
		bool _inRender = false;

        /// <summary>
        /// A render arriving while one runs is ignored. Renderer hooks wrap OnRender and run even
        /// if it throws; afterwards a flush of held pointer moves is posted if any remain, and the
        /// pending flag is cleared so the next Invalidate restarts the throttle clock.
        /// </summary>
        internal void on_Render(object osContext)
        {
            if (_inRender)
                return;

            _inRender = true;
            try
            {
				OnWillRender();
				_renderer.OnWillRender(osContext);
				try
				{
					OnRender();
				}
				finally
				{
					_renderer.OnDidRender(osContext);
					OnDidRender();
                }
			}
			finally
			{
                _inRender = false;
            }

			if (_throttlePointerEvents && _throttledPointerEvents.Count!=0)
                impl_PostThrottledPointerFlush();
			
			_invalidatePending = false;
        }

		/// <summary>
		/// Sends every held move, then clears them all; reached through WM_TICK after a render.
		/// </summary>
		private void on_ThrottledPointerFlush()
		{
			foreach (var tpev in _throttledPointerEvents.Values)
			{
				OnPointerEvent(tpev.pev, tpev.pointerId, tpev.pt);
			}
			_throttledPointerEvents.Clear();
		}

		struct ThrottledPointerEvent
		{
			public int time;
			public PointerEvent pev;
			public int pointerId;
			public Vector pt;
		}

        private void on_ScaleChanged()
        {
            using (UISynchronizationContext.NonAlertable)
            {
                _renderer?.WindowDidChangeScale();
                OnScaleChanged();
            }
        }

        private void on_SizeChanged()
        {
            using (UISynchronizationContext.NonAlertable)
            {
                if (WindowCore != null)
                {
                    OnSizeChanged();
                }
            }
        }

        bool IInputHandler.OnKeyEvent(Key key)
        {
            OnKeyEvent(key);
            // The result is the key's IsCancelled state after the hook has run.
            return key.IsCancelled;
        }


        bool IInputHandler.OnPointerEvent(PointerEvent pev, int pointerId, ScreenCoord coord)
        {
            // Coordinates are converted to client space before throttling.
            OnUnthrottledPointerEvent(pev, pointerId, coord.Get(this));

			// Windows requires us to return false (unhandled) for right, middle and x-mouse button down/up events
			// otherwise we don't get the follow up events.
			if (pev == PointerEvent.AltDown || pev == PointerEvent.AltDouble || pev == PointerEvent.AltUp)
				return false;
            
            return true;
        }

        bool IInputHandler.OnWheelEvent(ScreenCoord coord, Vector wheel)
        {
            OnWheelEvent(coord.Get(this), wheel);
            return true;
        }

        void IInputHandler.OnMouseEnterLeave(bool enter)
        {
            OnMouseEnterLeave(enter);
        }

        void IInputHandler.OnCancelMode()
        {
            OnCancelMode();
        }


		/// <summary>
		/// Link Invalidate to pointer throttling; on_Render clears the flag.
		/// </summary>
		private bool _invalidatePending;
		private int _timeOfLastInvalidate;

        IWindowCore _window;
        IClientRenderer _renderer;
    }
}
