using System;
using Topten.GuiKit.Primitives;
using static Topten.GuiKit.Interop.WinApi;
using SkiaSharp;

namespace Topten.GuiKit
{
	/// <summary>
	/// A button control
	/// </summary>
	public partial class Button : TextView, IButtonLikeView, IMnemonicBehaviour
	{
		/// <summary>
		/// An action that will be executed on a normally completed click
		/// </summary>
		public System.Action Click;

		/// <summary>
		/// An action that will be executed on a normally completed double click
		/// </summary>
		/// <remarks>
		/// The Click event will be called also if a double click is detected	
		/// </remarks>
		public System.Action DoubleClick;

		/// <summary>
		/// Callback for when the button pressed state changes
		/// </summary>
		/// <remarks>
		/// You can access the button's <see cref="View.StatePressed"/> property to get the current pressed state 
		/// </remarks>
		public System.Action PressedChanged;

		/// <summary>
		/// Action for when the button is clicked by a keyboard
		/// </summary>
		/// <remarks>
		/// Is automatically bound to Button.Click, which will be called if
		/// KeyClick is not set.  
		/// </remarks>
		public System.Action KeyClick;

		/// <summary>
		/// An action that is called when a button needs to draw a drop-down menu.
		/// </summary>
		/// <remarks>
		/// The action should draw the menu (eg: by calling Menu.TrackPopup) and then 
		/// return false. 
		/// 
		/// Important: the action should not block until the menu has closed. 
		/// </remarks>
		public Action TrackPopup;

		/// <summary>
		/// Called to provide a popup menu when the user interacts with the button.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Setting this property is actually the equivalent of setting TrackPopup to:
		/// 
		///		button.TrackPopup=() =>
		///		{
		///			button.TrackPopupMenu(button.ProvidePopupMenu());
		///		};
		/// </para>
		/// <para>
		/// However, unlike the TrackPopup delegate, this provided is handled as a special
		/// case by the button so that it can automatically keep the button in the pressed 
		/// state while the menu is tracking.
		/// </para>
		/// </remarks>
		public Func<Menu> ProvidePopupMenu;

		ThemeData _themeData;
		IDrawable _image;
		/// <summary>
		/// Tick count at which the last popup started by this button finished tracking. Set by the
		/// input-filter removal callback.
		/// </summary>
		uint _popupFinishTime;
		/// <summary>
		/// True while a popup started by this button holds the application input filter. While it
		/// is set, the button stays drawn as pressed.
		/// </summary>
		bool _trackingPopup;
		GestureTap _gestureTap;

		/// <summary>
		/// A simple constructor
		/// </summary>
		/// <param name="caption">The caption to be displayed on the button</param>
		public Button(string caption="")
			: base(caption)
		{
			this.ThemeClass="Button";
			HasMnemonics=true;
			TakesFocus=true;
			TabStop=true;
			TakesFocusOnClick=true;

			// Captions shorter than two characters get a narrow minimum width. For example, "X"
			// gets 28 and "OK" gets 100.
			if (String.IsNullOrEmpty(caption) || caption.Length<2)
				MinWidth=28;
			else
				MinWidth=100;
		}

        /// <summary>
        /// Gets or sets the image displayed on the button.
        /// </summary>
        public IDrawable Image
        {
            get => _image;
            set
            {
                _image = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Virtual method for executing the Button's action. 
        /// </summary>
        /// <remarks>
        /// This method is called in response to the user clicking 
        /// the button. 
        /// 
        /// Overriding this method is equivalent to handling the Button.Click event
        /// and will be called before that delegate is executed.
        /// 
        /// The default implementation executes the Button.Click callback, and if that
        /// hasn't been set, attempts to handle OK and Cancel buttons in Window and PopupWindow
        /// derived classes.
        /// </remarks>
		public virtual void OnClick()
		{
			// A Click delegate replaces the default OK/Cancel handling entirely; that handling
			// does not also run.
			if (Click!=null)
			{
				Click();
				return;
			}

			// When both IsDefault and IsCancel are set, IsDefault wins.
			if (IsDefault)
			{
				var win=ContainingWindow as Window;
				if (win!=null)
					win.InvokeOK();
			}
			else if (IsCancel)
			{
				// Inside a popup window, cancel ends the popup's tracking; otherwise it asks the
				// containing window to close.
				var popupWin=ContainingWindow as PopupWindow;
				if (popupWin!=null)
					popupWin.EndTrack();
				else
				{
					var win=ContainingWindow as Window;
					if (win!=null)
						win.OnClose();
				}
			}
		}

		/// <summary>
		/// Executed a keyboard assisted click on the button
		/// </summary>
		/// <remarks>
		/// This method is called by the default keyboard handler when space or return 
		/// are pressed.  Override this method to get different behaviour to OnClick()
		/// </remarks>
		public virtual void OnKeyClick()
		{
			// Same rule as OnClick: a KeyClick delegate replaces OnClick instead of running before
			// it.
			if (KeyClick!=null)
			{
				KeyClick();
				return;
			}

			OnClick();
		}

        bool _hasDropArrow;
        public bool HasDropArrow
        {
            get => _hasDropArrow;
            set
            {
                // The view is invalidated only on a real change.
                if (_hasDropArrow != value)
                {
                    _hasDropArrow = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// An image set on the button overrides the theme's image.
        /// </summary>
        IDrawable ResolvedImage => _image ?? _themeData?.Image;

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            // Theme data is resolved here, so before the theme loads there is no theme image or
            // drop arrow.
            _themeData = GetThemeClass<ThemeData>();
        }

        /// <summary>
        /// Gets or sets the popup menu to display when the button is pressed.
        /// </summary>
        public Menu PopupMenu { get; set; }

        /// <summary>
        /// Specifies the alignment between the button and the popup menu
        /// </summary>
        public Gravity PopupMenuAlignment { get; set; }

        /// <summary>
        /// Provides the popup menu to display. Can be overridden, or <see cref="ProvidePopupMenu"/>
        /// can be assigned a delegate.
        /// </summary>
        protected virtual Menu OnProvidePopupMenu()
        {
            // Explicitly assigned pop-up menu?
            if (PopupMenu!=null)
                return PopupMenu;

            // Explicitly assigned provide popup menu callback?
            if (ProvidePopupMenu != null)
                return ProvidePopupMenu();

            return null;
        }

        /// <summary>
        /// Invoked to handle a request to display a popup menu.
        /// </summary>
        /// <param name="pointerKind">The pointer kind that initiated the request</param>
        public virtual bool OnTrackPopup(PointerKind pointerKind = PointerKind.None)
        {
            if (!IsInteractive)
                return false;

            // New style track popup menu?
            var menu=OnProvidePopupMenu();
            if (menu!=null)
            {
                // Work out menu alignment
                var alignment = PopupMenuAlignment;
                // Gravity.None means automatic alignment: BottomRight when a drop arrow is shown,
                // Bottom otherwise.
                if (alignment == Gravity.None)
                {
                    if (HasDropArrow)
                        alignment = Gravity.BottomRight;
                    else
                        alignment = Gravity.Bottom;
                }

                // Track it
                TrackPopupMenu(menu, alignment, pointerKind);
            }
            else
            {
                // Classic style track popup menu?
                if (TrackPopup == null)
                    return false;
                // The classic delegate must return while the menu is still open, so the input
                // filter check below can see it.
                TrackPopup();
            }

            // Our button popup is only considered "tracking" if there's
            // an input filter to pick up releases anywhere
            _trackingPopup = Application.InputFilter != null;
            if (_trackingPopup)
            {
                // This is called when a popup tracking has finished
                Application.NotifyInputFilterRemoved(() =>
                {
                    this.StatePressed = false;
                    _trackingPopup = false;
                    _popupFinishTime = Timer.TickCount;
                });
                // True means a popup is tracking and the caller should leave the button pressed.
                // False means no tracking popup, so callers such as OnMnemonic fall back to a
                // click.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enables or disables auto-repeat mode for the button 
        /// </summary>
        /// <remarks>
        /// When auto-repeat is enabled, holding down the button will
        /// cause the Click action to be called while the button is pressed.
        /// 
        /// The repeat starts after a short delay, and the repeat frequency accelerates
        /// the longer the button is held. 
        /// </remarks>
        public bool AutoRepeat { get; set; }

        /// <summary>
        /// Enables or disables that button taking focus when clicked
        /// </summary>
        /// <remarks>
        /// By default, when a user clicks a button, the button takes focus.
        /// For some use cases (such as when the button is being used as a missing message 
        /// link) this behaviour isn't desirable.
        /// 
        /// Setting this property false disables the take focus action.
        /// </remarks>
        public bool TakesFocusOnClick { get; set; }

        /// <summary>
        /// Specified that this button is an OK button for the containing dialog (window)
        /// </summary>
        /// <remarks>
        /// When this property is set, the button behaves as being highlighted on the window,
        /// and pressing enter will simulate a button click.
        /// </remarks>
        public bool IsDefault
        {
            get => _isDefault;
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    // The navigation root recomputes its default button, so the highlight follows
                    // this change.
                    ParentNavigationRoot?.UpdateDefaultButton();
                }
            }
        }
        bool _isDefault;

		/// <summary>
		/// Specifies that this button is a cancel button for the containing window.
		/// </summary>
		/// <remarks>
		/// When this property is set, the button is eligible to handle Escape key, which
		/// will simulate a button press.
		/// </remarks>
		public bool IsCancel { get; set; }

        /// <inheritdoc/>
        protected override void OnControlStateChanged(ControlState oldState)
        {
            if (ResolvedImage.DoesNeedRedraw(oldState, ControlState))
                Invalidate();

            // PressedChanged fires only when the Pressed bit flips, not when other state bits
            // change.
            if ((oldState & ControlState.Pressed) != (ControlState & ControlState.Pressed))
                PressedChanged?.Invoke();

            base.OnControlStateChanged(oldState);
        }

        /// <inheritdoc/>
        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);
            ctx.DrawDrawable(ResolvedImage, VisibleBounds, ControlState);
            if (_hasDropArrow)
            {
                var arrow = string.IsNullOrEmpty(Text) ? _themeData.DropArrowOnly : _themeData.DropArrow;
                ctx.DrawDrawable(arrow, VisibleBounds.ApplyInsets(ResolvedPadding), ControlState);
            }
        }

        /// <summary>
        /// Gets or sets whether this button accepts dragging as move handles
        /// </summary>
        public bool ActsLikeMoveHandle { get; set; }

        /// <summary>
        /// Gets or sets whether Click method will be called at touch-down time rather
        /// than normal touch-up time.
        /// </summary>
        /// <remarks>
        /// This is usefull for buttons that would ordinarily take focus when pressed
        /// but you don't want that.  Used for example in a window title bar where having
        /// the title bar take focus would mean it wouldn't be possible to drag a window
        /// by clicking on it in an inactive window.
        /// </remarks>
        public bool FireOnInitialClick { get; set; }

        /// <summary>
        /// Gets or sets a callback that can be used to disable normal pointer-down processing.
        /// </summary>
        /// <remarks>
        /// This is mainly for a drop-down button in the context of a ScrollBox, where really
        /// short button presses are desired not to call the primary action and rather track
        /// the drop down menu.  
        /// </remarks>
		public Func<bool> PointerLock { get; set; }

		/// <inheritdoc/>
		protected override void OnTouch(Touch touch)
		{
			if (touch.State==TouchState.Down)
			{
				// Focus is taken before the double-click and initial-click shortcuts, so those
				// paths also focus the button.
				if (TakesFocus && TakesFocusOnClick)
					TakeFocus(true);

				// On a second tap the touch is cancelled, so the gesture produces no click. The
				// earlier first tap has already clicked.
				if (DoubleClick!=null && touch.IsPrimary && touch.TapCount==2)
				{
					touch.Update(TouchState.Cancelled);
					DoubleClick?.Invoke();
					return;
				}

				// This fires at touch-down only when this view is the direct target. It calls
				// Click directly, bypassing OnClick and its OK/Cancel handling. The touch is
				// cancelled so release does not click again.
				if (FireOnInitialClick && touch.TargetView==this)
				{
					touch.Update(TouchState.Cancelled);
					Click?.Invoke();
					return;
				}

				if (ActsLikeMoveHandle)
					touch.Flags|=TouchFlags.MoveHandle;

                // When PointerLock returns true, the gesture handler is skipped and the touch goes
                // only to the base view.
                if (PointerLock!=null && PointerLock())
                {
                    base.OnTouch(touch);
                    return;
                }

                // Create a gesture tap handler if we haven't
                if (_gestureTap == null)
                {
                    // The gesture handler is created once and reused; its callbacks read this
                    // button's current state.
                    _gestureTap = new GestureTap(this)
                    {
                        IsPressedChanged = () =>
                        {
                            // The button stays pressed while its popup is tracking, even after the
                            // pointer lifts.
                            StatePressed = _gestureTap.IsPressed || _trackingPopup;
                        },
                        TrackPopup = (t) =>
                        {
                            return OnTrackPopup(t.PointerKind);
                        },
                        Click = (t) =>
                        {
                            // For real touch input, the button is scrolled into view after the
                            // current event completes.
                            if (t.Kind == TouchKind.Touch)
                                PostedCallback.Invoke(EnsureVisible);
                            OnClick();
                        }
                    };
                }

                // AutoRepeat is copied on each press, so a change takes effect at the next press.
                _gestureTap.AutoRepeat = AutoRepeat;
                _gestureTap.Update(touch);
			}

			base.OnTouch(touch);
		}

		/// <inheritdoc/>
		protected override void OnKey(Key key)
		{
			if (key.IsPress)
			{
				if (key.KeyCode == KeyCode.Space || key.KeyCode == KeyCode.Return)
				{
					// A key press only shows the pressed state, or opens a popup. The click comes
					// on release.
					StatePressed = true;
					OnTrackPopup(PointerKind.None);
					return;
				}
			} 
			else if (key.IsRelease)
			{
				if (key.KeyCode == KeyCode.Space || key.KeyCode == KeyCode.Return)
				{
                    // Release clicks only if the button is still pressed, so a release with no
                    // matching press does nothing.
                    if (StatePressed)
                    {
                        StatePressed = false;
                        OnKeyClick();
                        return;
                    }
                }
			}
			
			base.OnKey(key);
		}

        /// <inheritdoc/>
        protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            var s = base.OnMeasureContent(dpi, measureKind, parentWidth, parentHeight);
            if (string.IsNullOrEmpty(Text) && HasDropArrow)
            {
                // A button with only an arrow is measured square at the content height. For
                // example, content 24 high gives 24x24.
                return new SizeI(s.Height, s.Height);
            }
            else
            {
                return s;
            }
        }

		/// <inheritdoc/>
		protected override void OnMnemonic()
		{
			TakeFocus(true);
			StatePressed = true;
			// A mnemonic opens the popup if there is one; otherwise it releases the button and
			// clicks straight away.
			if (!OnTrackPopup())
			{
				StatePressed=false;
				OnClick();
			}
		}

        /// <inheritdoc/>
        protected override AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationButton(this);
        }

        /// <inheritdoc/>
        bool IButtonLikeView.GetIsDefault() { return this.IsDefault; }

        /// <inheritdoc/>
        bool IButtonLikeView.GetIsCancel() { return this.IsCancel; }

        /// <inheritdoc/>
        void IButtonLikeView.Invoke() { OnClick(); }

        /// <inheritdoc/>
        bool IMnemonicBehaviour.DetectPlainMnemonic() { return true; }

        /// <inheritdoc/>
        bool IMnemonicBehaviour.AcceptPlainMnemonic() { return true; }

        /// <inheritdoc/>
        public override string OnGetClassName()
        {
            return "Button";
        }

        class ThemeData
        {
            public IDrawable Background;
            public IDrawable Image;
            public IColor TextColor;
            /// <summary>
            /// Arrows default to solid yellow when the theme provides none.
            /// </summary>
            public IDrawable DropArrow = Color.Yellow;
            public IDrawable DropArrowOnly = Color.Yellow;
        }
    }
}
