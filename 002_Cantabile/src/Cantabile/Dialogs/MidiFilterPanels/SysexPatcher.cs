/*
 * Edit panel for a sysex-patcher MIDI filter item, with one text field for its decode pattern and
 * one for its encode pattern. OnUpdateDisplay copies the item's patterns into the fields and
 * OnApplyEdits copies them back. Both then call ShowSysexError, so each caption shows any error
 * the item reports for its pattern. CreateLayout creates the fields and labels those methods write
 * to, so it must run first. Each arrow button opens a variable menu that reaches its text field
 * through a lambda.
 */
using Cantabile.Core;
using Cantabile.Gui;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class SysexPatcher : MidiFilterPanel
    {
        MidiFilterItemSysexPatcher _item;

        public SysexPatcher(MidiFilterItem item) : base(item)
        {
            // The cast throws InvalidCastException if the panel is built for any other kind of
            // filter item.
            _item = (MidiFilterItemSysexPatcher)item;
        }

        protected override void OnUpdateDisplay()
        {
            _encodePattern.Text = _item.EncodePattern;
            _decodePattern.Text = _item.DecodePattern;
            ShowSysexError();
        }

        protected override void OnApplyEdits()
        {
            // ShowSysexError runs after both assignments, so the labels read the error properties
            // once the new pattern text is stored on the item.
            _item.DecodePattern = _decodePattern.Text;
            _item.EncodePattern = _encodePattern.Text;
            ShowSysexError();
        }

        private void ShowSysexError()
        {
            // Each caption is rebuilt from its translated base text on every call, so an old error
            // suffix never builds up. A null error leaves the caption without a suffix.
            string txt = Translation.T("&Decode Sysex:");
            if (_item.DecodePatternError != null)
            {
                txt += string.Format(Translation.T(" (Error: {0})"), _item.DecodePatternError);

            }
            _decodeLabel.Text = txt;
            txt = Translation.T("&Encode Sysex:");
            if (_item.EncodePatternError != null)
            {
                txt += string.Format(Translation.T(" (Error: {0})"), _item.EncodePatternError);
            }
            _encodeLabel.Text = txt;

        }



        public override void OnMidiData(View focus, MidiEvent midi)
        {
            base.OnMidiData(focus, midi);
        }

        TextField _decodePattern;
        TextField _encodePattern;
        Label _decodeLabel;
        Label _encodeLabel;
        /// <summary>
        /// Both labels start with "X" and get their real text from ShowSysexError when the display
        /// updates. The two pattern rows have the same layout and differ only in which field they
        /// bind.
        /// </summary>
        public override View CreateLayout()
        {
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    _decodeLabel = new Label("X")
                    {
                         Width= -1,
                         MarginTop=10,
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height=-2, Gravity=Gravity.Top, Spacing=5,
                        InitSubViews = new View[]
                        {
                            _decodePattern = new TextField() 
                            { 
                                Width=-1f, 
                                TextChanged=OnChanged 
                            },
                            new Button("▶")
                            {
                                MinHeight=22,
                                PopupMenu = new BasicSysexVariableMenu(()=>_decodePattern),
                                PopupMenuAlignment = Gravity.Right
                            },
                        }
                    },

                    _encodeLabel = new Label("X")
                    {
                         Width= -1,
                         MarginTop=10,
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height=-2, Gravity=Gravity.Top, Spacing=5,
                        InitSubViews = new View[]
                        {
                            _encodePattern = new TextField() 
                            { 
                                Width=-1f, 
                                TextChanged=OnChanged 
                            },
                            new Button("▶")
                            {
                                MinHeight=22,
                                PopupMenu = new BasicSysexVariableMenu(()=>_encodePattern),
                                PopupMenuAlignment = Gravity.Right
                            },
                        }
                    },
                }
            };
        }
    }
}
