/*
 * Asks for a new controller bar layout name and its starting content. OnOK rejects a blank name,
 * then asks the caller's checkExists callback whether the name is already taken. If it is, the
 * user must answer yes to overwrite before the dialog closes with OK. The caller then reads
 * LayoutName and InitialContent.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
	using static Translation;

	class NewControllerBarLayoutDialog : Dialog
	{
		public NewControllerBarLayoutDialog(System.Func<string, bool> checkExists)
		{
			Title = T("New Layout");
			_checkExists = checkExists;

			Content = new LinearLayout(Orientation.Vertical)
			{
				Padding = new EdgeInsets(10),
				Spacing = 8,
				InitSubViews = new View[]
				{
					new Label(T("&Layout Name:")),
					_layoutName = new TextField
					{
						Width = 300,
						MarginTop = -3,
					},
					new Label(T("&Initial Content:")),
					_initialContent = new ComboBox<InitialContentKind>()
					{
						Width = 300,
						FormatItem = x => 
						{
							switch (x)
							{
								case InitialContentKind.Same:
									return T("Same as current layout");
								case InitialContentKind.Empty:
									return T("Empty");
								case InitialContentKind.Standard:
									return T("A standard set of CC buttons");
							}
							// Fallback label for any value outside the three listed kinds.
							return "N/A";
						},
						LoadItems = new InitialContentKind[] 
						{ 
							InitialContentKind.Same,
							InitialContentKind.Empty,
							InitialContentKind.Standard,
						},
						SelectedItem = InitialContentKind.Same,
					},
					new OKCancelButtons(Orientation.Horizontal),
				},
			};
		}


		protected override void OnOK()
		{
			// Validate
			if (string.IsNullOrWhiteSpace(_layoutName.Text))
			{
				MessageBox.Error(T("Please enter a name for the layout."));
				return;
			}

			// The callback decides which names count as existing. A No answer keeps the dialog
			// open so another name can be entered.
			if (_checkExists(_layoutName.Text))
			{
				if (!MessageBox.PromptYesNo(string.Format(T("Are you sure you want to overwrite existing controller bar layout named '{0}'"), _layoutName.Text)))
					return;
			}

			base.OnOK();
		}

		// Properties
		public string LayoutName
		{
			get
			{
				return _layoutName.Text;
			}
		}

		public InitialContentKind InitialContent
		{
			get
			{
				return _initialContent.SelectedItem;
			}
		}

		public enum InitialContentKind
		{
			Same,
			Empty,
			Standard,
		}

		System.Func<string, bool> _checkExists;
		TextField _layoutName;
		ComboBox<InitialContentKind> _initialContent;
	}
}
