/*
 * Edits one RouteConfig live in a dialog, through a single shared instance that the static Show
 * creates, retargets or hides. Each control writes straight into the route through a guarded
 * handler. Change notifications from the route flow back through updateSettingsFromAppState, which
 * refills the controls; the _binding and _fIgnoreUpdates flags keep these two directions from
 * feeding each other. When a route is attached it is serialized to JSON, and closing without OK
 * parses that JSON back into the route while it is still attached, which undoes the edits.
 * Group-box collapsed state and dialog placement are saved on MainWindow2 when closing, then
 * reapplied by the constructor and Show.
 */
using System;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;
using static Topten.GuiKit.LinearLayout;
using Cantabile.Core;
using Cantabile;

public sealed class MidiRouteDialog : Dialog
{
    /// <summary>
    /// Last note number used by the transpose key-learn path. OnStateChanged sets the transpose to
    /// the played note minus this value, then stores the played note here. It starts at 60.
    /// </summary>
    int _prevKeyTabFieldWidth = 60;
    /// <summary>
    /// While this is true, OnClose parses _originalJson back into the route and discards the edits.
    /// OnOK clears it before closing so the edits stay. RouteToSettingsUi sets it true again for
    /// each newly attached route.
    /// </summary>
    bool _okClicked = true;
    /// <summary>
    /// JSON snapshot of the route, taken when the route is attached. OnClose nulls it after
    /// restoring.
    /// </summary>
    string _originalJson;
    /// <summary>
    /// Wrapper made by CoalescedAction.Create around updateSettingsFromAppState. OnPathChanged
    /// calls this wrapper rather than the method itself.
    /// </summary>
    Action _updateSettingsFromAppState;
    RouteConfig _route;
    /// <summary>
    /// Set while a guarded handler writes to the route, so that OnPathChanged does not refill the
    /// controls from the change the user just made.
    /// </summary>
    bool _fIgnoreUpdates = false;
    /// <summary>
    /// Set while updateSettingsFromAppState writes route values into controls, so that the
    /// controls' change callbacks do not write those values back.
    /// </summary>
    bool _binding;
    ChannelMaskPicker _chooseSourceChannels;
    ChannelMaskPicker _chooseDestinationChannel;
    CheckBox _lockKeyTabFields;
    NumericField2 _editKeyTabFieldWidth;
    IntegerSpinnerField2 _editKeyRangeMin;
    IntegerSpinnerField2 _editKeyRangeMax;
    NumericField _editTranspose;
    CheckBox _retrigger;
    CheckBox _notesOnly;
    CheckBox _filterMidiControlChanges;
    ColorComboBox _replaceMidiPatchChanges;
    TextField _replaceBankSelect;
    CheckBox _limitsEnabled;
    ControllerValueField _limits;
    ComboBox<ComparisonOperator> _limitsOperator;
    ValueSpinnerField _limitsValue;
    CheckBox _keyTab;
    ValueSpinnerField _editInputMin;
    ValueSpinnerField _editInputMax;
    ValueSpinnerField _editOutputMin;
    ValueSpinnerField _editOutputMax;
    GainSlider _sliderCurveAmount;
    RadioButton _radioButtonExpand;
    LinePlot _curvePlot;
    /// <summary>
    /// The one instance created and reused by Show. OnWillClose reads its placement.
    /// </summary>
    static MidiRouteDialog _dlg;

    /// <summary>
    /// Builds the control tree with every handler wrapped in a guard. It then restores each group
    /// box's saved collapsed state by matching on Tag, and finally attaches the route, which fills
    /// the controls.
    /// </summary>
    public MidiRouteDialog(RouteConfig route)
    {
        _updateSettingsFromAppState = CoalescedAction.Create(updateSettingsFromAppState);

        _chooseSourceChannels = new ChannelMaskPicker();
        _chooseSourceChannels.SetMultiSelect(true);
        // Multi-select picker. On each change its whole mask is copied into SourceChannelMask.
        _chooseSourceChannels.ChangedCallback = MakeGuardedAction(OnChangeSourceChannelMask);

        _chooseDestinationChannel = new ChannelMaskPicker();
        _chooseDestinationChannel.SetMultiSelect(false);
        // Single-selection picker that allows an All entry. OnChangeTargetChannel stores the
        // selected index as TargetChannel without conversion.
        _chooseDestinationChannel.SetAllowsAll(true);
        _chooseDestinationChannel.ChangedCallback = MakeGuardedAction(OnChangeTargetChannel);

        _replaceMidiPatchChanges = new ColorComboBox();
        _replaceMidiPatchChanges.SetAutoLabel(Localizer.Translate("Auto", null));
        // Starts on Auto. Once a route is attached, updateSettingsFromAppState replaces this with
        // the route's stored color.
        _replaceMidiPatchChanges.SelectedItem = BasicColor.Auto;
        _replaceMidiPatchChanges.SelectionChanged = MakeGuardedAction(OnChangeReplaceMidiPatchChanges);

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = 10,
            Spacing = 3,
            IsLocalFocusContainer = true,
            InitSubViews = new View[]
            {
                new GroupBox(Localizer.Translate("Source / Target", null))
                {
                    // The Tag strings of the five group boxes are the keys for the collapsed state
                    // saved in OnWillClose and matched in the constructor. Each tag must stay
                    // unique and unchanged, or the saved state no longer lines up.
                    MarginBottom = 3,
                    Collapsible = true,
                    Tag = "Source / Target",
                    ContentView = new LinearLayout(Orientation.Vertical)
                    {
                        Spacing = 5,
                        Height = AutoSize.WrapContent,
                        InitSubViews = new View[]
                        {
                            new Label(Localizer.Translate("From Controller:", null)),
                            _chooseSourceChannels,
                            new Label(Localizer.Translate("To Channel:", null)),
                            _chooseDestinationChannel,
                        }
                    }
                },

                new GroupBox(Localizer.Translate("Filtering / Conversion", null))
                {
                    MarginTop=5, 
                    MarginBottom = 5,
                    Collapsible = true,
                    Tag = "Filter",
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.DisplayMidiRoute),

                    ContentView = new LinearLayout(Orientation.Vertical)
                    {
                        Spacing = 5,
                        Height = AutoSize.WrapContent,
                        InitSubViews = new View[]
                        {
                            new GridLayout()
                            {
                                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.DisplayMidiRoute),
                                    LayoutDirection = GridLayoutDirection.DownThenAcross,
                                    Rows = GridMetrics.Repeat(2, AutoSize.WrapContent),
                                    ColumnSpacing = 10,
                                    RowSpacing = 5,
                                InitSubViews = new View[]
                                {
                                    new Label(Localizer.Translate("Key Range Min:", null)),
                                    _editKeyRangeMin = new IntegerSpinnerField2 { Width=90, TextChanged = MakeGuardedAction(OnChangeKeyRangeMin) }, 

                                    new Label(Localizer.Translate("Key Range Max:", null)),
                                    _editKeyRangeMax = new IntegerSpinnerField2 { Width=90, TextChanged = MakeGuardedAction(() => { _route.KeyRangeMax = _editKeyRangeMax.ParseValue(); }) },

                                    new Label(Localizer.Translate("Transpose (semi-tones):", null)),
                                    _editTranspose = new NumericField() { Width = 210, TextChanged = MakeGuardedAction(OnChangeTranspose) },
                                }
                            },

                            _keyTab = new CheckBox(Localizer.Translate("Key Tab", null))
                            {
                                Click = OnClickKeyTab,
                                Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.DisplayMidiRoute),
                            },

                            _retrigger = new CheckBox(Localizer.Translate("Retrigger Notes", null))
                            {
                                Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.DisplayMidiRoute),
                                Click = MakeGuardedAction(OnClickRetriggerNotes),
                            },

                            _notesOnly = new CheckBox(Localizer.Translate("Notes Only Filter", null))
                            {
                                Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.DisplayMidiRoute),
                                Click = MakeGuardedAction(OnClickNotesOnly),    
                            },

                            new GridLayout()
                            {
                                Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.DisplayMidiRoute),
                                Columns=GridMetrics.Repeat(2, AutoSize.WrapContent),
                                ColumnSpacing = 10,
                                RowSpacing = 5,
                                InitSubViews = new View[]
                                {
                                    _filterMidiControlChanges = new CheckBox(Localizer.Translate("Filter MIDI Control Changes", null))
                                    {
                                        Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.DisplayMidiRoute),
                                        Click = MakeGuardedAction(OnClickFilterMidiControlChanges),
                                    },

                                    _replaceMidiPatchChanges,

                                    new Label(Localizer.Translate("Replace Bank-MSB/LSB:", null))
                                    {
                                        GravityOverride = Gravity.Left|Gravity.Middle,
                                        Width = AutoSize.WrapContent,
                                    },


                                    _replaceBankSelect = new TextField()
                                    {
                                        Width = AutoSize.FillParent,
                                        TextChanged = MakeGuardedAction(OnChangeReplaceBankSelect),
                                    },
                                }
                            }
                        }
                    }
                },

                new GroupBox(Localizer.Translate("Velocity Curve", null))
                {
                    MarginTop=5, 
                    MarginBottom = 5,
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.DisplayMidiRoute),
                    Collapsible = true,
                    Collapsed = false,
                    Tag = "VelocityCurve",
                    ContentView = new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Height = AutoSize.WrapContent,
                        InitSubViews = new View[]
                        {
                            new LinearLayout(Orientation.Vertical)
                            {
                                Spacing=5,
                                Height = AutoSize.WrapContent,
                                Width = AutoSize.WrapContent,
                                InitSubViews = new View[]
                                {
                                    new GridLayout()
                                    {
                                        // Four wrap-content columns give two label/field pairs per
                                        // row for the four curve bounds.
                                        Columns = GridMetrics.Repeat(4, AutoSize.WrapContent),
                                        ColumnSpacing=10,
                                        RowSpacing=5,
                                        InitSubViews = new View[]
                                        {
                                            new Label(Localizer.Translate("Input Min:", null)),
                                            _editInputMin =new ValueSpinnerField() { TextChanged = MakeGuardedActionAndRefreshPlot(OnChangeVelocityCurveInputMin) },
                                            new Label(Localizer.Translate("Input Max:", null)),
                                            _editInputMax =new ValueSpinnerField() { TextChanged = MakeGuardedActionAndRefreshPlot(OnChangeVelocityCurveInputMax) },
                                            new Label(Localizer.Translate("Output Min:", null)),
                                            _editOutputMin =new ValueSpinnerField() { TextChanged = MakeGuardedActionAndRefreshPlot(OnChangeVelocityCurveOutputMin) },
                                            new Label(Localizer.Translate("Output Max:", null)),
                                            _editOutputMax = new ValueSpinnerField() { TextChanged = MakeGuardedActionAndRefreshPlot(OnChangeVelocityCurveOutputMax) }
                                        }
                                    },
                                    _sliderCurveAmount=new GainSlider()
                                    {
                                        TrackInPopup = false,
                                        Width = 280,
                                        ValueChanged = MakeGuardedActionAndRefreshPlot(OnChangeCurveAmount),
                                        ShowValueOnChange = false,
                                    },
                                    new LinearLayout(Orientation.Horizontal)
                                    {
                                        Spacing = 10,
                                        Height = AutoSize.WrapContent,
                                        IsRadioGroup = true,
                                        InitSubViews = new View[]
                                        {
                                            _radioButtonExpand=new RadioButton(Localizer.Translate("Easy Velocities, Less Dynamic Range", null))
                                            {
                                                Click=MakeGuardedActionAndRefreshPlot(OnChangeCurveKindToExpand),
                                            },
                                            new RadioButton(Localizer.Translate("More Dynamic Range", null))
                                            {
                                                Click=MakeGuardedActionAndRefreshPlot(OnChangeCurveKindToEnhance),
                                            },
                                        }
                                    }
                                }
                            },

                            _curvePlot = new LinePlot()
                            {
                                XRangeMin = 0,
                                XRangeMax = 129,
                                YRangeMin = 0,
                                YRangeMax = 128,
                                Function = CurveFn,
                            }
                        }
                    }
                },

                new GroupBox(Localizer.Translate("Lock Key/Tab Fields", null))
                {
                    MarginTop=5, 
                    MarginBottom = 5,
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.DisplayMidiRoute),
                    Collapsible = true,
                    Collapsed = true,
                    Tag = "Lock Key/Tab Fields",
                    ContentView = new GridLayout
                    {
                        Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = AutoSize.WrapContent,
                        InitSubViews = new View[]
                        {
                            _lockKeyTabFields = new CheckBox(Localizer.Translate("Lock fields to width of %", null))
                            {
                                Click=MakeGuardedAction(OnChangeLockKeyTabField),
                            },

                            _editKeyTabFieldWidth = new NumericField2(false)
                            {
                                TextChanged = MakeGuardedAction(OnChangeKeyTabFieldWidth),
                            },
                        }
                    }
                },

                new GroupBox(Localizer.Translate("Limits", null))
                {
                    MarginTop=5, 
                    MarginBottom = 5,
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.DisplayMidiRoute),
                    Collapsible = true, 
                    Collapsed=true,
                    Tag = "Limits",
                    ContentView = new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 10,
                        Height = AutoSize.WrapContent,
                        InitSubViews = new View[]
                        {
                            _limitsEnabled = new CheckBox(Localizer.Translate("Limits Enabled", null))
                            {
                                Click = MakeGuardedAction(OnChangeEnableLimits),
                            },

                            _limits = new ControllerValueField()
                            {
                                TextChanged = MakeGuardedAction(OnChangeLimits),
                            },

                            _limitsOperator = new ComboBox<ComparisonOperator>()
                            {
                                Width=140,
                                FormatItem = comparisonOperator =>
                                {
                                    // Gives the display text for each operator in the combo. None
                                    // is not among LoadItems, so its text only shows when the
                                    // route already holds None.
                                    switch (comparisonOperator)
                                    {
                                        case ComparisonOperator.None: return Localizer.Translate("", null);
                                        case ComparisonOperator.Equal: return Localizer.Translate("Equal To", null);
                                        case ComparisonOperator.NotEqual: return Localizer.Translate("Not Equal To", null);
                                        case ComparisonOperator.LessThan: return Localizer.Translate("Less Than", null);
                                        case ComparisonOperator.LessThanOrEqual: return Localizer.Translate("Less Than Or Equal To", null);
                                        case ComparisonOperator.GreaterThan: return Localizer.Translate("Greater Than", null);
                                        case ComparisonOperator.GreaterThanOrEqual: return Localizer.Translate("Greater Than Or Equal To", null);
                                    }
                                    // Reached for any value that no case matches.
                                    return "???";
                                },
                                LoadItems = new ComparisonOperator[]
                                {
                                    ComparisonOperator.Equal,
                                    ComparisonOperator.NotEqual,
                                    ComparisonOperator.LessThan,
                                    ComparisonOperator.LessThanOrEqual,
                                    ComparisonOperator.GreaterThan,
                                    ComparisonOperator.GreaterThanOrEqual,
                                },
                                SelectionChanged = MakeGuardedAction(OnChangeLimitsOperator),
                            },

                            _limitsValue = new ValueSpinnerField()
                            {
                                TextChanged = MakeGuardedAction(OnChangeLimitsValue),
                            },
                        }
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    MarginTop = 8,
                    Width = AutoSize.FillParent,
                    Height=AutoSize.WrapContent,
                    Gravity= Gravity.Left|Gravity.Middle,
                    Spacing=5,

                    InitSubViews = new View[]
                    {
                        new Button(Localizer.Translate("Default", null)) 
                        { 
                            // Resets the route in place without a guard, so _fIgnoreUpdates stays
                            // false. Any change notification this raises reaches OnPathChanged and
                            // refreshes the controls. The snapshot is left untouched, so closing
                            // without OK undoes the reset as well.
                            Click = () =>
                            {
                                _route.ResetToDefaults();
                            }
                        },

                        new View { Width=AutoSize.FillParent },

                        new Button(Localizer.Translate("OK", null)) { IsDefault=true },
                        new Button(Localizer.Translate("Cancel", null)) { IsCancel=true },
                    }
                },
            }
        };

        // Saved map from group-box Tag to collapsed flag. When it is null, each box keeps the
        // Collapsed value set above.
        var layout = MainWindow2.Instance.MidiRouteSettingsDialogLayout;
        if (layout!=null)
        {
            var groups = (Content as View).AllSubViews(false).OfType<GroupBox>().ToList();
            foreach (var g in layout)
            {
                // Saved entries with no matching box are ignored. A box with no saved entry keeps
                // its default.
                var gb = groups.FirstOrDefault(x => x.Tag.ToString() == g.Key);
                if (gb != null)
                    gb.Collapsed = g.Value;
            }
        }

        // Attached last, so that updateSettingsFromAppState runs only after every field it writes
        // exists.
        RouteToSettingsUi(route);
    }

    /// <summary>
    /// Key-learn handler, registered through LoadStateEntries while Key Tab is checked. A note-on
    /// played while a key field has focus writes that note into the field. Messages are ignored
    /// when nothing inside the dialog has focus.
    /// </summary>
    void OnStateChanged(MidiMessage message)
    {
        // Get focused view
        View v = (Content as View).LocalFocus;
        if (v==null)
            return;

        // Find a parent view that wants a tab stop (eg: the IntField if a text editor is focused)
        if (!v.TabStop)
            v = v.Superview;

        // Only note-on messages are used. For these, data1 is the MIDI note number; for example,
        // middle C gives 60.
        if (message.IsNoteOn())
        {
            if (v == _editKeyRangeMin)
                _editKeyRangeMin.SetValueAndRefresh(message.GetData1Value(), true);
            if (v == _editKeyRangeMax)
                _editKeyRangeMax.SetValueAndRefresh(message.GetData1Value(), true);
            if (v == _editTranspose)
            {
                // Sets the transpose to the interval from the previously learned note. With 60
                // stored and 67 played, the transpose becomes 7 and 67 is stored, so the next note
                // is measured from 67.
                _editTranspose.SetValueAndNotify(message.GetData1Value() - _prevKeyTabFieldWidth, true);
                _prevKeyTabFieldWidth = message.GetData1Value();
            }
        }
    }


    /// <summary>
    /// Saves each group box's collapsed flag under its Tag, plus the dialog placement, so that the
    /// next constructor and Show can restore them. ToDictionary throws if two boxes share a Tag.
    /// </summary>
    protected override void OnWillClose()
    {
        MainWindow2.Instance.MidiRouteSettingsDialogLayout = (Content as View)
            .AllSubViews(false)
            .OfType<GroupBox>()
            .ToDictionary(x => x.Tag.ToString(), x => x.Collapsed);
        // Placement is read through the shared instance, which is this dialog whenever Show opened
        // it.
        MainWindow2.Instance.MidiRouteSettingsDialogPlacement = _dlg.Placement;
        base.OnWillClose();
    }

    /// <summary>
    /// An Escape press goes to OnClose and is consumed. Closing with Escape therefore discards the
    /// edits, like any close without OK.
    /// </summary>
    protected override bool OnPreviewKeyEvent(Key key)
    {
        if (key.KeyCode == KeyCode.Escape && key.EventKind==KeyEventKind.Press)
        {
            OnClose();
            return true;
        }

        return base.OnPreviewKeyEvent(key);
    }

    /// <summary>
    /// Clears _okClicked before OnClose, so the snapshot is not restored and the edits remain on
    /// the route.
    /// </summary>
    protected override void OnOK()
    {
        _okClicked = false;
        OnClose();
    }

    /// <summary>
    /// Detaches from the current route and attaches to the given one, which may be null. Each
    /// AddAction below is paired with a RemoveAction here, so switching routes leaves no handler of
    /// this dialog on the old route.
    /// </summary>
    void RouteToSettingsUi(RouteConfig route)
    {
        // Unsubscribe
        if (_route != null)
        {
            _route.ChangeTracker.RemoveAction(OnPathChanged);
            _route.Changed.RemoveAction(UpdateTitle);
            _route.GetPrimaryImage().RemoveAction(UpdateTitle);
            _route.GetSecondaryImage().RemoveAction(OnRouteRemoved);
            // Same call OnClickKeyTab makes when Key Tab is unchecked, applied here to the
            // outgoing route.
            _route.SaveStateEntries(OnStateChanged);
        }

        // Save a reference to the link so we can refresh the ui if it changes
        _route = route;

        // Subscribe
        if (_route != null)
        {
            // Called directly, not through the wrapper, so the controls are filled before the
            // subscriptions below begin.
            updateSettingsFromAppState();
            // UpdateTitle reads _route.GetName(), so it only runs here, where the route is not
            // null.
            UpdateTitle();

            // Update on property change
            _route.ChangeTracker.AddAction(OnPathChanged, 0);
            _route.Changed.AddAction(UpdateTitle, 0);
            _route.GetPrimaryImage().AddAction(UpdateTitle, 0);
            // Notifications from the secondary image go to OnRouteRemoved, which detaches and
            // closes the dialog.
            _route.GetSecondaryImage().AddAction(OnRouteRemoved, 0);

            // Pick up played notes while key learning is on
            if (_keyTab.Checked)
            {
                // Key Tab stays checked across route switches. When it is checked, the new route
                // gets the key-learn handler straight away.
                _route.LoadStateEntries(OnStateChanged);
            }

            _okClicked = true;
            // The snapshot is taken after attaching. A route switch made through Show replaces the
            // snapshot and does not restore the previous route.
            _originalJson = Json.Format(_route, JsonOptions.None);
        }
    }

    /// <summary>
    /// Detaches before closing, so OnClose finds _route null and skips the restore.
    /// </summary>
    void OnRouteRemoved()
    {
        RouteToSettingsUi(null);
        OnClose();
    }

    void OnPathChanged()
    { 
        // Skips refreshes caused by a guarded handler's own write.
        if (_fIgnoreUpdates) return;
        _updateSettingsFromAppState();
    }

    /// <summary>
    /// Wraps a control handler. It does nothing while _binding is set. Otherwise it sets
    /// _fIgnoreUpdates for the duration of the call, so the route's change notification does not
    /// refill the controls in the middle of an edit.
    /// </summary>
    System.Action MakeGuardedAction(System.Action fn)
    { 
        return () =>
        {
            if (!_binding)
            {
                _fIgnoreUpdates = true;
                fn();
                _fIgnoreUpdates = false;
            }
        };
    }

    /// <summary>
    /// Copies every route value into its control with _binding set. It then refreshes the plot and
    /// the enabled state of the key-tab and limits fields, which depend on the checkboxes just
    /// written.
    /// </summary>
    void updateSettingsFromAppState()
    {
        // With no route attached, the controls keep their last values.
        if (_route == null)
            return;

        // Must be set before the first write. A control callback fired before this would pass the
        // guard and write back into the route.
        _binding = true;

        _chooseSourceChannels.SetChannelMask(_route.SourceChannelMask);
        // The target channel number is used as the picker's selected index, the same mapping
        // OnChangeTargetChannel uses in reverse.
        _chooseDestinationChannel.SetSelectedIndex(_route.TargetChannel);
        // The lock checkbox and width field are backed by the route's source program number and
        // its enabled flag. The matching handlers, OnChangeLockKeyTabField and
        // OnChangeKeyTabFieldWidth, write the same members.
        _lockKeyTabFields.Checked = _route.IsSourceProgramNumberEnabled();
        _editKeyTabFieldWidth.WriteValue(_route.GetSourceProgramNumber());
        // Negative key range values display as the full range: a min of -1 shows 0, and a max of
        // -1 shows 127.
        _editKeyRangeMin.SetIntValue(_route.KeyRangeMin<0 ? 0 : _route.KeyRangeMin);
        _editKeyRangeMax.SetIntValue(_route.KeyRangeMax<0 ? 127 : _route.KeyRangeMax);
        _editTranspose.SetValue(_route.Transpose);
        _limitsEnabled.Checked = _route.IsConditionCcEnabled();
        _limits.DisplayValue(_route.GetConditionCc());
        _limitsOperator.SelectedItem = _route.ConditionOperator;
        _limitsValue.WriteValue(_route.ConditionValue);
        // Retrigger is backed by the shared-transpose-ignored flag. The next lines back the filter
        // checkbox, the replace combo and the bank text with the key-range visible, color and text
        // settings. The handlers below write the same members.
        _retrigger.Checked = _route.IsSharedTransposeIgnored();
        _notesOnly.Checked = _route.NotesOnly;
        _filterMidiControlChanges.Checked = _route.IsKeyRangeVisible();
        _replaceMidiPatchChanges.SelectedItem = _route.GetKeyRangeColor();
        _replaceBankSelect.Text = _route.GetKeyRangeText();
        // The curve bounds are truncated to int for display.
        _editInputMin.WriteValue((int)_route.VelocityCurve.InputMin);
        _editInputMax.WriteValue((int)_route.VelocityCurve.InputMax);
        _editOutputMin.WriteValue((int)_route.VelocityCurve.OutputMin);
        _editOutputMax.WriteValue((int)_route.VelocityCurve.OutputMax);
        // Maps CurveAmount through (amount+1)/2, the inverse of OnChangeCurveAmount: -1 gives 0, 0
        // gives 0.5, and 1 gives 1.
        _sliderCurveAmount.Value = (float)(_route.VelocityCurve.CurveAmount+1)/2.0f;
        // The enum is cast to int and used as the button index. This depends on the group's button
        // order, Expand then Enhance, matching CurveKind's integer values.
        _radioButtonExpand.SelectedIndex = (int)_route.VelocityCurve.CurveKind;
        // Cleared before the refresh calls below, which only touch the plot and enabled state, not
        // route-backed values.
        _binding = false;

        _curvePlot.Invalidate();
        // Needed here because setting Checked while binding does not run the guarded handlers that
        // normally update enabled state.
        UpdateKeyTabUi();
        UpdateLimitsUi();
    }

    /// <summary>
    /// Enables the three limit fields only while Limits Enabled is checked. Called after each
    /// refill and each toggle.
    /// </summary>
    void UpdateLimitsUi()
    {
        var enable = _limitsEnabled.Checked;
        _limits.Enabled = enable;
        _limitsOperator.Enabled = enable;
        _limitsValue.Enabled = enable;
    }

    /// <summary>
    /// Enables the width field only while the lock checkbox is checked.
    /// </summary>
    void UpdateKeyTabUi()
    {
        var enable = _lockKeyTabFields.Checked;
        _editKeyTabFieldWidth.Enabled = enable;
    }

    /// <summary>
    /// Needs a non-null route, because the title is built from the route's name.
    /// </summary>
    void UpdateTitle()
    {
        Title = string.Format(Localizer.Translate("MIDI Route - {0}", null), _route.GetName());
    }

    /// <summary>
    /// Opens or retargets the single dialog. The first call with a route creates it with the saved
    /// placement and hooks song changes; a null route before creation does nothing. Later calls
    /// attach the given route and activate the dialog, or, when the route is null, detach and hide
    /// it.
    /// </summary>
    public static void Show(RouteConfig route)
    {
        if (_dlg == null)
        {
            if (route == null)
                return;

            _dlg = new MidiRouteDialog(route);
            _dlg.Owner = MainWindow2.Instance;
            _dlg.Placement = MainWindow2.Instance.MidiRouteSettingsDialogPlacement;
            _dlg.Open();
            // Registered only when the instance is created. Each song change then closes the
            // dialog through OnClose, which undoes any edits not confirmed with OK.
            AppHost.GetInstance().songChangedHandler.AddHandler(song => _dlg.OnClose(), 0);
        }

        _dlg.RouteToSettingsUi(route);
        if (route != null)
        {
            _dlg.Activate();
            return;
        }
        // After a null route detaches, the dialog is only hidden, so the instance is kept for the
        // next Show.
        _dlg.Hidden = true;
    }

    /// <summary>
    /// Restores the snapshot only if OK was not used and the route still reaches a document through
    /// GetRoute. It then hides the dialog and detaches, leaving the instance ready for reuse.
    /// </summary>
    public override void OnClose()
    {
        // Restore original
        if (_okClicked && _route!=null && _originalJson!=null && _route.GetRoute()!=null && _route.GetRoute().GetDocument()!=null)
        {
            // Parses the snapshot into the existing route object inside the document's load scope,
            // overwriting the route's values in place.
            using (_route.GetRoute().GetDocument().BeginLoadScope())
            {
                Json.ParseInto(_originalJson, _route, JsonOptions.None);
                // Cleared so that a repeated close cannot restore twice.
                _originalJson = null;
            }
        }

        Hidden = true;
        // Detaching nulls _route, so the controls keep their values until the next attach.
        RouteToSettingsUi(null);
    }

    /// <summary>
    /// Same guard as MakeGuardedAction. After the write it also invalidates the route and the plot
    /// so the curve preview follows each edit. It needs a non-null _route.
    /// </summary>
    Action MakeGuardedActionAndRefreshPlot(Action fn)
    {
        return () =>
        {
            if (!_binding)
            {
                _fIgnoreUpdates = true;
                fn();
                _route.Invalidate();
                _curvePlot.Invalidate();
                _fIgnoreUpdates = false;
            }
        };
    }

    /// <summary>
    /// This and the handlers below each read one control and write the matching route member. They
    /// run only through the guards.
    /// </summary>
    void OnChangeSourceChannelMask()
    {
        _route.SourceChannelMask = _chooseSourceChannels.GetChannelMask();
    }
    void OnChangeTargetChannel()
    {
        _route.TargetChannel = _chooseDestinationChannel.GetSelectedIndex();
    }
    void OnChangeKeyRangeMin()
    {
        // The parsed value is stored unchanged. A negative value shows as 0 on the next refill.
        _route.KeyRangeMin = _editKeyRangeMin.ParseValue();
    }
    void OnChangeKeyRangeMax()
    {
        _route.KeyRangeMax = _editKeyRangeMax.ParseValue();
    }
    void OnChangeTranspose()
    {
        _route.Transpose = _editTranspose.GetValue();
    }
    /// <summary>
    /// Not guarded. Toggling Key Tab adds or removes the OnStateChanged key-learn handler on the
    /// route; with no route attached, it does nothing.
    /// </summary>
    void OnClickKeyTab()
    {
        if (_keyTab.Checked)
        {
            _route?.LoadStateEntries(OnStateChanged);
        }
        else
        {
            _route?.SaveStateEntries(OnStateChanged);
        }
    }
    void OnClickRetriggerNotes()
    {
        // The Retrigger checkbox writes the shared-transpose-ignored flag, the same member the
        // refill reads.
        _route.SetSharedTransposeIgnored(_retrigger.Checked);
    }
    void OnClickNotesOnly()
    {
        _route.NotesOnly = _notesOnly.Checked;
    }
    void OnClickFilterMidiControlChanges()
    {
        // The Filter MIDI Control Changes checkbox writes the key-range visible flag.
        _route.SetKeyRangeVisible(_filterMidiControlChanges.Checked);
    }

    void OnChangeReplaceMidiPatchChanges()
    {
        // The Replace combo's selected color is stored as the key-range color.
        _route.SetKeyRangeColor(_replaceMidiPatchChanges.SelectedItem);
    }
    void OnChangeReplaceBankSelect()
    {
        // The text is stored as typed on each change, with no parsing.
        _route.SetKeyRangeText(_replaceBankSelect.Text);
    }
    void OnChangeVelocityCurveInputMin()
    {
        // The four curve bounds are stored from ReadValue. The refresh wrapper then redraws the
        // plot.
        _route.VelocityCurve.InputMin = _editInputMin.ReadValue();
    }
    void OnChangeVelocityCurveInputMax()
    {
        _route.VelocityCurve.InputMax = _editInputMax.ReadValue();
    }
    void OnChangeVelocityCurveOutputMin()
    {
        _route.VelocityCurve.OutputMin = _editOutputMin.ReadValue();
    }
    void OnChangeVelocityCurveOutputMax()
    {
        _route.VelocityCurve.OutputMax = _editOutputMax.ReadValue();
    }
    void OnChangeCurveAmount()
    {
        // Inverse of the refill mapping: a slider value of 0 gives -1, 0.5 gives 0, and 1 gives 1.
        _route.VelocityCurve.CurveAmount = _sliderCurveAmount.Value*2-1;
    }
    void OnChangeCurveKindToExpand()
    {
        // Each radio button only sets the curve kind. The selection shown on refill comes from the
        // integer index.
        _route.VelocityCurve.CurveKind = CurveKind.ExpandCompress;
    }
    void OnChangeCurveKindToEnhance()
    {
        _route.VelocityCurve.CurveKind = CurveKind.Enhance;
    }

    /// <summary>
    /// Plot function sampled by LinePlot. It returns 0 when no route or curve is attached, so the
    /// plot shows a flat line; otherwise it returns the curve's output for x.
    /// </summary>
    double CurveFn(double x)
    {
        if (_route==null || _route.VelocityCurve==null)
            return 0;

        return (float)_route.VelocityCurve.ApplyCurve(x);
    }

    void OnChangeLockKeyTabField()
    {
        // Writes the flag, then updates the width field's enabled state, because no refill runs
        // during a guarded edit.
        _route.SetSourceProgramNumberEnabled(_lockKeyTabFields.Checked);
        UpdateKeyTabUi();
    }

    void OnChangeKeyTabFieldWidth()
    {
        _route.SetSourceProgramNumber(_editKeyTabFieldWidth.ReadValue());
    }

    void OnChangeEnableLimits()
    {
        // Writes the flag, then updates the limit fields' enabled state, for the same reason.
        _route.SetConditionCcEnabled(_limitsEnabled.Checked);
        UpdateLimitsUi();
    }

    void OnChangeLimits()
    {
        // The parsed controller is stored on the route as its condition controller.
        _route.SetConditionCc(_limits.ParseValue());
    }

    void OnChangeLimitsOperator()
    {
        // The selected operator becomes the route's ConditionOperator. This, along with the value
        // below, is only editable while limits are enabled.
        _route.ConditionOperator = _limitsOperator.SelectedItem;
    }

    void OnChangeLimitsValue()
    {
        // The spinner value becomes the value the condition controller is compared against.
        _route.ConditionValue = _limitsValue.ReadValue();
    }
}
