/*
 * Lets the user choose how a plugin's presets are stored (one of three preset models), how many
 * preset slots there are, and what a MIDI program change does. The constructor builds the form
 * from the plugin's current host settings. It then selects the radio button for the current model
 * and calls EnableFields, so the slot-count controls start out enabled or disabled correctly.
 * Nothing reaches the plugin until OK, when OnOK writes the model, the slot count and the
 * program-change choice back, in that order.
 */
using Topten.GuiKit;
using Cantabile.Core;
using Cantabile.Racks;

namespace Cantabile.Dialogs
{
    public class PresetModelDialog : Dialog
    {
        Racks.Plugin _plugin;
        /// <summary>
        /// Holds the first of the three radio buttons. Its SelectedIndex gives the position of the
        /// chosen button and is cast to and from PresetModel, so the buttons must stay in the same
        /// order as the enum values they stand for.
        /// </summary>
        RadioButton _presetModel;
        /// <summary>
        /// Offers true (switch presets) and false (forward the program change to the plugin). The
        /// selected value becomes the plugin's SwitchPresetOnProgramChange on OK.
        /// </summary>
        ComboBox<bool> _switchOnMidiProgramChange;
        Label _programCountLabel;
        IntegerField _programCount;
		/// <summary>
		/// Each warning note is hidden through Gone unless the plugin currently uses the model it
		/// warns about, so at most one note shows. The slot count starts at 128 when the current
		/// model is Plugin and at the host's ProgramCount otherwise, and MinValue keeps it at 1 or
		/// more.
		/// </summary>
		public PresetModelDialog(Racks.Plugin plugin)
        {
            _plugin = plugin;
            Title = Translation.T("Choose Preset Model");
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews= new View[]
                {
                    new TextView(Translation.T("The preset model controls how Cantabile's preset selector picker behaves.")),
                    new TextView(Translation.T("NOTE: changing the preset model will clear all current plugin snapshots\non this plugin and this operation cannot be undone."))
                    {
                        Gone = _plugin.PluginHost.PresetModel != PresetModel.Snapshots,
                    },
                    new TextView(Translation.T("NOTE: changing the preset model will clear all current parameter sets\non this plugin and this operation cannot be undone."))
                    {
                        Gone = _plugin.PluginHost.PresetModel != PresetModel.ParameterSets,
                    },
                    new LinearLayout(Orientation.Vertical)
                    {
                        MarginLeft = 10,
                        Spacing = 4,
                        Height = -2,
                        InitSubViews=new View[]
                        {
                            _presetModel=new RadioButton(Translation.T("&Use Plugin's Programs")),
                            new TextView(Translation.T("Presets's map directly to the plugin's exported programs."))
                            {
                                MarginLeft=18,
                                MarginTop=-6,
                            },
                            new RadioButton(Translation.T("Entire Plugin &Snapshots"))
                            {
                                Changed=EnableFields
                            },
                            new TextView(Translation.T("A possibly slow but comprehensive preset model where each preset\nstores a snapshot of the plugin's entire state."))
                            {
                                MarginLeft=18,
                                MarginTop=-6,
                            },
                            new RadioButton(Translation.T("&Parameter Sets")),
                            new TextView(Translation.T("A fast, light-weight preset model where each preset only stores the\nplugin's exported automatable parameters."))
                            {
                                MarginLeft=18,
                                MarginTop=-6,
                            },
                        }
                    },
                    new GridLayout()
                    {
                        MarginTop = 10,
                        Height=-2,
                        RowSpacing=5,
                        ColumnSpacing = 8,
                        Columns=new GridMetrics[]
                        {
                            new GridMetrics() { size=-2 },
                            new GridMetrics() { size=-2 },
                        },
                        InitSubViews=new View[]
                        {
                            _programCountLabel = new Label("Number of preset slots:"),
							(_programCount = new IntegerField()
                            {
								MinValue = 1,
                                Value = plugin.PluginHost.PresetModel == PresetModel.Plugin ? 128 : plugin.PluginHost.ProgramCount,
                                HideValueWhenDisabled = true
							}),
                            new Label(Translation.T("On receiving a &MIDI Program Change:")),
                            (_switchOnMidiProgramChange = new ComboBox<bool>()
                            {
                                Width = 150,
                                FormatItem = x => x ? Translation.T("Switch Presets") : Translation.T("Forward to the plugin"),
                                LoadItems = new bool[] { true, false },
                                SelectedItem = _plugin.SwitchPresetOnProgramChange
                            }),
                        }
                    },
                    new OKCancelButtons(Orientation.Horizontal)
                    {
                        MarginTop=5,
                    }
                }
            };

            // Position 0 is the first radio button, so the model's integer value is used directly
            // as the index of the button to select.
            _presetModel.SelectedIndex = (int)_plugin.PluginHost.PresetModel;

            // Called once by hand so the slot-count field and its label match the selection made
            // just above, before any Changed event has fired.
            EnableFields();
        }

        /// <summary>
        /// Enables the slot-count field and its label for every model except Plugin. Because
        /// HideValueWhenDisabled is set, the field also hides its number while disabled.
        /// </summary>
        void EnableFields()
        {
            _programCount.Enabled = _programCountLabel.Enabled = _presetModel.SelectedIndex != (int)PresetModel.Plugin;
        }
        /// <summary>
        /// The count is written whichever model is chosen. With Plugin selected, it stores the
        /// value the disabled field still holds, such as 128 when the dialog opened on that model.
        /// </summary>
        protected override void OnOK()
        {
			_plugin.PluginHost.PresetModel = (PresetModel)_presetModel.SelectedIndex;
            _plugin.PluginHost.ProgramCount = _programCount.Value;
            _plugin.SwitchPresetOnProgramChange = _switchOnMidiProgramChange.SelectedItem;
            base.OnOK();
        }

	}
}
