/*
 * Collects a replacement name, a choice between note and CC, and a MIDI channel arrangement. The
 * constructor decides which of the note and CC entries exist. On OK, the name must be non-empty
 * and the caller-supplied Validator must return true. The caller then reads the results through
 * GetText, GetChoice and GetSelectedMode.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;

class TextAndChoiceDialog : Dialog
{
    public TextAndChoiceDialog(bool showPlugins, bool showPresets)
    {
        Title = TextIDs.T0G_REPLACE.ManagedText();

        // The combo items are booleans: true is shown as note and false as CC, so showPlugins adds
        // the note entry and showPresets the CC entry. At least one flag must be true, because the
        // initial selection reads items[0].
        var items = new List<bool>();

        if (showPlugins)
            items.Add(true);

        if (showPresets)
            items.Add(false);

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = 10,
            Spacing = 8,
            InitSubViews = new View[]
            {
                new GridLayout()
                {
                    // Two wrap-content columns pair each label with its control, row by row.
                    Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                    RowSpacing = 5,
                    ColumnSpacing = 5,
                    InitSubViews = new View[]
                    {
                        new Label(TextIDs.T0G_REPLACE_WITH.ManagedText()),
                        nameField = new TextField()  { Width = 280 },

                        new Label(TextIDs.T0G_NOTE_OR_CC.ManagedText()),
                        typeCombo = new ComboBox<bool>()
                        {
                            Width=AutoSize.FillParent,
                            FormatItem = (a) =>
                            {
                                return a ? TextIDs.T0G_NOTE.ManagedText() : TextIDs.T0G_CC.ManagedText();
                            },
                            LoadItems = items,
                            SelectedItem = items[0],
                        },
                        new Label(TextIDs.T0G_MIDI_CHANNEL.ManagedText()),
                        channelCombo = new ComboBox<ChannelArrangement>()
                        {
                            Width=AutoSize.FillParent,
                            FormatItem = BitmaskDescriber.DescribeFlags,
                            LoadItems = BitmaskDescriber.GetKnownFlagValues(),
                            SelectedItem = ChannelArrangement.Stereo,
                        },

                    },
                },
                new OKCancelButtons()
            }
        };
    }

    protected override void OnOK()
    {
        // Get name and sanity check
        var name = nameField.Text?.Trim();
        if (string.IsNullOrEmpty(name))
        {
            throw new ValidationError(TextIDs.T0G_REPLACE_NAME_REQUIRED.ManagedText(), nameField);
        }

        // Attempt to find plugin...
        if (!Validator())
        {
            // Validator is called without a null check, so it must be assigned before OK is
            // pressed. A false result is reported against the name field.
            throw new ValidationError(TextIDs.T0G_REPLACE_NO_SUITABLE_MATCH_FOUND.ManagedText(), nameField);
        }
        
        base.OnOK();
    }

    /// <summary>
    /// Trims the same way OnOK does, so after OK it returns the name that passed validation.
    /// </summary>
    public string GetText()
    {
        return nameField.Text?.Trim();
    }

    /// <summary>
    /// True means the note entry was chosen and false the CC entry.
    /// </summary>
    public bool GetChoice()
    {
        return typeCombo.SelectedItem;
    }

    /// <summary>
    /// Starts as Stereo unless the user picks another of the known flag values.
    /// </summary>
    public ChannelArrangement GetSelectedMode()
    {
        return channelCombo.SelectedItem;
    }

    /// <summary>
    /// Assigned by the caller and run by OnOK only after the name is found non-empty.
    /// </summary>
    public Func<bool> Validator;
    TextField nameField;
    ComboBox<bool> typeCombo;
    ComboBox<ChannelArrangement> channelCombo;
}
