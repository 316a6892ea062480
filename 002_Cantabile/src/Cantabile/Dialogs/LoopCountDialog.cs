/*
 * Shows a dialog with one integer field, prefilled with the loop count passed to the constructor
 * and limited to zero or more, plus OK and Cancel buttons; the caller reads the entered value from
 * LoopCount afterwards.
 */
using Topten.GuiKit;
using static Cantabile.Translation;

namespace Cantabile.Dialogs
{
    class LoopCountDialog : Dialog
    {
        public LoopCountDialog(int oldLoopCount)
        {
            Title = T("Loop Count");
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews =
                {
                    new Label(T("Loop &Count:")),
                    (_textField = new IntegerField()
                    {
                        Value = oldLoopCount,
                        Width = 200,
                        MarginTop = -3,
                        MinValue = 0,
                    }),
                    new OKCancelButtons(Orientation.Horizontal),
                }
            };
        }

        /// <summary>
        /// Reads straight from the field, so it returns whatever the field holds at the time it is
        /// read.
        /// </summary>
        public int LoopCount => _textField.Value;

        IntegerField _textField;
    }
}
