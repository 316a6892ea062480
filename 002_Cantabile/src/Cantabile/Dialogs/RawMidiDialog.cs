/*
 * Shows the bytes of one MIDI event as read-only hex text and can export them to a file. The
 * constructor builds the layout, copies the event's byte source into _data, renders it once and
 * then posts a caret placement to run later. Both checkboxes re-render through FormatData.
 * FormatData hands _data and the current checkbox states to SysExDialog.FormatBytes, so _data must
 * be set before the first render. Export writes _data itself, never the formatted text.
 */
using System;
using Cantabile.Core;
using Cantabile.Gui;
using Topten.GuiKit;
using Topten.RichTextKit;

namespace Cantabile.Dialogs
{
    public class RawMidiDialog : Dialog
    {
        public RawMidiDialog(MidiEvent me)
        {
            Title = "Raw MIDI Data";
            Resizeable = true;
            
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 10,
                MinWidth = 680,
                MinHeight = 360,

                InitSubViews =
                {
                    new Label(Translation.T("&Data Bytes (hex):"))
                    {
                        // The negative bottom margin pulls the text area up closer to its label
                        // than the layout's 10-pixel spacing would.
                        MarginBottom = -7,
                    },
                    _textArea = new TextArea()
                    {
                        ThemeClass = "TextAreaFixedPitch",
                        ReadOnly = true,
                        Width = -1,
                        Height = -1,
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = SizeSpec.WrapContent,
                        Spacing = 5,

                        InitSubViews =
                        {
                            (_showOffsets = new CheckBox("&Show Offsets")
                            {
                                Checked = true,
                                Click = FormatData
                            }),
                            (_wrapOnF0 = new CheckBox("Wrap on F&0")
                            {
                                Checked = true,
                                Click = FormatData
                            }),
                            new View() 
                            {
                                Width = -1
                            },
                            new Button(Translation.T("E&xport..."))
                            {
                                 Click = OnSave
                            },
                            new Button("Close")
                            {
                                IsCancel = true,
                                GravityOverride = Gravity.BottomRight
                            }
                        }
                    },
                }
            };

            // A message with its own data array is shown as it is; otherwise exactly four bytes,
            // b1 to b4, are shown.
            if (me.data != null)
            {
                _data = me.data;
            }
            else
            {
                _data = new byte[] {
                    me.b1,
                    me.b2,
                    me.b3,
                    me.b4
                };
            }

            // Runs only after _data is assigned; the checkbox Click handlers call it again to
            // re-render with the new options.
            FormatData();

            // The selection is set through PostedCallback instead of directly inside the
            // constructor.
            PostedCallback.Invoke(() =>
            {
                _textArea.Selection = new TextRange(6, 0);
            });
        }

        CheckBox _showOffsets;
        CheckBox _wrapOnF0;
        TextArea _textArea;
        byte[] _data;

        void FormatData()
        {
            _textArea.Text = SysExDialog.FormatBytes(_data, _showOffsets.Checked, _wrapOnF0.Checked);
        }

        void OnSave()
        {
            var dlg = new FileDialog()
            {
                LoadFileTypes = new string[]{
                    Translation.T("Sys-Ex Files"),
                    "*.syx",
                },
            };

            if (!dlg.PromptSave())
                return;

            try
            {
                // Saves the raw bytes unchanged, whatever the offset and wrap options show on
                // screen; the file-type list offers only *.syx.
                System.IO.File.WriteAllBytes(dlg.FileName, _data);
            }
            catch (Exception x)
            {
                // A write failure is logged and shown to the user, and the dialog stays open.
                Log.Exception("Error saving MIDI sys-ex", x);
                MessageBox.Error(x.Message);
            }
        }
    }
}
