/*
 * Implements a horizontal slider control that keeps a numeric value, maps it to a normalized 0..1
 * position through the PositionToValue and ValueToPosition delegates, and maps that position to
 * pixels within the thumb's travel. Pointer drags, wheel moves and keys all turn into a target
 * position or value, and each one passes through SetPosition and SetValue. SetValue raises
 * ValueChanged and can start a timer that briefly shows a value tip. A slider can instead track in
 * a popup that holds a second slider, which forwards its changes back to this one. IsTracking
 * covers both an active drag and an open popup, and FireTrackingEvents raises the start and end
 * events when that state flips.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace Topten.GuiKit
{
	public class Slider : View
	{
		/// <summary>
		/// One marker on the track, placed by its value. Major ticks are drawn taller, Snap ticks
		/// attract a Ctrl-drag, and a non-empty Title is drawn by Labels in the popup.
		/// </summary>
		public class Tick
		{
			public double Value;
			public string Title;
			public bool Major;
			public bool Snap;
		}

		public Action ValueChanged;		// Fired when the value changes
		public Func<double, string> FormatValue;	// To convert value to a string
		/// <summary>
		/// Both mapping delegates must be inverses over 0..1 for drags and keys to land on the
		/// expected value.
		/// </summary>
		public Func<double, double> PositionToValue;	// To get the value to use for a given position (normally (x) => x)
		public Func<double, double> ValueToPosition;	// To get the posiiton for a given value (normally (x) => x)

		public Action ReturnKey;					// Fired when user hits return or space
		public Action StartTracking;
		public Action EndTracking;

		public double PageSize { get; set; } = 10;		// Step size for page up/down keys etc

		class ThemeData
		{
			public IDrawable Thumb = Color.White;
			public IDrawable Track = Color.Orange;
			public IDrawable TrackRange = Color.Green;
			public IDrawable TrackRangeAlt = Color.Orange;
			public IColor TickColor = Color.Black;
			public Font TickFont = SystemMetrics.DefaultSmallFont;
			public IColor TickTextColor = Color.Black;
			public IDrawable ValueTipBackground = Color.Black.WithAlpha(0.5f);
			public Font ValueTipFont = SystemMetrics.DefaultSmallFont;
			public IColor ValueTipTextColor = Color.White;
		}

		public Slider()
		{	
			this.ThemeClass = nameof(Slider);
			this.Height = 25;
			this.TakesFocus = true;
			this.TabStop = true;
			this.PositionToValue = (x) => x;
			this.ValueToPosition = (x) => x;
			this.FormatValue = (x) => x.ToString();
			this.MinWidth = 100;
			this.RenderMode = RenderMode.Rasterized;
		}

		/// <summary>
		/// Normalized 0..1 position derived from the current value. Setting it clamps the value and
		/// does not raise ValueChanged.
		/// </summary>
		public double Position
		{
			get => ValueToPosition(_value);
			set => SetPosition(value, false);
		}

		public double Value
		{
			get => _value;
			set
			{
				// Outside assignments are ignored while the user is dragging or a popup is open,
				// so they cannot pull the thumb from under the pointer.
				if (IsTracking)
					return;
				SetValue(value, true, true);
			}
		}

		public string Title { get; set; }

		/// <summary>
		/// Sets a linear mapping between the range ends. For example, (0, 200) maps value 50 to
		/// position 0.25 and position 0.25 back to 50. If both ends are equal, the division by zero
		/// gives non-finite positions.
		/// </summary>
		public (double, double) InitRange
		{
			set
			{
				ValueToPosition = (val) => (val - value.Item1) / (value.Item2 - value.Item1);
				PositionToValue = (pos) => pos * (value.Item2 - value.Item1) + value.Item1;
			}
		}

		ThemeData _themeData = new ThemeData();

		private Gesture _currentGesture = null;
		private uint _initialTime;
		private double _value;
		private double _rangeStart;
		private double _rangeEnd;
		private PopupPanel _popup;
		private RangeMode _showRange = RangeMode.None;
		private bool _wasShiftPressed = false;
		private double _lastXPos;
		private bool _wasTracking;
		double _pointerOffset;
		double _shiftXPos;
		bool _inValueChanged;
		Size _thumbSize;
		/// <summary>
		/// Non-null only while the value tip should be visible. OnDraw checks it, and
		/// OnValueChangeTimer clears it.
		/// </summary>
		Timer _valueChangeTimer;

		public bool IsTracking
		{
			get
			{
				// True during a drag gesture or while a popup is open. FireTrackingEvents compares
				// it with _wasTracking to detect changes.
				return _currentGesture != null || _popup != null;
			}
		}

		public double HomeValue { get; set; }       // Value to use when ctrl+home pressed
		public bool AutoHome { get; set; }       // Automatically move to home when tracking finished
		public bool PageToTicks { get; set; }    // Page up/down keys jump to the next tick
		public bool ShowValueOnChange { get; set; } = true;		// Show value when changed externall (eg: keyboard)

		public bool HideHandleWhenDisabled
		{
			get => _hideHandleWhenDisabled;
			set 
			{
				_hideHandleWhenDisabled = value;
				Invalidate();
			}
		}

		bool _hideHandleWhenDisabled = true;

		List<Tick> _inplaceTicks = new List<Tick>();
		List<Tick> _popupTicks = new List<Tick>();

		public List<Tick> InplaceTicks
		{
			get => _inplaceTicks;
			set
			{
				_inplaceTicks = value;
			}
		}

		public List<Tick> PopupTicks
		{
			get => _popupTicks;
			set
			{
				_popupTicks = value;
			}
		}

		public enum RangeMode
		{
			None,
			Show,
			ShowAltColor,
		}

		public RangeMode ShowRangeMode
		{
			get => _showRange;
			set
			{
				if (_showRange == value)
					return;
				_showRange = value;
				Invalidate();
			}
		}

		public double RangeStart
		{
			get => _rangeStart;
			set
			{
				if (_rangeStart == value)
					return;
				_rangeStart = value;
				Invalidate();
			}
		}

		public double RangeEnd
		{
			get => _rangeEnd;
			set
			{
				if (_rangeEnd == value)
					return;
				_rangeEnd = value;
				Invalidate();
			}
		}

		Gravity _renderAlignment = Gravity.Center | Gravity.Middle;
		public Gravity RenderAlignment
		{
			get => _renderAlignment;
			set
			{
				if (_renderAlignment == value)
					return;
				_renderAlignment = value;
				Invalidate();
			}
		}

		public bool TrackInPopup { get; set; }

		public void TrackPopup()
		{
			// Does nothing unless TrackInPopup is set. Without a touch, the popup neither moves
			// the cursor nor takes over a pointer.
			if (TrackInPopup)
				TrackPopup(null);
		}

		/// <summary>
		/// For usage as a popup, auto show above parent when TrackInPopup is enabled 
		///  - Usually we have up/down arrows for popups of upwards so its better to have it
		///    above rather than  below so that the arrows are under the pointer
		/// </summary>
		public bool PopupAbove { get; set; } = false;

		protected virtual void OnReturnKey()
		{
			ReturnKey?.Invoke();
		}

		protected virtual void OnStartTracking()
		{
			StartTracking?.Invoke();
		}

		protected virtual void OnEndTracking()
		{
			EndTracking?.Invoke();
		}

		public override View HitTest(PointerKind pk, VectorI pointPixels, bool excludeDisabled)
		{
			if (Visibility != Visibility.Visible)
				return null;
			if (pk == PointerKind.Touch)
			{
				// Extend the hit area relaxing the hit point to make fingers easier to track
				var rcHit = this.FramePixels.Inflate(DpiContent.ToPixels(10), DpiContent.ToPixels(10));
				if (rcHit.Contains(pointPixels))
					return this;
				return null;		// Don't let pointer slip through to below slider
			}
			return base.HitTest(pk, pointPixels, excludeDisabled);
		}

		protected override void OnControlStateChanged(ControlState oldState)
		{
			Invalidate();
			base.OnControlStateChanged(oldState);
		}

		protected override void OnDraw(DrawingContext ctx)
		{
			// The slider band is always 25 points tall and spans the full width. RenderAlignment
			// places it vertically within the view.
			var rcSlider = this.VisibleBounds.ApplyGravity(new Size(this.VisibleBounds.Width, 25), this.RenderAlignment);

			// With Gravity.None only the value tip is drawn, and the track, range, ticks and thumb
			// are all skipped.
			if (_renderAlignment != Gravity.None)
			{
				base.OnDraw(ctx);

				var trackSize = _themeData.Track.PointSize ?? VisibleBounds.Size;
				ctx.DrawDrawable(_themeData.Track, new Rectangle(0, (int)(rcSlider.Top + (rcSlider.Height - trackSize.Height) / 2), rcSlider.Width, trackSize.Height), ControlState);

				if (_showRange != RangeMode.None)
				{
					var rangeStart = Math.Min(ValueToPosition(_rangeStart), ValueToPosition(_rangeEnd));
					var rangeEnd = Math.Max(ValueToPosition(_rangeStart), ValueToPosition(_rangeEnd));

					// The range band is drawn only when both ends map inside 0..1. Reversed ends
					// are handled by the Min and Max above.
					if (rangeStart >= 0 && rangeStart <= 1 && rangeEnd >= 0 && rangeEnd <= 1)
					{
						var xTrackStart = PositionToScreen(rangeStart);
						var xTrackEnd = PositionToScreen(rangeEnd) + 1;

						// Ends that sit exactly at the track limits are stretched 2 pixels outward
						// so the band covers the track's end. Bands narrower than 4 pixels are not
						// drawn at all.
						if (rangeStart == 0)
							xTrackStart -= 2;
						if (rangeEnd >= 1)
							xTrackEnd += 2;

						if (xTrackEnd - xTrackStart >= 4)
						{
							var track = _showRange == RangeMode.ShowAltColor ? _themeData.TrackRangeAlt : _themeData.TrackRange;
							ctx.DrawDrawable(track, new Rectangle(xTrackStart, (int)(rcSlider.Top + (rcSlider.Height - trackSize.Height) / 2), xTrackEnd - xTrackStart, trackSize.Height), ControlState);
						}
					}
				}


				// Draw inplace ticks
				for (int i = 0; i < _inplaceTicks.Count; i++)
				{
					var tick = _inplaceTicks[i];
					// Each tick is a one-pixel line rising from the band's bottom, 5 tall for
					// major ticks and 3 for others, snapped to the device pixel grid.
					ctx.FillRectangle(new Rectangle(PositionToScreen(ValueToPosition(tick.Value)) + 0.5 - 1, rcSlider.Bottom - 5, 1.0.Snap(DpiContent), tick.Major ? 5 : 3).Snap(DpiContent), _themeData.TickColor.Resolve(ControlState));
				}

				if (StateDisabled && HideHandleWhenDisabled)
					return;

				// Update the slider thumb position
				if (Position >= 0 && Position <= 1.01)
				{
					var track = _themeData.Thumb;
					ctx.DrawDrawable(track, new Rectangle(new Vector(PositionToScreen(Position) - _thumbSize.Width / 2, (int)(rcSlider.Top + (rcSlider.Height - _thumbSize.Height) / 2)), _thumbSize), ControlState);
				}
			}

			// Draw value tip
			if (_valueChangeTimer != null)
			{
				// The tip is right-aligned in the band and sized to the text plus 20 points. For
				// Gravity.None it sits at the top of the view instead.
				var rcValue = rcSlider;
				var txtValue = FormatValue(_value);
				var szValue = _themeData.ValueTipFont.MeasureString(txtValue, new Size(1000000, 1000000), 0, MnemonicTextStyle.None);
				rcValue.Left = rcValue.Right - szValue.Width - 20;
				rcValue.Width = szValue.Width + 20;
				if (_renderAlignment == Gravity.None)
				{
					rcValue.Top = 0;
					rcValue.Height = szValue.Height + 5;
				}
				ctx.DrawDrawable(_themeData.ValueTipBackground, rcValue, ControlState);
				ctx.DrawText(txtValue, rcValue, _themeData.ValueTipFont, _themeData.ValueTipTextColor.Resolve(ControlState), align:Gravity.Center|Gravity.Middle);
			}
		}

		protected override void OnFocusPresenceChanged()
		{
			base.OnFocusPresenceChanged();
			Invalidate();
		}

		public enum MouseWheelModes
		{
			Disabled,
			Enabled,
			OnlyWithKey,
		}

		public static MouseWheelModes MouseWheelMode { get; set; } = MouseWheelModes.OnlyWithKey;

		protected override void OnWheel(Vector pt, Vector delta)
		{
			// Enabled falls through to move the thumb, and OnlyWithKey does so only while Ctrl is
			// held. Otherwise the base class handles the wheel so it can scroll a parent.
			switch (MouseWheelMode)
			{
				case MouseWheelModes.Disabled:
					base.OnWheel(pt, delta);
					return;

				case MouseWheelModes.OnlyWithKey:
					if (!Keyboard.IsKeyPressed(KeyCode.Control))
					{
						base.OnWheel(pt, delta);
						return;
					}
					break;
			}

			// Horizontal delta wins whenever it is non-zero. Shift moves 1/2 of the delta in
			// points for finer control, otherwise the move is 1.5 times the delta.
			if (delta.X == 0)
			{
				MoveByPoints(Keyboard.IsKeyPressed(KeyCode.Shift) ? delta.Y / 2 : delta.Y * 1.5);
			}
			else
			{
				MoveByPoints(Keyboard.IsKeyPressed(KeyCode.Shift) ? delta.X / 2 : delta.X * 1.5);
			}
		}

		protected override void OnKey(Key key)
		{
			if (key.IsPress)
			{
				switch (key.KeyCode)
				{
					case KeyCode.Return:					// Return key (in case default button)
					case KeyCode.Space:					// Space key
						if (TrackInPopup)
							TrackPopup();
						else
							OnReturnKey();
						return;

					case KeyCode.Left:
					case KeyCode.Down:
						// Arrow keys move one screen point, or PageSize points with Ctrl, rather
						// than a fixed value step. MoveByPoints keeps stepping until the value
						// really changes.
						MoveByPoints(Keyboard.IsKeyPressed(KeyCode.Control) ? -PageSize : -1);
						return;

					case KeyCode.Up:
					case KeyCode.Right:
						MoveByPoints(Keyboard.IsKeyPressed(KeyCode.Control) ? PageSize : 1);
						return;

					case KeyCode.PageUp:
						if (PageToTicks)
							MoveToTick(+1);
						else
							MoveByPoints(PageSize);
						return;

					case KeyCode.PageDown:
						if (PageToTicks)
							MoveToTick(-1);
						else
							MoveByPoints(-PageSize);
						return;

					case KeyCode.Home:
						if (Keyboard.IsKeyPressed(KeyCode.Control))
						{
							SetValue(HomeValue, true, false);
						}
						else
						{
							SetPosition(0, true);
						}
						return;

					case KeyCode.End:
						SetPosition(1, true);
						return;
				}
			}

			base.OnKey(key);
		}

		public Func<bool> PointerLock { get; set; }

		protected override void OnTouch(Touch touch)
		{
			// A new gesture is set up only for the primary touch when none is active. Later events
			// for that touch reach the gesture through the Update call at the end.
			if (_currentGesture == null && touch.IsPrimary)
			{
				if (touch.State == TouchState.Down || touch.State == TouchState.Enter)
				{
					TakeFocus(true);

					if (PointerLock != null)
					{
						// When PointerLock reports true, the touch is cancelled before any value
						// change or tracking.
						if (PointerLock())
						{
							touch.Update(TouchState.Cancelled);
							return;
						}
					}

					if (Keyboard.IsKeyPressed(KeyCode.Control))
					{
						SetValue(HomeValue, true, false);
						touch.Update(TouchState.Cancelled);
						return;
					}

					if (TrackInPopup)
					{
						// For a mouse in a remote session the popup opens without taking over the
						// pointer. Otherwise the touch is handed to the popup's slider and
						// cancelled here.
						if (SystemMetrics.IsRemoteSession && touch.PointerKind == PointerKind.Mouse)
						{
							TrackPopup();
						}
						else
						{
							TrackPopup(touch);
							touch.Update(TouchState.Cancelled);
						}
					}
					else
					{
						_currentGesture = new GestureDrag(this)
						{
							TakeCapture = true,
							StartDrag = (t1) =>
							{
								ContinueDrag(true, t1.ViewPoint(this));
								// ContinueDrag must run first so the initial position is recorded.
								// The gesture is already assigned at this point, so
								// FireTrackingEvents raises start.
								FireTrackingEvents();
							},
							ContinueDrag = (t2) =>
							{
								ContinueDrag(false, t2.ViewPoint(this));
							},
							Finished = (t3) =>
							{
								// Clearing the gesture before FireTrackingEvents lets IsTracking
								// read false, so the end event is raised.
								_currentGesture = null;
								FireTrackingEvents();
								if (AutoHome)
								{
									SetValue(HomeValue, true, false);
								}
							}
						};
					}
				}
			}

			_currentGesture?.Update(touch);
			base.OnTouch(touch);
		}

		public override string GetTooltipPlaceholder(string name)
		{
			switch (name)
			{
				case "value":
					return FormatValue(Value);
			}
			return base.GetTooltipPlaceholder(name);
		}

		protected override void OnLoadTheme()
		{
			base.OnLoadTheme();
			_themeData = GetThemeClass<ThemeData>();
			// Without a themed thumb size, 15 by 15 points is used. This size sets the usable
			// track width in every coordinate conversion.
			_thumbSize = _themeData.Thumb.PointSize ?? new Size(15, 15);
		}

		private double PositionToScreen(double position)
		{
			// The thumb centre travels from half a thumb width to the width minus half a thumb
			// width. For example, width 115 with a 15-point thumb gives 7.5 + 100 × 0.5 = 57.5 at
			// position 0.5. ScreenToPosition is the exact inverse.
			return (VisibleBounds.Width - _thumbSize.Width) * position + _thumbSize.Width / 2;
		}

		private double ScreenToPosition(double xPos)
		{
			return (xPos - _thumbSize.Width / 2 ) / (VisibleBounds.Width - _thumbSize.Width);
		}

		private void ContinueDrag(bool initial, Vector pt)
		{
			// _pointerOffset is set only by the popup when a touch is transferred, so the drag
			// continues from where the thumb already was.
			pt.X += _pointerOffset;

			if (initial)
			{
				_lastXPos = pt.X;
				_wasShiftPressed = false;
				_initialTime = Timer.TickCount;
			}
			else if (Timer.TickCount - _initialTime < 50)
				return;

			// Ctrl to snap 
			if (Keyboard.IsKeyPressed(KeyCode.Control))
			{
				// With Ctrl, the first Snap tick within 5 pixels of the pointer captures it.
				for (int i = 0; i < InplaceTicks.Count; i++)
				{
					var tick = InplaceTicks[i];
					if (!tick.Snap)
						continue;
					var ptTick = PositionToScreen(ValueToPosition(tick.Value));
					if (Math.Abs(pt.X - ptTick) < 5)
					{
						pt.X = ptTick;
						break;
					}
				}
			}
			
			// Shift to fine tune
			if (Keyboard.IsKeyPressed(KeyCode.Shift))
			{
				if (!this._wasShiftPressed)
				{
					// The anchor is taken when Shift is first pressed, and pointer motion from
					// there counts one fifth. For example, an anchor at 100 with the pointer at
					// 150 gives 110.
					_shiftXPos = this._lastXPos;
				}
				
				SetPosition(ScreenToPosition(_shiftXPos + (pt.X - _shiftXPos) / 5), true);

				_wasShiftPressed = true;
			}
			else
			{
				SetPosition(ScreenToPosition(pt.X), true);
				_wasShiftPressed = false;
			}

			_lastXPos = pt.X;

		}

		void SetPosition(double value, bool fire)
		{
			// Positions are clamped to 0..1, and an unchanged position skips the conversion back
			// to a value.
			if (value < 0)
				value = 0;
			if (value > 1)
				value = 1;
			if (Position == value)
				return;
			SetValue(PositionToValue(value), fire, false);
		}

		void FireTrackingEvents()
		{
			// Acts only on a change of IsTracking, so repeated calls from the gesture and the
			// popup raise each event once.
			if (_wasTracking == IsTracking)
				return;
			_wasTracking = IsTracking;
			if (_wasTracking)
			{
				OnStartTracking();
			}
			else
			{
				OnEndTracking();
				if (AutoHome)
				{
					SetValue(HomeValue, true, false);
				}
			}
		}

		public void SetValue(double value, bool fire, bool showValue = false)
		{
			// Exact equality returns early, so no event or redraw happens for the same value.
			if (_value == value)
				return;

			this._value = value;
			Invalidate();

			if (fire && ValueChanged != null && IsHostAttached)
			{
				// The flag marks the handler call so that a nested SetValue made from inside
				// ValueChanged does not start the value tip.
				_inValueChanged = true;
				ValueChanged();
				_inValueChanged = false;
			}

			if (showValue && ShowValueOnChange && IsHostAttached && !_inValueChanged)
			{
				// Each new request restarts the existing timer, keeping the tip visible until
				// changes pause.
				if (_valueChangeTimer == null)
				{
					_valueChangeTimer = new Timer(1.0, OnValueChangeTimer);
				}
				else
				{
					_valueChangeTimer.Stop();
				}
				_valueChangeTimer.Start();
			}
		}

		private void OnValueChangeTimer(Timer t)
		{
			// The timer disposes itself after one firing and clears the field, which hides the tip
			// on the next draw.
			_valueChangeTimer.Dispose();
			_valueChangeTimer = null;
			Invalidate();
		}

		void MoveCursorToThumb()
		{
			// Puts the cursor at the centre of the thumb, in this view's coordinates.
			var ptThumb = new Vector(PositionToScreen(this.Position), _thumbSize.Height / 2);
			this.CursorPosition = ptThumb;
		}

		void TrackPopup(Touch touch)
		{
			_popup = new PopupPanel(this, touch);
			FireTrackingEvents();
		}

		void MoveToTick(int direction)
		{
			// Popup and inplace ticks are merged and sorted, then the nearest tick strictly above
			// or below the current value is chosen. With no such tick the slider goes to the
			// matching end.
			var ticks = InplaceTicks.Concat(PopupTicks).OrderBy(x => x.Value).ToList();
			var currentValue = Value;

			Tick tick;
			if (direction > 0)
				tick = ticks.FirstOrDefault(x => x.Value > currentValue);
			else
				tick = ticks.LastOrDefault(x => x.Value < currentValue);

			if (tick != null)
			{
				SetValue(tick.Value, true, false);
				return;
			}

			SetPosition(direction > 0 ? 1 : 0, true);
		}

		void MoveByPoints(double delta)
		{
			// Deltas close to zero are ignored, since the loop below would never advance.
			if (delta >= -0.00001 && delta <= 0.00001)
				return;

			// Keep moving until the value actually changes
			var xPos = PositionToScreen(ValueToPosition(Value)) + delta;
			double position;
			while (true)
			{
				position = ScreenToPosition(xPos);
				if (position <= 0 || position >= 1 || PositionToValue(position) != Value)
					break;
				xPos += delta;
			}

			SetPosition(position, true);
		}

		class PopupPanel : PopupWindow
		{
			/// <summary>
			/// _owningSlider is the slider that opened the popup, and _slider is the larger copy
			/// inside it that the user drags.
			/// </summary>
			Slider _owningSlider;
			Slider _slider;
			TextView _valueLabel;
			Labels _labels;
			bool _shouldRestoreCursor;

			public PopupPanel(Slider owner, Touch touch) : base(false)
			{
				this._owningSlider = owner;

				var panel = new PopupBackgroundView()
				{
					ContentScale = owner.DpiContent / owner.HostDpiScale,
					ContentView = new LinearLayout(orientation: Orientation.Vertical)
					{
						Padding = new EdgeInsets(7),
						Width = 490,
						Height = 50,
						InitSubViews = new View[]
						{
							new LinearLayout(orientation: Orientation.Horizontal)
							{
								Spacing = 5,
								Height = AutoSize.WrapContent,
								Gravity = Gravity.Right | Gravity.Top,
								InitSubViews = new View[]
								{
									new Label(_owningSlider.Title)
									{
										MinWidth = 60,
										Gravity = Gravity.Left,
										TextColor = _owningSlider._themeData.TickTextColor
									},
									this._slider = new Slider()
									{
										ThemeClass = owner.ThemeClass,
										Width = AutoSize.FillParent,
										PositionToValue = _owningSlider.PositionToValue,
										ValueToPosition = _owningSlider.ValueToPosition,
										ShowValueOnChange = false,
										Value = _owningSlider.Value,
										TrackInPopup = false,
										PageToTicks = _owningSlider.PageToTicks,
										HomeValue = _owningSlider.HomeValue,
										AutoHome = _owningSlider.AutoHome,
									},
									this._valueLabel = new TextView("value")
									{
										MinWidth = 60,
										Text = _owningSlider.FormatValue(_owningSlider.Value),
										TextColor = _owningSlider._themeData.TickTextColor,
									},
								}
							},
							this._labels = new Labels()
							{
								Height = 20,
								Width = AutoSize.FillParent,
								Slider = _slider
							},
						}
					}
				};

				this.Content = panel;

				// Touch input opens the popup above the slider, so the finger does not cover it,
				// unless PopupAbove already asks for that.
				if (_owningSlider.PopupAbove || (touch != null && touch.Kind == TouchKind.Touch))
				{
					this.AnchorToView(owner, Gravity.Top | Gravity.HCenter);
					this.AnchorPoint = Gravity.Bottom | Gravity.HCenter;
				}
				else
				{
					this.AnchorToView(owner, Gravity.Bottom | Gravity.HCenter);
					this.AnchorPoint = Gravity.Top | Gravity.HCenter;
				}

				this.Transparent = true;
				this.PlacementStrategy = PopupPlacementStrategy.All;

				// The popup slider shows PopupTicks when any exist, otherwise the inplace ticks.
				this._slider.InplaceTicks.AddRange(_owningSlider.PopupTicks.Count > 0 ? _owningSlider.PopupTicks : _owningSlider.InplaceTicks);

				this._slider.ReturnKey = () => PopupWindow.EndTrackAll();
				this.Track();

				if (touch != null)
				{
					if (touch.PointerKind == PointerKind.Mouse)
					{
						// A mouse drag continues from the thumb because the cursor is moved onto
						// it. Here _shouldRestoreCursor is set so that closing puts the cursor
						// back on the owner's thumb.
						_slider.MoveCursorToThumb();
						_shouldRestoreCursor = true;
					}
					else
					{
						// When dragging is continued by touch, we need to set slider._pointerOffset so that
						// the dragging action will continue from where the user tapped the slider
						var screenPt = new ScreenCoord(touch.ViewHost, touch.HostPixels).Get(this);
						var byoPosition = _slider.FromHost(screenPt);
						var sliderPosition = _slider.PositionToScreen(_slider.Position);
						_slider._pointerOffset = sliderPosition - byoPosition.X;
					}
					// Passes the live touch to the popup slider so one press keeps dragging there.
					// When that drag ends, every tracking popup is closed.
					touch.Transfer(_slider);
					this._slider.EndTracking = () => PopupWindow.EndTrackAll();
				}

				_slider.ValueChanged = () =>
				{
					// Every popup change is pushed to the owner with fire set, so owner listeners
					// see each step. The label is then updated with the owner's formatter.
					owner.SetValue(_slider.Value, true, false);
					_valueLabel.Text = _owningSlider.FormatValue(_slider.Value);
				};
			}

			protected override void OnDidClose()
			{
				if (_owningSlider.AutoHome)
				{
					_owningSlider.SetValue(_owningSlider.HomeValue, true, false);
				}
				if (_shouldRestoreCursor)
				{
					_owningSlider.MoveCursorToThumb();
				}

				if (_owningSlider != null)
				{
					// Clearing _popup makes IsTracking false before FireTrackingEvents raises the
					// end event.
					_owningSlider._popup = null;
					_owningSlider.FireTrackingEvents();
				}

				base.OnDidClose();
			}
		}

		/// <summary>
		/// Draws tick titles for the linked slider, each centred on its tick's x position converted
		/// into this view's coordinates. Ticks without a title are skipped.
		/// </summary>
		public class Labels : View
		{
			public Slider Slider { get; set; }

			protected override void OnDraw(DrawingContext ctx)
			{
				base.OnDraw(ctx);

				var ticks = this.Slider.InplaceTicks;
				var font = Slider._themeData.TickFont;

				for (int i=0; i<ticks.Count; i++)
				{
					var tick = ticks[i];

					if (string.IsNullOrEmpty(tick.Title))
						continue;

					var ptLeft = Slider.ConvertCoordsTo(this, new Vector(Slider.PositionToScreen(Slider.ValueToPosition(tick.Value)), 0));

					var szTitle = font.MeasureString(tick.Title, new Size(1000000, 1000000), 0, MnemonicTextStyle.None);

					ctx.DrawText(tick.Title, new Vector(ptLeft.X - szTitle.Width / 2, 0), font, Slider._themeData.TickTextColor.Resolve(Slider.ControlState));
				}
			}
		}
	}
}
