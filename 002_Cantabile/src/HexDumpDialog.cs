/*
 * Shows the bytes of one MIDI message as a read-only hex dump in a resizable dialog. It has two
 * check boxes that change how the dump is formatted and a button that saves the bytes to a file.
 * The constructor builds the view tree, captures the bytes into RawData and renders them once.
 * Each check box click renders again through FormatHash, and Save writes RawData itself, not the
 * formatted text.
 */
using System;
using Topten.GuiKit;
using Topten.RichTextKit;

public sealed class HexDumpDialog : Dialog
{
    public HexDumpDialog(MidiMessage message)
    {
        Title = StringDecoder.GetString(1409995285);
        Resizeable = true;

        // The text area and both check boxes are stored in fields from inside this initializer, so
        // they already exist when FormatHash is first called further down.
        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = 10,
            Spacing = 10,
            MinWidth = 680,
            MinHeight = 360,

            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(StringDecoder.GetString(1409995305), null))
                {
                    MarginBottom = -7,
                },

                dumpTextArea = new TextArea { ThemeClass = StringDecoder.GetString(1409995328), ReadOnly = true, Width=AutoSize.FillParent, Height=AutoSize.FillParent},
                
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent, 
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        firstOptionCheckBox = new CheckBox(StringDecoder.GetString(1409995359)){ Checked = true, Click = () => FormatHash()},
                        secondOptionCheckBox = new CheckBox(StringDecoder.GetString(1409995379)){ Checked = true, Click = () => FormatHash()},
                        new View { Width = AutoSize.FillParent },
                        new Button(Localizer.Translate(StringDecoder.GetString(1409995393), null))
                        {
                            Click = () => Save(),
                        },
                        new Button(StringDecoder.GetString(1409995408))
                        {
                            IsCancel = true,
                            GravityOverride = Gravity.Right,
                        }
                    }
                }
            }
        };

        // A message that carries SysEx data is dumped as that whole payload. Any other message
        // becomes exactly four bytes: Status, then Data1, Data2 and Data3.
        if (message.SysExData != null)
        {
            RawData = message.SysExData;
        }
        else
        {
            RawData = new byte[] { message.Status, message.Data1, message.Data2, message.Data3 };
        }

        FormatHash();

        // The caret placement is handed to PostedCallback rather than set directly here, and only
        // after the text has been filled in.
        PostedCallback.Invoke(() =>
        {
            dumpTextArea.Selection = new TextRange(6, 0);
        });
    }

    void FormatHash()
    {
        // Both check box states are read afresh on every call, so the dump always matches the
        // current boxes.
        dumpTextArea.Text = HexEditDialog.FormatHexDump(RawData, firstOptionCheckBox.Checked, secondOptionCheckBox.Checked);
    }

    void Save()
    {
        var fd = new FileDialog();
        fd.LoadFileTypes = new string[] { Localizer.Translate(StringDecoder.GetString(1409995420), null), StringDecoder.GetString(1409995441) };
        if (!DialogHelpers.PromptForFileWithOption(fd))
            return;

        // A cancelled prompt returns before this point and nothing is written. A failed write is
        // shown in an error box with the chosen file name formatted into its translated text, and
        // the dialog stays open.
        try
        {
            System.IO.File.WriteAllBytes(fd.FileName, RawData);
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409995453), null), fd.FileName), x);
        }
    }

    /// <summary>
    /// The bytes being shown and saved. They are set once in the constructor and read by both
    /// FormatHash and Save.
    /// </summary>
    byte[] RawData;
    CheckBox firstOptionCheckBox;
    CheckBox secondOptionCheckBox;
    TextArea dumpTextArea;
}
