/*
 * A resizable selector dialog. It has an editable command field, an Edit button whose popup menu
 * edits that same field, and a read-only field for a session name. The constructor runs the
 * text-changed handler once after the layout is built. Closing calls ApplySelector before the base
 * close. The nested TextInputUpdater fills the read-only field by evaluating its expression
 * against the dialog's _session.
 */
using Topten.GuiKit;

internal sealed partial class TextInputDialog2 : Dialog
{
	TextField _textBoxSelectCommand;
	TextField _textBoxName;
	object _session;

	public TextInputDialog2(string initialSelectCommand)
	{
		Title = "Selector Settings";
		Resizeable = true;

		Content = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10),
			Spacing = 8,
			MinWidth = 320,
			InitSubViews =
			[
				new Label(Localizer.Translate("Show when you send: ", null)),
				new LinearLayout(Orientation.Horizontal)
				{
					Width = -1,
					Spacing = 5,
					InitSubViews =
					[
						_textBoxSelectCommand = new TextField()
						{
							Text = initialSelectCommand,
							Width = -1,
							TextChanged = _sel_TextChanged,
						},

						new Button("Edit")
						{
							MinHeight = 22,
							Height = -1,
							PopupMenu = EditorMenu2.CreateTitledMenu(GetTextEditor, null),
							PopupMenuAlignment = Gravity.Bottom,
						},
					]
				},

				new Label(Localizer.Translate("Session Name Match (leave blank for this session name): ", null)),
				_textBoxName = new TextField() {
					Width = -1,
					ReadOnly = true
				},

				new OKCancelButtons()
			]
		};

		// Text is set in the initializer before TextChanged is attached, so the handler never ran
		// for the initial text; calling it here covers that case.
		_sel_TextChanged();
	}

	protected override void OnWillClose()
	{
		ApplySelector();

		base.OnWillClose();
	}

	public string GetEnteredText()
	{
		return _textBoxSelectCommand.Text;
	}

	/// <summary>
	/// Gives the Edit popup menu the command field as the editor it acts on.
	/// </summary>
	TextEditor GetTextEditor()
	{
		return _textBoxSelectCommand;
	}

	sealed class TextInputUpdater
	{
		public TextInputDialog2 owner;
		public Expression2 resolver;

		internal void ApplyValue()
		{
			// Overwrites the read-only field with the expression's value for the dialog's
			// _session. As a nested class it can reach the owner's private fields.
			owner._textBoxName.Text = resolver.Evaluate(owner._session, null);
		}
	}
}
