/*
 * Lets the user rename a window layout preset, pick its program change slot and choose whether
 * window placement is included. The constructor fills the controls from the preset. OnOK checks
 * the name and only then writes all three values back into that preset.
 */
using System;
using System.Linq;
using Topten.GuiKit;

class SlotEditDialog : Dialog
{
    public SlotEditDialog(WindowLayoutSettings preset, bool addNew)
    {
        _preset = preset;

        // Set dialog text
        Title = addNew ? TextIDs.T0G_ADD_NEW_PRESET.ManagedText() : TextIDs.T0G_EDIT_PRESET.ManagedText();

        // Built once here so the slot formatter can show an assigned shortcut key instead of a
        // generic label.
        var shortcutKeyDictionary = MainWindow2.Instance.ShortcutKeys.BuildDictionary();

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = 10,
            Spacing = 8,
            InitSubViews = new View[]
            {
                new Label(TextIDs.T0G_PRESET_NAME.ManagedText()),
                nameField = new TextField() { Width = AutoSize.FillParent, MarginTop = -2, Text = preset.Name },

                new Label(TextIDs.T0G_PRESET_PROGRAM_CHANGE.ManagedText()),
                indexField = new ComboBox<int>
                {
                    Width=AutoSize.FillParent,
                    MarginTop = -2,
                    FormatItem = (i) =>
                    {
                        // The items run from -1 to 9, and -1 is the "off" entry.
                        if (i < 0)
                            return TextIDs.T0G_OFF.ManagedText();

                        // Item i maps to key name F(i+1), so slot 0 looks up "F1"; if no shortcut
                        // is found, it is shown with the number 1.
                        if (shortcutKeyDictionary.TryGetValue($"F{i + 1}", out var shortcut))
                            return shortcut.DisplayKey;
                        else
                            return string.Format(TextIDs.T0G_PRESET_PROGRAM.ManagedText(), i + 1);
                    },
                    LoadItems = Enumerable.Range(-1, 11),
                    SelectedItem = preset.Index,
                },

                includeWindowPlacementField = new CheckBox(TextIDs.T0G_INCLUDE_WINDOW_PLACEMENT.ManagedText())
                {
                    MarginTop = 5,
                    Checked = preset.IncludeWindowPlacement
                },

                // OK and Cancel button
                new OKCancelButtons()
            }
        };
    }

    protected override void OnOK()
    {
        // Get name and sanity check
        var strName = nameField.Text?.Trim();
        // A null or whitespace-only name trims to null or empty and is rejected against nameField.
        // No preset field is written before this check, so a rejected name leaves the preset
        // unchanged.
        if (string.IsNullOrEmpty(strName))
        {
            throw new ValidationError(TextIDs.T0G_PRESET_MUST_HAVE_A_NAME.ManagedText(), nameField);
        }

        // Update preset
        _preset.Name = strName;
        _preset.Index = indexField.SelectedItem;
        _preset.IncludeWindowPlacement = includeWindowPlacementField.Checked;

        // Done
        base.OnOK();
    }

    /// <summary>
    /// The preset object from the constructor, which OnOK updates.
    /// </summary>
    WindowLayoutSettings _preset;
    TextField nameField;
    ComboBox<int> indexField;
    CheckBox includeWindowPlacementField;
}
