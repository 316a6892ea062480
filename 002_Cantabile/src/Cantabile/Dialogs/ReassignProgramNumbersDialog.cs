/*
 * Collects two choices for renumbering programs: whether to cover all items or only the selected
 * ones, and the number to start from. Unless multipleSelection is true, the Only Selected option
 * is disabled and the start defaults to 0. When it is true, Only Selected is preselected and the
 * start is firstProgram. The caller reads ReassignAll and StartingProgramNumber after the dialog
 * closes; OK adds no checks of its own.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class ReassignProgramNumbersDialog : Dialog
    {
        public ReassignProgramNumbersDialog(bool multipleSelection, int firstProgram)
        {
            Title = Translation.T("Re-assign Program Numbers");

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 10,

                InitSubViews = 
                {
                    // Selection
                    new LinearLayout(Orientation.Horizontal)
                    {
                        // Grouping makes the two radio buttons exclusive, and
                        // _reassignWhat.SelectedIndex reports the group's choice: 0 for All, 1 for
                        // Only Selected.
                        IsRadioGroup = true,
                        Spacing = 5,

                        InitSubViews = 
                        {
                            new TextView("Reassign: "),
                            _reassignWhat = new RadioButton("&All")
                            {
                                Width = 50
                            },
                            new RadioButton("&Only Selected")
                            {
                                Width = SizeSpec.WrapContent,
                                Enabled = multipleSelection,
                            }
                        }
                    },

                    // Start Number
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.Top,
                        Spacing = 5,
                        InitSubViews = 
                        {
                            new Label("Starting with program number:"),
                            _programNumber = new ProgramNumberField()
                            {
                                Width = 100,
                                Value = multipleSelection ? firstProgram : 0,
                            },
                        }
                    },

                    // OK/Cancel
                    new OKCancelButtons()
                }
            };

            // Update selection state
            if (multipleSelection)
                _reassignWhat.SelectedIndex = 1;
            else
                _reassignWhat.SelectedIndex = 0;
        }

        RadioButton _reassignWhat;
        ProgramNumberField _programNumber;

        protected override void OnWillOpen()
        {
            // Give the program field the focus
            _programNumber.TakeFocus(false);

            // Do everything else
            base.OnWillOpen();
        }

        /// <summary>
        /// True only when index 0, All, is chosen; for example, it is false when a multiple
        /// selection kept the preselected Only Selected.
        /// </summary>
        public bool ReassignAll
        {
            get
            {
                return _reassignWhat.SelectedIndex == 0;
            }
        }

        /// <summary>
        /// Reads the field's value at the moment of the call, so it reflects what was entered when
        /// the dialog closed.
        /// </summary>
        public int StartingProgramNumber
        {
            get
            {
                return _programNumber.Value;
            }
        }

        /// <summary>
        /// No validation happens here; accepting defers entirely to the base dialog.
        /// </summary>
        protected override void OnOK()
        {
            base.OnOK();
        }
    }
}
