/*
 * Shows one media player as a row in a rack table and lets the user drive it: transport buttons,
 * solo, file choice, gain, speed, pan and fade controls, level and MIDI meters, a play position
 * percentage and notes. Init binds the row to a player, hands that player to the command
 * dispatcher and drop handler, and subscribes to the player's display, transport and file
 * connection events; OnRetireView removes all of these and clears the player again. Player events
 * lead into UpdateDisplay, which copies the player's state into the controls, while the control
 * callbacks write straight back to the player. While the player is playing, the animation timer
 * refreshes the position text.
 */
using System;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Adapters;
using Topten.GuiKit.DataTransfer;
using Topten.GuiKit.Behaviours;

using Cantabile.Racks;
using Cantabile.Gui;
using Cantabile.Utils;
using Cantabile.Dialogs;


namespace Cantabile
{
	public class MediaPlayerSlot : TableRow, IProvideCommandTarget, IViewWithBindingTarget, IViewWithActiveObject
	{
		public MediaPlayerSlot() : base("TableRow_TopLevelItem")
		{
			// The dispatcher starts with no player and receives one in Init; it must exist before
			// the subviews are built because the name button's context menu is bound to it below.
			_commandDispatcher = new MediaPlayerCommandDispatcher(null);
			DropHandler = _dropHandler = new MediaFileDropHandler();
			DropFormats = new string[] { DataFormats.FileList };

			InitSubViews = new View[]
			{
				new LinearLayout(Orientation.Horizontal)
				{
					Gravity=Gravity.Top,
					InitSubViews = new View[]
					{
						new Gripper(),
						_expandButton = new ExpandButton(),
						_playButton = new SymbolButton("SlotPlayButton")
						{
							InternalId = ControlIds.PlayButton,
							StateDisabled = !Edition.Has(Feature.RackPlaybackObjects),
							Click = () =>
							{
								// A player with an error message shows the error instead of
								// playing, and Play is only called when the player is not already
								// playing.
								if (_mediaPlayer.ErrorMessage != null)
								{
									MessageBox.Error(_mediaPlayer.ErrorMessage);
								}
								else
								{
									if (_mediaPlayer.TransportState != Cantabile.Core.TransportState.Playing)
									{
										_mediaPlayer.Play();
									}
								}
							},
							TooltipInfo = new CantabileTooltipInfo(T("Play"), T("Starts playback of the media file")),
							Tag = BindingPoints.PlayButtonClicked|BindingPoints.LightPlayButton|BindingPoints.FadeTopLevelObject,
						},
						_pauseButton = new SymbolButton("SlotPauseButton")
						{
							InternalId = ControlIds.PauseButton,
							StateDisabled = !Edition.Has(Feature.RackPlaybackObjects),
							Click = () =>
							{
								// Pause acts as a toggle: it pauses while playing, resumes while
								// paused and does nothing while stopped.
								if (_mediaPlayer.TransportState == Cantabile.Core.TransportState.Playing)
								{
									_mediaPlayer.Pause();
								}
								else if (_mediaPlayer.TransportState == Cantabile.Core.TransportState.Paused)
								{
									_mediaPlayer.Play();
								}
							},
							TooltipInfo = new CantabileTooltipInfo(T("Pause"), T("Pauses playback of the media file")),
							Tag = BindingPoints.PauseButtonClicked|BindingPoints.LightPauseButton,
						},
						_stopButton = new SymbolButton("SlotStopButton")
						{
							InternalId = ControlIds.StopButton,
							StateDisabled = !Edition.Has(Feature.RackPlaybackObjects),
							Click = () =>
							{
								_mediaPlayer.StopPlay();
							},
							TooltipInfo = new CantabileTooltipInfo(T("Stop"), T("Stops playback of the media file")),
							Tag = BindingPoints.StopButtonClicked|BindingPoints.LightStopButton,
						},
						_soloButton = new SoloModeButton()
						{
							Click = OnSoloButton,
							InternalId = ControlIds.SoloButton,
							TooltipInfo = new CantabileTooltipInfo(T("Solo"), T("Solo this object")),
							Tag = BindingPoints.FadeTopLevelObject|BindingPoints.LightSoloButton,
							PointerLock = MainWindow.Instance.IsPointerLocked,
						},
					}
				},

				new LinearLayout(Orientation.Vertical)
				{
					InitSubViews = new View[]
					{
						new LinearLayout(Orientation.Horizontal)
						{
							InitSubViews = new View[]
							{
								_mediaPlayerName=new SlotButton(T("MediaPlayer Name"))
								{
									InternalId = ControlIds.MediaPlayerName,
									ActsLikeMoveHandle = true,
									GetContextMenu = _commandDispatcher.GetContextMenu,
									KeyClick = () =>
									{
										// Focus is taken before the primary action runs; the
										// double click handler below calls KeyClick, so both
										// gestures behave the same.
										TakeFocus();
										_commandDispatcher.InvokePrimaryAction();
									},
									DoubleClick = () =>
									{
										_mediaPlayerName.KeyClick();
									},
									TooltipInfo=new CantabileTooltipInfo(T("Media Player Name"), T("The name of this media player.\n\nDouble click to edit the play list.")),
								},
								_presetName=new SlotButtonWithRename(T("None"))
								{
									InternalId = ControlIds.PresetName,
									TrackPopup=OnPresetPopup,
									QuickEntry=OnPresetQuickEntry,
									TooltipInfo=new CantabileTooltipInfo(T("Media File"), T("The name of the currently loaded media file.")),
									Tag=BindingPoints.PresetName|BindingPoints.PresetTitle|BindingPoints.PresetNumber|BindingPoints.PresetPrevNext,
									OnRename=OnRenamePreset,
									PointerLock = MainWindow.Instance.IsPointerLocked,

								},
							},
						},
						new LinearLayout(Orientation.Horizontal)
						{
							Gravity = Gravity.Top,
							Spacing=5,
							MarginLeft=27,		// Expander width (22) + weird width for chained instrument rack (5)
							ShouldClip=true,
							InitSubViews = new View[]
							{
								_gainSlider=new Slider()
								{
									Title=T("MediaPlayer Gain"),
									InternalId = ControlIds.GainSlider,
									ValueChanged = () =>
									{
										// The slider writes the gain straight to the player;
										// UpdateDisplay later copies the player's gain back into
										// the slider.
										_mediaPlayer.Gain = (float)_gainSlider.Value;
									},
									TooltipInfo=new CantabileTooltipInfo(T("Gain"), T("Adjust the gain of this media file.\n\n${value}")),
									Tag=BindingPoints.GainSlider,
									PointerLock = MainWindow.Instance.IsPointerLocked,
								},
								_speedKnob = new Knob
								{
									Title=T("Speed:"),
									HomeValue = 1,
									InternalId = ControlIds.SpeedKnob,
									FormatValue = (x) => string.Format("{0:N0}%", x * 100),
									ParseValue = (str) => double.Parse(str) / 100,
									SizePopupToFitString = T("500%"),
									SmallIncrement = 0.01f,
									PositionToValue = (val) =>
									{
										// Position 0 to 0.5 maps linearly onto speeds 0.1 to 1.0
										// and 0.5 to 1 maps onto 1.0 to 2.5, so position 0.25
										// gives 0.55 and 0.75 gives 1.75. ValueToPosition inverts
										// this: 0.55 gives (0.45/0.9)/2 = 0.25 and 1.75 gives 0.5
										// + (0.75/1.5)/2 = 0.75.
										if (val <= 0.5)
											val = 0.1 + 0.9 * (val * 2);
										else
											val = 1.0 + (val - 0.5) * 2.0 * 1.5;

										// Snap to middle when close
										if (val >= 0.97 && val <= 1.03)
											val = 1.0;

										return val;
									},
									ValueToPosition = (val) => val <= 1.0 ? (val - 0.1) / 0.9 / 2.0 : 0.5 + ((val - 1.0) / 1.5) / 2.0,
									Value = 1.0,
									ValueChanged = (val) =>
									{
										_mediaPlayer.Speed = (float)val;
									},
									TooltipInfo=new CantabileTooltipInfo(T("Speed"), T("Adjust the speed of this media file.\n\n${value}")),
									Tag=BindingPoints.SpeedKnob,
									PointerLock = MainWindow.Instance.IsPointerLocked,
								},
								_panKnob = new Knob()
								{
									Title=T("Pan:"),
									InternalId = ControlIds.PanKnob,
									FormatValue= PanAndFade.FormatPan,
									ParseValue= PanAndFade.ParsePan,
									SizePopupToFitString = T("100% Right"),
									SmallIncrement = 0.02f,
									PositionToValue = (val) =>
									{
										// Position 0 to 1 becomes pan -1 to +1, with a dead zone
										// that snaps values strictly inside ±0.02 to centre, so
										// position 0.505 gives 0.01 and then 0.
										val = val * 2 - 1;
										if (val > -0.02f && val < 0.02f)
											val = 0;
										return val;
 									},
									ValueToPosition = (val) =>
									{
										// Inverse of the mapping above: pan -1 gives position 0,
										// pan 0 gives 0.5 and pan 1 gives 1.
										return (val + 1)/ 2;
									},
									HomeValue = 0,
									Value=0,
									ValueChanged = (val) =>
									{
										_mediaPlayer.PanPosition = (float) val;
									},
									Tag=BindingPoints.PanKnob,
									TooltipInfo=new CantabileTooltipInfo(T("Pan"), T("Pans the audio signal from left to right.\n\n${value}")),
									PointerLock = MainWindow.Instance.IsPointerLocked,
								},
								_faderKnob = new Knob()
								{
									Title=T("Fade:"),
									InternalId = ControlIds.FaderKnob,
									FormatValue= PanAndFade.FormatFade,
									ParseValue= PanAndFade.ParseFade,
									SmallIncrement = 0.02f,
									SizePopupToFitString = T("100% Front"),
									PositionToValue = (val) =>
									{
										// Same mapping as the pan knob, except that the dead zone
										// bounds are inclusive, so exactly ±0.02 also snaps to 0.
										val = val * 2 - 1;
										if (val >= -0.02 && val <= 0.02)
											val = 0;
										return val;
									},
									ValueToPosition = (val) =>
									{
										return (val + 1)/ 2;
									},
									Value=0,
									HomeValue = 1,
									ValueChanged = (val) =>
									{
										_mediaPlayer.FadePosition = (float) val;
									},
									TooltipInfo=new CantabileTooltipInfo(T("Fade"), T("Fades the audio signal from front to back.\n\n${value}")),
									Tag=BindingPoints.FaderKnob,
									PointerLock = MainWindow.Instance.IsPointerLocked,
								},
							}
						},

						new LinearLayout(Orientation.Horizontal)
						{
							Gravity=Gravity.Top,
							InitSubViews = new View[]
							{
								_levelMeter = new LevelMeter()
								{
									MarginRight = 2,
									MarginLeft = 2,
									Width = 100,
									TooltipInfo=new CantabileTooltipInfo(T("Audio Level Meter"), T("Shows the level of audio signal coming from the media player")),
								},
								_midiOutIndicator= new MidiActivityIndicator()
								{
									Width = Measure.Squeeze,
									Height = Measure.Squeeze,
									TooltipInfo=new CantabileTooltipInfo(T("MIDI Output Indicator"), T("Lights up when the player sends MIDI events.")),
								},
								_positionIndicator=new TextView()
								{
									Width = Measure.Star,
									Height = Measure.Squeeze,
									Text="100%",
									MeasurementText = "100%",
									Gravity=Gravity.Right,
									MarginRight = 3,
									TooltipInfo=new CantabileTooltipInfo(T("Position Indicator"), T("Shows the current play position as a percentage of the total file length.")),
								},
							}
						},

						_userNotes=new SlotButton("")
						{
							InternalId = ControlIds.UserNotes,
							Click = () =>
							{
								// The notes are written back only when the dialog returns true;
								// cancelling leaves them unchanged.
								var dlg = new UserNotesDialog(_mediaPlayer.UserNotes);
								if (dlg.DoModal())
								{
									_mediaPlayer.UserNotes = dlg.UserNotes;
								}
							},
							TooltipInfo = new CantabileTooltipInfo(T("Comments"), T("Click to enter your own notes and reminders.")),
							PointerLock = MainWindow.Instance.IsPointerLocked,
						},
					}
				}
			};
			// The slider kind is set after the layout is built, once the field has been assigned
			// inside the initializer.
			_gainSlider.Kind = SliderKind.NoHandle;
		}

		/// <summary>
		/// Records whether the player was in a transport synced mode at the last update, so the
		/// button states are rewritten only when that mode changes.
		/// </summary>
		bool _synced;
		MediaFileDropHandler _dropHandler;
		MediaPlayerCommandDispatcher _commandDispatcher;
		ExpandButton _expandButton;
		SymbolButton _playButton;
		SymbolButton _pauseButton;
		SymbolButton _stopButton;
		SoloModeButton _soloButton;
		SlotButton _mediaPlayerName;
		SlotButton _presetName;
		Slider _gainSlider;
		Knob _speedKnob;
		Knob _panKnob;
		Knob _faderKnob;
		/// <summary>
		/// Null until Init and again after OnRetireView.
		/// </summary>
		MediaPlayer _mediaPlayer;
		LevelMeter _levelMeter;
		MidiActivityIndicator _midiOutIndicator;
		TextView _positionIndicator;
		SlotButton _userNotes;

		public override string OnGetClassName()
		{
			return "MediaPlayerSlot";
		}

		protected override string OnGetThemeContext()
		{
			return "MediaPlayerSlot";
		}

		protected override void OnTableHostedChanged()
		{
			// The expander and gripper only make sense inside a table, so they are hidden
			// otherwise; the constructor adds one Gripper, so First finds it.
			_expandButton.Gone = !TableHosted;
			AllSubViews(false).OfType<Gripper>().First().Gone = !TableHosted;
			base.OnTableHostedChanged();
		}

		ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
		{
			return _commandDispatcher;
		}

		void UpdateDisplay()
		{
			// The row is drawn faded while another object's solo blocks this player.
			Faded = _mediaPlayer.SoloState == SoloState.SoloBlock;

			string presetName = _mediaPlayer.SelectedPresetName;

			// If player is playing, try and find a marker at the current play position
			if (_mediaPlayer.TransportState != Cantabile.Core.TransportState.Stopped)
			{
				// A marker suffix is only looked up while the player is not stopped, and only a
				// marker whose position equals the transport position exactly is used.
				var t = _mediaPlayer?.ConnectedFile?.FilePlayer.Transport;
				if (t != null)
				{
					var marker = _mediaPlayer.ConnectedFile?.MediaFile.Markers.FirstOrDefault(x => x.Position == t.Position);
					if (marker!=null)
					{
						// Construct title with marker name
						presetName = presetName + " (" + marker.Number.ToString();
						// For example, name "Song" and marker 3 named "Chorus" give "Song (3.
						// Chorus)", and an unnamed marker 3 gives "Song (3)".
						if (!string.IsNullOrEmpty(marker.Name))
						{
							presetName = presetName + ". " + marker.Name;
						}
						presetName = presetName + ")";
					}
				}
			}

			if (_mediaPlayer.ErrorMessage != null)
			{
				// An error adds a "Failed: " prefix; the unsupported edition check comes after it
				// and replaces the whole text.
				presetName = string.Format("Failed: {0}", presetName);
			}
			if (!Edition.Has(Feature.RackPlaybackObjects))
			{
				presetName = "(Unsupported)";
			}

			_soloButton.SoloState = _mediaPlayer.SoloState;
			SlotColor = _mediaPlayer.Color;
			_expandButton.StateChecked = _mediaPlayer.DisplayExpanded;
			_mediaPlayerName.Text = _mediaPlayer.Name;
			_presetName.Text = presetName;
			_gainSlider.Value = _mediaPlayer.Gain;
			_speedKnob.Value = _mediaPlayer.Speed;
			_panKnob.Value = _mediaPlayer.PanPosition;
			_faderKnob.Value = _mediaPlayer.FadePosition;
			// Empty notes show as "-" so the button still has visible text.
			_userNotes.Text = string.IsNullOrEmpty(_mediaPlayer.UserNotes) ? "-" : _mediaPlayer.UserNotes;
			UpdatePositionDisplay();

			// In either synced mode the transport buttons are disabled, play and pause stay
			// visible only while checked and stop uses its alternate state; leaving synced mode
			// restores the edition-based enabling and shows every button again.
			bool synced = (_mediaPlayer.SyncMode== Cantabile.Racks.SyncMode.SyncedMasterWithTransport || _mediaPlayer.SyncMode== Cantabile.Racks.SyncMode.SyncedWithTransport);
			if (synced != _synced)
			{
				_synced = synced;

				if (synced)
				{
					_playButton.StateDisabled = true;
					_pauseButton.StateDisabled = true;
					_stopButton.StateDisabled = true;
					_playButton.Visible = _playButton.StateChecked;
					_pauseButton.Visible = _pauseButton.StateChecked;
					_stopButton.StateAlternate = true;
				}
				else
				{
					_playButton.StateDisabled = !Edition.Has(Feature.RackPlaybackObjects);
					_pauseButton.StateDisabled = !Edition.Has(Feature.RackPlaybackObjects);
					_stopButton.StateDisabled = !Edition.Has(Feature.RackPlaybackObjects);
					_playButton.Visible = true;
					_pauseButton.Visible = true;
					_stopButton.StateAlternate = false;
				}
			}
		}

		void TransportStateChanged()
		{
			// UpdateDisplay runs first so that _synced is current before the visibility of play
			// and pause is decided from it.
			UpdateDisplay();

			_playButton.StateChecked = _mediaPlayer.TransportState == Cantabile.Core.TransportState.Playing;
			_pauseButton.StateChecked = _mediaPlayer.TransportState == Cantabile.Core.TransportState.Paused;

			if (_synced)
			{
				_playButton.Visible = _playButton.StateChecked;
				_pauseButton.Visible = _pauseButton.StateChecked;
			}

			// The position is polled by the animation timer only while playing; any other state
			// turns the timer off and refreshes the position one last time.
			if (_mediaPlayer.TransportState == Cantabile.Core.TransportState.Playing)
			{
				WantsAnimationTimer = true;
			}
			else
			{
				WantsAnimationTimer = false;
				UpdatePositionDisplay();
			}
		}

        void FileDidConnect(ConnectedMediaFile file)
        {
			// A null file is allowed (Init passes the player's current file, which may be null);
			// meters are only attached when a file exists.
			if (file != null)
			{
				_levelMeter.Provider = file.GetAudioPeaks();
				_midiOutIndicator.LevelProvider = file.GetMidiActivity();
			}
			UpdatePositionDisplay();
        }

        void FileWillDisconnect(ConnectedMediaFile file)
        {
			// Meter providers are detached before the file goes away, and the position text falls
			// back to "-" once no file is connected.
			_levelMeter.Provider = null;
			_midiOutIndicator.LevelProvider = null;
			UpdatePositionDisplay();
        }

        protected override void OnRetireView()
		{
			// The drop handler is cleared even when no player was bound; the unsubscriptions stop
			// player events from reaching a retired view.
			_dropHandler.MediaPlayer = null;

			if (_mediaPlayer != null)
			{
				_mediaPlayer.UpdateDisplay -= UpdateDisplay;
				_mediaPlayer.TransportStateChanged -= TransportStateChanged;
                _mediaPlayer.FileWillDisconnect -= FileWillDisconnect;
				_mediaPlayer.FileDidConnect -= FileDidConnect;
				_mediaPlayer = null;
				_commandDispatcher.MediaPlayer = null;
				_levelMeter.Provider = null;
				_midiOutIndicator.LevelProvider = null;
			}

			
			base.OnRetireView();
		}

		public void Init(MediaPlayer MediaPlayer)
		{
			// Binding a second player is refused; OnRetireView clears the field, which allows the
			// slot to be initialised again.
			if (_mediaPlayer != null)
				throw new InvalidOperationException("Initializing MediaPlayer slot with null MediaPlayer reference");

			_mediaPlayer  = MediaPlayer;
			_commandDispatcher.MediaPlayer = MediaPlayer;
			_dropHandler.MediaPlayer = MediaPlayer;
			DebugName=_mediaPlayer.Name;

			_mediaPlayer.UpdateDisplay += UpdateDisplay;
			_mediaPlayer.TransportStateChanged += TransportStateChanged;
            _mediaPlayer.FileWillDisconnect += FileWillDisconnect;
			_mediaPlayer.FileDidConnect += FileDidConnect;
			// The events only report later changes, so the current display, transport state and
			// connected file are pushed into the controls once here.
			UpdateDisplay();
			TransportStateChanged();
			FileDidConnect(_mediaPlayer.ConnectedFile);
			if (_mediaPlayer.TransportState == Cantabile.Core.TransportState.Playing)
			{
				WantsAnimationTimer = true;
			}
		}

		void OnPresetPopup()
		{
			if (_mediaPlayer == null)
				return;

			if (!Edition.Has(Feature.RackPlaybackObjects))
				return;

			new PopupMenu<int>(T("Choose File"))
			{
				// Items run from -1 to Files.Count - 1, where -1 is the "(None)" entry and the
				// others are numbered from 1. With three files the items are -1, 0, 1 and 2, and a
				// selected index of 1 highlights popup row 2 because of the +1 offset.
				FormatItem = (i) => i >= 0 ? string.Format("{0}: {1}", i + 1, _mediaPlayer.Files[i].Name) : T("(None)"),
				ClickItem = (index) =>
				{
					// Selecting a file can set an error message, which is reported straight away.
					_mediaPlayer.SelectedFileIndex = index;
					if (_mediaPlayer.ErrorMessage != null)
					{
						MessageBox.Error(_mediaPlayer.ErrorMessage);
					}
				},
				LoadItems=Enumerable.Range(-1, _mediaPlayer.Files.Count +1),
				SelectedIndex=_mediaPlayer.SelectedFileIndex + 1
			}.Track(_presetName, Gravity.Right);
		}

		bool OnPresetQuickEntry(string str)
		{
			if (_mediaPlayer == null)
				return false;

			// The typed number is 1-based, so entering 2 selects index 1 and entering 0 gives -1,
			// the same none entry the popup offers.
			int i = IntegerText.Parse(str, 0, _mediaPlayer.Files.Count + 1) - 1;
			_mediaPlayer.SelectedFileIndex = i;
			return true;
		}

		/// <summary>
		/// The active object is always the bound player, and this view does not ask for active
		/// object monitoring.
		/// </summary>
		bool IViewWithActiveObject.MonitorsActiveObject => false;
		object IViewWithActiveObject.ActiveObject => _mediaPlayer;

		void UpdatePositionDisplay()
		{
			if (_mediaPlayer == null || _mediaPlayer.ConnectedFile == null)
			{
				// The cached percent is reset so the next real position always redraws the text.
				_positionIndicator.Text = "-";
				_previousPercent = -1;
				return;
			}

			int percent = 0;
			
			// The fraction is rounded to the nearest percent: 0.374 gives 37.9 and then 37, while
			// 0.375 gives 38.0 and then 38.
			percent = (int)(_mediaPlayer.ConnectedFile.FilePlayer.Transport.PositionFraction * 100.0 + 0.5);


			// Timer ticks are frequent, so the text is only rewritten when the rounded percent
			// changes.
			if (percent == _previousPercent)
				return;

			_previousPercent = percent;
			_positionIndicator.Text = string.Format("{0:N0}%", percent);
		}

		int _previousPercent = -1;

		protected override void OnAnimationTimer()
		{
			UpdatePositionDisplay();
		}

		string IViewWithBindingTarget.GetBindingTargetName()
		{
			// The binding target name comes from the player through its IBindingClass
			// implementation.
			return ((IBindingClass)_mediaPlayer).Name;
		}

		void OnSoloButton()
		{
			// With Control held, only this player's solo flag is toggled; otherwise the owner
			// makes this player's solo exclusive, set to the opposite of its current solo state.
			if (Keyboard.IsKeyPressed(KeyCodes.Control))
			{
				_mediaPlayer.Solo = !_mediaPlayer.Solo;
				return;
			}

			((RoutableObject)_mediaPlayer).Owner.SetSoloExclusive(_mediaPlayer, !_mediaPlayer.Solo);
		}

		void OnRenamePreset()
		{
			// Renaming from the file button opens the edit for the current file through the
			// command dispatcher.
			_commandDispatcher.onEditCurrentFile();
		}
	}

}
