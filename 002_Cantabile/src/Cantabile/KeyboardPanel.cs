/*
 * Hosts an on-screen keyboard that turns key, aftertouch and sustain gestures into MIDI events
 * injected through the environment's on-screen keyboard device, on the quick controller's channel,
 * while events arriving from that device update the keys drawn as held. MIDI routes appear as key
 * ranges over the keyboard; dragging, transposing or double-clicking a range writes straight back
 * to its route, and ending a drag raises the app-wide key-ranges notification. The current song
 * stores the active octaves in both directions. Compact mode swaps between two remembered panel
 * heights. Commands reach this panel through a dispatcher and toggle visibility, compact mode,
 * note numbers and range editing.
 */
using System;
using Topten.GuiKit;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Racks;
using Cantabile.Dialogs;
using static Cantabile.Translation;

namespace Cantabile
{
	public class KeyboardPanel : LinearLayout, IViewWithActiveObject
	{
		public KeyboardPanel()
			: base(Orientation.Vertical)
		{
			Id = "KeyboardPanel";
			ThemeClass = "KeyboardPanel";
			Width = -1;
			Height = 70;
			MinHeight = 60;
			MaxHeight = 350;
			Padding = new EdgeInsets(0);

			// Add keyboard
			_keyboardWrapper = new KeyboardWrapper();
			// The panel keeps its own reference to the wrapper's keyboard, so the gesture hooks
			// below and every later method use it directly.
			_keyboard = _keyboardWrapper.Keyboard;
			SubViews.Add(_keyboardWrapper);

			// Track app events
			CantabileApp.Instance.Environment.DidStop += () =>
			{
				// Releases every note drawn as held whenever the environment stops.
				_keyboard.ReleaseAllNotes(false);
			};

			// Track key presses
			CantabileApp.Instance.Environment.OnscreenKeyboardDevice.MidiEventReceived += OnMidiEvent;

			// Handle all sounds off
			CantabileApp.Instance.AllSoundsOff += OnAllSoundsOff;

			// Hook up the keyboard parts
			_keyboard.KeyPressed = (key, vel) =>
			{
				// SelectedChannel is read on every gesture, not cached. If the channel is changed
				// between a press and its release, the note-off goes out on the new channel.
				SendMidi(Core.MidiEvent.MakeNoteOn(SelectedChannel, key, vel, 0));
			};

			_keyboard.KeyAfterTouch = (key, vel) =>
			{
				SendMidi(Core.MidiEvent.MakeAfterTouch(SelectedChannel, key, vel, 0));
			};

			_keyboard.KeyReleased = (key) =>
			{
				SendMidi(Core.MidiEvent.MakeNoteOff(SelectedChannel, key, 0));
			};

			_keyboard.SustainPressed = () =>
			{
				// Controller 64 is the MIDI sustain pedal: 127 sends pedal down and 0 sends pedal
				// up.
				SendMidi(Core.MidiEvent.MakeController(SelectedChannel, 64, 127, 0));
			};

			_keyboard.SustainReleased = () =>
			{
				SendMidi(Core.MidiEvent.MakeController(SelectedChannel, 64, 0, 0));
			};

			// Copies the octaves into the song's keyboard state so they are kept with the song.
			// Nothing is stored while no song is set.
			_keyboard.ActiveOctavesChanged += () =>
			{
				if (_song != null)
				{
					_song.OnscreenKeyboardState.ActiveOctaveA = _keyboard.ActiveOctaveLower;
					_song.OnscreenKeyboardState.ActiveOctaveB = _keyboard.ActiveOctaveUpper;
				}
			};

			// Range edit
			_keyboard.StartRangeDrag = (t) =>
			{
			};

			// Only the end of a drag notifies the app. RangeDragged below changes the route on
			// every move without any notification.
			_keyboard.EndRangeDrag = (t) =>
			{
				CantabileApp.Instance.FireKeyRangesChanged();
			};

			// Each range's Target is the MidiRoute that OnKeyRangesChanged put there, which is why
			// these casts hold.
			_keyboard.RangeDragged = (t, min, max) =>
			{
				((MidiRoute)t).KeyRangeMin = min;
				((MidiRoute)t).KeyRangeMax = max;
			};
			_keyboard.RangeTransposed = (t, transpose) =>
			{
				((MidiRoute)t).Transpose = transpose;
			};
			_keyboard.RangeDoubleClicked = (t) =>
			{
				MidiRouteSettingsDialog.Show((MidiRoute)t);
			};

			// Listen for key ranges changed
			CantabileApp.Instance.KeyRangesChanged += OnKeyRangesChanged;

			// Create the command dispatcher
			_commandDispatcher = new CommandDispatcher(this);
		}

		public ICommandTarget GetCommandTarget(string id)
		{
			return _commandDispatcher;
		}

		void OnKeyRangesChanged(List<Racks.MidiRoute> routes)
		{
			// Rebuilds the whole range list from the routes on every call. Each route's target is
			// looked up by kind and name through its owner chain. With UseTargetColor and no
			// target found, the range gets BasicColor.None and a null title; otherwise it uses the
			// target's colour and the formatted target name.
			_keyboard.KeyRanges = routes.Select(x =>
			{
				// Find the target...
				var target = x.Owner.Owner.FindObject(x.TargetKind, x.TargetName);

				return new OnscreenKeyboard.KeyRange()
				{
					Min = x.KeyRangeMin,
					Max = x.KeyRangeMax,
					Transpose = x.Transpose,
					Color = x.KeyRangeColor == RouteColor.UseTargetColor ? (target == null ? BasicColor.None : target.Color) : x.KeyRangeColor,
					Title = target == null ? null : x.FormatTarget(),
					Target = x,
				};
			}).ToList();

			// With no ranges left, edit mode is switched off. This matches the edit.KeyRanges
			// command, which is disabled in that case.
			if (_keyboard.KeyRanges.Count==0)
				RangeEditMode = false;
		}

		/// <summary>
		/// Shows the panel, enters range edit mode and takes focus. SelectedRange becomes null if
		/// the route has no visible range; CanEditKeyRange checks for that case first.
		/// </summary>
		public void EditKeyRange(MidiRoute mr)
		{
			Gone = false;
			RangeEditMode = true;
			TakeFocus(false);
			_keyboard.SelectedRange = _keyboard.GetKeyRangeForTargetObject(mr);
		}

		public bool CanEditKeyRange(MidiRoute mr)
		{
			return _keyboard.GetKeyRangeForTargetObject(mr) != null;
		}

		public Song Song
		{
			get { return _song; }
			set
			{
				// Unhooks the old song before switching, so its state changes no longer move this
				// keyboard. A newly set song's octaves are applied at once.
				if (_song!=null)
				{
					_song.OnscreenKeyboardState.Changed -= OnSongStateChanged;
				}

				_song = value;

				if (_song != null)
				{
					_song.OnscreenKeyboardState.Changed += OnSongStateChanged;
					OnSongStateChanged();
				}
			}
		}
		void OnSongStateChanged()
		{
			_keyboard.SetActiveOctaves(_song.OnscreenKeyboardState.ActiveOctaveA, _song.OnscreenKeyboardState.ActiveOctaveB);
		}

		public OnscreenKeyboard Keyboard
		{
			get { return _keyboard;  }
		}

		int SelectedChannel
		{
			get
			{
				// Zero-based channel, 0 to 15; the channel button shows it plus one.
				return MainWindow.Instance.QuickController.MidiChannel;
			}
		}

		void SendMidi(Core.MidiEvent e)
		{
			// When the device has no injector, the event is dropped.
			CantabileApp.Instance.Environment.OnscreenKeyboardDevice.Injector?.Inject(e);
		}

		void OnMidiEvent(Core.MidiEvent e)
		{
			if (e.IsNoteOn)
			{
				_keyboard.TrackNote(e.NoteNumber, e.Channel, true);
			}
			if (e.IsNoteOff)
			{
				_keyboard.TrackNote(e.NoteNumber, e.Channel, false);
			}

			// MIDI controllers 123 (all notes off) and 120 (all sound off) clear every key drawn
			// as held.
			if (e.IsController && (e.Controller == 123 || e.Controller == 120))
			{
				_keyboard.ReleaseAllNotes(false);
			}
		}

		void OnAllSoundsOff()
		{
			_keyboard.ReleaseAllNotes(false);
		}

		protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
		{
			// Click must be in the keyboard area or compact mode
			if (pt != null && !CompactMode)
			{
				// In normal mode, a pointer click counts only in the area below the keys. A menu
				// opened without a point, or any click in compact mode, always goes ahead.
				if (!_keyboard.IsPointBelowKeys(pt.Value))
					return;
			}

			TakeFocus(true);

			var m = new Menu()
			{
				InitItems = new MenuBase[]
				{
					new MenuItem(T("&Edit Key Ranges"), "edit.KeyRanges") { Hidden=!Edition.Has(Edition.EditKeyboardRanges) },
					new MenuSeparator() { Hidden=!Edition.Has(Edition.EditKeyboardRanges) },
					new MenuItem(T("C&ompact Mode"), "view.compactOnscreenKeyboard") { Hidden=!Edition.Has(Edition.CompactOnscreenKeyboardMode) },
					new MenuItem(T("Show MIDI Note Numbers"), "view.onscreenKeyboardShowMidiNoteNumber"),
					new MenuSeparator() { Hidden=!Edition.Has(Edition.EditKeyboardRanges) },
					new MenuItem(T("&Capture Keyboard"), "tools.keyboardCapture"),
				}
			};


			// Add context menu options for the target item?
			if (_keyboard.SelectedRange != null)
			{
				var range = _keyboard.SelectedRange;

				// Choose a good point to show the pop up
				if (pt == null)
				{
					var rect = _keyboard.GetKeyRangeRect(_keyboard.SelectedRange);
					pt = rect.Center;
				}

				// Index 2 places the route's items right after Edit Key Ranges and its separator.
				m.Items.InsertRange(2, new MenuBase[]
				{
					new MenuItem(string.Format(T("Edit {0}"), ((MidiRoute)range.Target).Description))
					{
						Clicked = (mi) =>
						{
							MidiRouteSettingsDialog.Show((MidiRoute)range.Target);
						}
					},
					new MenuItem(T("Clear Key Range")) 
					{ 
						Clicked = (mi) => 
						{
							((MidiRoute)range.Target).KeyRangeMin = 0;
							((MidiRoute)range.Target).KeyRangeMax = 127;
						}
					},
					new MenuItem(T("Hide Key Range")) 
					{
						Clicked = (mi) =>
						{
							((MidiRoute)range.Target).ShowKeyRange = false;
						}
					},
					new ColorMenu((MidiRoute)range.Target, null, true, T("(Target Color)")),
					new MenuSeparator(),
				});
			}

			// With no pointer position and no selected range to centre on, the menu opens at (5,
			// 5).
			TrackPopupMenu(m, pt ?? new Vector(5, 5), pointerKind);
		}

		bool IViewWithActiveObject.MonitorsActiveObject => false;

		object IViewWithActiveObject.ActiveObject
		{
			get
			{
				// The song's keyboard state serves as the active object, or null while no song is
				// set.
				return _song == null ? null : _song.OnscreenKeyboardState;
			}
		}


		public bool CompactMode
		{
			get
			{
				return _keyboard.CompactMode;
			}
			set
			{
				// This early return keeps the size swap below from running twice. For example,
				// setting true again while compact at height 30 would otherwise store 30 as the
				// normal size.
				if (_keyboard.CompactMode == value)
					return;

				_keyboard.CompactMode = value;
				_keyboardWrapper.SetCompactMode(value);

				if (_keyboard.CompactMode)
				{
					_normalSize = Height;
					Height = _compactSize;
					MinHeight = MinCompactSize;
					// In compact mode the keyboard is scaled against the remembered normal height,
					// not the current small one.
					_keyboard.CompactScaleHeight = _normalSize;
					_keyboard.Playable = false;
				}
				else
				{
					// The current height is saved as the compact size before the normal height is
					// restored, so each mode keeps the last size the user gave it.
					_compactSize = Height;
					Height = _normalSize;
					MinHeight = MinNormalSize;
					_keyboard.Playable = true;
				}
			}
		}

		public bool RangeEditMode
		{
			get
			{
				return _keyboard.RangeEditMode;
			}
			set
			{
				_keyboard.RangeEditMode = value;
			}
		}

		public double NormalSize
		{
			get
			{
				// The live Height belongs to whichever mode is active; the other mode's size is
				// only the stored field.
				return CompactMode ? _normalSize : Height;
			}
			set
			{
				// The scale height is updated whichever mode is active.
				_keyboard.CompactScaleHeight = value;
				if (CompactMode)
					_normalSize = value;
				else
					Height = value;
			}
		}

		public double CompactSize
		{
			get
			{
				return CompactMode ? Height : _compactSize;
			}
			set
			{
				if (CompactMode)
					Height = value;
				else
					_compactSize = value;
			}
		}

		public float MinNormalSize
		{
			// Matches the MinHeight set in the constructor.
			get { return 60; }
		}

		public float MinCompactSize
		{
			get { return 20; }
		}

		class KeyboardWrapper : View
		{
			public KeyboardWrapper()
			{
				Width = -1;
				Height = -1;
				_keyboard = new OnscreenKeyboard();
				SubViews.Add(_keyboard);
				_panel = new LinearLayout(Orientation.Horizontal)
				{
					RenderMode = RenderMode.Cached,
					ThemeClass = ".Controls",
					Padding = new EdgeInsets(5, 0, 0, 0),
					InitSubViews = new View[]
					{
						_channelButton = new Button("")
						{
							ThemeClass = ".ChannelButton",
							Width = -2,
							Height = -1,
							MeasurementText="Ch: 16",
							Padding = new EdgeInsets(5, 1, 5, 0),
							TrackPopup = OnChooseChannel,
							TakesFocus = false,

						},
						_captureButton = new Button("")
						{
							ThemeClass = ".CaptureButton",
							Width = 20,
							Height = -1,
							Click = () =>
							{
								MainWindow.Instance.KeyboardCaptured = !MainWindow.Instance.KeyboardCaptured;
							},
							TooltipInfo = new CantabileTooltipInfo(T("Capture PC Keyboard"), T("When captured your PC keyboard will play the on-screen keyboard even when it's not the active window.")),
						}
					}
				};
				SubViews.Add(_panel);

				UpdateChannelDisplay();
				MainWindow.Instance.QuickController.MidiChannelChanged += UpdateChannelDisplay;
				MainWindow.Instance.KeyboardCapturedChanged += UpdateCaptureDisplay;
			}

			public OnscreenKeyboard Keyboard
			{
				get { return _keyboard; }
			}

			public void SetCompactMode(bool value)
			{
				_panel.Gone = value;
			}

			protected override void OnGeometryChanged(GeometryFlag flags)
			{
				base.OnGeometryChanged(flags);

				// Any geometry change lays out the subviews again, so the controls stay pinned to
				// the corner.
				InvalidateLayout();
			}

			protected override void OnLayoutSubviews()
			{
				// The keyboard fills the visible bounds, and the control strip is drawn over it.
				// The strip is measured without limits and placed flush with the bottom-right
				// corner; for example, bounds of 800×70 and a strip of 60×20 give a rectangle at
				// (740, 50).
				_keyboard.FramePixels = VisibleBoundsPixels;

				var s = _panel.Measure(DpiContent, MeasureKind.Available, int.MaxValue, int.MaxValue);
				_panel.Layout(new RectangleI(VisibleBoundsPixels.Width - s.Width, VisibleBoundsPixels.Height - s.Height, s.Width, s.Height), Gravity.BottomRight);

				base.OnLayoutSubviews();
			}

			void OnChooseChannel()
			{
				new PopupMenu<int>(T("Choose MIDI Channel"))
				{
					// Items are channels 0 to 15, shown as 1 to 16, and SelectedIndex works
					// because index equals channel.
					FormatItem = (ch) => string.Format(T("Channel {0}"), ch + 1),
					ClickItem = (ch) => MainWindow.Instance.QuickController.MidiChannel = ch,
					LoadItems = Enumerable.Range(0, 16),
					SelectedIndex = MainWindow.Instance.QuickController.MidiChannel,
				}.Track(_channelButton, Gravity.CenterRight);
			}

			void UpdateChannelDisplay()
			{
				_channelButton.Text = string.Format(T("Ch: {0}"), MainWindow.Instance.QuickController.MidiChannel + 1);
			}

			void UpdateCaptureDisplay()
			{
				_captureButton.StateChecked = MainWindow.Instance.KeyboardCaptured;
			}

			OnscreenKeyboard _keyboard;
			LinearLayout _panel;
			Button _channelButton;
			Button _captureButton;
		}


		[Command("view.onscreenKeyboard")]
		void onShowOnscreenKeyboard()
		{
			Gone = false;
			TakeFocus(false);
		}

		[Command("view.hideOnscreenKeyboard")]
		void onHideOnscreenKeyboard()
		{
			Gone = true;
			MainWindow.Instance.CancelPanelFocus();
		}

		[Command("view.toggleOnscreenKeyboard")]
		void onToggleOnscreenKeyboard()
		{
			// Shows the panel if it is gone and hides it otherwise.
			if (Gone)
				onShowOnscreenKeyboard();
			else
				onHideOnscreenKeyboard();
		}

		[Command("view.compactOnscreenKeyboard")]
		void onCompactOnscreenKeyboard()
		{
			CompactMode = !CompactMode;
		}

		[CommandState("view.compactOnscreenKeyboard")]
		CommandState onCompactOnscreenKeyboardState()
		{
			return CompactMode ? CommandState.Checked : CommandState.Enabled;
		}

		[Command("view.onscreenKeyboardShowMidiNoteNumber")]
		void onShowMidiNoteNumbers()
		{
			Keyboard.ShowMidiNoteNumbers = !Keyboard.ShowMidiNoteNumbers;
		}

		[CommandState("view.onscreenKeyboardShowMidiNoteNumber")]
		CommandState onShowMidiNoteNumbersState()
		{
			return Keyboard.ShowMidiNoteNumbers ? CommandState.Checked : CommandState.Enabled;
		}

		[Command("edit.KeyRanges")]
		void onToggleRangeEditMode()
		{
			RangeEditMode = !RangeEditMode;
		}

		[CommandState("edit.KeyRanges")]
		CommandState onEditKeyRangesState()
		{
			// Range editing is unavailable while there are no ranges to edit.
			if (_keyboard.KeyRanges.Count == 0)
				return CommandState.Disabled;
			return RangeEditMode ? CommandState.Checked : CommandState.Enabled;
		}

		Song _song;				// The currently selected song - used to save the on-screen keyboard state
		KeyboardWrapper _keyboardWrapper;
		OnscreenKeyboard _keyboard;
		/// <summary>
		/// Starts equal to the constructor's Height of 70, so the first switch to compact has a
		/// normal size to return to.
		/// </summary>
		double _normalSize = 70;
		double _compactSize = 30;
		CommandDispatcher _commandDispatcher;
	}
}
