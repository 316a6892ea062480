/*
 * Modal dialog for editing a comments string, which is exposed as UserNotes.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class UserNotesDialog : Dialog
    {
		private TextField _textField;
		/// <summary>
		/// The text passed in, kept to tell whether OK brought any change.
		/// </summary>
		private string _original;

		public UserNotesDialog(string userNotes)
		{
            Title = Translation.T("Comments");
			Content = new LinearLayout(Orientation.Vertical)
			{
				Padding = new EdgeInsets(10),
                Spacing = 8,
				InitSubViews = new View[]
				{
					new Label(Translation.T("&Comments:")),
					_textField = new TextField()
                    {
                        Text = userNotes,
                        Width = 300,
                        MarginTop = -3,
                    },
					new OKCancelButtons(),
				}
			};

            _original = userNotes;
		}

		public string UserNotes
		{
			get { return _textField.Text; }
		}

        protected override void OnOK()
        {
            // OK with unchanged text ends the modal loop with false instead of running the base OK
            // handling.
            if (_textField.Text == _original)
                EndModal(false);
            else
                base.OnOK();
        }

    }
}
