/*
 * Turns an inherited editor view into a one-line, non-wrapping text entry and adds an optional
 * spinner strip on its right edge that steps the text through a replaceable function. Mouse
 * presses on a spin button (tracked by a GestureTap) and unmodified Up/Down keys both go through
 * SetSpinnerState, which applies one step at once and then starts a timer that keeps stepping,
 * faster the longer the button is held. Theme data loaded in OnLoadTheme feeds
 * ConfigureEditorStyle (font, text colour, password glyph, alignment) and ConfigureEditorView
 * (selection and caret colours, margins), and both are rerun when the control state, password
 * mode, gravity or theme changes. Layout splits the client rectangle into the editor's content
 * rectangle and the spinner strip. An automation peer exposes the whole text through a value
 * pattern.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Topten.RichTextKit.Editor;

namespace Topten.GuiKit
{
    /// <summary>
    ///  A logical text adorner
    /// </summary>
    public class TextField : TextEditor
    {
        /// <summary>
        /// Initializes a new TextField
        /// </summary>
        public TextField()
        {
            Width = 150;
            ThemeClass = "TextField";
            TakesFocus = true;
            TabStop = true;
            // Single-line mode with no wrapping matches OnMeasureContent, which sizes the height
            // for exactly one line.
            _editorView.Document.SingleLineMode = true;
            _editorView.Document.LineWrap = false;
            _editorView.SuppressGestureOnFocusClick = true;
            _editorView.UseTouchHandles = false;
            SubViews.Add(_editorView);
            // The field initializer has already created a default ThemeData, so both configure
            // calls work before any theme is loaded; OnLoadTheme reruns them once theme data
            // arrives.
            ConfigureEditorStyle();
            ConfigureEditorView();
        }

        /// <summary>
        /// Read by GetContentRect, which narrows the editor by the spinner width while this is set.
        /// </summary>
        private bool _hasSpinner;

        /// <summary>
        /// Gets or sets whether the text box has a spinner
        /// </summary>
        public bool HasSpinner
        {
            get => _hasSpinner;
            set
            {
                _hasSpinner = value;
                // Relayout is needed because the editor's content rectangle grows or shrinks with
                // the spinner strip.
                InvalidateLayout();
            }
        }

        /// <summary>
        /// Non-null only while a mouse press that began on a spin button is being tracked; Finished
        /// sets it back to null.
        /// </summary>
        GestureTap _currentGesture;

        /// <summary>
        /// Which spin button is held; the repeat timer below exists only while this is Up or Down.
        /// </summary>
        SpinnerState _spinnerState;
        Timer _spinnerTimer;
        /// <summary>
        /// Tick count taken when a button is first held, used by OnSpinnerTimer to pick the
        /// acceleration step.
        /// </summary>
        uint _spinnerStartTime;

        private bool _passwordMode;
        private bool _hideValueWhenDisabled;

        /// <summary>
        /// Gets or sets whether the text field is in password mode where all characters are display as "•"
        /// </summary>
        public bool PasswordMode
        {
            get => _passwordMode;
            set
            {
                // The guard keeps the editor style from being rebuilt when the value does not
                // change.
                if (_passwordMode != value)
                {
                    _editorView.PasswordMode = value;
                    _passwordMode = value;
                    // Rebuilding the style switches the replacement glyph and letter spacing.
                    ConfigureEditorStyle();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the field should hide the text when the state is disabled
        /// </summary>
        public bool HideValueWhenDisabled
        {
            get => _hideValueWhenDisabled;
            set
            {
                // There is no equality guard; the style is rebuilt every time because the text
                // colour depends on this flag.
                _hideValueWhenDisabled = value;
                ConfigureEditorStyle();
            }
        }

        /// <summary>
        /// Spinner handler
        /// </summary>
        /// <param name="delta">The spin direction</param>
        public Func<string, int, string> SpinnerFunction = (text, delta) =>
        {
            // Integer text is stepped by delta with no clamping, e.g. "7" with delta -1 gives "6";
            // text that does not parse, such as "" or "abc", comes back unchanged.
            if (int.TryParse(text, out int value))
            {
                return (value + delta).ToString();
            }
            return text;
        };


        /// <summary>
        /// Handler for spinner up/down
        /// </summary>
        /// <param name="delta">Either 1 for spin up, or -1 for spin down</param>
        protected virtual void OnSpinner(int delta)
        {
            // With a null SpinnerFunction the spinner still draws and takes input but leaves Text
            // alone.
            if (SpinnerFunction != null)
                Text = SpinnerFunction(Text, delta);
        }

        /// <summary>
        /// Defaults used until a theme supplies values; ConfigureEditorStyle, ConfigureEditorView,
        /// layout and drawing all read from it.
        /// </summary>
        private class ThemeData
        {
            public Font Font = SystemMetrics.DefaultFont;

            public double SpinnerWidth = 15;
            public IColor TextColor = Color.Black;
            public IColor SelectionColor = Color.White;
            public IColor SelectionHandleColor = Color.White;
            public IColor CaretColor = Color.White;
            public EdgeInsets Padding = EdgeInsets.Zero;
            public IDrawable SpinnerBackground = Color.White;
            public IDrawable SpinUpButton = Color.White;
            public IDrawable SpinDownButton = Color.White;
        }

        /// <summary>
        /// Replaced wholesale in OnLoadTheme, which compares the new instance by reference.
        /// </summary>
        private ThemeData _themeData = new ThemeData();

        /// <summary>
        /// Gets the value of the text field expressed as a particular value type
        /// </summary>
        /// <typeparam name="T">The value type</typeparam>
        /// <param name="fieldName">The name of the field to use if conversion fails</param>
        /// <returns>The value</returns>
        public T GetValue<T>(string fieldName)
        {
            // Null or empty text returns default(T), e.g. 0 for int; any conversion failure, such
            // as "abc" for int, becomes a ValidationError that names fieldName and this field.
            try
            {
                if (string.IsNullOrEmpty(Text))
                    return default(T);

                return (T)Convert.ChangeType(Text, typeof(T));
            }
            catch
            {
                throw new ValidationError(string.Format("Invalid value entered for {0}", fieldName), this);
            }
        }

        /// <summary>
        /// Gets or sets whether this text view is read only
        /// </summary>
        public bool ReadOnly
        {
            get => ControlState.HasFlag(ControlState.ReadOnly);
            set
            {
                // Clears the ReadOnly bit and then ORs it back in only when value is true, e.g.
                // Pressed|ReadOnly set to false leaves Pressed; the editor then copies the result
                // through the getter.
                ControlState = ControlState & ~ControlState.ReadOnly | (value ? ControlState.ReadOnly : ControlState.None);
                _editorView.ReadOnly = ReadOnly;
            }
        }

        /// <summary>
        /// Creates a spinner function for an integer value
        /// </summary>
        /// <param name="multiplier">A multiplier applied to the spin operation</param>
        /// <param name="defaultValue">A default value to use</param>
        /// <param name="min">Optional minimum allowed value</param>
        /// <param name="max">Optional maximum allowed value</param>
        /// <returns>A spinner function</returns>
        public static Func<string, int, string> CreateSpinnerFunction(int multiplier, int defaultValue, int? min = null, int? max = null)
        {
            // Each step moves by delta times multiplier and is then clamped; with multiplier 5 and
            // min 0, text "3" and delta -1 gives -2, clamped to "0". Unparseable text yields
            // defaultValue without a step. The timer can pass a delta of up to 100, so one tick
            // can move by 100 times the multiplier.
            return (text, delta) =>
            {
                if (int.TryParse(text, out int value))
                {
                    value = value + delta * multiplier;
                    if (min.HasValue && value < min.Value)
                        value = min.Value;
                    if (max.HasValue && value > max.Value)
                        value = max.Value;
                    return value.ToString();
                }
                return defaultValue.ToString();
            };
        }

        /// <summary>
        /// Creates a spinner function for a double value
        /// </summary>
        /// <param name="multiplier">A multiplier applied to the spin operation</param>
        /// <param name="defaultValue">A default value to use</param>
        /// <param name="min">Optional minimum allowed value</param>
        /// <param name="max">Optional maximum allowed value</param>
        /// <param name="format">The format to use when formatting the spin updated value (defaults to "N1")</param>
        /// <returns>A spinner function</returns>
        public static Func<string, int, string> CreateSpinnerFunction(double multiplier, double defaultValue, double? min = null, double? max = null, string format = "N1")
        {
            // With multiplier 0.5, text "2.5" and delta 1 gives "3.0" under the default "N1"
            // format. N1 can insert group separators, e.g. "1,234.5" in a culture that uses them,
            // and double.TryParse's default number styles accept thousands separators, so the
            // formatted result parses again on the next step.
            return (text, delta) =>
            {
                if (double.TryParse(text, out double value))
                {
                    value = value + delta * multiplier;
                    if (min.HasValue && value < min.Value)
                        value = min.Value;
                    if (max.HasValue && value > max.Value)
                        value = max.Value;
                    return value.ToString(format);
                }
                return defaultValue.ToString(format);
            };
        }

        /// <summary>
        /// Spinner button states
        /// </summary>
        enum SpinnerState
        {
            /// <summary>
            /// No spinner button is down
            /// </summary>
            None,

            /// <summary>
            /// The up (or right) spinner button is down
            /// </summary>
            Up,

            /// <summary>
            /// The down (or left) spinner button is down
            /// </summary>
            Down,
        }
		
		/// <summary>
		/// Only the horizontal part of this value affects the editor; see ConfigureEditorStyle.
		/// </summary>
		Gravity _gravity = Gravity.Left | Gravity.CenterY;

		/// <summary>
		/// Gets or sets the alignment of the text within the view
		/// </summary>
		public Gravity Gravity
		{
			get => _gravity;
			set
			{
				if (_gravity!=value)
				{
					_gravity = value;
					ConfigureEditorStyle();
				}
			}
		}

        protected override void OnLayoutSubviews()
        {
            base.OnLayoutSubviews();

            if (_editorView != null)
            {
                // The editor fills the content rectangle, which leaves out the spinner strip,
                // converted to pixels.
                var rect = DpiContent.ToPixels(GetContentRect());
                _editorView.Layout(rect, Gravity.Fill);
            }
        }

        protected override void OnHostDetached()
        {
            // Resetting the state disposes the repeat timer, so stepping stops once the view
            // leaves its host.
            SetSpinnerState(SpinnerState.None);
            base.OnHostDetached();
        }

        protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            var sz = base.OnMeasureContent(dpi, measureKind, parentWidth, parentHeight);

            // The height is one line of "X" plus top and bottom padding plus 2 points, e.g. 16 + 3
            // + 3 + 2 = 24 points before conversion to pixels; the width is left as the base class
            // measured it.
            sz.Height = dpi.ToPixels(_themeData.Font.MeasureString("X").Height + _themeData.Padding.Top + _themeData.Padding.Bottom + 2);

            return sz;
        }

        protected override void OnGeometryChanged(GeometryFlag flags)
        {
            // Geometry changes must reposition the editor in OnLayoutSubviews.
            InvalidateLayout();
            base.OnGeometryChanged(flags);
        }

        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);

            if (_hasSpinner)
            {
                var spinnersRect = GetSpinnersRect();
                ctx.DrawDrawable(_themeData.SpinnerBackground, spinnersRect, ControlState);

                var upRect = GetSpinUpRect();
                var downRect = GetSpinDownRect();

                ControlState upState = ControlState.None;
                ControlState downState = ControlState.None;
                // A pressing press also gives focus to the editor, so the pressed look only shows
                // while focus is inside a subview; the disabled state set below overrides it.
                if (ActiveFocusPresence == Presence.PresentInSubview)
                {
                    switch (_spinnerState)
                    {
                        case SpinnerState.Up:
                            upState = ControlState.Pressed;
                            break;
                        case SpinnerState.Down:
                            downState = ControlState.Pressed;
                            break;
                    }
                }
                if (!Enabled)
                {
                    upState = ControlState.Disabled;
                    downState = ControlState.Disabled;
                }

                ctx.DrawDrawable(_themeData.SpinUpButton, upRect, upState);
                ctx.DrawDrawable(_themeData.SpinDownButton, downRect, downState);
            }
        }

        protected override void OnTouch(Touch touch)
        {
            // A gesture can only start on a left mouse press while none is being tracked. The
            // tap's callbacks show the starting button pressed while the pointer stays over it and
            // released when it leaves; Finished clears the state and the gesture. Every touch is
            // still passed to the base class.
            if (_currentGesture == null && touch.Kind == TouchKind.LeftMouse && touch.State == TouchState.Down)
            {
                var newSpinner = SpinnerFromPoint(touch.ViewPoint(this));
                if (newSpinner != SpinnerState.None)
                {
                    _editorView.TakeFocus(true);
                    _currentGesture = new GestureTap(this)
                    {
                        IsPressedChanged = () => SetSpinnerState((_currentGesture?.IsPressed ?? false) ? newSpinner : SpinnerState.None),
                        IsInBounds = (t) => SpinnerFromPoint(t.ViewPoint(this)) == newSpinner,
                        Finished = (t) =>
                        {
                            SetSpinnerState(SpinnerState.None);
                            _currentGesture = null;
                        }
                    };
                }
                _currentGesture?.Update(touch);
            }

            base.OnTouch(touch);
        }

        protected override void OnPreviewKey(Key key)
        {
            // Only unmodified keys on a field with a spinner are handled. Auto-repeat presses of a
            // held key change nothing because SetSpinnerState ignores an unchanged state; the
            // timer does the repeating. Handled keys return before the base call, so the editor
            // never sees them.
            if (_hasSpinner && key.Modifiers == KeyModifier.None)
            {
                // Spinner keys
                if (key.IsPress)
                {
                    if (key.KeyCode == KeyCode.Up)
                    {
                        SetSpinnerState(SpinnerState.Up);
                        return;
                    }
                    if (key.KeyCode == KeyCode.Down)
                    {
                        SetSpinnerState(SpinnerState.Down);
                        return;
                    }
                }

                if (key.IsRelease)
                {
                    // Only releasing the key that started the spin stops it; releasing the other
                    // arrow key falls through to the base class.
                    if ((key.KeyCode == KeyCode.Up && _spinnerState == SpinnerState.Up) ||
                        (key.KeyCode == KeyCode.Down && _spinnerState == SpinnerState.Down))
                    {
                        SetSpinnerState(SpinnerState.None);
                        return;
                    }
                }
            }

            base.OnPreviewKey(key);
        }

        protected override void OnFocusPresenceChanged()
        {
            // Losing focus entirely stops any spin; focus arriving in the editor selects all its
            // text.
            if (InactiveFocusPresence == Presence.Absent)
            {
                SetSpinnerState(SpinnerState.None);
            }
            else if (InactiveFocusPresence == Presence.PresentInSubview)
            {
                _editorView.SelectAll();
            }
            base.OnFocusPresenceChanged();
        }

        protected override void OnControlStateChanged(ControlState oldState)
        {
            // Some resolved styles might have changed...

            if (_themeData.TextColor.DoesNeedRedraw(oldState, ControlState) || HideValueWhenDisabled)
            {
                ConfigureEditorStyle();
            }

            if (_themeData.SelectionColor.DoesNeedRedraw(oldState, ControlState) || _themeData.CaretColor.DoesNeedRedraw(oldState, ControlState))
            {
                ConfigureEditorView();
            }

            // Other that requires a redraw
            if (_themeData.SpinDownButton.DoesNeedRedraw(oldState, ControlState)
                || _themeData.SpinUpButton.DoesNeedRedraw(oldState, ControlState)
                || _themeData.SpinnerBackground.DoesNeedRedraw(oldState, ControlState))
            {
                Invalidate();
            }

            base.OnControlStateChanged(oldState);
        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();

            var themeData = GetThemeClass<ThemeData>();
            // Only a new theme data instance reapplies the styles and clears undo history.
            if (this._themeData != themeData)
            {
                _themeData = themeData;
                ConfigureEditorView();
                ConfigureEditorStyle();

                // Undo history is cleared after a restyle, so it cannot be undone as an edit; an
                // unchanged reload keeps it.
                _editorView.Document.UndoManager.Clear();
            }
        }


        protected override View FindViewToTakeFocus()
        {
            // Focus requests on the field are sent to the editor.
            return _editorView;
        }

        Rectangle GetContentRect()
        {
            var rc = GetClientRect();
            // The spinner width is snapped to the content scale and taken off the right, e.g. a
            // client width of 150 with SpinnerWidth 15 leaves 135 for the editor.
            if (_hasSpinner)
            {
                var spinnerWidth = _themeData.SpinnerWidth.Snap(DpiContent);
                return new Rectangle(rc.Left, rc.Top, rc.Width - spinnerWidth, rc.Height);
            }

            return rc;
        }

        Rectangle GetSpinnersRect()
        {
            var rc = GetClientRect();
            var spinnerWidth = _themeData.SpinnerWidth.Snap(DpiContent);
            // The strip is the rightmost snapped spinner width of the client rectangle, the gap
            // GetContentRect leaves.
            rc.Left = rc.Right - spinnerWidth;
            rc.Width = spinnerWidth;
            return rc;
        }

        Rectangle GetSpinUpRect()
        {
            var rc = GetSpinnersRect();
            // Both buttons are inset one unit on the left. For a 24-high strip the up button ends
            // at 12 and the down button starts at 13, leaving a one-unit gap between them when
            // snapping leaves these numbers unchanged.
            rc.Left += 1.0.Snap(DpiContent);
            rc.Width -= 1.0.Snap(DpiContent);
            Rectangle r = rc;
            r.Bottom = (rc.Height / 2).Snap(DpiContent);
            return r;
        }
        Rectangle GetSpinDownRect()
        {
            var rc = GetSpinnersRect();
            rc.Left += 1.0.Snap(DpiContent);
            rc.Width -= 1.0.Snap(DpiContent);
            Rectangle r = rc;
            r.Top = (rc.Height / 2).Snap(DpiContent) + 1.0.Snap(DpiContent);
            r.Bottom = rc.Bottom;
            return r;
        }

        SpinnerState SpinnerFromPoint(Vector pt)
        {
            // Up is tested first; a point in the gap between the buttons gives None, so no gesture
            // starts there.
            if (GetSpinUpRect().Contains(pt))
                return SpinnerState.Up;
            if (GetSpinDownRect().Contains(pt))
                return SpinnerState.Down;
            return SpinnerState.None;
        }

        void SetSpinnerState(SpinnerState state)
        {
            // Nothing happens unless the state changes. Any old timer is dropped first; for Up or
            // Down one step of +1 or -1 is applied at once, and the timer first fires after the
            // keyboard auto-repeat delay.
            if (_spinnerState != state)
            {
                _spinnerState = state;

                Invalidate();

                _spinnerTimer?.Dispose();
                _spinnerTimer = null;

                if (_spinnerState != SpinnerState.None)
                {
                    if (_spinnerState == SpinnerState.Up)
                        OnSpinner(1);
                    else
                        OnSpinner(-1);

                    _spinnerTimer = new Timer(SystemMetrics.KeyboardAutoRepeatDelay, OnSpinnerTimer, true);
                    _spinnerStartTime = Timer.TickCount;
                }
            }
        }

        void OnSpinnerTimer()
        {
            // Returns if SetSpinnerState has already cleared the timer.
            if (_spinnerTimer == null)
                return;

            // After the first firing the timer repeats at the keyboard auto-repeat interval.
            _spinnerTimer.Period = SystemMetrics.KeyboardAutoRepeatInterval;

            // Determine acceleration...
            var tick = Timer.TickCount - _spinnerStartTime;
            // The step grows with time held: over 3000 ticks it is 2, over 5000 it is 5, over
            // 10000 it is 10, over 20000 it is 100; e.g. 12000 ticks gives 10.
            int delta = 1;
            if (tick > 3000)
                delta = 2;
            if (tick > 5000)
                delta = 5;
            if (tick > 10000)
                delta = 10;
            if (tick > 20000)
                delta = 100;

            if (_spinnerState == SpinnerState.Up)
                OnSpinner(delta);
            else
                OnSpinner(-delta);
        }

        void ConfigureEditorStyle()
        {
            // Create default paragraph style
            _editorView.Document.DefaultStyle = new Topten.RichTextKit.Style
            {
                FontFamily = _themeData.Font.FamilyName,
                FontSize = (float)(_themeData.Font.Size),
                FontWeight = _themeData.Font.Weight,
                TextColor = HideValueWhenDisabled && StateDisabled ? Color.Clear.ToSK() : _themeData.TextColor.Resolve(ControlState).ToSK(),
                ReplacementCharacter = _passwordMode ? '●' : '\0',
                LetterSpacing = _passwordMode ? 1 : 0,
            };

            // Only the horizontal gravity bits count: Right and CenterX map directly, and any
            // other value, Left included, gives Auto.
            _editorView.Document.DefaultAlignment = (Gravity & Gravity.Horz) switch
            {
                Gravity.Right => Topten.RichTextKit.TextAlignment.Right,
                Gravity.CenterX => Topten.RichTextKit.TextAlignment.Center,
                _ => Topten.RichTextKit.TextAlignment.Auto
            };

            _editorView.Invalidate();
        }

        void ConfigureEditorView()
        {
            // Colours are resolved for the current control state, so OnControlStateChanged calls
            // this again when they would change.
            _editorView.SelectionColor = _themeData.SelectionColor.Resolve(ControlState);
            _editorView.CaretColor = _themeData.CaretColor.Resolve(ControlState);
            _editorView.SelectionHandleColor = _themeData.SelectionHandleColor.Resolve(ControlState);
            // Theme padding becomes the document margins inside the editor; OnMeasureContent
            // counts the same top and bottom padding in the height.
            _editorView.Document.SetMargins((float)_themeData.Padding.Left, (float)_themeData.Padding.Top, (float)_themeData.Padding.Right, (float)_themeData.Padding.Bottom);
        }

        /// <summary>
        /// An automation peer implementation for text fields
        /// </summary>
        public class AutomationTextField : AutomationPeerView<TextField>, IAutomationPatternValue
        {
            /// <summary>
            /// Initializes a new TextField automation peer
            /// </summary>
            /// <param name="owner"></param>
            public AutomationTextField(TextField owner) : base(owner)
            {
            }

            /// <summary>
            /// Reported as an edit control that is both content and a control.
            /// </summary>
            protected override AutomationControlType GetControlType() => AutomationControlType.Edit;
            protected override bool GetIsContent() => true;
            protected override bool GetIsControl() => true;

            /// <inheritdoc/>
            public override System.Collections.Generic.IEnumerable<AutomationPeer> GetChildren()
            {
                // No child peers, so the text is exposed only through the value pattern below.
                yield break;
            }

            string IAutomationPatternValue.GetValue() => Owner.Text;
            void IAutomationPatternValue.SetValue(string value) => Owner.Text = value;
            /// <summary>
            /// Reads the same ReadOnly flag that the ReadOnly property sets.
            /// </summary>
            bool IAutomationPatternValue.GetIsReadOnly() => Owner.ControlState.HasFlag(ControlState.ReadOnly);
        }

        /// <summary>
        /// Creates an automation peer for the TextField
        /// </summary>
        /// <returns></returns>
        protected override AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationTextField(this);
        }

        /// <summary>
        /// Handles hit testing for Magnifier
        /// </summary>
        /// <param name="pointPixels">Hit testing is done in device coordinates</param>
        /// <returns>The ui automation peer for the text view</returns>
        public override AutomationPeer HitTestAutomation(VectorI pointPixels)
        {
            // Any hit inside the field returns the field's own peer, so the editor subview is
            // never reported on its own.
            if (base.HitTestAutomation(pointPixels) == null)
                return null;
            return AutomationPeer;
        }

        /// <inheritdoc/>
        protected override void OnWheel(Vector point, Vector delta)
        {
            if (HasSpinner)
            {
                // Each wheel event steps once, with no timer; a positive Y steps up and zero or
                // negative steps down. The base class still receives the event.
                OnSpinner(delta.Y > 0 ? 1 : -1);
            }

            base.OnWheel(point, delta);
        }

        /// <summary>
        /// Gets the class name of this view. If not overriden, the c# class name will be used.
        /// </summary>
        public override string OnGetClassName()
        {
            // Reported as "Edit" rather than the C# class name.
            return "Edit";
        }

        /// <summary>
        /// Returns false for every view and rectangle passed in.
        /// </summary>
        protected override bool OnEnsureVisible(View view, Rectangle r)
        {
            // Don't cause scrolling
            return false;
        }


    }
}
