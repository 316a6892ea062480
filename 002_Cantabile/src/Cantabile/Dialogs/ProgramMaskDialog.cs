/*
 * Asks for a program number, optionally with bank parts, and hands it back as the single integer
 * value of a ProgramMaskField once that field reports the entry valid.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class ProgramMaskDialog : Dialog
    {
        ProgramMaskField _programMaskField;
		public ProgramMaskDialog(int program, bool forSend)
        {
            Title = "Program Number";
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews =
                {
                    new Label(Translation.T("Enter Bank and &Program Number:")),
					(_programMaskField = new ProgramMaskField(forSend)
					{
						Value = program,
						Width = 300,
                        MarginTop=-3,
					}),
                    new TextView("Valid formats:\n    programNumber\n    bank.programNumber\n    bankMsb.bankLsb.programNumber")
                    {
                        Width= -1,
                    },
                    new OKCancelButtons(Orientation.Horizontal)
                }
            };
        }

        /// <summary>
        /// Reads the field's current value, so it is only checked for validity when read after the
        /// dialog has closed through OnOK.
        /// </summary>
        public int ProgramMask
        {
            get
            {
                return _programMaskField.Value;
            }
        }

        /// <summary>
        /// Returning before base.OnOK keeps the dialog open after the error message, so OK only
        /// closes the dialog once the field reports a valid entry.
        /// </summary>
        protected override void OnOK()
        {
            if (!_programMaskField.IsValid)
            {
                MessageBox.Error(Translation.T("Please enter a valid program number"));
                return;
            }

            base.OnOK();
        }

    }
}
