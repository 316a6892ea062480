/*
 * Asks for an RPN parameter number, with a label built from the title and a note on the accepted
 * formats. OK is refused with an error while the field reports invalid input. The caller reads
 * ParameterNumber after the dialog closes.
 */
using System;
using Cantabile.Core;
using Cantabile.Environment;
using Cantabile.Gui;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
	internal class RpnDialog : Dialog
	{
        public RpnDialog(int program, string title)
		{
            Title = title;

			Content = new LinearLayout(Orientation.Vertical)
			{
                Padding = 10,
                Spacing = 8,

                InitSubViews =
                {
                    new Label(string.Format(Translation.T("Enter &{0}: (0-16383)"),Title)),
                    _parameterNumberField = new RpnNumberField()
                    {
                        Value = program,
                        Width = 230, 
                        MarginTop = -3,
                    },
                    new TextView("Valid formats:\n    rpnNumber\n    rpnMsb.rpnLsb")
                    {
                        Width = -1,
                    },
                    new OKCancelButtons()
                }
			};
		}

        RpnNumberField _parameterNumberField;

		public int ParameterNumber
		{
			get
			{
                return _parameterNumberField.Value;
			}
		}

		protected override void OnOK()
		{
            if (!_parameterNumberField.IsValid)
            {
                // Reuses the title in lower case, so a title of RPN yields 'Please enter a valid
                // rpn.'; the dialog stays open.
                MessageBox.Error(string.Format(Translation.T("Please enter a valid {0}."), Title.ToLower()));
                return;
            }

			base.OnOK();
		}
	}
}
