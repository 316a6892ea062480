/*
 * Edits the recording folder, file name format and counter of a RecordingSet. The controls start
 * from the set's current values. The set is changed only in OnOK, after the filename passes
 * validation, so cancelling leaves it untouched. A three-column grid lays out each setting as a
 * label, an input, and a helper button or filler. The Browse button fills the location field from
 * a folder picker, and the ▶ button opens a variable menu bound to the filename field.
 */
using System;
using Cantabile.Environment;
using Cantabile.Gui;
using Cantabile.Recordings;
using Cantabile.Runtime.Sets;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class RecordingSetDialog : Dialog
    {
        public RecordingSetDialog(RecordingSet recordingSet)
        {
            _recordingSet = recordingSet;

            Title = Translation.T("Recording Set Settings");

			Content = new LinearLayout(Orientation.Vertical)
			{
                Padding = new EdgeInsets(10, 10, 10, 10),
                Spacing = 8,

                InitSubViews =
                {
                    new GridLayout()
                    {
                        // Three wrap-content columns; the nine children below fill three rows in
                        // order, so each row needs three cells, which is why the counter row ends
                        // with an empty View.
                        Columns = new GridMetrics[]
                        {
                            new GridMetrics(SizeSpec.WrapContent, Gravity.Top, 1, 0, double.MaxValue)
                            {
                                size = SizeSpec.WrapContent
                            },
                            new GridMetrics(SizeSpec.WrapContent, Gravity.Top, 1, 0, double.MaxValue)
                            {
                                size = SizeSpec.WrapContent
                            },
                            new GridMetrics(SizeSpec.WrapContent, Gravity.Top, 1, 0, double.MaxValue)
                            {
                                size = SizeSpec.WrapContent
                            },
                        },

                        ColumnSpacing = 10,
                        RowSpacing = 8,
                        Height = SizeSpec.WrapContent,

                        InitSubViews =
                        {
                            new Label(Translation.T("&Location:")),
                            _location = new TextField()
                            {
                                Width = 300,
                                Text = _recordingSet.RecordingFolder
                            },
                            new Button(Translation.T("&Browse"))
                            {
                                Width = 90,
                                Click = () =>
                                {
                                    var dlg = new FolderDialog()
                                    {
                                        Title = Translation.T("Please select recordings folder:")
                                    };

                                    // Cancelling the folder picker leaves the current location
                                    // text unchanged.
                                    if (!dlg.Prompt())
                                        return;

                                    // The chosen folder replaces the typed text and the field then
                                    // takes focus.
                                    _location.Text = dlg.Folder;
                                    _location.TakeFocus(true);
                                }
                            },

                            new Label(Translation.T("&Filename format:")),
                            _filename = new TextField()
                            {
                                Width = 300,
                                Text = _recordingSet.RecordingFileNameFormat
                            },
                            new Button("▶")
                            {
                                PopupMenu = VariableMenu.CreateWithCounter(() => _filename),
                                PopupMenuAlignment = Gravity.BottomRight
                            },

                            new Label(Translation.T("&Counter:")),
                            _counter = new IntegerField()
                            {
                                HasSpinner = true,
                                Width = 90,
                                Value = _recordingSet.Counter,
                                MinValue = 0,
                            },
                            new View()
                        }
                    },
                    new OKCancelButtons(),
                }
			};
        }

        RecordingSet _recordingSet;
        TextField _location;
        TextField _filename;
        IntegerField _counter;

        protected override void OnOK()
        {
            // Validate the filename
            if (CantabileApp.Instance.Environment.VariableResolver.StripVariables(_filename.Text).IndexOfAny("/:?*<>|\"".ToCharArray()) >= 0)
            {
                // Variable references are stripped before the check, so only the literal text is
                // tested against / : ? * < > | and the double quote; the backslash is not in that
                // list. For example, a format containing Take:1 is rejected. Throwing stops OnOK
                // before any value is written back, so a rejected name leaves the set unchanged.
                throw new ValidationError(Translation.T("Filename contains invalid characters"), _filename);
            }

            // Update 
            _recordingSet.RecordingFolder = _location.Text;
            // The format is stored with its variables intact; only the copy used for validation
            // was stripped.
            _recordingSet.RecordingFileNameFormat = _filename.Text;
            _recordingSet.Counter = _counter.Value;
            // OnModified is called only after all three values have been assigned.
            _recordingSet.OnModified();

            // Close
            base.OnOK();
        }

    }
}
