/*
 * A table row view for the output ports of a song or rack. It shows a title, the output gain
 * slider, an audio level meter, a MIDI activity indicator and a notes button. Init attaches an
 * ExternalOutputPorts provider, subscribes to its UpdateDisplay event, feeds its audio peaks to
 * the meter and tags the gain slider for binding. OnRetireView undoes all of that. The slider and
 * notes button write straight back to the provider, so Init must run before the user can touch
 * them.
 */
using System;
using System.Linq;
using Topten.GuiKit;
using Topten.RichTextKit;
using Cantabile.Racks;
using Cantabile.Core;
using Cantabile.Bindable;
using Cantabile.Dialogs;

namespace Cantabile
{
    public class OutputPortsSlot : TableRow, IViewWithActiveObject, IProvideCommandTarget
    {
        ExternalOutputPorts _provider;
        ExpandButton _expandButton;
        SlotButton _providerName;
        SlotButton _presetName;
        Slider _outputGainSlider;
        LevelMeter _levelMeter;
        SlotButton _userNotes;
        /// <summary>
        /// Created in the constructor with no provider so the source button's context menu can be
        /// wired up during construction. Its provider is set in Init and cleared on retire.
        /// </summary>
        OutputPortsCommandDispatcher _commandDispatcher;

        public OutputPortsSlot() : base("TableRow_TopLevelItem")
        {
            _commandDispatcher = new OutputPortsCommandDispatcher(null);

            InitSubViews =
            [
                new LinearLayout
                {
                    Gravity = Gravity.Left | Gravity.Top,
                    InitSubViews =
                    [
                        new Gripper(),
                        _expandButton = new ExpandButton
                        {
                            Visible = false
                        },
                    ]
                },
                _providerName = new SlotButton("")
                {
                    InternalId = (int)SlotField.Source,
                    ContextMenu = _commandDispatcher.GetContextMenu,
                },
                _presetName = new SlotButton("")
                {
                    InternalId = (int)SlotField.Preset,
                },
                new LinearLayout
                {
                    Gravity = Gravity.Left | Gravity.Top,
                    Spacing = 3,
                    MarginLeft = 27,
	                InitSubViews =
	                [
                        _outputGainSlider = new Slider
	                    {
                            Title = Translation.T("Output Gain"),
	                        InternalId = (int)SlotField.OutputGain,
	                        ValueChanged = () => _provider.OutputGain = (float)_outputGainSlider.Value,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T("Output Gain"), Translation.T("Controls the audio output gain setting for this song or rack.\n\n${value}")),
	                        PointerLock = MainWindow.Instance.TryReleasePointerLock,
	                    },
                        
	                ]
                },
                new LinearLayout
                {
                    Gravity = Gravity.Left | Gravity.Top,
                    InitSubViews =
                    [
	                    _levelMeter = new LevelMeter
	                    {
		                    MarginRight = 2,
		                    MarginLeft = 2,
		                    Width = 100,
		                    Weight = 1,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T("Audio Level Meter"), Translation.T("Shows the output audio signal level.")),
	                    },

	                    new MidiActivityIndicator
	                    {
		                    Width = -2,
		                    Height = -2,
		                    LevelProvider = CantabileApp.Instance.Environment.Engine.ReadMidiOutActivity,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T("MIDI Output Indicator"), Translation.T("Lights up when MIDI events are being sent from this song or rack.")),
	                    },
                    ],
                },
                _userNotes = new SlotButton("")
                {
                    InternalId = (int)SlotField.Notes,
                    Click = () =>
                    {
                        // The dialog starts from the provider's current notes.
                        var dlg = new UserNotesDialog(_provider.UserNotes);
                        // Notes are only written back when the dialog is confirmed; a cancelled
                        // dialog leaves the provider unchanged.
                        if (dlg.DoModal())
                        {
                            _provider.UserNotes = dlg.UserNotes;
                        }
                    },
	                TooltipInfo = new CantabileTooltipInfo(Translation.T("Comments"), Translation.T("Click to enter your own notes and reminders.")),
	                PointerLock = MainWindow.Instance.TryReleasePointerLock,
                },
            ];

            // The slider field is only assigned inside the subview list above, so this setting has
            // to come after that list is built.
            _outputGainSlider.Kind = SliderKind.Gain;
        }

        protected override void OnTableHostedChanged()
        {
            // When the row is not hosted in a table, the expand button and gripper are removed
            // from layout. First() relies on the constructor having added exactly one Gripper;
            // without one it throws.
            _expandButton.Gone = !TableHosted;
            AllSubViews(false).OfType<Gripper>().First().Gone = !TableHosted;

            base.OnTableHostedChanged();
        }

        public override string OnGetClassName()
        {
            return "OutputPortsSlot";
        }

        void UpdateDisplay()
        {
            // Copies every displayed value from the provider. It runs on each provider
            // UpdateDisplay event and once from Init.
            SlotColor = _provider.Color;
            _expandButton.StateChecked = _provider.DisplayExpanded;
            _providerName.Text = Translation.T("Output Ports");
            _outputGainSlider.Value = _provider.OutputGain;
            // Null or empty notes show as "-", so the button is never blank.
            _userNotes.Text = (string.IsNullOrEmpty(_provider.UserNotes)) ? "-" : _provider.UserNotes;
        }

        protected override void OnRetireView()
        {
            // The null check turns retire into a no-op when Init never ran or the view was already
            // retired.
            if (_provider != null)
            {
                // Unsubscribing first stops the provider from calling UpdateDisplay on a retired
                // view whose _provider is about to be null.
                _provider.UpdateDisplay -= UpdateDisplay;
                _levelMeter.Provider = null;
                _provider = null;
                _commandDispatcher.Provider = null;
            }

            base.OnRetireView();
        }

        public void Init(ExternalOutputPorts provider)
        {
            _provider = provider;
            _commandDispatcher.Provider = provider;

            // The subscription is made before the first refresh, so later provider changes reach
            // the row. It is removed again in OnRetireView.
            _provider.UpdateDisplay += UpdateDisplay;
            _levelMeter.Provider = provider.AudioPeaks;
            // Fills the fields from the provider's current state right away, without waiting for
            // its first event.
            UpdateDisplay();

            // The binding target depends on the owner: a rack owner uses "rack", a song owner uses
            // the SongLevels class name. Both use index 0.
            _outputGainSlider.Tag = provider.Owner.IsRack 
                ? new BindingPoints("rack", new long[] { 0 }) 
                : new BindingPoints(SongLevels.ClassName, new long[] { 0 });
        }

        /// <summary>
        /// The row reports its provider as the active object, but returning false declares that it
        /// does not track active-object changes.
        /// </summary>
        bool IViewWithActiveObject.MonitorsActiveObject => false;
        object IViewWithActiveObject.ActiveObject => _provider;

        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            // Every command id is routed to the same dispatcher, whatever id is asked for.
            return _commandDispatcher;
        }
    }

    /// <summary>
    /// The internal ids of the output ports slot's fields, the numbers the other slots give the
    /// controls of the same columns.
    /// </summary>
    enum SlotField
    {
        Source = 6,
        Preset = 7,
        OutputGain = 9,
        Notes = 13,
    }
}
