/*
 * Edits a filter item that maps a range of one MIDI controller's values onto a range of a
 * parameter of the owning object's automation target. The parameter combo lists the target's
 * parameter ids and shows their names. When the owner has no automation target, every control in
 * the panel is disabled. OnUpdateDisplay and OnApplyEdits copy the same seven values between the
 * item and the controls, converting the parameter range from double to float on the way back.
 * While a source range field has focus, moving the chosen source controller fills that field in.
 */
using Cantabile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using static Cantabile.Translation;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class ParameterAutomation : MidiFilterPanel
    {
        MidiFilterItemParameterAutomation _item;
        MidiChannelBar _channelMask;
        CCNumberField _sourceController;
        CCValueField _sourceMin;
        CCValueField _sourceMax;
        /// <summary>
        /// Holds parameter ids. Their names come from the automation target through FormatItem.
        /// </summary>
        ComboBox<long> _param;
        /// <summary>
        /// The layout limits both parameter range fields to 0 to 1 in steps of 0.01.
        /// </summary>
        DoubleField _paramMin;
        DoubleField _paramMax;

        public ParameterAutomation(MidiFilterItem item)
            : base(item)
        {
            _item = (MidiFilterItemParameterAutomation)item;
        }

        public override View CreateLayout()
        {
            // Read once when the layout is built. The combo's item formatter captures this same
            // reference.
            var target = _item.Owner.AutomationTarget;

            var root = new LinearLayout()
            {
                Orientation = Orientation.Vertical,
                Spacing = 5,
                InitSubViews =
                {
                    new Label(T("A&pply to Channel:")),
                    _channelMask = new MidiChannelBar()
                    {
                        Changed = OnChanged,
                    },
                    new GridLayout()
                    {
                        Columns = GridMetrics.Repeat(6, Star.One),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        InitSubViews =
                        {
                            new Label(T("&Source Controller:")),
                            _sourceController = new CCNumberField()
                            {
                                TextChanged = OnChanged,
                                HasSame = false,
                            },
                            new Label(T("Range")),
                            _sourceMin = new CCValueField()
                            {
                                TextChanged = OnChanged,
                                Width = 55,
                            },
                            new Label(T("to")),
                            _sourceMax = new CCValueField()
                            {
                                TextChanged = OnChanged,
                                Width = 55,
                            },

                            new Label(T("&Target Parameter:")),
                            _param = new ComboBox<long>()
                            {
                                SelectionChanged = OnChanged,
                                FormatItem = (id) => target.GetParameterNameById(id),
                            },
                            new Label(T("Range")),
                            _paramMin = new DoubleField()
                            {
                                TextChanged = OnChanged,
                                Step = 0.01,
                                MinValue = 0,
                                MaxValue = 1,
                                Width = 55,
                            },
                            new Label(T("To")),
                            _paramMax = new DoubleField()
                            {
                                TextChanged = OnChanged,
                                Step = 0.01,
                                MinValue = 0,
                                MaxValue = 1,
                                Width = 55,
                            },
                        },
                    },
                },
            };

            // The controls are created either way, so the fields exist for OnUpdateDisplay and
            // OnApplyEdits. Without a target they are only disabled, and the combo stays empty.
            if (target == null)
            {
                root.AllSubViews(false).ForEach(x => x.Enabled = false);
            }
            else
            {
                // Only the ids are kept as combo items.
                _param.Items.AddRange(target.GetParametersById().Select(x => x.Key));
            }

            return root;
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _sourceController.Value = _item.SourceController;
            _sourceMin.Value = _item.SourceMin;
            _sourceMax.Value = _item.SourceMax;
            _param.SelectedItem = _item.Param;
            _paramMin.Value = _item.ParamMin;
            _paramMax.Value = _item.ParamMax;
        }

        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.SourceController = _sourceController.Value;
            _item.SourceMin = _sourceMin.Value;
            _item.SourceMax = _sourceMax.Value;
            _item.Param = _param.SelectedItem;
            // The fields hold doubles while the item stores floats, so the range is narrowed here.
            _item.ParamMin = (float)_paramMin.Value;
            _item.ParamMax = (float)_paramMax.Value;
        }

        /// <summary>
        /// Example: with the source controller set to 7, moving CC 7 to 100 while the first range
        /// field has focus sets that field to 100. Messages for other controllers, or arriving
        /// while other fields have focus, leave the fields alone. The base handler receives every
        /// event afterwards.
        /// </summary>
        public override void OnMidiData(View focus, MidiEvent midi)
        {
            if (focus == _sourceMin || focus == _sourceMax)
            {
                if (midi.IsController && midi.ControllerNumber == _sourceController.Value)
                {
                    ((CCValueField)focus).Value = midi.ControllerValue;
                }
            }

            base.OnMidiData(focus, midi);
        }
    }
}
