/*
 * Provides the editor panel for a sysex-decoder filter item. It holds a sysex pattern to match,
 * one send channel, a controller kind, controller number and value, and a suppress flag.
 * CreateLayout creates and stores the controls, and it must run before OnUpdateDisplay and
 * OnApplyEdits, which copy values between those controls and the item in opposite directions. Both
 * of those methods end by calling ShowSysexError, so the pattern label always shows the item's
 * current SysexPatternError. MIDI input is passed straight to the base class.
 */
using Topten.GuiKit;
using Cantabile.Utils;
using Cantabile.Core;

namespace Cantabile.Dialogs.MidiFilterPanels
{
	public class SysexDecoder : MidiFilterPanel
	{
		public SysexDecoder(MidiFilterItem item) : base(item)
		{
			_item = (MidiFilterItemSysexDecoder)item;
		}

		public override View CreateLayout()
		{
			// The channel bar is set to single selection because the item stores one Channel
			// rather than a mask.
			var layout = new LinearLayout(Orientation.Vertical)
			{
				Spacing=5,

				InitSubViews = new View[]
				{
					_sysexLabel=new Label("X")
					{
						Width=-1,
					},
					new LinearLayout(Orientation.Horizontal)
					{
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
									// The lambda reads the pattern field only when the menu calls
									// it. The field is assigned earlier in this same initializer,
									// so the lambda returns the live text field.
									return _sysexPattern;
								}),
								PopupMenuAlignment = Gravity.Right,
							},
						}
					},
					new Label(Translation.T("&Send on channel:")),
					_channelMask = new MidiChannelBar
					{
						Changed = OnChanged,
						MultiSelect = false,
						HasSameButton = false,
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
									// The new kind is pushed into both the number and value fields
									// before OnChanged runs, so those fields already follow the
									// new kind when the edit is reported.
									_controller.ControllerKind = _controllerKind.SelectedItem;
									_value.SetControllerKind(_controllerKind.SelectedItem);
									OnChanged();
								},
							},

							// Row 2
							new Label(Translation.T("Controller &Number:")),
							_controller=new CCNumberField{ HasAny=true, TextChanged=OnChanged, },


							// Row 3
							new Label(Translation.T("&Value:")),
							_value=new CCValueField { HasAny=true, TextChanged = OnChanged, },


							// Row 4
							_suppress=new CheckBox(Translation.T("&Supress Sys-ex"))
							{
								Click=OnChanged,
							}
						}
					},
				}
			};

			return layout;
		}

		protected override void OnUpdateDisplay()
		{
			_channelMask.Channel = _item.Channel;
			_controllerKind.SelectedItem = _item.ControllerKind;
			// The kind is given to the number and value fields before their values are assigned,
			// which is the same order the combo handler uses.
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
			_item.Channel = _channelMask.Channel;
			_item.ControllerKind = _controllerKind.SelectedItem;
			_item.Controller = _controller.Value;
			_item.Value = _value.Value;
			_item.SysexPattern = _sysexPattern.Text;
			_item.Suppress = _suppress.Checked;
			// This refreshes the label from the item after the new pattern has been stored, so it
			// shows the error state for the text just applied.
			ShowSysexError();
		}
		

		/// <summary>
		/// Builds the label from the translated heading and adds the item's error message only when
		/// one is present. A null error leaves just the heading.
		/// </summary>
		void ShowSysexError()
		{
			string s = Translation.T("Match Syse&x:");
			if (_item.SysexPatternError != null)
			{
				s += string.Format(Translation.T(" (Error: {0})"), _item.SysexPatternError);
			}
			_sysexLabel.Text = s;
		}

		public override void OnMidiData(View focus, MidiEvent midi)
		{
			// This panel adds no MIDI-learn behaviour of its own.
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
		MidiFilterItemSysexDecoder _item;
	}
}
