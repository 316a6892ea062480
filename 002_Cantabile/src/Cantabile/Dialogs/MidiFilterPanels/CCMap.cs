/*
 * Edits a CC map MIDI filter item, which maps a source controller and value range onto a target
 * controller and range. It also sets a new channel, a copy flag and an out-of-range mode. Each
 * side has a controller kind combo whose selection is pushed into that side's controller number
 * and min/max value fields. OnUpdateDisplay and OnApplyEdits copy the item into and out of the
 * controls that CreateLayout stored. Incoming MIDI is not passed on while any target field has
 * focus.
 */
using System;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class CCMap : MidiFilterPanel
    {
        public CCMap(Cantabile.Core.MidiFilterItem item) :base(item)
        {
            // Throws InvalidCastException if the item is not a CC map item.
            _item = (Cantabile.Core.MidiFilterItemCCMap)item;
        }

        private Cantabile.Core.MidiFilterItemCCMap _item;

        MidiChannelBar _channelMask;
        /// <summary>
        /// Each side has a kind combo, a controller number and a min/max range. The combo's
        /// selection sets how the other three fields on its row are configured.
        /// </summary>
        ControllerKindCombo _sourceControllerKind;
        CCNumberField _sourceController;
        CCValueField _sourceValueMin;
        CCValueField _sourceValueMax;
        ControllerKindCombo _targetControllerKind;
        CCNumberField _targetController;
        CCValueField _targetValueMin;
        CCValueField _targetValueMax;
        ChannelCombo _newChannel;
        CheckBox _duplicate;
        ComboBox<Cantabile.Core.OutOfRangeMode> _outOfRangeMode;

        public override View CreateLayout()
        {
            // The grid has five auto-sized columns, so its fifteen children make three rows of
            // five. The header row is a blank cell, three captions and another blank cell, so the
            // Range caption sits over the min column only. The From and To rows are each a label,
            // kind combo, controller, min field and max field.
            var root = new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[] 
                    { 
                        new Label(Translation.T("A&pply to Channels:")),
                        _channelMask = new MidiChannelBar{ Changed=OnChanged },

                        new GridLayout
                        {
                            Columns = GridMetrics.Repeat(5, GridSizing.Auto),
                            ColumnSpacing = 10,
                            RowSpacing = 5,
                            InitSubViews = new View[]
                            {
                                new View(),
                                new TextView(Translation.T("Controller Kind")),
                                new TextView(Translation.T("Controller")),
                                new TextView(Translation.T("Range")),
                                new View(),

                                new Label(Translation.T("&From:")), 
                                _sourceControllerKind = new ControllerKindCombo 
                                { 
                                    SelectionChanged=()=>
                                    {
                                        // Updates all three source fields to the newly chosen kind
                                        // before OnChanged is raised, so the change notification
                                        // follows fields that already use the new kind.
                                        _sourceController.ControllerKind = _sourceControllerKind.SelectedItem;
                                        _sourceValueMin.SetControllerKind(_sourceControllerKind.SelectedItem);
                                        _sourceValueMax.SetControllerKind(_sourceControllerKind.SelectedItem);
                                        OnChanged();
                                    }
                                }, 
                                _sourceController = new CCNumberField{}.WithAction((x)=>x.TextChanged = OnChanged), 
                                _sourceValueMin = new CCValueField{}.WithAction((x)=>x.TextChanged = OnChanged), 
                                _sourceValueMax = new CCValueField{}.WithAction((x)=>x.TextChanged = OnChanged),

                                new Label(Translation.T("&To:")), 
                                _targetControllerKind = new ControllerKindCombo
                                {
                                    SelectionChanged=()=> 
                                    {
                                        // Does the same for the target side as the source combo
                                        // does for its fields.
                                        _targetController.ControllerKind = _targetControllerKind.SelectedItem;
                                        _targetValueMin.SetControllerKind(_targetControllerKind.SelectedItem);
                                        _targetValueMax.SetControllerKind(_targetControllerKind.SelectedItem);
                                        OnChanged();
                                    }
                                },
                                _targetController = new CCNumberField { HasSame=true}.WithAction((x)=>x.TextChanged = OnChanged), 
                                _targetValueMin = new CCValueField{}.WithAction((x)=>x.TextChanged = OnChanged), 
                                _targetValueMax = new CCValueField{}.WithAction((x)=>x.TextChanged = OnChanged)
                            }
                        },

                        new LinearLayout(Orientation.Horizontal)
                        {
                            Gravity = Gravity.TopCenter,
                            Height=Cantabile.Gui.Controls.Sizing.Auto,
                            Spacing=10,
                            InitSubViews = new View[] 
                            {
                                new Label(Translation.T("&New Channel:")),
                                _newChannel = new ChannelCombo ( ) { SelectionChanged=OnChanged },
                                _duplicate = new CheckBox(Translation.T("&Copy Event")){Click=OnChanged},
                                new Label(Translation.T("&Out of range:")),
                                _outOfRangeMode = new OutOfRangeCombo { SelectionChanged=OnChanged },
                            }
                        }
                    } 
            };

            return root;
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _sourceControllerKind.SelectedItem = _item.SourceControllerKind;
            // In this method each field gets its controller kind before its Value is assigned.
            // Each field therefore has the right kind set when it receives the value.
            _sourceController.ControllerKind = _item.SourceControllerKind;
            _sourceController.Value=_item.SourceController;
            _sourceValueMin.SetControllerKind(_item.SourceControllerKind);
            _sourceValueMin.Value=_item.SourceValueMin;
            _sourceValueMax.SetControllerKind(_item.SourceControllerKind);
            _sourceValueMax.Value=_item.SourceValueMax;
            _targetControllerKind.SelectedItem = _item.TargetControllerKind;
            _targetController.ControllerKind = _item.TargetControllerKind;
            _targetController.Value=_item.TargetController;
            _targetValueMin.SetControllerKind(_item.TargetControllerKind);
            _targetValueMin.Value=_item.TargetValueMin;
            _targetValueMax.SetControllerKind(_item.TargetControllerKind);
            _targetValueMax.Value=_item.TargetValueMax;
            _newChannel.SelectedItem = _item.NewChannel;
            _duplicate.Checked=_item.Duplicate;
            _outOfRangeMode.SelectedItem=_item.OutOfRangeMode;
        }

        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            // Kinds are read from the combos rather than from the fields, because the combos are
            // where the user picks them.
            _item.SourceControllerKind = _sourceControllerKind.SelectedItem;
            _item.SourceController = _sourceController.Value;
            _item.SourceValueMin=_sourceValueMin.Value;
            _item.SourceValueMax=_sourceValueMax.Value;
            _item.TargetControllerKind = _targetControllerKind.SelectedItem;
            _item.TargetController = _targetController.Value;
            _item.TargetValueMin=_targetValueMin.Value;
            _item.TargetValueMax=_targetValueMax.Value;
            _item.NewChannel=_newChannel.SelectedItem;
            _item.Duplicate=_duplicate.Checked;
            _item.OutOfRangeMode=_outOfRangeMode.SelectedItem;
        }

        /// <summary>
        /// MIDI arriving while the target controller, target min or target max field has focus is
        /// dropped here. Source fields and other controls still pass it on to the base handler.
        /// </summary>
        public override void OnMidiData(View focus, Cantabile.Core.MidiEvent midi)
        {
            if (focus == _targetController || focus == _targetValueMax || focus == _targetValueMin)
                return;

            base.OnMidiData(focus, midi);
        }

        /// <summary>
        /// A combo box of controller kinds that shows each kind with the text from the CC map
        /// item's FormatControllerKind.
        /// </summary>
        public class ControllerKindCombo : ComboBox<ControllerKind>
        {
            protected override string OnFormatItem(ControllerKind item)
            {
                return Cantabile.Core.MidiFilterItemCCMap.FormatControllerKind(item);
            }
        }
    }
}
