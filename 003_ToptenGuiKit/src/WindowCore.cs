using System;
using System.Collections.Generic;
using Topten.GuiKit;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
	/// <summary>
	/// Standard WindowCore implementation - cross platform base for <see cref="Window"/>
	/// </summary>
    public abstract partial class WindowCore : IWindowCore, IAnchorContainer, IDisposable
    {
		/// <summary>
		/// A static list keeps each window reachable from construction until Close, even when no
		/// other code holds it.
		/// </summary>
		static List<WindowCore> _keepInstanceAlive = new List<WindowCore>();

		bool _hidden;
		bool _userHidden;
		bool _isActive;
		bool _isOpen;
		bool _isClosed;

		// Tooltips
		bool _enableTooltips = true;

		// Theme
		private Theme _theme;
		string _themeClass;
		string _themeScope;

		// Owner Window
		private protected WindowCore _owner;

		// Client
		private protected IWindowClient _client;

		private protected bool _sizeSet;
		private protected bool _positionSet;
		
        /// <summary>
        /// Constructs a new window
        /// </summary>
        public WindowCore()
        {
			// Select default theme
			this.Theme = Application.DefaultTheme;

			// Ensure Application.Run has been called (gives a much better
			// exception if its not)
            Application.CheckRunCalled();

			impl_WindowCore();

			// Prevent premature GC of window while it's open.
			_keepInstanceAlive.Add(this);
		}

		/// <summary>
		/// Close/Dispose... currently the same thing
		/// </summary>
		public void Dispose()
		{
			Close();
		}

		public void DisposeClient()
		{
			if (_client!=null)
			{
				// The client is detached through the property before disposal, so a disposed
				// client is never left attached.
				var client = _client;
				Client = null;
				client.Dispose();
			}
		}

		/// <summary>
		/// Gets the platform window handle
		/// </summary>
		public IntPtr Handle
		{
			get { return  impl_GetHandle(); }
		}

		/// <summary>
		/// Returns true if the window is enabled
		/// </summary>
		public bool Enabled => impl_GetEnabled();

		/// <summary>
		/// Gets the scale factor for the window
		/// </summary>
		public ScaleFactor DpiScale => impl_GetWindowScale();

		/// <summary>
		/// The DPI mode for this window
		/// </summary>
		public DpiMode DpiMode
		{
			get
			{
				return impl_GetDpiMode();
			}
		}

		/// <summary>
		/// Gets or sets the window's owner window
		/// </summary>
		public WindowCore Owner
		{
			get { return _owner;  }
			// The native owner changes only when the value differs, so assigning the same owner
			// does nothing.
			set { if (_owner!=value) { _owner = value; impl_SetOwner(_owner); OnOwnerChanged(); } }
		}

		public Theme Theme
		{
			get => _theme;

			set
			{
				// The Loaded handler is held only while the window is open; Open and Close manage
				// it in other cases.
				if (_isOpen && _theme!=null)
				{
					_theme.Loaded -= OnThemeLoaded;
				}

				_theme = value;

				if (_isOpen && _theme!=null)
				{
					_theme.Loaded += OnThemeLoaded;
				}

				if (_isOpen)
				{
					_client?.ThemeChanged();
				}
			}
		}

		void OnThemeLoaded()
		{
			OnLoadTheme();
		}

		protected virtual void OnLoadTheme()
		{
			// Only non-threadsafe calls to the client
			if (_isOpen)
			{
				// Theme updates run in a non-alertable scope so that the client is not re-entered
				// during the change.
				using (UISynchronizationContext.NonAlertable)
				{
					_client?.ThemeChanged();
				}
			}
		}

		public string ThemeClass
		{
			get => _themeClass;
			set
			{
				_themeClass = value;
				if (_isOpen)
				{
					_client?.ThemeChanged();
				}
			}
		}
		
		public string ThemeScope
		{
			get => _themeScope; 
			set
			{
				_themeScope = value;
				if (_isOpen)
				{
					_client?.ThemeChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets if tooltips are allowed
		/// </summary>
		public bool EnableTooltips
		{
			get => _enableTooltips;

			set
			{
				_enableTooltips = value;
			}
		}

		/// <summary>
		/// Gets whether the window is open
		/// </summary>
		public bool IsOpen
		{
			get { return _isOpen; }
		}

		/// <summary>
		/// Gets whether the window is closed
		/// </summary>
		public bool IsClosed 
		{
			get { return _isClosed;  }
		}

		/// <summary>
		/// Opens the window; attaches the client; ready to be placed on screen.
		/// </summary>
		public void Open()
		{
			// A closed window can't be reopened; repeat Open calls on an open window do nothing.
			if (IsClosed)
				throw new ObjectDisposedException(GetType().Name);

			if (_isOpen)
				return;

			_isOpen = true;

			// Activation received before opening is replayed to the client once it has been
			// attached.
			bool wasActive = _isActive;

			// Attach the client before opening
			AttachClient();

			// Only non-threadsafe calls to the client
			OnLoadTheme();

			// Callouts
			OnWillOpen();
			if (_client!=null)
				_client.WindowWillOpen();

			// Force activation
			if (wasActive)
			    _client?.WindowActivate();

			// Platform specific open
			impl_Open();

			// Callouts
			OnDidOpen();
			if (_client!=null)
				_client.WindowDidOpen();

			if (_theme!=null)
			{
				// The theme subscription starts only after opening completes, matching the
				// unsubscribe in Close.
				_theme.Loaded += OnThemeLoaded;
			}

		}

		/// <summary>
		/// Closes the window
		/// </summary>
		public void Close()
		{
			if (_isClosed)
				return;

			// Setting the flag first so any reentrancy is handled
			_isClosed = true;

			if (_isOpen)
			{
				_isOpen = false;

				// Callouts
				OnWillClose();
				if (_client!=null)
					_client.WindowWillClose();

				// Hide
				impl_Hide();

				// Detach client
				DetachClient();

				// Platform close
				impl_Close();

				// Callouts
				OnDidClose();
				if (_client!=null)
					_client.WindowDidClose();

				// Ensure client freed, once it has had its did-close callout
				DisposeClient();

				// Unhook theme
				if (_theme!=null)
				{
					_theme.Loaded -= OnThemeLoaded;
				}
			}

			// Fight garbage collect
			_keepInstanceAlive.Remove(this);
		}

		/// <summary>
		/// Gets or sets a flag controlling whether the window is visible
		/// </summary>
		public bool Hidden
		{
			get=>_hidden;
			set
			{
				if (_hidden!=value)
				{
					_hidden = value;
					HideShow();
				}
			}
		}

		/// <summary>
		/// A high-priority override to hide the window.
		/// </summary>
		/// <remarks>
		/// This is a private low level function used for forcibly hiding and showing child windows.
		/// It doesn't clear the higher-level <see cref="Hidden"/> flag.
		/// </remarks>
		/// <param name="hide">True to hide the window</param>
		internal void UserHide(bool hide)
		{
			_userHidden = hide;
			HideShow();
		}

		void HideShow()
		{
			if (!IsOpen)
				return;

			// Either flag hides the window; it is shown only when both are clear.
			if (_hidden || _userHidden)
				impl_Hide();
			else
				impl_Show();
		}


		/// <summary>
		/// Gets or sets the window's client
		/// </summary>
		public IWindowClient Client
		{
			get
			{
				return _client;
			}

			set
			{
				// A client changed while open is detached before and attached after, so at most
				// one client is bound.
				if (_isOpen)
					DetachClient();

				_client = value;

				if (_isOpen)
					AttachClient();
			}
		}

		/// <summary>
		/// Gets or sets the content of the window
		/// </summary>
		public object Content
		{
			get
			{
				return _client?.GetContentObject();
			}
			set
			{
				// Values that are neither content objects nor clients are ignored and leave the
				// current client unchanged.
				if (value is IWindowContentObject co)
				{
					Client = co.CreateWindowClient();
				}
				else if (value is IWindowClient c)
				{
					Client = c;
				}
			}
		}


		public Size Size
		{
			get { return impl_GetSize();  }
			// The size is only recorded as set when a derived window allows resizing.
			set { if (OnCanSetSize()) { impl_SetSize(value); _sizeSet = true; } }
		}

		/// <summary>
		/// Control mouse cursor clipping (confining the cursor to this window)
		/// </summary>
		/// <param name="confine">True to confine the cursor</param>
		public bool ClipCursor(bool confine) => impl_ClipCursor(confine);

		/// <summary>
		/// Retrieves information about the monitor containing this window
		/// </summary>
		internal IAnchorContainer MonitorContainer => impl_GetMonitorContainer();

		public virtual void ScaleSize(double factor)
		{
			if (_isOpen)
			{
				// Scaling only applies to an open window; the request is ignored otherwise.
				Size *= factor;
			}
		}

		/// <summary>
		/// Current cursor position, relative to this window
		/// </summary>
		public Vector CursorPosition
		{
			get => impl_GetCursorPosition();
			set => impl_SetCursorPosition(value);
		}

		/// <summary>
		/// Converts a point between coordinate systems of two windows
		/// </summary>
		/// <param name="targteWindow">The window to convert to</param>
		/// <param name="point">The point to convert</param>
		/// <returns>The converted point</returns>
		public Vector ConvertCoordsTo(WindowCore targteWindow, Vector point) => impl_ConvertCoordsTo(targteWindow, point);

		public Rectangle ConvertCoordsTo(WindowCore targetWindow, Rectangle rect) => impl_ConvertCoordsTo(targetWindow, rect);

		/// <summary>
		/// A function to allow derived windows to constrian the window size
		/// </summary>
		/// <param name="size">The new proposed size (measured in points)</param>
		/// <returns>The constrained size (measured in points)</returns>
		protected virtual Size OnConstrainSize(Size size)
		{
			return size;
		}

		/// <summary>
		/// Gets a value which determines if the window is active or not
		/// </summary>
		public bool IsActive
		{
			get
			{
				return _isActive;
			}
		}

		/// <summary>
		/// Checks if a handle is part of the window (including child windows)
		/// </summary>
		/// <param name="handle">The window to test</param>
		/// <returns>True if the window is owned by us</returns>
		public bool IsSelfOrChild(IntPtr handle) => impl_IsSelfOrChild(handle);

		protected virtual void OnActivate()
		{
			_isActive = true;
			if (_isOpen)
			{
				_client?.WindowActivate();
			}
		}
		protected virtual void OnDeactivate()
		{
			// Deactivation always reaches the client, while activation reaches it only once the
			// window is open.
			_isActive = false;
            _client?.WindowDeactivate();
        }

        internal void on_Activate()
        {
			Client?.OnContainingPopupActive(true);
            OnActivate();
        }

        internal void on_Deactivate()
        {
            Client?.OnContainingPopupActive(false);
            OnDeactivate();
        }

		protected virtual void OnPositionChanged()
		{
		}

		protected virtual void OnClientMeasureChanged()
		{
		}

		protected virtual void OnScaleChanged()
		{
		}

		protected virtual void OnWillOpen()
		{
		}
		protected virtual void OnOwnerChanged()
		{
		}
		protected virtual void OnDidOpen()
		{
		}
		protected virtual void OnWillClose()
		{
		}
		protected virtual void OnDidClose()
		{
		}

		private protected virtual void OnRestoreWindowState()
		{
		}

		private protected virtual bool OnCanSetSize() => true;

		Rectangle IAnchorContainer.ScreenToContainer(Rectangle r) => impl_ScreenToWindow(r);
		Rectangle IAnchorContainer.ContainerToScreen(Rectangle r) => impl_WindowToScreen(r);
        Size IAnchorContainer.ContainerSize => Size;

        internal void FireClientMeasureChanged()
		{
			OnClientMeasureChanged();
		}

		/// <summary>
		/// A flag to determine whether the window needs to be composited
		/// </summary>
		internal virtual bool IsTransparent() => false;

		// Attach the client to the window - and lay it out to match window size
		void AttachClient()
		{
			if (_client != null)
			{
				impl_AttachClient();

				// Bind client
				_client.AttachWindow(this);

				// We just need the client window to resize - when it's DpiContext/ScaleFactor changes
				// it'll get sent a DidChangeScale
				OnClientMeasureChanged();
			}
		}


		// Detach the client view from the window
		void DetachClient()
		{
			if (_client != null)
			{
				// The client is unbound before its native view is hidden and reparented, the
				// reverse of attach.
				_client.DetachWindow();

				// Remove client from window
				impl_DetachClient();
			}
		}
	}
}
