/*
 * Prompts for a new name and checks it before closing. When CancelIfRedundant is on, which the
 * constructor sets, OnOK treats an unchanged, untrimmed entry as a cancel. Otherwise it trims the
 * text, rejects a blank name unless AllowBlank is set, and passes the result to the caller's
 * validation callback. Any exception from these checks keeps the dialog open. An error is shown
 * for every exception except OperationCanceledException, which returns silently.
 */
using System;
using Cantabile.Core;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
	class RenameDialog : Dialog
	{
		public RenameDialog(string title, string oldName, Action<string> validateCallback)
		{
            Title = title;
            CancelIfRedundant = true;

			Content = new LinearLayout(Orientation.Vertical)
			{
                Padding = 10,
                Spacing = 8,

                InitSubViews =
                {
                    new Label(Translation.T("New &name:")),
                    (_textField = new TextField()
                    {
                        Text = oldName,
                        Width = 300,
                        MarginTop = -3,
                    }),
                    new OKCancelButtons()
                }
			};

			_originalName = oldName;
			_validateCallback = validateCallback;
		}

		Action<string> _validateCallback;

		TextField _textField;
		string _originalName;
		string _newName;

        public bool AllowBlank
        {
            get;
            set;
        }

		public string NewName
		{
			get
			{
				return _newName;
			}
		}

        public bool CancelIfRedundant
        {
            get;
            set;
        }

		protected override void OnOK()
		{
            if (CancelIfRedundant)
            {
                // Compares the raw text, so ' Foo' against 'Foo' does not count as redundant and
                // goes on to be trimmed and validated.
                if (_textField.Text == _originalName)
    			{
    				// No change
    				EndModal(false);
    				return;
    			}
            }

			try
			{
				// Check value has been entered and in correct format
				_newName = _textField.Text.Trim();
                if (!AllowBlank && string.IsNullOrEmpty(_newName))
                    throw new InvalidOperationException(Translation.T("Please enter a name."));

                // Receives the trimmed text held in _newName.
                _validateCallback(_newName);
            }
            catch (OperationCanceledException)
            {
                // A callback can throw this to keep the dialog open without showing a message.
                return;
            }
			catch (Exception x)
			{
				Log.Exception("Error in rename dialog", x);
				_textField.TakeFocus(false);
				MessageBox.Error(x.Message);
				return;
			}

			base.OnOK();
		}
	}
}
