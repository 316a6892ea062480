/*
 * Asks for a custom event number in the range 0 to 16383, starting from the value passed in. The
 * field's MinValue and MaxValue carry the same bounds as the label. EventNumber reads the field.
 * OK shows an error and keeps the dialog open while the field reports invalid input.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class CustomEventDialog : Dialog
    {
        public CustomEventDialog(int eventNumber)
        {
            Title = Translation.T("Custom Event");

            Content = new LinearLayout()
            {
                Padding = 10,
                Spacing = 8,
                InitSubViews = new View[]
                {
                    new Label{Text=Translation.T("Enter &Custom Event Number: (0-16383)")},
                    _eventNumberField = new IntegerField
                    {
                        Value = eventNumber, 
                        Width = 230, 
                        MarginTop = -3,
                        MinValue = 0,
                        MaxValue = 16383,
                    },
                    new OKCancelButtons(),
                },
            };
        }

        /// <summary>
        /// Holds the entered number; read through EventNumber after the dialog closes.
        /// </summary>
        IntegerField _eventNumberField;

        public int EventNumber
        {
            get
            {
                return _eventNumberField.Value;
            }
        }

        protected override void OnOK()
        {
            // IsValid is checked before closing, so entries the field rejects never confirm the
            // dialog; the user sees the range message and can correct the value.
            if (!_eventNumberField.IsValid)
            {
                MessageBox.Error(Translation.T("Please enter a value between 0 and 16383"));
                return;
            }

            base.OnOK();
        }
    }
}
