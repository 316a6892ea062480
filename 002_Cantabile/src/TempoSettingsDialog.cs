/*
 * A dialog for editing the shared tempo detector's tempo range and detection mode. Its fields are
 * filled from the detector when built and written back only in OnOK, so cancelling leaves the
 * detector unchanged.
 */
using Cantabile.Utils;
using System;
using Topten.GuiKit;

public sealed class TempoSettingsDialog : Dialog
{
	private TempoDetector _tempoDetector;

	private IntegerField _minTempoField;

	private IntegerField _maxTempoField;

	private ComboBox<TempoDetectorMode> _modeCombo;

	public TempoSettingsDialog()
	{
		base.Title = Localizer.Translate(StringDecoder.GetString(1410051569), null);
		// This same shared instance is the one OnOK writes to.
		_tempoDetector = AppHost.GetInstance().tempoDetector;
		LinearLayout layout = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10.0),
			Spacing = 8.0,
			InitSubViews = new View[2]
			{
				new GridLayout
				{
					// Two auto-sized columns turn the six child views into three label-and-editor
					// rows.
					Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
					ColumnSpacing = 5.0,
					RowSpacing = 5.0,
					Height = AutoSize.WrapContent,
					InitSubViews = new View[6]
					{
						new Label(Localizer.Translate(StringDecoder.GetString(1409993435), null)),
						(_minTempoField = new IntegerField
						{
							Value = (int)Math.Round(_tempoDetector.MinTempo),
							MinValue = 5,
							MaxValue = 300,
							DefaultValue = 5
						}),
						new Label(Localizer.Translate(StringDecoder.GetString(1409993453), null)),
						(_maxTempoField = new IntegerField
						{
							Value = (int)Math.Round(_tempoDetector.MaxTempo),
							MinValue = 5,
							MaxValue = 300,
							DefaultValue = 300
						}),
						new Label(Localizer.Translate(StringDecoder.GetString(1410021084), null)),
						(_modeCombo = new ComboBox<TempoDetectorMode>
						{
							Width = 150.0,
							FormatItem = (TempoDetectorMode mode) => mode switch
							{
								TempoDetectorMode.Dynamic => Localizer.Translate(StringDecoder.GetString(1409993372), null),
								TempoDetectorMode.MovingAverage => Localizer.Translate(StringDecoder.GetString(1409993390), null),
								TempoDetectorMode.OverallAverage => Localizer.Translate(StringDecoder.GetString(1409993409), null),
								_ => StringDecoder.GetString(1410071859),
							},
							LoadItems = new TempoDetectorMode[3]
							{
								TempoDetectorMode.Dynamic,
								TempoDetectorMode.MovingAverage,
								TempoDetectorMode.OverallAverage
							},
							SelectedItem = _tempoDetector.Mode
						})
					}
				},
				new OKCancelButtons(Orientation.Horizontal)
			}
		};
		base.Content = layout;
	}

	protected override void OnOK()
	{
		int minTempo = _minTempoField.Value;
		int maxTempo = _maxTempoField.Value;
		// A reversed range is swapped, not rejected. For example, min 200 and max 80 are stored as
		// 80 and 200.
		if (minTempo > maxTempo)
		{
			int temp = minTempo;
			minTempo = maxTempo;
			maxTempo = temp;
		}
		_tempoDetector.MinTempo = minTempo;
		_tempoDetector.MaxTempo = maxTempo;
		_tempoDetector.Mode = _modeCombo.SelectedItem;
		// The detector is already updated before the base OK handling runs.
		base.OnOK();
	}
}
