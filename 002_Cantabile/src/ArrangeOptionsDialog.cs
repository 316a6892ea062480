/*
 * Lets the user edit the port-arrangement settings. The constructor fills the controls from
 * MainWindow2.Instance.ArrangePortOptions. UpdateUI keeps the group-gaps checkbox enabled only
 * while a sort mode is chosen. On OK, BuildOptions assembles a fresh LayoutSettings from the
 * controls, and OnOK stores it back on the main window before the dialog closes.
 */
using System.Text;
using Topten.GuiKit;

internal class ArrangeOptionsDialog : Dialog
{
	/// <summary>
	/// allowRelativePaths only decides whether the relative-paths and shared-ports checkboxes are
	/// shown; the other controls always appear.
	/// </summary>
	public ArrangeOptionsDialog(bool allowRelativePaths)
	{
		Title = Localizer.Translate(StringDecoder.GetString(1410011869), null);

		// The current settings are read once here and used only to seed the initial state of each
		// control.
		var options = MainWindow2.Instance.ArrangePortOptions;
		// When racks do not show the environment ports, the two path-related options are hidden whatever the caller
		// asked for.
		if (!AppHost.GetInstance().GetShowEnvironmentPorts())
			allowRelativePaths = false;

		Content = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10),
			Spacing = 8,
			InitSubViews = new View[]
			{
				new GridLayout()
				{
					// Two wrap-content columns, so each label sits in the left column beside its
					// combo box in the right.
					Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
					ColumnSpacing = 5,
					RowSpacing = 5,
					Height = AutoSize.WrapContent,
					InitSubViews = new View[]
					{
						new Label(Localizer.Translate(StringDecoder.GetString(1410011889), null)),
						_spacings = new ComboBox<LayoutSettings.Spacings>() {
							FormatItem = (x) => {
								switch (x)
								{
									case LayoutSettings.Spacings.Tight:
										return Localizer.Translate(StringDecoder.GetString(1410011765), null);
									case LayoutSettings.Spacings.Medium:
										return Localizer.Translate(StringDecoder.GetString(1410011777), null);
									case LayoutSettings.Spacings.Loose:
										return Localizer.Translate(StringDecoder.GetString(1410011788), null);
								}
								// Fallback text for any Spacings value not handled by the three
								// cases above.
								return StringDecoder.GetString(1410011800);
							},
							LoadItems = new[] { LayoutSettings.Spacings.Tight, LayoutSettings.Spacings.Medium, LayoutSettings.Spacings.Loose },
							SelectedItem = options.Spacing,
						},

						new Label(Localizer.Translate(StringDecoder.GetString(1410012418), null)),
						_sortMode = new ComboBox<LayoutSettings.SortModes>() {
							FormatItem = (x) => {
								// The switch order does not set the display order; LoadItems does,
								// and it lists MidiThenAudio before AudioThenMidi.
								switch (x)
								{
									case LayoutSettings.SortModes.None:
										return Localizer.Translate(StringDecoder.GetString(1410071402), null);
									case LayoutSettings.SortModes.ByName:
										return Localizer.Translate(StringDecoder.GetString(1410011815), null);
									case LayoutSettings.SortModes.AudioThenMidi:
										return Localizer.Translate(StringDecoder.GetString(1410011825), null);
									case LayoutSettings.SortModes.MidiThenAudio:
										return Localizer.Translate(StringDecoder.GetString(1410011851), null);
								}
								return StringDecoder.GetString(1410011800);
							},
							LoadItems = new[] { LayoutSettings.SortModes.None, LayoutSettings.SortModes.ByName, LayoutSettings.SortModes.MidiThenAudio, LayoutSettings.SortModes.AudioThenMidi },
							SelectedItem = options.SortMode,
							SelectionChanged = UpdateUI,
						},
					}
				},

				// Options
				_groupGaps = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410012430), null)) { Checked = options.GroupGaps },
				_relativePaths = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410012457), null)) { Checked = options.ArrangeRackPorts, MarginTop = -5, Gone = !allowRelativePaths },
				_arrangeSharedPorts = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410012480), null)) { Checked = options.ArrangeSharedPorts, MarginTop = -5, Gone = !allowRelativePaths },
				_arrangeInputsAndOutput = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410012512), null)) { Checked = options.ArrangeInputsAndOutput, MarginTop = -5},
				new OKCancelButtons(Orientation.Horizontal)
			}
		};

		// Runs once so the group-gaps checkbox starts in the right enabled state; after that,
		// SelectionChanged on the sort combo keeps it current.
		UpdateUI();
	}

	/// <summary>
	/// Every field comes from a control. Hidden checkboxes still hold the values they were seeded
	/// with, so their settings pass through unchanged.
	/// </summary>
	public LayoutSettings BuildOptions()
	{
		var options = new LayoutSettings();
		options.SortMode = _sortMode.SelectedItem;
		options.Spacing = _spacings.SelectedItem;
		options.GroupGaps = _groupGaps.Checked;
		options.ArrangeInputsAndOutput = _arrangeInputsAndOutput.Checked;
		options.ArrangeSharedPorts = _arrangeSharedPorts.Checked;
		// The relative-paths checkbox feeds ArrangeRackPorts, not a setting named after paths.
		options.ArrangeRackPorts = _relativePaths.Checked;
		return options;
	}

	/// <summary>
	/// A disabled checkbox still keeps its Checked value, so BuildOptions saves GroupGaps even when
	/// the sort mode is None.
	/// </summary>
	void UpdateUI()
	{
		_groupGaps.Enabled = _sortMode.SelectedItem != LayoutSettings.SortModes.None;
	}

	/// <summary>
	/// The settings are stored before base.OnOK, and only on this path; this method is the only
	/// place the dialog writes ArrangePortOptions.
	/// </summary>
	protected override void OnOK()
	{
		MainWindow2.Instance.ArrangePortOptions = BuildOptions();
		base.OnOK();
	}

	/// <summary>
	/// All six controls are assigned inside the constructor's object initializer, so they are set
	/// before UpdateUI first runs.
	/// </summary>
	ComboBox<LayoutSettings.Spacings> _spacings;
	ComboBox<LayoutSettings.SortModes> _sortMode;
	CheckBox _groupGaps;
	CheckBox _arrangeInputsAndOutput;
	CheckBox _arrangeSharedPorts;
	CheckBox _relativePaths;
}
