/*
 * Provides the editor panel for a sysex-encoder filter item. It holds a multi-channel mask, a
 * controller kind, controller number and value, a suppress flag, and a sysex pattern to generate.
 * CreateLayout stores each control in a field, and OnUpdateDisplay and OnApplyEdits depend on
 * those fields, so layout must come first. The two methods copy the same six settings in opposite
 * directions and both refresh the pattern label from the item's SysexPatternError. MIDI input is
 * not handled here beyond the base class.
 */
using Topten.GuiKit;
using Cantabile.Utils;
using Cantabile.Core;

namespace Cantabile.Dialogs.MidiFilterPanels
{
	public class SysexEncoder : MidiFilterPanel
	{
		public SysexEncoder(MidiFilterItem item) : base(item)
		{
			_item = (MidiFilterItemSysexEncoder)item;
		}

		public override View CreateLayout()
		{
			// The layout places the controller rows before the pattern row. The channel bar allows
			// multiple selection because this item stores a ChannelMask rather than the single
			// Channel the decoder uses.
			var layout = new LinearLayout(Orientation.Vertical)
			{
				Spacing=5,

				InitSubViews = new View[]
				{
					new Label(Translation.T("&Channels:")),
					_channelMask = new MidiChannelBar
					{
						Changed = OnChanged,
						MultiSelect = true,
					},

					new GridLayout()
					{
						Height = AutoSize,
						Columns = GridMetrics.Repeat(5, AutoSize),
						ColumnSpacing = 10,
						RowSpacing = 5,

						InitSubViews = new View[]
						{
							// Row 1
							new Label(Translation.T("Controller &Kind:")),
							_controllerKind = new CCMap.ControllerKindCombo
							{
								ColumnSpan=4,
								SelectionChanged= () =>
								{
									// Kind changes reach the number and value fields first, then
									// OnChanged reports the edit.
									_controller.ControllerKind = _controllerKind.SelectedItem;
									_value.SetControllerKind(_controllerKind.SelectedItem);
									OnChanged();
								},
							},

							// Row 2
							new Label(Translation.T("Controller &Number:")),
							_controller=new CCNumberField { HasAny=true, TextChanged=OnChanged, },

							// Row 3
							new Label(Translation.T("&Value:")),
							_value=new CCValueField { HasAny=true, TextChanged = OnChanged, },

							// Row 4
							_suppress=new CheckBox(Translation.T("&Suppress"))
							{
								Click=OnChanged,
							}
						}
					},

					_sysexLabel=new Label("X")
					{
						Width=-1,
					},
					new LinearLayout(Orientation.Horizontal)
					{
						Gravity = Gravity.CenterVertical,
						Height = AutoSize,
						Spacing = 5,
						InitSubViews = new View[]
						{
							_sysexPattern=new TextField
							{
								Width = -1,
								TextChanged = OnChanged,
							},
							new Button("▶")
							{
								MinHeight = 22,
								PopupMenu = new SysexVariableMenu(()=>
								{
									// The lambda is evaluated when the menu needs its target
									// field. By then _sysexPattern has been assigned earlier in
									// this initializer, so the menu works on the live text field.
									return _sysexPattern;
								}),
								PopupMenuAlignment = Gravity.Right,
							},
						}
					},
				}
			};

			return layout;
		}

		protected override void OnUpdateDisplay()
		{
			_channelMask.ChannelMask = _item.ChannelMask;
			_controllerKind.SelectedItem = _item.ControllerKind;
			// The kind is set on the number and value fields before their values, in the same
			// order as the combo handler.
			_controller.ControllerKind = _item.ControllerKind;
			_controller.Value = _item.Controller;
			_value.SetControllerKind(_item.ControllerKind);
			_value.Value = _item.Value;
			_sysexPattern.Text = _item.SysexPattern;
			_suppress.Checked = _item.Suppress;
			ShowSysexError();
		}

		protected override void OnApplyEdits()
		{
			_item.ChannelMask = _channelMask.ChannelMask;
			_item.ControllerKind = _controllerKind.SelectedItem;
			_item.Controller = _controller.Value;
			_item.Value = _value.Value;
			_item.SysexPattern = _sysexPattern.Text;
			_item.Suppress = _suppress.Checked;
			// This is called after SysexPattern has been written, so the label reflects the error
			// for the pattern just applied.
			ShowSysexError();
		}

		/// <summary>
		/// Uses the "Generate" heading, with the item's error appended in translated form only when
		/// SysexPatternError is not null.
		/// </summary>
		void ShowSysexError()
		{
			string s = Translation.T("Generate Syse&x:");
			if (_item.SysexPatternError != null)
			{
				s += string.Format(Translation.T(" (Error: {0})"), _item.SysexPatternError);
			}
			_sysexLabel.Text = s;
		}


		public override void OnMidiData(View focus, MidiEvent midi)
		{
			// This panel adds nothing to the inherited MIDI handling.
			base.OnMidiData(focus, midi);
		}

		// Controls
		MidiChannelBar _channelMask;
		CCMap.ControllerKindCombo _controllerKind;
		CCNumberField _controller;
		CCValueField _value;
		TextField _sysexPattern;
		Label _sysexLabel;
		CheckBox _suppress;

		// Item
		MidiFilterItemSysexEncoder _item;
	}
}
