/*
 * Shows the top-level row for a song's or rack's external input ports: name, input gain, global
 * transpose, level meter, MIDI activity and user notes. Init binds an ExternalInputPorts provider:
 * it subscribes to the provider's UpdateDisplay event, wires the meter and MIDI indicator, and
 * hands the provider to a command dispatcher, and OnRetireView undoes all of this. UpdateDisplay
 * pulls every shown value from the provider. It runs once in Init and again on each provider
 * notification. Edits flow back to the provider: the slider writes InputGain, the notes dialog
 * writes UserNotes, and the transpose button issues "edit.setTranspose".
 */
using System.Linq;
using Topten.GuiKit;
using Cantabile.Racks;
using static Topten.GuiKit.Platform;
using Cantabile.Utils;
using Cantabile.Gui.Binding;
using Cantabile.Bindable;
using Cantabile.Core;

namespace Cantabile
{
	public class InputPortsSlot : TableRow, IViewWithActiveObject, IProvideCommandTarget
    {
		/// <summary>
		/// The bound provider, null before Init and after retirement; the slider and notes handlers
		/// dereference it.
		/// </summary>
		Racks.ExternalInputPorts _provider;
        ExpandButton _expandButton;
        SlotButton _providerName;
		SlotButton _presetName;
        Slider _inputGainSlider;
		SlotButton _transposeButton;
        LevelMeter _levelMeter;
        MidiActivityIndicator _midiActivityIndicator;
		SlotButton _userNotes;

		/// <summary>
		/// Created without a provider so the name button's context menu can be wired in the
		/// constructor. Init and OnRetireView set and clear its Provider.
		/// </summary>
		InputPortsCommandDispatcher _commandDispatcher = new InputPortsCommandDispatcher(null);
		public InputPortsSlot() : base("TableRow_TopLevelItem")
        {
            // The transpose button starts hidden when the edition lacks GlobalTranspose, and Init
            // only revisits that for editions that have it.
            InitSubViews = new View[]
            {
                new LinearLayout
                {
                    Orientation = Orientation.Horizontal,
							Gravity =  Gravity.Top,
						InitSubViews = new View[]
						{
							new Gripper(),
							_expandButton = new ExpandButton() 
						}
                },
					_providerName = new SlotButton("")
					{ 
						GetContextMenu=_commandDispatcher.GetContextMenu,
						InternalId=6
					},
					_presetName = new SlotButton("")
					{ 
						InternalId=7
					},
					new LinearLayout 
					{ 
						 Orientation= Orientation.Horizontal,
					    Gravity =  Gravity.Top,
						Spacing = 3,
						MarginLeft = 27,
							InitSubViews = new View[]
							{
								_inputGainSlider = new Slider
								{
									Title = Translation.T("Input Gain"),
									ValueChanged = (()=> { _provider.InputGain = (float)_inputGainSlider.Value; }),
									TooltipInfo = new CantabileTooltipInfo(Translation.T("Input Gain"), Translation.T("Controls the audio input gain setting for this song or rack.\n\n${value}")),
									PointerLock = MainWindow.Instance.IsPointerLocked,
									InternalId=9
								},
								_transposeButton = new SlotButton("Transpose: 0")
								{
									InternalId=10,
									Width=-1,
									Click=OnTranspose,
									Gone=!Edition.Has(Feature.GlobalTranspose),
									TooltipInfo = new CantabileTooltipInfo(Translation.T("Global Transpose"), Translation.T("Adjusts the global MIDI tranpose setting.")),
									Tag = new BindingPoints(SongLevels.ClassName, 8, 2, 3),
									PointerLock = MainWindow.Instance.IsPointerLocked
								}
							}
					},
					new LinearLayout 
					{ 
						 Orientation= Orientation.Horizontal,
					    Gravity =  Gravity.Top,
							InitSubViews = new View[]
							{
								_levelMeter = new LevelMeter
								{
									MarginRight=2,
									MarginLeft=2,
									Width = 100,
									Weight=1,
									TooltipInfo = new CantabileTooltipInfo(Translation.T("Audio Level Meter"), Translation.T("Shows the input audio signal level.")),
								},
								_midiActivityIndicator = new MidiActivityIndicator
								{
									Width=-2,
									Height=-2,
									TooltipInfo = new CantabileTooltipInfo(Translation.T("MIDI Input Indicator"), Translation.T("Lights up when MIDI events arrive at this song or rack."))
								}
							}
					},
					 _userNotes = new SlotButton("")
					 { 
						Click=()=>{ var dlg = new Dialogs.UserNotesDialog(_provider.UserNotes); if (dlg.DoModal()) { _provider.UserNotes = dlg.UserNotes; } },InternalId = 13,
						 TooltipInfo = new CantabileTooltipInfo(Translation.T("Comments"), Translation.T("Click to enter your own notes and reminders.")),
						PointerLock = MainWindow.Instance.IsPointerLocked
					 },
				};

                // Set after construction, so the slider uses a logarithmic scale for input gain.
                _inputGainSlider.Kind = SliderKind.Logarithmic;
        }

        public override string OnGetClassName()
        {
            return "InputPortsSlot";
        }

		/// <summary>
		/// The gripper and expand button are shown only while the row is hosted in a table. First()
		/// finds the gripper the constructor placed in the first layout.
		/// </summary>
		protected override void OnTableHostedChanged()
		{
			_expandButton.Gone = !TableHosted;
			AllSubViews(false).OfType<Gripper>().First().Gone = !TableHosted;
			base.OnTableHostedChanged();
		}

        /// <summary>
        /// Empty notes display as "-". The transpose button's alternate state is on whenever
        /// Transpose is non-zero, and its text uses "off" as the label for a zero interval.
        /// </summary>
        void UpdateDisplay()
		{
			SlotColor = _provider.Color;
            _expandButton.StateChecked = _provider.DisplayExpanded;
			_inputGainSlider.Value = _provider.InputGain;
			_providerName.Text = Translation.T("Input Ports");
			_userNotes.Text = string.IsNullOrEmpty(_provider.UserNotes) ? "-" : _provider.UserNotes;
			_transposeButton.Text = string.Format(Translation.T("Tr: {0}"), Cantabile.Utils.MusicalInterval.FormatShort(this._provider.Transpose, Translation.T("off")));
            _transposeButton.StateAlternate = _provider.Transpose != 0;
		}


        /// <summary>
        /// Only unhooks when a provider is bound, so retiring an unbound row does nothing extra.
        /// Removing the handler stops the provider from updating a retired row.
        /// </summary>
        protected override void OnRetireView()
        {
            if (_provider != null)
            {
                _levelMeter.Provider = null;
                _provider.UpdateDisplay -= UpdateDisplay;
                _provider = null;
				_commandDispatcher.Provider = null;
            }

            base.OnRetireView();
        }

        /// <summary>
        /// Each call adds another UpdateDisplay subscription, so calling it twice without
        /// OnRetireView in between refreshes the row twice per notification.
        /// </summary>
        public void Init(Racks.ExternalInputPorts provider)
        {
            _provider = provider;
			_commandDispatcher.Provider = provider;
            _provider.UpdateDisplay += UpdateDisplay;
            _levelMeter.Provider = _provider.AudioPeaks;
            _midiActivityIndicator.LevelProvider = provider.ReadMidiActivityLevel;

			// In editions with global transpose, the button appears only when the owner is a song
			// and is hidden for racks.
			if (Edition.Has(Feature.GlobalTranspose))
			{
				if (provider.Owner.IsSong)
					_transposeButton.Gone = false;
				else
					_transposeButton.Gone = true;
			}

			UpdateDisplay();

            // The gain slider's binding tag depends on the owner: "rack" point 1 for a rack,
            // otherwise the song levels class point 1.
            if (provider.Owner.IsRack)
                _inputGainSlider.Tag = new BindingPoints("rack", 1);
            else
                _inputGainSlider.Tag = new BindingPoints(SongLevels.ClassName, 1);
        }

		public void OnTranspose()
		{
			MainWindow.Instance.BubbleTarget.ExecuteCommand("edit.setTranspose");
		}

		/// <summary>
		/// This row does not follow the active object; it only reports its own provider, which is
		/// null when unbound.
		/// </summary>
		bool IViewWithActiveObject.MonitorsActiveObject
		{
			get { return false; }
		}

		object IViewWithActiveObject.ActiveObject
		{
			get { return _provider; }
		}
		/// <summary>
		/// Every command id resolves to the same dispatcher, whatever the id.
		/// </summary>
		ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
		{
			return _commandDispatcher;
		}

    }
}
