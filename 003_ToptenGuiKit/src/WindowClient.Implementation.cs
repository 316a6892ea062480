/*
 * Binds a window client to a Win32 child window: it creates the window handle, subclasses it so
 * its messages reach WndProc, and hands pointer and key input to a WinInputDispatcher. WndProc
 * handles paint, size, focus, cursor, context-menu, DPI and IME messages itself, and passes
 * anything it does not consume to the subclass's default procedure. Painting takes one of two
 * paths, chosen when a window is attached: ordinary WM_PAINT rendering, or layered rendering
 * queued through a UI-thread callback. The class also acts as a COM drop target, keeping one
 * DragOperation from DragEnter until DragLeave or Drop disposes it, and it tracks IME composition
 * state across several messages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

using Topten.GuiKit.Interop;
using Topten.GuiKit.DataTransfer;

namespace Topten.GuiKit
{
    partial class WindowClient : WinApi.IDropTarget, IWndProc
    {
        /// <summary>
        /// Native window handle; set to zero by impl_Dispose, and impl_InvalidateRect, Invalidate
        /// and InvalidateRect all return early once it is zero.
        /// </summary>
        nint _handle;
        /// <summary>
        /// Subclass wrapper that routes the window's messages to IWndProc.WndProc, supplies
        /// DefWndProc for messages not consumed here, and destroys the window on dispose.
        /// </summary>
        WeakSubclass _subClass;
        WinInputDispatcher _winInputDispatcher;

        // If the OS opts for layered rendering, we natively render into
        //  client renderer, bypassing the HWND window surface.
        internal bool _layeredRendering = false;
        /// <summary>
        /// Set while a layered render callback is queued, so a burst of invalidations queues at
        /// most one callback; the callback clears it before rendering.
        /// </summary>
        bool _layeredRenderPending = false;  

		/// <summary>
		/// Order matters: the handle must exist before Subclass wraps it, and the input dispatcher
		/// is constructed with that same handle.
		/// </summary>
		private void impl_WindowClient()
		{
			_handle = CreateWindowHandle();
            Subclass();
			_winInputDispatcher = new WinInputDispatcher(this, _handle);
		}

        /// <summary>
        /// The window is created under the Window DPI mode as a child of the desktop window with no
        /// WS_VISIBLE style, at 100,100 with size 800x600. Virtual so a derived client can create a
        /// different window.
        /// </summary>
        internal virtual nint CreateWindowHandle()
        {
            using (DpiContext.EnterMode(DpiMode.Window))
            {
                return WinApi.CreateWindowEx(
                                    0,
                                    GenericWindow.ClassName,
                                    "",
                                    WinApi.WS_CHILD | WinApi.WS_CLIPSIBLINGS | WinApi.WS_CLIPCHILDREN,
                                    100,100,
                                    800,600,
                                    WinApi.GetDesktopWindow(),
                                    IntPtr.Zero,
                                    IntPtr.Zero,
                                    IntPtr.Zero);
            }
        }

		/// <summary>
		/// The renderer is disposed first, then the window is destroyed through the subclass, then
		/// the handle is zeroed so later invalidation calls return early.
		/// </summary>
		private protected void impl_Dispose(bool disposing)
		{
            _renderer?.Dispose(disposing);
            _subClass.DestroyWindowSafe();
            _handle = IntPtr.Zero;
		}

        private double impl_GetDpiScale()
        {
            return DpiContext.ScaleForWindow(Handle);
        }

        private Size impl_Size()
        {
            WinApi.GetClientRect(_handle, out var r);
            // The client rect is in physical pixels; multiplying by the reciprocal of the DPI
            // scale gives logical units, e.g. a 1200x900 client area at scale 1.5 reports 800x600.
            return new Size(r.Width, r.Height).Scale((ScaleFactor)1/DpiScale);
        }

		private nint impl_Handle()
		{
            return _handle;
		}

        private void Subclass()
        {
            _subClass =new WeakSubclass(_handle, this);
            _subClass.DontDestroyChildWindows = true;
        }

        nint IWndProc.WndProc(nint hWnd, uint msg, nint wParam, nint lParam)
        {
            return WndProc(hWnd, msg, wParam, lParam);
        }

        private void impl_UpdateWindow()
        {
            WinApi.UpdateWindow(Handle);
        }

		/// <summary>
		/// Two invalidation paths: for layered windows the rectangle is ignored and a full
		/// OnUpdateLayer render is queued on the UI thread; otherwise the rectangle, or the whole
		/// client area when it is null, is marked for a later WM_PAINT without erasing the
		/// background.
		/// </summary>
		internal void impl_InvalidateRect(Rectangle? rootRect)
		{
            if (_handle == IntPtr.Zero)
                return;

			if (_layeredRendering)
			{
				if (!_layeredRenderPending)
				{
					_layeredRenderPending = true;
					// The flag is cleared before rendering, so an invalidation raised during the
					// render queues a fresh callback instead of being lost.
					UIThread.Callback(() =>
					{
                        if (_layeredRenderPending)
                        {
							_layeredRenderPending = false;
                            OnUpdateLayer();
                        }
					});
				}
			}
            else
            {
                if (rootRect is Rectangle r)
                {
                    using (DpiContext.EnterModeForWindow(Handle))
                    {
                        // The logical rectangle is turned into a Win32 RECT using the DPI scale,
                        // inside the window's own DPI mode.
                        WinApi.RECT rc = GeometryUtils.ToWin32(r, DpiScale);
                        WinApi.InvalidateRect(Handle, ref rc, false);
                    }
                }
				else
				{
					WinApi.InvalidateRect(Handle, IntPtr.Zero, false);
				}
			}
		}

		private bool impl_HasFocus()
		{
			return WinApi.GetFocus() == Handle;
		}

		private bool impl_ContainsFocus()
		{
			var focusHwnd = WinApi.GetFocus();
			// True when the focused window is this one or any descendant of it.
			return Handle == focusHwnd || WinApi.IsChild(Handle, focusHwnd);
		}

		private void impl_TakeFocus()
		{
            // Don't explicitly take focus if we're a PopupWindow to 
            // avoid stealing activation from the current window.
            if (_window is PopupWindow)
            {
                return;
            }
			WinApi.SetFocus(Handle);
		}

        private void impl_OnAttachWindow()
        {
            // Layered rendering is chosen only when the attached window core carries
            // WS_EX_LAYERED; an initial layer render follows at once, because OnWmPaint draws
            // nothing in that mode.
            if ((WinApi.GetWindowLong(WindowCore.Handle, WinApi.GWL_EXSTYLE) & WinApi.WS_EX_LAYERED) != 0)
            {
                _layeredRendering = true;
                OnUpdateLayer();
            }
        }

		private void impl_OnDetachWindow()
		{
			// Revokes the drag-drop registration made while a handler is set, and leaves layered
			// mode so the next attach tests the style again.
			if (_dropHandler != null)
				WinApi.RevokeDragDrop(Handle);
            _layeredRendering = false;
		}

        private void impl_SetDropHandler(IDropHandler value)
        {
		    // Registration changes only when the handler switches between null and non-null;
		    // replacing one handler with another keeps the existing registration. The DropHandler
		    // setter calls this before storing the new value, so _dropHandler still holds the old
		    // handler here. With a zero handle nothing is registered or revoked.
		    if (Handle != IntPtr.Zero && (_dropHandler == null) != (value == null))
		    {
                // Attach or detach?
                if (value != null)
                {
                    // The drop target object is held in a field for as long as it is registered,
                    // and the field is cleared on revoke.
                    _weakDropTarget = new WeakDropTarget(this);
                    WinApi.RegisterDragDrop(Handle, _weakDropTarget);
                }
                else
                {
                    _weakDropTarget = null;
                    WinApi.RevokeDragDrop(Handle);
                }
            }
        }
		
		private void impl_SetCursorPosition(Vector pos)
		{
			CursorUtils.SetPosition(_handle, pos);
		}

		private Vector impl_GetCursorPosition()
		{
			return CursorUtils.GetPosition(_handle);
		}

        private void impl_SetImeFont(Font font)
        {
            // Builds a LOGFONT from the font and sends it to the default IME window; the height is
            // the negated font size, which under LOGFONT's convention selects by character height.
            WinApi.LOGFONT r = new WinApi.LOGFONT();
            r.lfCharSet = 1;
            r.lfHeight = -(int)font.Size;
            r.lfWeight = font.Weight;
            r.lfQuality = 4;
            r.lfItalic = 0;
            r.lfFaceName = font.FamilyName;
            WinApi.SendMessage(WinApi.ImmGetDefaultIMEWnd(_handle), WinApi.WM_IME_CONTROL, 10, ref r);
        }

        /// <summary>
        /// Places the IME windows from _imePosition; does nothing unless a composition is active
        /// and an input context is available, and releases the context it acquired.
        /// </summary>
        private void UpdateImePosition()   
        {
            if (!_imeActive)
                return;
            var hIMC = WinApi.ImmGetContext(_handle);
            if (hIMC == IntPtr.Zero)
                return;
            if (_imePosition is Rectangle rt)
            {
                var r = GeometryUtils.ToWin32(rt, DpiScale);
                // The composition window takes the rectangle as its area; its current position is
                // the bottom-left when the client draws the composition itself and the top-left
                // otherwise.
                WinApi.COMPOSITIONFORM comp = new()
                    {
                        dwStyle = WinApi.CFS_RECT,
                        ptCurrentPos = GeometryUtils.ToWin32(_imeCustomCompose ? rt.BottomLeft : rt.TopLeft, DpiScale),
                        rcArea = r
                    };
                WinApi.ImmSetCompositionWindow(hIMC, ref comp);

                // The candidate list is placed at the rectangle's bottom-left only while it is
                // open; IMN_OPENCANDIDATE re-runs this method so it lands there when it appears.
                if (_imeCandidateOpen)
                {
                    WinApi.CANDIDATEFORM frm = new WinApi.CANDIDATEFORM
                    {
                        dwStyle = WinApi.CFS_CANDIDATEPOS,
                        ptCurrentPos = GeometryUtils.ToWin32(rt.BottomLeft, DpiScale)
                    };
                    WinApi.ImmSetCandidateWindow(hIMC, ref frm);
                }
            }
            else
            {
                // With no rectangle the composition window goes back to the IME's default
                // placement.
                WinApi.COMPOSITIONFORM comp = new WinApi.COMPOSITIONFORM()
                {
                    dwStyle = WinApi.CFS_DEFAULT,
                    rcArea = new WinApi.RECT()
                };
                WinApi.ImmSetCompositionWindow(hIMC, ref comp);
            }
			WinApi.ImmReleaseContext(_handle, hIMC);
        }

        private void impl_SetImePosition(Rectangle? rect)
        {
            _imePosition = rect;
            UpdateImePosition();
        }

        private void OnWmPaint()
        {
            // For layered windows, we render into the texture using UpdateLayer instead.
            if (_layeredRendering)
            {
                return;
            }

			// OnWmPaint passes 0 and OnUpdateLayer passes 1 as the render context; the two paths
			// differ only in this value.
			on_Render(0);
        }

        /// <summary>
        /// Drag state shared by the IDropTarget methods: created in DragEnter, updated in DragOver,
        /// disposed and cleared by DragLeave or Drop.
        /// </summary>
        WindowClient.DragOperation _dragOperation;

        private protected void OnUpdateLayer()
        {
            // A null WindowCore means the client is detached, so there is nothing to render into.
            if (WindowCore==null)
                return;
			on_Render(1);
        }

        /// <summary>
        /// Messages that finish their own handling return straight away; the rest fall through the
        /// switch to the IME key pass-through, then the input dispatcher, then the subclass's
        /// default procedure. Virtual so a derived client can intercept messages first.
        /// </summary>
        private protected virtual nint WndProc(nint hWnd, uint message, nint wParam, nint lParam)
        {
            switch(message)
            {
                case WinApi.WM_TICK:   // Posted for throttled pointer flushing
					on_ThrottledPointerFlush();
                    break;

                case WinApi.WM_ENTERIDLE:
                    Application.on_EnterIdle();
                    break;

                case WinApi.WM_SIZE:
                    on_SizeChanged();
                    break;

                case WinApi.WM_CONTEXTMENU:
                {
                    // Get coords in screen space
                    var pt = new WinApi.POINT((short)((uint)lParam & 0xffff), (short)((uint)lParam >> 16));

                    // Invoke context menu handler
                    if (pt.X == -1 && pt.Y == -1)
                    {
                        // X and Y both -1 mean the menu was requested from the keyboard, so no
                        // point is passed.
                        OnContextMenu(PointerKind.None, null);
                    }
                    else
                    {
                        WinApi.ScreenToClient(_handle, ref pt);
                        OnContextMenu(PointerKind.Mouse, GeometryUtils.FromWin32(pt, DpiScale));
                    }
                    return IntPtr.Zero;
                }

                case WinApi.WM_SETFOCUS:
                    OnSetFocus();
                    break;

                case WinApi.WM_KILLFOCUS:
                    OnKillFocus();
                    break;

                case WinApi.WM_SETCURSOR:
                {
                    // Is this over our client area?
                    if ((((int)(long)lParam) & 0x1f) != WinApi.HTCLIENT)
                        break;

                    // Get cursor coords in client space
                    WinApi.GetCursorPos(out var p);
                    WinApi.ScreenToClient(Handle, ref p);

                    // Work out the logical point under the cursor
                    Vector pt = GeometryUtils.FromWin32(p, DpiScale);

                    // Set the cursor
                    OnSetCursor(pt);
                    // Returning 1 stops further cursor handling so the default procedure does not
                    // replace the cursor OnSetCursor chose; non-client hits broke out earlier and
                    // get default handling.
                    return 1;
                }

                case WinApi.WM_ERASEBKGND:
                {
                    // Only a set background colour is painted here; with Color.Clear zero is
                    // returned without filling anything.
                    if (_backgroundColor != Color.Clear)
                    {
                        // Fill background
                        WinApi.RECT r;
                        WinApi.GetClientRect(_handle, out r);
                        // The mask keeps the low 24 bits of the colour value for CreateSolidBrush
                        // and drops the top byte; the brush is deleted right after filling.
                        var brush = WinApi.CreateSolidBrush(_backgroundColor.Value & 0x00ffffff);
                        WinApi.FillRect(wParam, ref r, brush);
                        WinApi.DeleteObject(brush);
                        return 1;
                    }
                    return IntPtr.Zero;
                }

                case WinApi.WM_GETDLGCODE:
                    // Claiming all keys stops dialog navigation from taking Tab, Enter and arrow
                    // keys away from this window.
                    return 4;     // DLGC_WANTALLKEYS

                case WinApi.WM_PAINT:
                    OnWmPaint();
                    break;

                case WinApi.WM_DPICHANGED:
                    // Scale changes are forwarded only when the window is DPI aware.
                    if (DpiContext.IsWindowDpiAware(Handle))
                        on_ScaleChanged();
                    break;

                case WinApi.WM_IME_STARTCOMPOSITION:
                    {
                        // Marks the composition active; _imeCompositionStarting makes the next
                        // composition string report Start.
                        _imeActive = true;
                        _imeCompositionStarting = true;

                        // Let's see if we can composite it ourselves?
                        bool hasSpecialUI = DoesImeHaveSpecialUI();
                        // Custom composition needs both: the client accepts through OnImeStart and
                        // the IME has no special UI. Returning zero then skips the default
                        // procedure and its own composition window; otherwise the message falls
                        // through to it.
                        _imeCustomCompose = OnImeStart(!hasSpecialUI) && !hasSpecialUI;
                        if (_imeCustomCompose)
                            return IntPtr.Zero;
                    }
                    break;

                case WinApi.WM_IME_ENDCOMPOSITION:
                    _imeActive = false;
                    _imeCandidateOpen = false;
                    // Reset to true so the first string of the next composition session reports
                    // Start.
                    _imeCompositionStarting = true;
                    OnImeEnd();
                    break;

                case WinApi.WM_IME_NOTIFY:
                    switch ((uint)wParam)
                    {
                        case WinApi.IMN_CLOSECANDIDATE:
                            _imeCandidateOpen = false;
                            break;

                        case WinApi.IMN_OPENCANDIDATE:
                            _imeCandidateOpen = true;
                            UpdateImePosition();
                            break;
                    }
                    break;

                case WinApi.WM_IME_COMPOSITION:
                    if (_imeCustomCompose)
                    {
                        // lParam carries the GCS_* change flags that tell BuildCompositionString
                        // which parts to read.
                        var comp = BuildCompositionString((int)lParam);
                        if (comp!=null)
                        {
                            OnImeComposition(comp);
                            // After a Finish the next string counts as a new Start; any other kind
                            // clears the flag so later strings report Update or Finish.
                            _imeCompositionStarting = comp.Kind == ImeComposeKind.Finish;
                        }
                    }
                    break;

                case WinApi.WM_IME_REQUEST:
                    if (_imeCustomCompose)
                    {
                        // With custom composition, IME requests are answered with zero instead of
                        // going to the default procedure.
                        return IntPtr.Zero;
                    }
                    break;
            }

            if (_imeActive)
            {
                // Forward WM_KEYUP & WM_KEYDOWN to DefWndProc (and not our custom WM_KEYDOWN/WM_KEYUP processing)
                // If we want to be able to compose using backspace, enter, arrow keys, etc..
                if (message == WinApi.WM_KEYDOWN || message == WinApi.WM_KEYUP)
                    return _subClass.DefWndProc(hWnd, message, wParam, lParam);
            }

            // Delegate WM_MOUSEMOVE, etc... to WinInputDispatcher
			if (_winInputDispatcher.Dispatch(hWnd, message, wParam, lParam))
				return IntPtr.Zero;

            // All other messages...

            // Forward to subclass
            return _subClass.DefWndProc(hWnd, message, wParam, lParam);
		}

        /// <summary>
        /// Reads the property bits of the IME for the current thread's keyboard layout and reports
        /// special UI when the first tested bit is clear or the second is set; either way
        /// WM_IME_STARTCOMPOSITION then declines custom composition.
        /// </summary>
        private bool DoesImeHaveSpecialUI()
        {
            var imeProps = WinApi.ImmGetProperty(WinApi.GetKeyboardLayout(0), 4u);    // IGP_PROPERTY
            return (imeProps & 0x00010000) == 0 || (imeProps & 0x00020000)!=0;
        }


        /// <summary>
        /// Reads only the parts named in flags, and returns null when no input context is
        /// available.
        /// </summary>
        private ImeCompositionString BuildCompositionString(int flags)
        {
            // Get IMM context
            var hIMC = WinApi.ImmGetContext(_handle);
            if (hIMC == IntPtr.Zero)
                return null;

			// Build IME composition
			ImeCompositionString comp = new ImeCompositionString();

            // Get result string
			if ((flags & WinApi.GCS_RESULTSTR) != 0)
            {
                comp.Result = WinApi.ImmGetCompositionString(hIMC, WinApi.GCS_RESULTSTR);
            }

            // Get composition string
            if ((flags & WinApi.GCS_COMPSTR) != 0)
            {
                comp.Composition = WinApi.ImmGetCompositionString(hIMC, WinApi.GCS_COMPSTR);
            }

            // Composition caret position
            if ((flags & WinApi.GCS_CURSORPOS) != 0)
            {
				comp.CaretPosition = WinApi.ImmGetCompositionString(hIMC, WinApi.GCS_CURSORPOS, IntPtr.Zero, 0);
            }
            else
            {
                // Without a caret flag the caret sits at the end of the full string.
                comp.CaretPosition = comp.FullString.Length;
            }

            if ((flags & WinApi.GCS_COMPATTR) != 0)
            {
                // Attribute bytes, one per character, are run-length grouped into ranges. E.g.
                // bytes [1,1,0,0,0] give {Offset 0, Length 2, Kind 1} and {Offset 2, Length 3,
                // Kind 0}; a null or empty byte array gives an empty Attributes array.
                var raw = WinApi.ImmGetCompositionStringBytes(hIMC, WinApi.GCS_COMPATTR);
                List<ImeCompositionString.AttributeRange> attrs = new List<ImeCompositionString.AttributeRange>();
                if (raw != null)
                {
					int start = 0;
					for (int i = 1; i < raw.Length; i++)
					{
						if (raw[i] != raw[i - 1])
						{
							if (i > start)
								attrs.Add(new ImeCompositionString.AttributeRange { Offset = start, Length = i - start, Kind = (ImeCompositionString.Attribute)raw[i-1] });
							start = i;
						}
					}
					if (start < raw.Length)
						attrs.Add(new ImeCompositionString.AttributeRange { Offset = start, Length = raw.Length - start, Kind = (ImeCompositionString.Attribute)raw[raw.Length-1] });
				}
				comp.Attributes = attrs.ToArray();
			}

            // Kind is Start for the first string of a session, Finish when no composition text was
            // requested or none came back, and Update otherwise.
            if (_imeCompositionStarting)
                comp.Kind = ImeComposeKind.Start;
            else if (comp.Composition==null)
                comp.Kind = ImeComposeKind.Finish;
            else
                comp.Kind = ImeComposeKind.Update;

            // Release the IMM context
            WinApi.ImmReleaseContext(_handle, hIMC);
	
            // Finish off
            return comp;
        }

        /// <summary>
        /// IME state shared across the WM_IME_* messages: active between start and end of a
        /// composition, starting selects the Start kind, custom compose means the client draws the
        /// composition, candidate open tracks IMN_OPENCANDIDATE and IMN_CLOSECANDIDATE.
        /// </summary>
        bool _imeActive;
        bool _imeCompositionStarting;
        bool _imeCustomCompose;
        bool _imeCandidateOpen;
        /// <summary>
        /// Last rectangle given to SetImePosition, in logical units; null restores the default IME
        /// placement.
        /// </summary>
        Rectangle? _imePosition;
		WeakDropTarget _weakDropTarget;

		/// <summary>
		/// The code maps key-state bit 0x20 to Alt, 4 to Shift and 8 to Control, ignoring other
		/// bits; e.g. 0x0C gives Shift and Control.
		/// </summary>
		private static KeyModifier DropKeys(uint keyState)
        {
            var ret = KeyModifier.None;
		    if ((keyState & 0x20) != 0)  ret|= KeyModifier.Alt;
		    if ((keyState & 4) != 0)  ret|= KeyModifier.Shift;
		    if ((keyState & 8) != 0)  ret|= KeyModifier.Control;
            return ret;
        }

        /// <summary>
        /// Drop points arrive in screen pixels; in per-window DPI mode they are first converted to
        /// logical per-monitor points, then made client-relative, then scaled to logical units.
        /// </summary>
        Vector ClientPointFromScreenPixels(WinApi.POINT p)
        {
            if (SystemMetrics.DpiMode == DpiMode.Window)
            {
                WinApi.PhysicalToLogicalPointForPerMonitorDPI(Handle, ref p);
            }
            WinApi.ScreenToClient(Handle, ref p);
            return DpiScale.ToPoints(new VectorI(p.X, p.Y));
        }


        /// <summary>
        /// Wraps the offered data in a new DragOperation and asks the handler; a non-None answer
        /// brings the top-level window to the foreground. Without a handler, effect 0 refuses the
        /// drag.
        /// </summary>
        void WinApi.IDropTarget.DragEnter(IDataObject dataObject, uint keyState, WinApi.POINT winPoint, ref uint effect)
        {
            using (DpiContext.EnterModeForWindow(WindowCore.Handle))
            {
                if (_dropHandler != null)
                {
                    _dragOperation = new DragOperation(DataTransfer.DataBundle.FromDataObject(dataObject));

                    var pt = ClientPointFromScreenPixels(winPoint);
                    _dragOperation.Update(pt, keyState, effect);
                    var action = _dropHandler.OnDragEnter(_dragOperation);
					if (action != DataTransfer.DragAction.None)
                        WinApi.SetForegroundWindow(WinApi.GetTopLevelWindow(WindowCore.Handle));
                    // MapReturnAction also records the action inside the operation, so Drop can
                    // reuse it.
                    effect = _dragOperation.MapReturnAction(action);
                }
                else
                {
                    effect = 0;
                }
            }
        }


        void WinApi.IDropTarget.DragOver(uint keyState, WinApi.POINT winPoint, ref uint effect)
        {
            using (DpiContext.EnterModeForWindow(WindowCore.Handle))
            {
                // DragOver needs the DragOperation made by DragEnter; without one the drag is
                // refused with effect 0.
                if (_dropHandler != null && _dragOperation !=null)
                {
                    var pt = ClientPointFromScreenPixels(winPoint);
                    _dragOperation.Update(pt, keyState, effect);
                    var action = _dropHandler.OnDragOver(_dragOperation);
					if (action != DataTransfer.DragAction.None)
                        WinApi.SetForegroundWindow(WinApi.GetTopLevelWindow(WindowCore.Handle));
                    effect = _dragOperation.MapReturnAction(action);
                }
                else
                {
                    effect = 0;
                }
            }
        }

        /// <summary>
        /// The finally block disposes the drag data even if the handler throws, and clears the
        /// field so later DragOver or Drop calls refuse.
        /// </summary>
        void WinApi.IDropTarget.DragLeave()
        {
            using (DpiContext.EnterModeForWindow(WindowCore.Handle))
            {
                try
                {
                    if (_dropHandler != null)
                    {
                        _dropHandler.OnDragLeave();
                    }
                }
                finally
                {
					_dragOperation?.Dispose();
					_dragOperation = null;
				}
            }
        }

        void WinApi.IDropTarget.Drop(IDataObject dataObject, uint keyState, WinApi.POINT winPoint, ref uint effect)
        {
            using (DpiContext.EnterModeForWindow(WindowCore.Handle))
            {
                try
                {
                    if (_dropHandler!=null && _dragOperation!=null)
                    {
                        var pt = ClientPointFromScreenPixels(winPoint);
                        _dragOperation.Update(pt, keyState, effect);

                        // Replaces the key-derived action with the one last returned from
                        // DragEnter or DragOver, so the drop performs what the source was last
                        // told.
                        _dragOperation.PrepareDrop();

                        // Assume no effect
                        effect = 0;

                        // Do the drop
						if (_dropHandler.OnDrop(_dragOperation))
						{
							// Drop handled, return effect to caller
							effect = _dragOperation.MapReturnAction(_dragOperation.Action);
						}
					}
                    else
                    {
                        effect = 0;
                    }
                }
                finally
                {
					_dragOperation?.Dispose();
					_dragOperation = null;
				}
            }
        }

		/// <summary>
		/// Posts WM_TICK to this window, so WndProc runs on_ThrottledPointerFlush after messages
		/// already queued instead of inside the render.
		/// </summary>
		private void impl_PostThrottledPointerFlush()
		{
            WinApi.PostMessage(_handle, WinApi.WM_TICK, IntPtr.Zero, IntPtr.Zero);
		}


        private void impl_FlushWheelEvents()
        {
        }

        /// <summary>
        /// Per-drag state handed to the drop handler: point, key state, allowed action and the data
        /// bundle, which Dispose releases.
        /// </summary>
        class DragOperation : DataTransfer.IDragOperation, IDisposable
        {
            public DragOperation(DataTransfer.IDataBundle dataBundle)
            {
                _dataBundle = dataBundle;
            }

            DataTransfer.IDataBundle _dataBundle;
            Vector _pt;
            DataTransfer.DragAction _action;
            uint _keyState;
            DataTransfer.DragAction _lastReturnedAction;

            public void Dispose()
            {
                _dataBundle.Dispose();
                _dataBundle = null;
            }

            /// <summary>
            /// Recomputes the allowed action from the source's effect on each call. When both copy
            /// and move are allowed, Control removes Move and Shift removes Copy, so holding both
            /// leaves None. E.g. effect 3 with Control gives Copy; with Control and Shift gives
            /// None.
            /// </summary>
            public void Update(Vector pt, uint keyState, uint effect)
            {
                _pt = pt;
                _keyState = keyState;

                // Work out allowed actions from the drop effect
                _action = DataTransfer.DragAction.None;
                if ((effect & 1) != 0)      // DROPEFFECT_COPY
                    _action |= DataTransfer.DragAction.Copy;
                if ((effect & 2) != 0)      // DROPEFFECT_MOVE
                    _action |= DataTransfer.DragAction.Move;

                // If both are allowed, let the modifier keys choose
                if ((_action & DataTransfer.DragAction.Copy) != 0 && (_action & DataTransfer.DragAction.Move) != 0)
                {
                    if ((ModifierKeys & KeyModifier.Control) != 0)
                        _action &= ~DataTransfer.DragAction.Move;
                    if ((ModifierKeys & KeyModifier.Shift) != 0)
                        _action &= ~DataTransfer.DragAction.Copy;
                }
            }

            public void PrepareDrop()
            {
                _action = _lastReturnedAction;
            }

            public DataTransfer.DragAction LastAction => _lastReturnedAction;

            /// <summary>
            /// Turns an action back into effect bits, always setting the scroll bit, and records it
            /// for PrepareDrop and LastAction. E.g. Copy and Move give 0x80000003; None gives
            /// 0x80000000.
            /// </summary>
            public uint MapReturnAction(DataTransfer.DragAction action)
            {
                _lastReturnedAction = action;
                uint effect = 0x80000000;   // DROPEFFECT_SCROLL
                if ((action & DataTransfer.DragAction.Copy) != 0)
                    effect |= 1;
                if ((action & DataTransfer.DragAction.Move) != 0)
                    effect |= 2;
                return effect;
            }

            public KeyModifier ModifierKeys => DropKeys(_keyState);

            public DataTransfer.DragAction Action => _action;

            public DataTransfer.IDataBundle DataBundle => _dataBundle;

            public Vector Point => _pt;
        }
    }
}
