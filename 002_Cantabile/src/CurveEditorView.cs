/*
 * Edits one CurveSetting property of an object through reflection, with a slider and a numeric
 * field that show the same value in -1..1. Each change handler writes a new CurveSetting to the
 * property and updates the other control and the CurveMapping. The _updating flag stops the
 * resulting change events from coming back in. A popup plotting the mapped curve is shown while
 * the slider is dragged, or for a second after the field is edited. It is closed and disposed when
 * tracking ends, when the timer fires or when the view is detached.
 */
using Cantabile.Core;
using System.Reflection;
using Topten.GuiKit;

public sealed class CurveEditorView : LinearLayout, IOptionBound
{
	public sealed class CurvePopup : PopupWindow
	{
		private LinePlot _plot;

		public CurvePopup()
			: base(false)
		{
			PopupBackgroundView view = new PopupBackgroundView
			{
				ContentView = new LinearLayout(Orientation.Vertical)
				{
					Width = AutoSize.WrapContent,
					Height = AutoSize.WrapContent,
					Spacing = 5.0,
					Padding = new EdgeInsets(5.0),
					InitSubViews = new View[1]
					{
						(_plot = new LinePlot
						{
							Width = 122.0,
							Height = 122.0,
							XRangeMin = 0.0,
							XRangeMax = 1.01,
							YRangeMin = 0.0,
							YRangeMax = 1.0,
							GravityOverride = Gravity.CenterHorizontal
						})
					}
				}
			};
			base.Content = view;
			base.Transparent = true;
			base.ClickThrough = true;
		}

		public void ShowAt(View anchor)
		{
			base.Owner = anchor.ContainingWindow;
			AnchorToView(anchor, Gravity.Bottom | Gravity.CenterHorizontal);
			base.PopupPoint = Gravity.Top | Gravity.CenterHorizontal;
			// The window opens only the first time; later calls move the open window instead.
			if (!base.IsOpen)
			{
				Open();
			}
			else
			{
				Reposition();
			}
			base.Hidden = false;
		}

		public void Hide()
		{
			base.Hidden = true;
		}

		public LinePlot GetPlot()
		{
			return _plot;
		}
	}

	private object _target;

	private PropertyInfo _property;

	/// <summary>
	/// This flag is set while the view writes into its own controls, so the handlers fired by those
	/// writes return at once.
	/// </summary>
	private bool _updating;

	private CurveMapping _mapping;

	private DoubleField _field;

	private GainSlider _slider;

	private CurveKind _kind;

	private CurvePopup _popup;

	private Timer _hideTimer;

	public CurveEditorView(object target, PropertyInfo prop) : base(Orientation.Horizontal)
	{
		// A fixed 0..1 to 0..1 mapping makes the plot show only the curve's shape.
		_mapping = new CurveMapping();
		_mapping.InputMin = 0.0;
		_mapping.InputMax = 1.0;
		_mapping.OutputMin = 0.0;
		_mapping.OutputMax = 1.0;
		base.Width = AutoSize.FillParent;
		base.Height = AutoSize.WrapContent;
		base.Spacing = 5.0;
		base.Gravity = Gravity.CenterVertical;
		View[] initSubViews = new View[2]
		{
			(_slider = new GainSlider
			{
				TrackInPopup = false,
				ColumnSpan = 3,
				Width = AutoSize.FillParent,
				ValueChanged = OnSliderChanged,
				ShowValueOnChange = false,
				StartTracking = OnStartTracking,
				EndTracking = ClosePopup
			}),
			(_field = new DoubleField
			{
				MinValue = -1.0,
				MaxValue = 1.0,
				Step = 0.01,
				TextChanged = OnFieldChanged,
				Width = 58.0
			})
		};

		base.InitSubViews = initSubViews;
		_target = target;
		_property = prop;
		Refresh();
	}

	public void Refresh()
	{
		if (!_updating)
		{
			_updating = true;
			CurveSetting curve = (CurveSetting)_property.GetValue(_target);
			_kind = curve.Kind;
			_field.Value = curve.Value;
			// The slider runs 0..1 while the value runs -1..1. A value of 0.5 gives slider 0.75,
			// and OnSliderChanged maps 0.75 back through * 2 - 1.
			_slider.Value = (curve.Value + 1.0) / 2.0;
			_mapping.ApplyCurveData(curve);
			_popup?.GetPlot().Invalidate();
			_updating = false;
		}
	}

	protected void OnFieldChanged()
	{
		if (!_updating)
		{
			_updating = true;
			// The stored kind is kept and only the amount changes.
			CurveSetting curve = new CurveSetting(_kind, _field.Value);
			_mapping.ApplyCurveData(curve);
			_property.SetValue(_target, curve);
			_slider.Value = (_field.Value + 1.0) / 2.0;
			_mapping.ApplyCurveData(curve);
			_popup?.GetPlot().Invalidate();
			_updating = false;
			// This runs after _updating is cleared. Each edit restarts the one-second close timer,
			// so continued typing keeps the popup open.
			ShowPopup(show: true);
		}
	}

	protected void OnSliderChanged()
	{
		if (!_updating)
		{
			_updating = true;
			CurveSetting curve = new CurveSetting(_kind, _slider.Value * 2.0 - 1.0);
			_property.SetValue(_target, curve);
			_field.Value = curve.Value;
			_mapping.ApplyCurveData(curve);
			_popup?.GetPlot().Invalidate();
			_updating = false;
		}
	}

	protected override void OnHostDetached()
	{
		ClosePopup();
		base.OnHostDetached();
	}

	private void ShowPopup(bool show)
	{
		if (_popup == null)
		{
			_popup = new CurvePopup();
			// The plot reads the mapping live, so invalidating after ApplyCurveData redraws the
			// new curve.
			_popup.GetPlot().Function = (double t) => _mapping.ApplyCurve(t);
			_popup.ShowAt(this);
		}
		if (show)
		{
			if (_hideTimer == null)
			{
				_hideTimer = new Timer(1.0, ClosePopup, false);
			}
			_hideTimer.Restart();
			return;
		}
		// No timer runs while dragging; EndTracking closes the popup instead.
		_hideTimer?.Dispose();
		_hideTimer = null;
	}

	private void ClosePopup()
	{
		if (_popup != null)
		{
			_popup.Close();
			_popup.Dispose();
			_popup = null;
		}
		if (_hideTimer != null)
		{
			_hideTimer.Dispose();
			_hideTimer = null;
		}
	}

	private void OnStartTracking()
	{
		ShowPopup(show: false);
	}
}
