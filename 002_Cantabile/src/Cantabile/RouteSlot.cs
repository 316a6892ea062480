/*
 * A table row that shows one route of a rack and lets the user edit it: its enable state, source
 * port, target, gain or MIDI settings, activity meters and user notes. The constructor builds
 * every control once. Init binds the row to a route, hooks the route's change events and chooses
 * which controls apply to an audio or a MIDI route. UpdateDisplay and UpdateControls then copy the
 * route's values into the controls each time those events fire, and OnRetireView unhooks the
 * events and drops the route. Most members read _route without a null check, so they are only
 * valid between Init and OnRetireView; the route command dispatcher is shared by the context menu,
 * the settings button and the command target lookup.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Topten.GuiKit;

namespace Cantabile
{
    /// <summary>
    /// Represents a single route in an MidiRouter or AudioRouter.
    /// </summary>
    public class RouteSlot : TableRow, IViewWithActiveObject, IProvideCommandTarget, IViewWithBindingTarget
    {
        // The route
        Racks.Route _route;

        // The Gui controls
        SlotButton _source;
        SlotButton _target;
        SymbolButton _enabledButton;
        SymbolButton _midiFilterButton;
        Slider _gainSlider;
        SlotButton _midiSettingsButton;
        LevelMeter _levelMeter;
        KeyRangeIndicator _keyRangeIndicator;
        MidiActivityIndicator _midiInIndicator;
        MidiActivityIndicator _midiOutIndicator;
        SlotButton _userNotes;

        // Constructor
        public RouteSlot() : base("TableRow_ChildItem")
        {
            // The dispatcher must exist before InitSubViews runs, because the source button's
            // ContextMenu and the settings button's Click are bound to its members there. The main
            // window is looked up each time the lambda is called, not at construction, when the
            // row is not yet inside a window.
            _commandDispatcher = new RouteCommandDispatcher(() => SuperviewOfType<MainWindowView>(), null);
            InitSubViews = new View[]
            {
                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.TopLeft,
                    Spacing = 2,
                    InitSubViews = new View[]
                    {
                        new Gripper(),
                        _enabledButton = new SymbolButton("SlotEnableButton")
                        {
                            InternalId = (int)SlotInternalIds.EnableButton,
                            Click = () =>
                            {
                                // Only the route is changed here. The button's checked state is
                                // refreshed by UpdateDisplay, through the route events that Init
                                // hooks.
                                _route.Enabled = !_route.Enabled;
                            },
                            TooltipInfo = new CantabileTooltipInfo(Translation.T( "Enabled"), Translation.T(@"Enables or disables this route.")),
                            Tag = new BindingPoints(BindingPoints.Enabled),
                            MarginLeft = 86,
							PointerLock=MainWindow.Instance.TryReleasePointerLock,
                        },
                    }
                },
                _source = new SlotButton(Translation.T("Source"))
                {
                    ActsLikeMoveHandle = true,
                    PopupAction = OnSourcePopup,
                    InternalId = (int)SlotInternalIds.Source,
                    ContextMenu = _commandDispatcher.GetContextMenu,
                    TooltipInfo = new CantabileTooltipInfo(Translation.T( "Source Port"), Translation.T(@"The port that this route connects from.")),
					PointerLock=MainWindow.Instance.TryReleasePointerLock,
                },
                _target = new SlotButton(Translation.T("Destination"))
                {
                    InternalId = (int)SlotInternalIds.Target,
                    TrackPopup = OnTargetPopup,
                    TooltipInfo = new CantabileTooltipInfo(Translation.T( "Target Object/Port"), Translation.T(@"The object and port that this route connects to.")),
					PointerLock=MainWindow.Instance.TryReleasePointerLock,
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.TopLeft,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        _midiFilterButton = new SymbolButton("SlotMidiFiltersButton")
                        {
                           	InternalId = (int)SlotInternalIds.MidiFilters,
                            Click = ()=> MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("edit.midiFilters", null),
                            TakesFocus = true,
                            TakesFocusOnClick = true,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T( "MIDI Filters"), Translation.T(@"Manipulate MIDI events passing through this route.")),
                            Visible = Edition.Has(Feature.MidiFilters),
							PointerLock=MainWindow.Instance.TryReleasePointerLock,
                        },
                        _gainSlider = new Slider()
                        {
							Title=Translation.T("Route Gain"),
                            InternalId = (int)SlotInternalIds.GainSlider,
                            ValueChanged = () =>
                            {
                                // The slider is hidden for MIDI routes, but the as-cast still
                                // stops a write when _route is a MIDI route or null after
                                // retirement. The slider's double value is narrowed to the route's
                                // float gain.
                                var ar = _route as Racks.AudioRoute;
                                if (ar != null)
                                    ar.GainLevel = (float)_gainSlider.Value;
                            },
                            Gone = true,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T( "Gain"), Translation.T("Adjusts the gain of this audio route.\n\n${value}")),
                            Tag = new BindingPoints(BindingPoints.GainLevel),
							PointerLock=MainWindow.Instance.TryReleasePointerLock,
                        },
                        _midiSettingsButton = new SlotButton(Translation.T("Settings"))
                        {
                            InternalId = (int)SlotInternalIds.MidiSettingsButton,
                            Width = -1,        // expand
                            Click= _commandDispatcher.OnMidiSettings,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T( "MIDI Route Settings"), Translation.T(@"Adjusts this MIDI settings for this route.")),
							PointerLock=MainWindow.Instance.TryReleasePointerLock,
                        },
                    }
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.TopLeft,
                    InitSubViews = new View[]
                    {
                        _levelMeter = new LevelMeter()
                        {
                            MarginLeft = 2,
                            MarginRight = 2,
                            Width = 100,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T( "Audio Level Meter"), Translation.T(@"Shows the level of audio signals passing through this route.")),
                        },
                        _keyRangeIndicator = new KeyRangeIndicator()
                        {
                            MarginLeft=2,
                            MarginRight=2,
                            Width = 100,
                            Visible = false,
                            TooltipInfo = new CantabileTooltipInfo(Translation.T( "Key Range Indicator"), Translation.T(@"Shows the range of keys that this route responds to.")),
                        },
                        _midiInIndicator = new MidiActivityIndicator()
                        {
                            Width = -2,     // expand to fill
                            Height = -2,    // expand to fill
                            TooltipInfo = new CantabileTooltipInfo(Translation.T( "MIDI Input Indicator"), Translation.T(@"Lights up when MIDI events arrive at the route.")),
                        },
                        _midiOutIndicator = new MidiActivityIndicator()
                        {
                            Width = -2,     // expand to fill
                            Height = -2,    // expand to fill
                            TooltipInfo = new CantabileTooltipInfo(Translation.T( "MIDI Output Indicator"), Translation.T(@"Lights up when the route sends MIDI events.")),
                        },
                    }
                },
                _userNotes = new SlotButton("")
                {
                    InternalId = (int)SlotInternalIds.UserNotes,
                    Click = () =>
                    {
                        // The dialog is seeded with the current notes. They are written back only
                        // when DoModal reports that the dialog was accepted, so a cancel leaves
                        // the route unchanged.
                        var dlg = new Cantabile.Dialogs.UserNotesDialog(_route.UserNotes);
                        if (dlg.DoModal())
                            _route.UserNotes = dlg.UserNotes;
                    },
                    TooltipInfo = new CantabileTooltipInfo(Translation.T( "Comments"), Translation.T(@"Click to enter your own notes and reminders.")),
					PointerLock=MainWindow.Instance.TryReleasePointerLock,
                },
            };

            // These two settings are applied after the initializer has assigned the fields, so the
            // named controls already exist.
            _source.SetPopupButtonEnabled(true);
            _gainSlider.Kind = SliderKind.LevelOrGain;
        }

        protected override void OnTableHostedChanged()
        {
            // The constructor always adds exactly one Gripper, so First() finds it. The gripper is
            // shown only while the row is hosted in a table.
            AllSubViews(false).OfType<Gripper>().First().Gone = !TableHosted;
            // The margin follows the gripper: 86 when it is shown and 68 when it is gone.
            _enabledButton.MarginLeft = TableHosted ?  86 : 68;

            base.OnTableHostedChanged();
        }

        // ClassName
        public override string OnGetClassName()
        {
            return "RouteSlot";
        }

        // Release from a view
        protected override void OnRetireView()
        {
            // These remove the same handlers that Init added. They must run before _route is
            // cleared, or the route would keep calling into a retired view.
            if (_route != null)
            {
                _route.Changed -= UpdateDisplay;
                _route.StateChanged -= UpdateDisplay;
            }

            // If _route is already null, the as-cast also gives null, so this block is skipped.
            var r = _route as Racks.MidiRoute;
            if (r != null)
            {
                r.ControlsChanged -= UpdateControls;
                r.MidiFilter.IsActiveChanged -= UpdateDisplay;
            }

            // Clearing the providers stops the meters from polling a route that no longer belongs
            // to this row.
            _midiInIndicator.LevelProvider = null;
            _midiOutIndicator.LevelProvider = null;
            _levelMeter.Provider = null;

            _route = null;
            _commandDispatcher.Route = null;

            base.OnRetireView();
        }


        // Init the view with a route
        public void Init(Racks.Route route)
        {
            // Each Init adds handlers, so a reused slot needs OnRetireView between bindings or its
            // handlers would run twice per event. The route must not be null, because its events
            // are hooked right away.
            _route = route;
            _commandDispatcher.Route = route;

            // Hook change notifcations on the route
            _route.Changed += UpdateDisplay;
            _route.StateChanged += UpdateDisplay;

            var r = _route as Racks.AudioRoute;
            // The gain slider and the level meter only make sense for audio routes, so they are
            // marked Gone for any other route.
            _gainSlider.Gone = r == null;
            _levelMeter.Gone = r == null;

            var mr = _route as  Racks.MidiRoute;
            _midiInIndicator.Visible = mr != null;
            _midiOutIndicator.Visible = mr != null;
            _midiSettingsButton.Gone = mr == null;
            // When the edition lacks the key range feature, the indicator is always hidden.
            // Otherwise it is Gone for non-MIDI routes, and for MIDI routes UpdateControls sets
            // its visibility from the route's enabled state.
            if (!Edition.Has(Feature.KeyRangeFilter))
                _keyRangeIndicator.Visible = false;
            else 
                _keyRangeIndicator.Gone = mr == null;
            _midiFilterButton.Visible = mr != null && Edition.Has(Feature.MidiFilters);
            
            if (mr != null)
            {
                // The indicators are given the route's read methods as delegates and pull activity
                // from them.
                _midiInIndicator.LevelProvider = mr.ReadInputActivity;
                _midiOutIndicator.LevelProvider = mr.ReadOutputActivity;
                mr.ControlsChanged += UpdateControls;
                mr.MidiFilter.IsActiveChanged += UpdateDisplay;
                // This call happens before UpdateDisplay, which calls UpdateControls again, so for
                // a MIDI route the controls are refreshed twice during Init.
                UpdateControls();
            }

            UpdateDisplay();
        }

        // Update content
        public void UpdateDisplay()
        {
            // Route source & target
            string strSource;
            
            // The source text is the optional route name joined to the port. For example, name
            // "Keys" and port "Main" give "Keys: Main", and with the MissingSource flag set this
            // becomes "Keys: Main (missing)".
            if (string.IsNullOrEmpty(_route.Name))
                strSource = _route.SourcePort;
            else
                strSource = _route.Name + ": " + _route.SourcePort;

            // No "(missing)" suffix is added when the source port is empty, even if the flag is
            // set.
            if (_route.Flags.HasFlag(Racks.RouteFlags.MissingSource) && !string.IsNullOrEmpty(_route.SourcePort))
                strSource += " (missing)";

            // Formatting with "{0}" turns a null source port into an empty string.
            _source.Text = String.Format("{0}", strSource);

            String strTarget = _route.FormatTarget();
            
            // Either missing-target flag is enough, but the suffix is added only when both the
            // target name and the target port are non-empty.
            if ((_route.Flags & (Racks.RouteFlags.MissingTargetObject | Racks.RouteFlags.MissingTargetPort)) != 0)
            {
                if (!string.IsNullOrEmpty(_route.TargetName) && !string.IsNullOrEmpty(_route.TargetPort))
            		strTarget += " (missing)";
            }
            if (_route.Flags.HasFlag(Racks.RouteFlags.CircularA))
                strTarget += " (circular)";

            _target.Text = strTarget;

            // Enabled
            _enabledButton.StateChecked = _route.Enabled;
            // Only the OK state shows the row at full strength. Error also marks the enable button
            // with an error state, and a state not listed here leaves both settings as they were.
            switch (_route.State)
            {
                case Racks.RouteState.Disabled:
                    Faded = true;
                    _enabledButton.StateError = false;
                    break;

                case Racks.RouteState.Error:
                    Faded = true;
                    _enabledButton.StateError = true;
                    break;

                case Racks.RouteState.OK:
                    Faded = false;
                    _enabledButton.StateError = false;
                    break;

                case Racks.RouteState.NotRequired:
                    Faded = true;
                    _enabledButton.StateError = false;
                    break;
            }

            // For audio routes, the gain and the meter source are copied on every update. For any
            // other route the meter provider is cleared.
            var ar = _route as Racks.AudioRoute;
            if (ar != null)
            {
                _gainSlider.Value = ar.GainLevel;
                _levelMeter.Provider = ar.AudioPeaks2;
            }
            else
            {
                _levelMeter.Provider = null;
            }

            var mr = _route as Racks.MidiRoute;
            if (mr != null)
            {
                _midiFilterButton.StateChecked = mr.MidiFilter.IsActive;
            }

            // A dash stands in for empty notes so the button always has text.
            _userNotes.Text = string.IsNullOrEmpty(_route.UserNotes) ? "-" : _route.UserNotes;

            // Update controls visibility
            UpdateControls();
        }

        /// <summary>
        /// FormatMidiRoute indexes this table with (int)ConditionOperator, so its order must match
        /// that enum's values. A value at or above 7 would throw.
        /// </summary>
        static string[] _strOps = new string[] { "na", "<>", "=", "<", "<=", ">", ">=" };

        /// <summary>
        /// This method does nothing for non-MIDI routes. For MIDI routes it refreshes the settings
        /// summary text and the key range indicator.
        /// </summary>
        public void UpdateControls()
        {
            Cantabile.Racks.MidiRoute mr = _route as Cantabile.Racks.MidiRoute;
            if (mr == null)
                return;

            _midiSettingsButton.Text = FormatMidiRoute(mr);

            if (mr != null)
            {
                if (!Edition.Has(Feature.KeyRangeFilter))
                {
                    _keyRangeIndicator.Visible = false;
                }
                else
                {
                    _keyRangeIndicator.KeyRangeMin = mr.KeyRangeMin;
                    _keyRangeIndicator.KeyRangeMax = mr.KeyRangeMax;
                    _keyRangeIndicator.Transpose = mr.Transpose;
                    // The indicator takes the route's key range and transpose, and it is shown
                    // only while the route is enabled.
                    _keyRangeIndicator.Visible = mr.Enabled;
                }
            }
        }

        /// <summary>
        /// The popup lists the source ports that the route's owner offers for the route's kind.
        /// Picking a port different from the current one asks the rack, which is the owner's owner
        /// cast to RackBase, to change the source; picking the current port does nothing.
        /// </summary>
        void OnSourcePopup()
        {
            var pop = new PopupMenu<string>(Translation.T( "Choose Route Source"))
            {
                FormatItem = (item) =>
                {
                    return item;
                },
                ClickItem = (item) =>
                {
                    // The null check covers a click that arrives after the row has been retired.
                    if (_route!=null && _route.SourcePort != item)
                    {
                        ((Racks.RackBase)_route.Owner.Owner).EditRouteSource(_route, _route.Owner, item);
                    }
                },
                SelectedIndex = -1,
            };

            if (_route is Racks.MidiRoute)
                pop.Items.AddRange(_route.Owner.GetMidiSources(true));

            if (_route is Racks.AudioRoute)
                pop.Items.AddRange(_route.Owner.GetAudioSources(true));

            // The menu opens under the source button with no item preselected, because
            // SelectedIndex is -1.
            pop.Track(_source, Gravity.BottomLeft);
        }



        // On Target popup
        void OnTargetPopup()
        {
            // The first item is null and is shown as "(None)"; choosing it clears the target. The
            // remaining items are sorted by their display text, and the null item stays first
            // because only the added range is sorted.
            var pop = new PopupMenu<RouteTargetInfo>(Translation.T( "Choose Route Target"))
            {
                FormatItem = (item) =>
                {
                    return item == null ? Translation.T("(None)") : item.text;
                },
                ClickItem = (item) =>
                {
                    // This call goes through the rack, not straight to the route. The row is then
                    // refreshed at once rather than waiting for a route event.
                    Racks.RackBase r = (Racks.RackBase)_route.Owner.Owner;
                    if (item == null)
                        r.EditRouteTarget(_route, null, null);
                    else
                        r.EditRouteTarget(_route, item.target, item.name);

                    UpdateDisplay();
                },
                SelectedIndex = -1,
                Items = { (RouteTargetInfo)null },
            };

            // This collects every object in the owner's rack except those for which
            // DoesRouteTo(owner, route) is true. Each remaining object contributes its audio or
            // MIDI targets, matching the kind of this route.
            pop.Items.AddRange(
                    _route.Owner.Owner.Objects
                        .Where(x=>!x.DoesRouteTo(_route.Owner, _route))
                        .SelectMany(x =>
                    {
                        if (_route is Racks.AudioRoute)
                            return x.GetAudioTargets(true).Select(y => new RouteTargetInfo() { target = x, name = y, text = x.FormatAudioTarget(y) });
                        else
                            return x.GetMidiTargets(true).Select(y => new RouteTargetInfo() { target = x, name = y, text = x.FormatMidiTarget(y) });
                    }
                ).OrderBy(x => x.text)
            );

            pop.Track(_target, Gravity.BottomLeft);
        }


        /// <summary>
        /// This is one choice in the target popup. text is what the menu shows, and target and name
        /// are the object and port passed to EditRouteTarget.
        /// </summary>
        class RouteTargetInfo
        {
            public string text;
            public Racks.RoutableObject target;
            public string name;
        }

        /// <summary>
        /// This builds the settings button summary: the source channel mask, then an arrow and a
        /// one-based target channel when the route remaps. For example, TargetChannel 2 appends
        /// "→3", and -1 appends nothing. Program, key range, transpose and CC parts are added only
        /// when the edition has the key range feature.
        /// </summary>
        static string FormatMidiRoute(Racks.MidiRoute r)
        {
            StringBuilder sb = new StringBuilder();

            // Channels
            sb.AppendFormat("{0}", Core.ChannelMask.Format(r.SourceChannelMask));

            if (r.TargetChannel != -1)
            {
                // no translation required for arrow + channel number
                sb.AppendFormat("→{0}", r.TargetChannel + 1);
            }

            if (Edition.Has(Feature.KeyRangeFilter))
            {
                // Program #
                if (r.EnableSourceProgramNumber)
                {
                    sb.AppendFormat(Translation.T(", Pr: {0}"), Core.ProgramMask.Format(r.SourceProgramNumber, false));
                }

                // Key range
                {
                    var kmax = r.KeyRangeMax;
                    // A negative maximum means no upper limit and is treated as 127.
                    if (kmax < 0)
                        kmax = 127;

                    // The range is shown only when it is narrower than the full 0 to 127. For
                    // example, min 0 and max 59 give "up to" with note 59, min 60 and max -1 give
                    // "and above" with note 60, and min 36 and max 84 give "36 to 84" formatted as
                    // notes. Min 0 with max -1 or 127 adds nothing.
                    if (r.KeyRangeMin > 0 || (r.KeyRangeMax >= 0 && r.KeyRangeMax < 127))
                    {
                        // no translation required for comma + space
                        sb.AppendFormat(", ");

                        if (r.KeyRangeMin == 0)
                            sb.AppendFormat(Translation.T("up to {0}"), Utils.MusicalNote.Format(r.KeyRangeMax));
                        else if (kmax == 127)
                            sb.AppendFormat(Translation.T("{0} and above"), Utils.MusicalNote.Format(r.KeyRangeMin));
                        else
                            sb.AppendFormat(Translation.T("{0} to {1}"), Utils.MusicalNote.Format(r.KeyRangeMin), Utils.MusicalNote.Format(r.KeyRangeMax));
                    }
                }

                // Transpose
                if (r.Transpose != 0)
                {
                    // A transpose of 0 is skipped above, so "off" is only a fallback passed to the
                    // formatter.
                    sb.AppendFormat(Translation.T(", Tr: {0}"), Utils.MusicalInterval.FormatShort(r.Transpose, "off"));
                }

                // Condition CC
                if (r.EnableConditionCC)
                {
                    // For example, CC 64 with the operator at index 5 and value 63 gives ", CC #64
                    // > 63".
                    sb.AppendFormat(Translation.T(", CC #{0} {1} {2}"), r.ConditionCC, _strOps[(int)r.ConditionOperator], r.ConditionValue);
                }
            }

            return sb.ToString();
        }

        #region IViewWithActiveObject
        /// <summary>
        /// The row has a fixed route and does not follow the application's active object.
        /// </summary>
        bool IViewWithActiveObject.MonitorsActiveObject
        {
            get { return false; }
        }

        object IViewWithActiveObject.ActiveObject
        {
            // This is null before Init and after OnRetireView.
            get { return _route; }
        }
        #endregion



        #region IProvideCommandTarget Members
        RouteCommandDispatcher _commandDispatcher;

        /// <summary>
        /// The same route dispatcher answers every command id.
        /// </summary>
        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            return _commandDispatcher;
        }

        #endregion



        #region IViewWithBindingTarget Members
        /// <summary>
        /// For IViewWithBindingTarget
        /// </summary>
        /// <returns></returns>
        public string GetBindingTargetName()
        {
            // The route is read through IBindingClass to supply the name that bindings target.
            return (_route as IBindingClass).Name;
        }
        #endregion
    }

    /// <summary>
    /// The internal ids of a route slot's controls: the same numbers as the controls in the same
    /// column of the other slots (enable 3, source 6, target 7, filters 8, gain 9, notes 13), so
    /// that moving between rows keeps the column.
    /// </summary>
    enum SlotInternalIds
    {
        /// <summary>
        /// The values are fixed and not sequential, so any new member needs an explicit number.
        /// Each is cast to int for a control's InternalId in the constructor.
        /// </summary>
        EnableButton = 3,
        Source = 6,
        Target = 7,
        MidiFilters = 8,
        GainSlider = 9,
        MidiSettingsButton = 10,
        UserNotes = 13,
    }
}
