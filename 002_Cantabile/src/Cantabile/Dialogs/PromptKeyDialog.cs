/*
 * Captures a keyboard shortcut together with a flag saying whether it is ignored while a text
 * field has focus. PCKeyboard.KEYINFO converts between the stored string and the form's controls:
 * Parse fills the controls from oldKey, and Format builds the result returned by Key.
 */
using Topten.GuiKit;
using Cantabile.Bindable;

namespace Cantabile.Dialogs
{
    class PromptKeyDialog : Dialog
    {
        HotKeyField _keyField;
        CheckBox _ignoreInTextFields;
        public PromptKeyDialog(string title, string oldKey)
        {
            Title = title;
            var info = PCKeyboard.KEYINFO.Parse(oldKey);
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews =
                {
                    new Label(Translation.T("Press &Key:")),
					(_keyField = new HotKeyField()
					{
						Width = 300,
                        MarginTop=-3,
                        Key=info.Key,
					}),
                    (_ignoreInTextFields = new CheckBox("&Ignore this binding when focus is in a text field")
                    {
                        Checked = info.IgnoreInTextFields
                    }),
					new OKCancelButtons(Orientation.Horizontal)
                }
            };
        }

        /// <summary>
        /// Turns key bindings off on the main window for as long as the dialog is up. OnDidClose
        /// then sets the flag to false again.
        /// </summary>
        protected override void OnWillOpen()
        {
            MainWindow.Instance.SuppressKeyBindings = true;
            base.OnWillOpen();
        }
        protected override void OnDidClose()
        {
            MainWindow.Instance.SuppressKeyBindings = false;
            base.OnDidClose();
        }

        /// <summary>
        /// Builds a fresh KEYINFO from the two controls and formats it, so the string reflects the
        /// controls at the moment the property is read.
        /// </summary>
        public string Key
        {
            get
            {
                return new PCKeyboard.KEYINFO
                {
                    Key = _keyField.Key,
                    IgnoreInTextFields = _ignoreInTextFields.Checked,
                }.Format();
            }
        }

    }
}
