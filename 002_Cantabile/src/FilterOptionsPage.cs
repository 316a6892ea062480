/*
 * Builds the Miscellaneous options page as one declarative view tree. A vertical stack holds a
 * heading, an email text field, a quit button and four checkboxes, then two rows that each pair a
 * label with a combo box.
 */
using Topten.GuiKit;

// Options page
sealed class FilterOptionsPage : OptionsPage
{
	public FilterOptionsPage() : base("Miscellaneous")
	{
	}

	/// <summary>
	/// Each label-and-combo row is its own horizontal LinearLayout with WrapContent height. Both
	/// labels are 160 wide, so the two 150-wide combo boxes line up in one column. Both combos
	/// start at index 2, the third of their three entries.
	/// </summary>
	public override View CreateLayout()
	{
		return new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(20, -5, 10, 10),
			InitSubViews =
			[
				new OffsetLabel("Miscellaneous"),
				new Label("Email Address:"),

				new TextField()
				{
					MarginTop = 5,
					Width = AutoSize.FillParent,
				},

				// Quit button
				new Button("Quit Cantabile")
				{
					GravityOverride = Gravity.Left,
				},

				// Checkbox list
				new CheckBox("Send Unrecognized MIDI Events to MIDI Activity Monitor"),
				new CheckBox("Remember Window Location and Size"),
				new CheckBox("Log Warnings to Console"),
				new CheckBox("Log Performance Warnings to Console"),

                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    MarginTop = 15,
                    InitSubViews =
                    [
                        new Label("GPU Rendering Mode"){ Width = 160 },

                        new ComboBox<string>()
                        {
                            LoadItems = [ "Automatic", "Software (Not Recommended)", "Direct3D" ],
                            SelectedIndex = 2,
                            Width = 150,
                        },
                    ]
                },


                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    MarginTop = 5,
                    InitSubViews =
                    [
                        new Label("GPU Info Display"){ Width = 160 },

                        new ComboBox<string>()
                        {
							LoadItems = [ "Automatic", "Software (Not Recommended)", "Direct3D" ],
                            SelectedIndex = 2,
                            Width = 150,
                        },
                    ]
                },
            ]
        };
	}

	/// <summary>
	/// Makes a single horizontal row with a button and a text view. The two are vertically centred
	/// with 10 units between them and 5 units of margin above and below.
	/// </summary>
	static View NewLine(string label, string value)
	{
		return new LinearLayout(Orientation.Horizontal)
		{
			Height = AutoSize.WrapContent,
			MarginTop = 5,
			MarginBottom = 5,
			Spacing = 10,
			Gravity = Gravity.CenterVertical,
			InitSubViews =
			[
				new Button(label),
				new TextView(value),
			]
		};
	}

	/// <summary>
	/// The body is empty, so applying this page changes nothing.
	/// </summary>
	public override void ApplyChanges()
	{
	}
}
