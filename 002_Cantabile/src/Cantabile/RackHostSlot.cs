/*
 * Shows one rack host as a table row and passes the user's actions on that row back to the host.
 * The constructor builds the row's controls and wires their handlers. Init then binds a single
 * RackHost, subscribes UpdateDisplay to the host's UpdateDisplay event and draws once.
 * OnRetireView undoes that binding. UpdateDisplay is the only place that copies host state into
 * the controls, so changes made through the buttons reach the screen when the host raises that
 * event. Commands and context menus go through a RackHostCommandDispatcher, and the static helpers
 * decide whether a modified rack is saved before a song switch.
 */
using System;
using System.Linq;
using System.IO;

using Topten.GuiKit;
using Topten.GuiKit.Controls;


using Cantabile.Core;
using Cantabile.Racks;
using Cantabile.SetLists;

namespace Cantabile
{
    public class RackHostSlot : TableRow, IProvideCommandTarget, IViewWithActiveObject, IViewWithBindingTarget
    {
	    /// <summary>
	    /// Holds the same host reference as _rackHost: Init sets it and OnRetireView clears it, so
	    /// commands always act on the rack currently shown.
	    /// </summary>
	    RackHostCommandDispatcher _commandDispatcher;
        
        ExpandButton _expandButton;
        RunModeButton _runningButton;
        SoloModeButton _soloButton;
        View _icon;
        SlotButton _rackName;
        SlotButton _presetName;

        Slider _gainSlider;
        CustomSymbolButton _custom1;
        CustomSymbolButton _custom2;
        CustomSymbolButton _custom3;
        SlotButton _userNotes;
        /// <summary>
        /// Null before Init and after retirement. Most handlers below use it without a null check,
        /// so they rely on Init having run first.
        /// </summary>
        RackHost _rackHost;

        LevelMeter _levelMeter;
        MidiActivityIndicator _midiInIndicator;
        MidiActivityIndicator _midiOutIndicator;

        public RackHostSlot() : base("TableRow_TopLevelItem")
        {
	        // The lambda is only evaluated when the dispatcher needs the container. At
	        // construction the slot has no superview yet, so the RacksContainer is found later,
	        // once the row has been placed.
	        _commandDispatcher = new RackHostCommandDispatcher(() => SuperviewOfType<RacksContainer>(), null);
            
            InitSubViews = new View[]
            {
                new LinearLayout()
                {
                    Gravity = Gravity.Top | Gravity.Left,
                    InitSubViews = new View[]
                    {
                        new Gripper(),
                        _expandButton = new ExpandButton()
                        {
                        },

                        _icon = new SymbolButton("SlotRackTypeIcon") {
                            Enabled = false
                        },
                        
                        _runningButton = new RunModeButton()
                        {
                            Click = (m) =>
                            {
                                // Toggles between Always and Manual through the dispatcher; see
                                // OnRunningButton.
                                OnRunningButton();
                            },
                            InternalId = 3,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T("Running"), Translation.T("Starts the rack processing audio and MIDI."))
                            {
                            },
                            Tag = new BindingPoints(Binding.ID_RackRunMode),
                            PointerLock = MainWindow.Instance.TryReleasePointerLock,
                        },
                        
                        _soloButton = new SoloModeButton()
                        {
                            Click = OnSoloButton,
							InternalId = 5,
							TooltipInfo = new CantabileTooltipInfo(Translation.T("Solo"), Translation.T("Solo this object")),
							Tag = new BindingPoints(Binding.ID_RackSolo, Binding.ID_RackSoloExclusive),
							MarginLeft = 22,
                            PointerLock = MainWindow.Instance.TryReleasePointerLock,
                        },
                        
                    },
                },

                _rackName = new SlotButton(Translation.T("Rack Name")) {
                    InternalId = 6,
                    ActsLikeMoveHandle = true,
                    ContextMenu = _commandDispatcher.GetContextMenu,
                    KeyClick = () =>
                    {
                        // Focus is taken before the primary action runs. DoubleClick calls this
                        // same KeyClick handler, so keyboard and mouse activation behave the same
                        // way.
                        TakeFocus(true);
                        _commandDispatcher.InvokePrimaryAction();
                    },
                    DoubleClick = () => _rackName.KeyClick(),
                    TooltipInfo = new CantabileTooltipInfo(Translation.T("Rack Name"), Translation.T("The name of this rack.\n\nDouble click to open the rack for editing.")),
                },

                _presetName = new SlotButtonWithRename(Translation.T("None"))
                {
                    ThemeClass = "SlotButton",
                    InternalId = 7,
                    TrackPopup = OnPresetPopup,
                    QuickEntry = OnPresetQuickEntry,
                    TooltipInfo = new CantabileTooltipInfo(Translation.T("Selected State"), Translation.T("The name of this rack's currently selected state.")),
                    Tag = new BindingPoints(Binding.ID_RackStateIndex, Binding.ID_RackStateName, Binding.ID_RackStateProgramNumber, Binding.ID_RackStateProgramChange, Binding.ID_RackStateResetFlag),
                    OnRename = OnRenamePreset,
                    PointerLock = MainWindow.Instance.TryReleasePointerLock,
                },

                new LinearLayout()
                {
                    Gravity = Gravity.Top | Gravity.Left,
                    MarginLeft = 27,
					Spacing = 3,
                    ShouldClip = true,
                    InitSubViews = new View[]
                    {
                        _gainSlider = new Slider()
						{
							Title = Translation.T("Rack Gain"),
							InternalId = 9,
							ValueChanged = () => _rackHost.Gain = (float)_gainSlider.Value,
							TooltipInfo = new CantabileTooltipInfo(Translation.T("Rack Gain"), Translation.T("Adjust the output gain of this rack.\n\n${value}")),
							Tag = new BindingPoints(Binding.ID_RackGain),
                            PointerLock = MainWindow.Instance.TryReleasePointerLock
						},

                        _custom1 = new CustomSymbolButton()
                        {
                            MarginLeft = 2,
                            InternalId = 10,
                            Click = () =>
                            {
                                // The argument is the button's position, 0 to 2, and matches the
                                // index that UpdateCustomButton and CustomButtonTextChanged use
                                // for this button.
                                _rackHost.Rack.FireCustomButton(0);
                            },
                            TitleChanged = () =>
                            {
                                // An edited title is written back to the rack under the same
                                // index, so the next UpdateDisplay shows the stored title.
                                CustomButtonTextChanged(0, _custom1.Text);
                            },
                            Visible = Edition.Has(Feature.Scripting)
                        },
                        _custom2 = new CustomSymbolButton()
                        {
                            InternalId = 11,
                            Click = () =>
                            {
                                _rackHost.Rack.FireCustomButton(1);
                            },
                            TitleChanged = () =>
                            {
                                CustomButtonTextChanged(1, _custom2.Text);
                            },
                            Visible = Edition.Has(Feature.Scripting)
                        },
                        _custom3 = new CustomSymbolButton()
                        {
                            InternalId= 12,
                            Click = () =>
                            {
                                _rackHost.Rack.FireCustomButton(2);
                            },
                            TitleChanged = () =>
                            {
                                CustomButtonTextChanged(2, _custom3.Text);
                            },
                            Visible = Edition.Has(Feature.Scripting)
                        },
                    }
                },

                new LinearLayout()
                {
                    Gravity = Gravity.Top | Gravity.Left,
                    InitSubViews = new View[]
                    {
                        _levelMeter = new LevelMeter()
                        {
                            MarginRight = 2,
                            MarginLeft = 2,
                            Width = 100,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T("Audio Level Meter"), Translation.T("Shows the level of audio signal coming from the rack.")),
                        },
                        _midiInIndicator = new MidiActivityIndicator()
                        {
                            Width = -2,
                            Height = -2,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T("MIDI Input Indicator"), Translation.T("Lights up when MIDI events arrive at the rack.")),
                        },
                        _midiOutIndicator = new MidiActivityIndicator()
                        {
                            Width = -2,
                            Height = -2,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T("MIDI Output Indicator"), Translation.T("Lights up when the rack sends MIDI events.")),
                        },
                    },

                },

                _userNotes = new SlotButton("")
                {
                    InternalId = 13,
                    Click = () =>
                    {
                        // The dialog starts from the current notes. They are replaced only when
                        // DoModal returns true, so cancelling leaves them as they were.
                        var dlg = new Cantabile.Dialogs.UserNotesDialog(_rackHost.UserNotes);
                        if (dlg.DoModal())
                            _rackHost.UserNotes = dlg.UserNotes;
                    },
                    TooltipInfo = new CantabileTooltipInfo(Translation.T("Comments"), Translation.T("Click to enter your own notes and reminders.")),
                    PointerLock = MainWindow.Instance.TryReleasePointerLock,
                },

            };

            // Set after the initializer, once the field has been assigned inside the nested view
            // array.
            _gainSlider.Kind = SliderKind.Bars;
        }

        public override string OnGetClassName()
        {
            return "RackSlot";
        }


        protected override void OnTableHostedChanged()
        {
            // Outside a table, both the expand button and the gripper are hidden. First() needs at
            // least one Gripper among the subviews, and the constructor adds one.
            _expandButton.Gone = !TableHosted;
            AllSubViews(false).OfType<Gripper>().First().Gone = !TableHosted;
            base.OnTableHostedChanged();
        }
        
        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
	        // Every command id resolves to the same dispatcher. It works on whichever host is
	        // bound at the moment.
	        return _commandDispatcher;
        }
        
        void UpdateDisplay()
        {
            // For example, a host named "Piano" with a modified rack gets the caption "Piano •".
            string caption = _rackHost.Name;
            if (_rackHost.IsRackModified)
                caption += " •";

            _icon.StateChecked = _rackHost.IsEmbedded;
            if (_rackHost.IsEmbedded)
            {
                _icon.TooltipInfo = new CantabileTooltipInfo(Translation.T("Embedded Rack"), Translation.T("This is an embedded rack.\n\nEmbedded racks are saved in the parent song file and can't be shared across songs."));
            }
            else
            {
                _icon.TooltipInfo = new CantabileTooltipInfo(Translation.T("Linked Rack"), Translation.T("This is a linked rack.\n\nLinked racks are saved in a separate file and can be shared across multiple songs."));
            }

            _soloButton.SoloState = _rackHost.SoloState;
            // The row is faded unless the rack runs Always and is not muted. For example, RunMode
            // Manual fades the row even when the solo state is not Muted.
            Faded = _rackHost.RunMode != RunMode.Always || _rackHost.SoloState == SoloState.Muted;
            SlotColor = _rackHost.Color;
            _expandButton.StateChecked = _rackHost.DisplayExpanded;
            _rackName.Text = caption;

            // There are three cases. If a rack with a current state is loaded, the text is the
            // formatted program number, a colon and the state name. If no state is loaded but a
            // state name is recorded on the host, the text is "(Missing: name)". Otherwise the
            // text is empty.
            if (_rackHost.Rack != null && _rackHost.Rack.CurrentState != null)
            {
                _presetName.Text = $"{ProgramNumber.Format(_rackHost.Rack.CurrentState.ProgramNumber)}: {_rackHost.Rack.CurrentState.Name}";
            }
            else if (!string.IsNullOrEmpty(_rackHost.RackState))
            {
                _presetName.Text = $"(Missing: {_rackHost.RackState})";
            }
            else
            {
                _presetName.Text = "";
            }

            // The reset icon theme is used only when all three hold: the host asks for a state
            // reset, a rack is loaded and the rack is song controlled.
            if (_rackHost.ResetRackState && _rackHost.Rack != null && _rackHost.Rack.SongControlled)
            {
                _presetName.ThemeClass = "SlotButtonWithResetIcon";
            }
            else
            { 
                _presetName.ThemeClass = "SlotButton";
            }

            // Any run mode other than Always is shown as Manual, so the button has just two visual
            // states.
            _runningButton.RunMode = (_rackHost.RunMode == RunMode.Always) ? RunMode.Always : RunMode.Manual;
            _runningButton.StateDisabled = !_rackHost.IsRackFeatureSupported;
            _runningButton.Failed = _rackHost.IsFailed;
            _levelMeter.Provider = _rackHost.AudioPeaks;
            _gainSlider.Value = _rackHost.Gain;
            // A dash stands in for empty or null notes so the button still shows something to
            // click.
            _userNotes.Text = string.IsNullOrEmpty(_rackHost.UserNotes) ? "-" : _rackHost.UserNotes;

            UpdateCustomButton(_custom1, 0);
            UpdateCustomButton(_custom2, 1);
            UpdateCustomButton(_custom3, 2);
        }

        void UpdateCustomButton(CustomSymbolButton button, int index)
        {
            // Both a missing rack and a missing button info lead to an empty title.
            var info = _rackHost.Rack?.GetCustomButton(index);
            if (info == null)
            {
                button.Text = "";
                return;
            }

            button.Text = info.title;
        }

        void CustomButtonTextChanged(int index, string text)
        {
            // Only the title field is filled. The rest of the info is left at its defaults. This
            // relies on a rack being loaded, because Rack is not checked for null here.
            _rackHost.Rack.SetCustomButton(index, new Rack.CustomButtonInfo()
            {
                title = text
            });
        }



        protected override void OnRetireView()
        {
            // The guard lets retirement run on a slot that was never initialized or was already
            // retired. Unsubscribing stops the host from calling UpdateDisplay on a discarded
            // view, and clearing the providers drops the meters' links to the host.
            if (_rackHost != null)
            {
                _rackHost.UpdateDisplay -= UpdateDisplay;
                // Clearing the reference also allows Init to be called again, since Init throws
                // while a host is bound.
                _rackHost = null;
	            _commandDispatcher.RackHost = null;
                _levelMeter.Provider = null;
                _midiInIndicator.LevelProvider = null;
                _midiOutIndicator.LevelProvider = null;
            }
            base.OnRetireView();
        }

        protected override void OnSuperviewChanged()
        {
            base.OnSuperviewChanged();
        }


        public void Init(RackHost rackHost)
        {
            // One host per binding: a slot must be retired before it can be bound to another host.
            if (_rackHost != null)
            {
                throw new InvalidOperationException("Initializing rack host slot with existing rack reference");
            }

            _rackHost = rackHost;
            _commandDispatcher.RackHost = rackHost;

            DebugName = _rackHost.Name;

            // The indicators are given delegates, so they read activity from the host whenever
            // they query it, not a copied value.
            _midiInIndicator.LevelProvider = _rackHost.ReadMidiInActivity;
            _midiOutIndicator.LevelProvider = _rackHost.ReadMidiOutActivity;

            _rackHost.UpdateDisplay += UpdateDisplay;
            // Draws once now instead of waiting for the host's first event.
            UpdateDisplay();

            if (TableHosted)
            {
                // Expand visibility is decided only here, and only if the slot is table hosted at
                // the time Init runs.
                _expandButton.Visible = _rackHost.CanRouteOut;
            }

            // The gain slider is shown only for a loaded, song-controlled rack. This too is
            // decided only at Init.
            _gainSlider.Visible = _rackHost.Rack != null && _rackHost.Rack.SongControlled;
        }

        public static bool SaveRack(Rack rack)
        {
            try
            {
                // Saves back to the rack's own file name. Any exception is reported to the user
                // and turned into false, so callers only check the result.
                rack.Save(rack.FileName, true);
                return true;
            }
            catch (Exception x)
            {
                MessageBox.Error($"Failed to save rack '{rack.FileName}'\n\n{x.Message}");
                return false;
            }
        }

        public static bool PromptSaveRackChanges(Rack rack, SwitchSongReason reason)
        {
            // A null or unmodified rack needs no saving, so the switch may go ahead. Returning
            // true means continue and false means abort.
            if (rack == null)
                return true;
            if (!rack.Modified)
                return true;
            
            // The general auto-save setting applies by default. It is replaced by the MIDI or
            // set-list setting when the switch came from there. For example, a MidiCommand switch
            // with AutoSaveSongsFromMidi set to false returns true without saving. A null setting
            // means ask the user.
            bool? auto = MainWindow.Instance.AutoSaveSongs;
            switch(reason)
            {
                case SwitchSongReason.MidiCommand:
                    auto = MainWindow.Instance.AutoSaveSongsFromMidi;
                    break;

                case SwitchSongReason.SetListUI:
                    auto = MainWindow.Instance.AutoSaveSongsFromSetList;
                    break;
            }

            if (auto != null)
            {
                if (auto.Value)
                {
                    return SaveRack(rack);
                }
                else
                {
                    return true;
                }
            }

            // Yes saves and returns the save result. No discards the changes and continues.
            // Cancel, or any other result, returns false so the caller stops the switch.
            switch (MessageBox.PromptYesNoCancel(string.Format(Translation.T("Do you want to save changes to '{0}'?"), Path.GetFileNameWithoutExtension(rack.FileName))))
            {
                case MessageBox.Result.Yes:
                    return SaveRack(rack);

                case MessageBox.Result.No:
                    return true;

                default:
                    return false;
            }
        }

        void OnRunningButton()
        {
	        // The new run mode is set through the dispatcher, not directly on the host.
	        _commandDispatcher.SetRunMode(_rackHost.RunMode == RunMode.Always ? RunMode.Manual : RunMode.Always);
        }

        void OnPresetPopup()
        {
            // Without a loaded rack there are no states to list, so no popup opens.
            if (_rackHost.Rack == null)
                return;

            // The popup items are indexes into Rack.States. Formatting, clicking and the initial
            // selection all look the state up by that index, so the list must not change while the
            // popup is open.
            var popup = new PopupMenu<int>(Translation.T("Choose State"))
            {
                FormatItem = (index) => $"{ProgramNumber.Format(_rackHost.Rack.States[index].ProgramNumber)}: {_rackHost.Rack.States[index].Name}",
                ClickItem = (index) =>
				{
					// Picking an item loads that state with all load flags.
					_rackHost.Rack.LoadStateDirect(_rackHost.Rack.States[index], LoadStateFlags.All);
				},
				LoadItems = Enumerable.Range(0, _rackHost.Rack.States.Count),
                SelectedIndex = _rackHost.Rack.States.IndexOf(_rackHost.Rack.CurrentState)
            };

            // The reset checkbox is added only when the edition has the rack-state-reset feature
            // and the rack is song controlled, the same condition UpdateDisplay uses for the reset
            // icon.
            if (Edition.Has(Feature.RackStateReset) && _rackHost.Rack.SongControlled)
            {
                // Declared before the initializer so the Click lambda can read the checkbox that
                // is created in that same initializer.
                CheckBox resetCheckButton = null;
                popup.AccessoryView = new LinearLayout()
                {
                    Width = -1,
                    Height = -2,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        resetCheckButton = new CheckBox(Translation.T("Also Reset the Rack"))
						{
							Width = -1,
							StateChecked = _rackHost.ResetRackState,
							Click = () =>
							{
								_rackHost.ResetRackState = resetCheckButton.Checked;
							},
						}
                    }
                };

            }

            // The popup is anchored below the preset button.
            popup.Track(_presetName, Gravity.Bottom);
        }

        bool OnPresetQuickEntry(string str)
        {
            // Returns false if the text does not parse as a program number, if no rack is loaded,
            // or if no state has that number. Returns true only after a state has been loaded.
            int programNumber=0;
            if (!ProgramNumber.TryParse(str, out programNumber))
                return false;

            if (_rackHost.Rack == null)
                return false;

            var state = _rackHost.Rack.FindStateByProgramNumber(programNumber);
            if (state == null)
                return false;

			_rackHost.Rack.LoadStateDirect(state, LoadStateFlags.All);

            return true;
        }

        public string GetBindingTargetName()
        {
            // Reads the name through the IBindingClass interface, not through the host's own Name
            // property.
            return ((IBindingClass)_rackHost).Name;
        }

        /// <summary>
        /// Reports a fixed active object, the bound host, instead of watching for changes.
        /// </summary>
        bool IViewWithActiveObject.MonitorsActiveObject => false;

        object IViewWithActiveObject.ActiveObject => _rackHost;

        void OnSoloButton()
        {
            // Ctrl-click toggles solo for this rack only. A plain click asks the owner for an
            // exclusive solo with the inverted value.
            if (Keyboard.IsKeyPressed(Key.Control))
            {
                _rackHost.Solo = !_rackHost.Solo;
            }
            else
            {
	            _rackHost.Owner.SetSoloExclusive(_rackHost, !_rackHost.Solo);
            }
        }

	    void OnRenamePreset()
        {
            // The null-conditional chain ends the method quietly when there is no host, no rack or
            // no current state to edit.
            var state = _rackHost?.Rack?.CurrentState;
            if(state==null)
                return;

            StatesPanel.EditState(_rackHost.Rack, state);
        }
    }
}
