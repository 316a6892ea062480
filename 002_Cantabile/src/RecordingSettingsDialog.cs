/*
 * Shows a RecordingSet's folder, file-name format and counter in a three-column grid of label,
 * field and button. The fields are filled from the set when the dialog is built. OnBrowse fills
 * the folder field from a folder picker, and the format button offers a text-field menu aimed at
 * the format field.
 */
using Topten.GuiKit;

public sealed class RecordingSettingsDialog : Dialog
{
    RecordingSet _recordingSet;
    TextField _folderField;
    TextField _fileNameFormatField;
    IntegerField _counterField;

    public RecordingSettingsDialog(RecordingSet recordingSet)
    {
        // Kept for reading the initial values; the grid below takes the folder, format and counter
        // from it.
        _recordingSet = recordingSet;
        Title = Localizer.Localize(StringDecoder.GetString2(1409996123), null);
        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10, 10, 10, 10),
            Spacing = 8,
            InitSubViews = new View[]
            {
                new GridLayout()
                {
                    // Each row supplies exactly three views, read row by row, so the counter row
                    // adds an empty View to fill the third column. Adding or removing a single
                    // view shifts every later cell.
                    Columns = new GridMetrics[]
                    {
                        new GridMetrics(AutoSize.WrapContent, Gravity.TopLeft, 1, 0, double.MaxValue) { size = AutoSize.WrapContent },
                        new GridMetrics(AutoSize.WrapContent, Gravity.TopLeft, 1, 0, double.MaxValue) { size = AutoSize.WrapContent },
                        new GridMetrics(AutoSize.WrapContent, Gravity.TopLeft, 1, 0, double.MaxValue) { size = AutoSize.WrapContent },
                    },
                    ColumnSpacing = 10,
                    RowSpacing = 8,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Localize(StringDecoder.GetString2(1409996150), null)),
                        _folderField = new TextField() { Width = 300, Text = _recordingSet.GetRecordingFolder() },
                        new Button(Localizer.Localize(StringDecoder.GetString2(1409996165), null)) { Width = 90, Click = OnBrowse },

                        new Label(Localizer.Localize(StringDecoder.GetString2(1409996183), null)),
                        _fileNameFormatField = new TextField() { Width = 300, Text = _recordingSet.RecordingFileNameFormat },
                        new Button(StringDecoder.GetString2(1410011404))
                        {
                            PopupMenu = EditorMenu2.CreateTextFieldMenu(GetFileNameFormatField),
                            PopupMenuAlignment = Gravity.Right,
                        },

                        new Label(Localizer.Localize(StringDecoder.GetString2(1409996207), null)),
                        _counterField = new IntegerField() { HasSpinner = true, Width = 90, Value = _recordingSet.Counter, MinValue = 0 },
                        new View(),
                    }
                },
                new OKCancelButtons(Orientation.Horizontal)
            }
        };
    }

    /// <summary>
    /// Only a confirmed choice changes the field, which then takes focus.
    /// </summary>
    void OnBrowse()
    {
        var dlg = new FileDialog();
        dlg.Title = Localizer.Localize(StringDecoder.GetString2(1409996260), null);
        if (DialogHelpers.PromptFolderDialog(dlg))
        {
            _folderField.Text = dlg.Folder;
            _folderField.TakeFocus(true);
        }
    }

    /// <summary>
    /// CreateTextFieldMenu receives this getter as a method rather than the field itself.
    /// </summary>
    TextField GetFileNameFormatField()
    {
        return _fileNameFormatField;
    }
}
