/*
 * Shows a resizable dialog that lists the distinct songs passed in, each with a checkbox. Check
 * state lives in _defaultSet, which starts with every song, so all rows open checked. Ticking or
 * unticking a row adds the song to that set or removes it. On OK, checked songs go to
 * SafeOperations.TryDetach and unchecked ones have their modified state cleared. Songs without a
 * file path are shown by name with a translated Matrix label; others are shown by file name
 * without its extension.
 */
using System.IO;
using System.Collections.Generic;
using Topten.GuiKit;
using System.Linq;

#pragma warning disable CA1416

public sealed class ItemPickerDialog : Dialog
{
    Button _okButton;
    /// <summary>
    /// Songs currently checked; the list reads and writes check state only through this set, and
    /// OnOK reads it to split the songs.
    /// </summary>
    readonly HashSet<Song> _defaultSet;
    ListBox<Song> _exporterList;

    public ItemPickerDialog(IEnumerable<Song> exporters)
    {
        Title = Localizer.Translate("Export Cues For Matrix", null);
        Resizeable = true;
        MinimumSize = new Size(480, 240);

        _defaultSet = new HashSet<Song>(exporters);

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = 10,
            Spacing = 8,
            InitSubViews = [
                    new Label(Localizer.Translate("Select exporters to use:", null)),

                    _exporterList = new ListBox<Song>()
                    {
                        Width = AutoSize.FillParent,
                        Height = AutoSize.FillParent,
                        GetItemCheck = item => _defaultSet.Contains(item),
                        SetItemCheck = (item, check) =>
                        {
                            if (check)
                                _defaultSet.Add(item);
                            else
                                _defaultSet.Remove(item);
                        },
                        FormatSubItem = (item, col) => string.IsNullOrEmpty(item.GetFilePath()) 
                            ? string.Format(Localizer.Translate("({0}): Matrix", null), item.GetName())
                            : string.Format("{0}", Path.GetFileNameWithoutExtension(item.GetFilePath())),
                        LoadItems = exporters.Distinct(),
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Width = AutoSize.FillParent,
                        Height = AutoSize.WrapContent,
                        Gravity = Gravity.BottomCenter,
                        Spacing = 5,
                        InitSubViews = new View[]
                        {
                            _okButton = new Button("OK") { IsDefault = true },

                            new Button("Select All")
                            {
                                Click = () =>
                                {
                                    // Clears the modified state of every listed song, checked or
                                    // not, then ends the dialog with a true result.
                                    foreach (var item in _exporterList.Items)
                                    {
                                        item.ClearModified();
                                    }
                                    EndModal(true);
                                }
                            },

                            new Button("Cancel") { IsCancel = true },
                        },
                    }
                ],
        };
    }

    protected override void OnWillOpen()
    {
        // Gives the OK button focus before the base opening logic runs.
        _okButton.TakeFocus(false);
        base.OnWillOpen();
    }

    protected override void OnOK()
    {
        for (int i = 0; i < _exporterList.Items.Count; i++)
        {
            var item = _exporterList.Items[i];
            // Example: with three songs listed and one unticked, this makes two TryDetach calls
            // and one ClearModified call before the base OK handling.
            if (_defaultSet.Contains(item))
            {
                SafeOperations.TryDetach(item, false);
            }
            else            
            {
                item.ClearModified();
            }
        }

        // Runs after every listed song has been handled.
        base.OnOK();
    }
}
