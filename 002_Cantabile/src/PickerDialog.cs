/*
 * Shows a dialog listing preset modes as numbered rows and reports which one is selected. The rows
 * are the indexes 0 to GetEditorWidth() - 1. Each row is labelled one-based with its channel
 * layout, so index 0 shows as "1: " followed by that layout. A double-click acts like OK.
 */
using System.Linq;
using Topten.GuiKit;

/// <summary>
/// A simple list dialog for selecting a preset mode to edit
/// </summary>
public sealed class PickerDialog : Dialog
{
    PluginInstance _preset;
    ListBox<int> _list;

    public PickerDialog(PluginInstance preset, int selected)
    {
        _preset = preset;

        Title = Localizer.Translate("#Settings.MultiDevicePresets.EditMultiDevicePreset.PresetModeSelectTitle", null);
        Resizeable = true;

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 5,
            InitSubViews = new View[]
            {
                (_list = new ListBox<int>()
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    MinHeight = 180,
                    MinWidth = 300,
                    FormatItem = (a) => string.Format("{0}: {1}", a + 1, preset.GetChannelLayout(a)),
                    LoadItems = Enumerable.Range(0, preset.GetEditorWidth()),
                    DoubleClick = () => OnOK(),
                }),

                new OKCancelButtons(Orientation.Horizontal)
            }
        };

        // Preselects the caller's index.
        _list.SelectedItem = selected;
    }

    public int GetSelection()
    {
        return _list.SelectedItem;
    }

    protected override void OnOK()
    {
        // A negative selection keeps the dialog open instead of closing it with OK.
        if (_list.SelectedItem < 0)
            return;

        base.OnOK();
    }

}
