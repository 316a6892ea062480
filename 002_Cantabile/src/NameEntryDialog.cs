/*
 * Asks for a name and a kind of starting content. OnOK refuses a blank name and asks for
 * confirmation when the caller's overwriteFunc reports a clash; only then does the dialog close.
 * The caller then reads the results with GetEnteredName and GetSelectedKind.
 */
using System;

using Topten.GuiKit;

internal class NameEntryDialog : Dialog
{
	/// <summary>
	/// overwriteFunc gets the typed name and returns true when accepting it would replace something
	/// that already exists. It is called only from OnOK.
	/// </summary>
	public NameEntryDialog(Func<string, bool> overwriteFunc)
	{
		Title = Localizer.Translate(StringDecoder.GetString(1410016354), null);
		_overwriteFunc = overwriteFunc;

		Content = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10),
			Spacing = 8,
			InitSubViews =
			[
				new Label(Localizer.Translate(StringDecoder.GetString(1410016369), null)),
				_profileName = new TextField() { Width = 300, MarginTop = -3},
				new Label(Localizer.Translate(StringDecoder.GetString(1410016389), null)),
				_sampleData = new ComboBox<EntryKind>() {
					Width = 300,
					FormatItem = (x) => {
						switch (x)
						{
							case EntryKind.Minimal:
								return Localizer.Translate(StringDecoder.GetString(1410016278), null);
							case EntryKind.Small_Project:
								return Localizer.Translate(StringDecoder.GetString(1410016305), null);
							case EntryKind.MetalRun:
								return Localizer.Translate(StringDecoder.GetString(1410016317), null);
						}
						// Fallback text for any EntryKind value not handled by the three cases
						// above.
						return StringDecoder.GetString(1410034335);
					},
					LoadItems = new[] { EntryKind.Minimal, EntryKind.Small_Project, EntryKind.MetalRun },
					SelectedItem = EntryKind.Minimal,
				},
				new OKCancelButtons(Orientation.Horizontal)
			]
		};
	}

	protected override void OnOK()
	{
		// Empty, null or whitespace-only names such as "  " are rejected; returning before
		// base.OnOK keeps the dialog open.
		if (string.IsNullOrWhiteSpace(_profileName.Text))
		{
			MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1410016413), null));
			return;
		}

		if (_overwriteFunc(_profileName.Text))
		{
			// The typed name is passed as the format argument. Answering no returns early, so the
			// user can enter another name.
			if (!MessageBox.PromptYesNo(string.Format(Localizer.Translate(StringDecoder.GetString(1410016459), null), _profileName.Text)))
			{
				return;
			}
		}

		base.OnOK();
	}

	public string GetEnteredName()
	{
		// Returns the text as typed, without trimming; OnOK only rejected names that were blank.
		return _profileName.Text;
	}

	public EntryKind GetSelectedKind()
	{
		return _sampleData.SelectedItem;
	}

	/// <summary>
	/// The values are listed in the same order LoadItems shows them.
	/// </summary>
	public enum EntryKind
	{
		Minimal,
		Small_Project,
		MetalRun,
	};

	private ComboBox<EntryKind> _sampleData;
	private Func<string, bool> _overwriteFunc;
	private TextField _profileName;
}
