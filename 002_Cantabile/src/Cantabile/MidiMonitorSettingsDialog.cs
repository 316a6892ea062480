/*
 * Edits a MidiMonitorSettings object in a dialog. The constructor builds the view tree, ticks each
 * flag checkbox from the settings' Flags and sets which fields are enabled. Each SettingsCheckBox
 * carries one MidiMonitorFlags value, so the checkboxes hold the working state, and GetFlags
 * rebuilds a flags value from them whenever it is needed. Click handlers call RadioCheck and
 * EnableFields to keep include/exclude pairs exclusive and to update which fields are enabled.
 * OnOK alone copies flags, channel mask and controller text back into the settings, while the
 * caller reads SaveAsDefault separately.
 */
using System.Linq;
using Topten.GuiKit;
using static Cantabile.Translation;

namespace Cantabile
{
    class MidiMonitorSettingsDialog : Dialog
    {
        /// <summary>
        /// The caller's settings object: read to seed the views, and written nowhere in this class
        /// except OnOK.
        /// </summary>
        MidiMonitorSettings _settings;

        public MidiMonitorSettingsDialog(MidiMonitorSettings settings)
        {
            Title = T("MIDI Monitor Settings");
            _settings = settings;

            // The object initializer assigns _channelBar, the four controller TextFields and
            // _saveAsDefault while it builds the tree, so those fields are set before EnableFields
            // runs at the end of the constructor.
            var dlv = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 3,
                InitSubViews = {
                    new TextView(T("Channels:")) { ThemeClass = "TextViewBold" },
                    _channelBar = new MidiChannelBar() 
                    { 
                        HasSameButton = false, 
                        MultiSelect = true,
                        ChannelMask = (uint)settings.ChannelMask,
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Width = Size.WrapContent,
                        Height = Size.WrapContent,
                        Spacing = 15,
                        InitSubViews = {
                            // Items to include
                            new LinearLayout(Orientation.Vertical)
                            {
                                Width = Size.WrapContent,
                                Height = Size.WrapContent,
                                InitSubViews = {
                                    new TextView(T("Show MIDI Events")) { ThemeClass = "TextViewBold" },
                                    new LinearLayout(Orientation.Vertical)
                                    {
                                        MarginLeft=10,
                                        InitSubViews = {
                                            new SettingsCheckBox(T("Controllers:"), MidiMonitorFlags.IncludeControllers) { Width=120, Click = () => RadioCheck(MidiMonitorFlags.IncludeControllers, MidiMonitorFlags.ExcludeControllers) },
                                            _includeControllers=new TextField() { MarginLeft = 15, Width = TextFieldWidth, Text = settings.IncludeControllers },
                                            new SettingsCheckBox(T("Not Controllers:"), MidiMonitorFlags.ExcludeControllers) { Width=120, Click = () => RadioCheck(MidiMonitorFlags.ExcludeControllers, MidiMonitorFlags.IncludeControllers) },
                                            _excludeControllers=new TextField() { MarginLeft=15, Width=TextFieldWidth, Text=settings.ExcludeControllers },
                                            new SettingsCheckBox(T("Note On"), MidiMonitorFlags.NoteOn),
                                            new SettingsCheckBox(T("Note Off"), MidiMonitorFlags.NoteOff),
                                            new SettingsCheckBox(T("After Touch"), MidiMonitorFlags.AfterTouch),
                                            new SettingsCheckBox(T("Program Change"), MidiMonitorFlags.ProgramChange),
                                            new SettingsCheckBox(T("Channel Pressure"), MidiMonitorFlags.ChannelPressure),
                                            new SettingsCheckBox(T("Pitch Bend"), MidiMonitorFlags.PitchBend),
                                            new SettingsCheckBox(T("Sys-ex"), MidiMonitorFlags.SysEx),
                                            new SettingsCheckBox(T("MIDI Clock"), MidiMonitorFlags.MidiClockEvents),
                                        }
                                    }
                                }
                            },
                            
                            // Items built out of includes
                            new LinearLayout(Orientation.Vertical)
                            {
                                Width = Size.WrapContent,
                                Height = Size.WrapContent,
                                InitSubViews = {
                                    new TextView(T("Show Decoded Events")) { ThemeClass = "TextViewBold" },
                                    new LinearLayout(Orientation.Vertical)
                                    {
                                        MarginLeft=10,
                                        InitSubViews = {
                                            new SettingsCheckBox(T("Fine Controllers:"), MidiMonitorFlags.IncludeFineControllers) { Click = () => RadioCheck(MidiMonitorFlags.IncludeFineControllers, MidiMonitorFlags.ExcludeFineControllers) },
                                            _includeFineControllers=new TextField() { MarginLeft=15, Width=TextFieldWidth, Text=settings.IncludeFineControllers },
                                            new SettingsCheckBox(T("Not Fine Controllers:"), MidiMonitorFlags.ExcludeFineControllers) { Click = () => RadioCheck(MidiMonitorFlags.ExcludeFineControllers, MidiMonitorFlags.IncludeFineControllers) },
                                            _excludeFineControllers=new TextField() { MarginLeft=15, Width=TextFieldWidth, Text=settings.ExcludeFineControllers },
                                            new SettingsCheckBox(T("Banked Program Changes"), MidiMonitorFlags.BankedProgramChanges),
                                            new SettingsCheckBox(T("RPN Parameters (Fine)"), MidiMonitorFlags.RPNFineParameters),
                                            new SettingsCheckBox(T("RPN Parameters (Coarse)"), MidiMonitorFlags.RPNCoarseParameters),
                                            new SettingsCheckBox(T("NRPN Parameters (Fine)"), MidiMonitorFlags.NRPNFineParameters),
                                            new SettingsCheckBox(T("NRPN Parameters (Coarse)"), MidiMonitorFlags.NRPNCoarseParameters),
                                            new SettingsCheckBox(T("Master Volume/Balance Sys-ex"), MidiMonitorFlags.MasterVolumeBalance),
                                            new SettingsCheckBox(T("MMC Events"), MidiMonitorFlags.MMCEvents),
                                        }
                                    }
                                }
                            },
                        }
                    },

                    // Other settings
                    new LinearLayout(Orientation.Vertical)
                    {
                        Width = Size.WrapContent,
                        Height = Size.WrapContent,
                        InitSubViews = {
                            new TextView(T("Other")) { ThemeClass = "TextViewBold" },
                            new LinearLayout(Orientation.Vertical)
                            {
                                MarginLeft=10,
                                InitSubViews = {
                                    new SettingsCheckBox(T("Enable Filtering"), MidiMonitorFlags.EnableFiltering) { Click = EnableFields },
                                    new SettingsCheckBox(T("Show Keyboard"), MidiMonitorFlags.Keyboard),
                                    new SettingsCheckBox(T("Show Channel States"), MidiMonitorFlags.ChannelState),
                                    _saveAsDefault = new CheckBox(T("Save these settings as the default")),
                                }
                            }
                        }
                    },

                    new OKCancelButtons(Orientation.Horizontal),
                }
            };

            // Set views to current flags
            Content = dlv;
            // Each MidiMonitorFlags value appears on exactly one checkbox, which the Single
            // lookups in RadioCheck rely on; here each box is ticked when its flag is set in the
            // stored settings.
            foreach (var i in dlv.AllSubViews().OfType<SettingsCheckBox>())
            {
                i.Checked = settings.Flags.HasFlag(i.Flag);
            }

            // Content must already be assigned because EnableFields finds the checkboxes through
            // Content rather than through dlv.
            EnableFields();
        }

        /// <summary>
        /// Makes an include/exclude pair mutually exclusive: ticking one box clears its partner,
        /// while unticking it leaves the partner alone, so both can end up clear. Single throws
        /// unless exactly one checkbox carries each flag.
        /// </summary>
        void RadioCheck(MidiMonitorFlags flagClick, MidiMonitorFlags flagOther)
        {
            // Searches the whole content tree on each click, since no references to the individual
            // flag boxes are kept.
            if (((View)Content).AllSubViews().OfType<SettingsCheckBox>().Single(x => x.Flag == flagClick).Checked)
            {
                ((View)Content).AllSubViews().OfType<SettingsCheckBox>().Single(x => x.Flag == flagOther).Checked = false;
            }
            // Runs even when nothing was cleared, because the clicked box's own state decides
            // whether its text field is enabled.
            EnableFields();
        }

        /// <summary>
        /// A checkbox tagged with the flag it stands for, so the constructor, GetFlags and
        /// EnableFields can treat every flag box the same way by scanning the view tree.
        /// </summary>
        class SettingsCheckBox : CheckBox
        {
            public SettingsCheckBox(string title, MidiMonitorFlags flag)
                : base(title)
            {
                Flag = flag;
            }

            public MidiMonitorFlags Flag;
        }

        /// <summary>
        /// Builds flags from the current checkbox states, not from _settings. It starts from a
        /// fixed mask and only ever clears bits. A ticked box therefore contributes its flag only
        /// if that bit is already in the starting mask, and mask bits with no checkbox pass through
        /// untouched.
        /// </summary>
        private MidiMonitorFlags GetFlags()
        {
            // Initial flags - exclude all flags that aren't checked
            MidiMonitorFlags flags = MidiMonitorFlags.IncludeControllers | MidiMonitorFlags.IncludeFineControllers | MidiMonitorFlags.RPNCoarseParameters | MidiMonitorFlags.NRPNCoarseParameters | MidiMonitorFlags.Defaults;
            foreach (var i in ((View)Content).AllSubViews().OfType<SettingsCheckBox>())
            {
                if (!i.Checked)
                {
                    // For example, if the starting mask held both NoteOn and PitchBend and only
                    // Pitch Bend is unticked, the result keeps NoteOn and loses PitchBend.
                    flags &= ~i.Flag;
                }
            }
            return flags;
        }

        /// <summary>
        /// Called at startup, from the Enable Filtering click and after every RadioCheck, so
        /// enabled states follow the unsaved checkbox states that GetFlags reads.
        /// </summary>
        void EnableFields()
        {
            var f = GetFlags();
            // A controller text field is editable only when its own box is ticked and filtering is
            // on. For example, Controllers ticked with Enable Filtering clear leaves
            // _includeControllers disabled.
            _includeControllers.Enabled = f.HasFlag(MidiMonitorFlags.IncludeControllers) && f.HasFlag(MidiMonitorFlags.EnableFiltering);
            _excludeControllers.Enabled = f.HasFlag(MidiMonitorFlags.ExcludeControllers) && f.HasFlag(MidiMonitorFlags.EnableFiltering);
            _includeFineControllers.Enabled = f.HasFlag(MidiMonitorFlags.IncludeFineControllers) && f.HasFlag(MidiMonitorFlags.EnableFiltering);
            _excludeFineControllers.Enabled = f.HasFlag(MidiMonitorFlags.ExcludeFineControllers) && f.HasFlag(MidiMonitorFlags.EnableFiltering);

            foreach (var i in ((View)Content).AllSubViews().OfType<SettingsCheckBox>())
            {
                // Only boxes whose flag value is numerically below this threshold follow Enable
                // Filtering; boxes with higher flag values keep whatever enabled state they
                // already have.
                if ((uint)i.Flag < 0x20000000u)
                {
                    i.Enabled = f.HasFlag(MidiMonitorFlags.EnableFiltering);
                }
            }
        }

        /// <summary>
        /// Copies every edited value into the shared settings object before the base class handles
        /// OK. Flags comes from GetFlags, so it follows the same starting-mask rule.
        /// </summary>
        protected override void OnOK()
        {
            _settings.Flags = GetFlags();
            // The bar exposes a uint mask but the settings hold a ushort, so only its low 16 bits
            // are kept; the constructor widens the other way.
            _settings.ChannelMask = (ushort)_channelBar.ChannelMask;
            _settings.IncludeControllers = _includeControllers.Text;
            _settings.ExcludeControllers = _excludeControllers.Text;
            _settings.IncludeFineControllers = _includeFineControllers.Text;
            _settings.ExcludeFineControllers = _excludeFineControllers.Text;
            base.OnOK();
        }

        /// <summary>
        /// Not stored in the settings object; the caller reads it separately to decide whether to
        /// keep these settings as the default.
        /// </summary>
        public bool SaveAsDefault => _saveAsDefault.Checked;

        /// <summary>
        /// Width shared by all four controller text fields.
        /// </summary>
        private const double TextFieldWidth = 180;
        TextField _includeControllers;
        TextField _excludeControllers;
        TextField _includeFineControllers;
        TextField _excludeFineControllers;
        CheckBox _saveAsDefault;
        MidiChannelBar _channelBar;
    }
}
