/*
 * Shows one Binding as a table row and lets the user edit it in place. The row has a left strip
 * with a gripper, an activity light and four toggle buttons, followed by eleven slot buttons.
 * Those buttons cover source object, source point, event kind, controller, condition, target
 * object, target point, action kind, action controller, value mapping and notes. Init attaches the
 * row to a binding: it subscribes to Changed and Activity and calls UpdateDisplay, which rebuilds
 * every button's text and visibility from the binding's current state. Popups, dialogs and
 * quick-entry handlers write straight to binding properties, so the displayed text is refreshed
 * through UpdateDisplay rather than by the handlers. OnRetireView undoes the subscriptions, and
 * commands reach this row through the CommandDispatcher returned from GetCommandTarget.
 */
using System;
using System.Linq;
using Cantabile.Core;
using Topten.RichTextKit;
using Topten.GuiKit;
using Cantabile.Bindable;
using Cantabile.Bindable.Live;
using Cantabile.Dialogs;
using Cantabile.Utils;
using static Topten.GuiKit.Platform;

namespace Cantabile
{
	public partial class BindingSlot : TableRow, IProvideCommandTarget, IViewWithActiveObject
	{
		/// <summary>
		/// Builds the whole view tree up front. The click, popup and quick-entry handlers wired
		/// here all dereference _binding, which is only assigned by Init, so Init has to run before
		/// the row is used.
		/// </summary>
		public BindingSlot() : base("TableRow_ChildItem")
		{
			// The dispatcher wraps this instance so methods marked with a Command attribute, such
			// as OnInvokeBinding, can be reached through GetCommandTarget.
			_commandDispatcher = new CommandDispatcher(this);
			// Subviews are listed in column order. Each button is also captured in a field inline,
			// so UpdateDisplay can change its text and state later without looking it up.
			InitSubViews = new View[]
			{
				new LinearLayout(Orientation.Horizontal)
				{
					// The left strip groups the gripper, activity indicator and symbol buttons
					// into one horizontal cell. Both the bidi and schedule buttons are marked Gone
					// unless the edition has the BidiBindings feature.
					Gravity = Gravity.Left | Gravity.Top,
					InitSubViews = new View[]
					{
						new Gripper(),
						_activity = new MidiActivityIndicator
						{
							Id="indicatorActivity",
							MarginLeft=2+20,
						},
						_enabledButton = new SymbolButton("SlotEnableButton")
						{
							Id="buttonEnabled",
							InternalId = 3,
							Click = () => { _binding.Enabled = !_binding.Enabled; },
							TooltipInfo = new CantabileTooltipInfo(Translation.T("Enabled"), Translation.T("Enables or disables this binding.")),
							TakesFocusOnClick = false,
							PointerLock = () => MainWindow.Instance.IsPointerLocked(),
						},
						_bidiButton = new SymbolButton("SlotBidiButton")
						{
							Id="buttonBidiMode",
							InternalId = 4,
							Click = OnBidiButtonClick,
							Gone = !Edition.Has(Cantabile.Feature.BidiBindings),
							TakesFocusOnClick = false,
							PointerLock = () => MainWindow.Instance.IsPointerLocked(),
						},
						_scheduleButton = new SymbolButton("SlotStopwatchButton")
						{
							Id="buttonSchedule",
							InternalId = 5,
							Click = OnScheduleButtonClick,
							TooltipInfo = new CantabileTooltipInfo(Translation.T("Delays"), Translation.T("Configures delays and scheduling for this binding.")),
							Gone = !Edition.Has(Feature.BidiBindings),
							TakesFocusOnClick = false,
							PointerLock = () => MainWindow.Instance.IsPointerLocked(),
						},
						_playButton = new SymbolButton("SlotPlayButton")
						{
							Id="buttonInvokeBinding",
							InternalId = 6,
							Click = () => { _binding.UserInvoke(); },
							TooltipInfo = new CantabileTooltipInfo(Translation.T("Invoke Binding"), Translation.T("Triggers the target of this binding (for testing, not available on all bindings).")),
							TakesFocusOnClick = false,
							PointerLock = () => MainWindow.Instance.IsPointerLocked(),
						},
					}
				},
				_source = new SlotButton("")
				{ 
					Id="buttonSource",
					InternalId = 7,
					DisclosureArrowClick=OnSourcePopup,
					HasDisclosureArrow=true,
					GetContextMenu=GetContextMenu,
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Source Object"), Translation.T("The source object for this binding.  Changes on this object will trigger the binding and invoke the target action.")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
				_sourcePoint = new SlotButton("")
				{ 
					Id="buttonSource", 
					InternalId = 8,
					TrackPopup=OnSourcePointPopup,
					QuickEntry=OnSourcePointQuickEntry,
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Binding Source"), Translation.T("Changes or events on this object will trigger the binding and invoke the target action.")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
				_eventKind = new SlotButton("")
				{ 
					Id="buttonSourceEvent", 
					InternalId = 9,
					TrackPopup=OnEventKindPopup,
					Click=OnEventKindClick, 
					QuickEntry=OnEventKindQuickEntry,
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Source Event"), Translation.T("The event that should trigger this binding. eg: MIDI Control Change (CC) event")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
				_eventController = new SlotButton("")
				{ 
					Id="buttonSourceController", 
					InternalId = 10,
					TrackPopup=OnEventControllerPopup,
					Click=OnEventControllerClick, 
					QuickEntry=OnEventControllerQuickEntry,
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Source Controller"), Translation.T("The source controller that should trigger this binding. eg: The CC number")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
				_condition = new SlotButton("")
				{ 
					Id="buttonCondition", 
					InternalId = 11,
					Click=OnConditionClick, 
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Condition"), Translation.T("Match the source binding value against a condition")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
				_target = new SlotButton("")
				{ 
					Id="buttonTarget", 
					InternalId = 12,
					TrackPopup=OnTargetPopup,
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Binding Target"), Translation.T("The target of this binding. eg: where to send the generated events")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
				_targetPoint = new SlotButton("")
				{ 
					Id="buttonTargetPoint", 
					InternalId = 13,
					TrackPopup=OnTargetPointPopup,
					Click=OnTargetPointClick,
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Binding Target"), Translation.T("The target of this binding. eg: where to send the generated events")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
				_actionKind = new SlotButton("")
				{ 
					Id="buttonAction", 
					InternalId = 14,
					TrackPopup=OnActionKindPopup, 
					Click=OnActionKindClick,
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Target Action"), Translation.T("The MIDI event to send, or the action to perform on the target.")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
				_actionController = new SlotButton("")
				{ 
					Id="buttonActionEvent", 
					InternalId = 15,
					TrackPopup=OnActionControllerPopup,
					Click=OnActionControllerClick, 
					QuickEntry=OnActionControllerQuickEntry,
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Target Controller"), Translation.T("The kind of MIDI event to generate when this binding is triggered.")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
				_valueMapping = new SlotButton("")
				{ 
					Id="buttonValue", 
					InternalId = 16,
					TrackPopup=OnValueMappingPopup, 
					Click=OnValueMappingClick,
					QuickEntry=OnValueMappingQuickEntry,
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Value Mapping"), Translation.T("The value to send from this binding or settings to control how to map values between the binding source and target.")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
				_userNotes = new SlotButton("")
				{ 
					Id="buttonUserNotes", 
					InternalId = 17,
					Click=() =>
					{
						// The notes dialog is seeded with the current notes.
						var dlg=new UserNotesDialog(_binding.UserNotes);
						// Notes are written back only when DoModal returns true, so cancelling
						// leaves the binding untouched.
						if (dlg.DoModal())
						{
							_binding.UserNotes=dlg.UserNotes;
						}
					}, 
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Comments"), Translation.T("Click to enter your own notes and reminders.")),
					PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				},
			};
		}

		/// <summary>
		/// Handles commands sent to this row; it is returned for every command id requested through
		/// IProvideCommandTarget.
		/// </summary>
		CommandDispatcher _commandDispatcher;
		/// <summary>
		/// The binding shown by this row; null before Init and again after OnRetireView.
		/// </summary>
		Binding _binding;
		MidiActivityIndicator _activity;
		SymbolButton _enabledButton;
		SymbolButton _bidiButton;
		SymbolButton _playButton;
		SymbolButton _scheduleButton;
		SlotButton _source;
		SlotButton _sourcePoint;
		SlotButton _eventKind;
		SlotButton _eventController;
		SlotButton _condition;
		SlotButton _target;
		SlotButton _targetPoint;
		SlotButton _actionKind;
		SlotButton _actionController;
		SlotButton _valueMapping;
		SlotButton _userNotes;
		/// <summary>
		/// Supplies the items, in menu order, for the source MIDI event kind popup.
		/// </summary>
		static MidiControllerEventKind[] EventKindsInOrder;
		/// <summary>
		/// Supplies the items, in menu order, for the target MIDI event kind popup.
		/// </summary>
		static MidiControllerEventKind[] TargetEventKindsInOrder;

		public override string OnGetClassName()
		{
			return "BindingSlot";
		}

		/// <summary>
		/// Both handlers are removed before the reference is dropped, so the binding stops calling
		/// UpdateDisplay and OnActivity on a retired view. The null check lets a retire happen
		/// before Init, or a second time, without failing.
		/// </summary>
		protected override void OnRetireView()
		{
			if (_binding != null)
			{
				_binding.Changed -= UpdateDisplay;
				_binding.Activity -= OnActivity;
				_binding = null;
			}

			base.OnRetireView();
		}

		/// <summary>
		/// Subscribes before the first UpdateDisplay, so a change raised during setup still reaches
		/// the row. The explicit UpdateDisplay call fills the row at once instead of waiting for
		/// the first Changed event.
		/// </summary>
		public void Init(Binding assignment)
		{
			_binding = assignment;
			_binding.Changed += UpdateDisplay;
			_binding.Activity += OnActivity;
			UpdateDisplay();
		}

		/// <summary>
		/// Turns null, empty or whitespace-only text into a single dash. For example, "  " becomes
		/// "-" and "Main" is returned unchanged.
		/// </summary>
		static string DashString(string str)
		{
			return string.IsNullOrWhiteSpace(str) ? "-" : str;
		}

		/// <summary>
		/// A delivered event lights the indicator at the active level. An undelivered one shows the
		/// expected level instead.
		/// </summary>
		void OnActivity(bool delivered)
		{
			_activity.SetActivity(delivered ? MidiActivityLevel.ActivityActive : MidiActivityLevel.ActivityExpected);
		}

		/// <summary>
		/// Every field is recomputed from the binding on each call. In the source-event and
		/// target-action sections, each branch sets both the text and the visibility of its
		/// buttons, so a row that changes parameter kind does not keep stale columns.
		/// </summary>
		public void UpdateDisplay()
		{
			// Update color
			Faded = !_binding.EnabledResolved;
			// Fading follows EnabledResolved, while the enabled toggle below follows the raw
			// Enabled flag. A binding can therefore be switched on yet still drawn faded.
			SlotColor = _binding.Color;

			// Update fields
			_playButton.StateDisabled = !_binding.CanUserInvoke || !_binding.EnabledResolved;
			// Both ends are resolved once and reused below. Either one is null when the named
			// object cannot be found.
			var source = _binding.ResolveSource();
			var target = _binding.ResolveTarget();

			_enabledButton.StateChecked = _binding.Enabled;
			// The enabled button also carries the error indicator whenever the binding is in the
			// Error state.
			_enabledButton.StateError = _binding.State == BindingState.Error;

			// Checked means Half or Full; Half additionally sets the alternate state, so the
			// button can show three distinct looks.
			_bidiButton.StateError = _binding.BidiBindingError != null;
			_bidiButton.StateChecked = _binding.BidiMode != BindingBidiMode.Off;
			_bidiButton.StateAlternate = _binding.BidiMode == BindingBidiMode.Half;
			// The tooltip is rebuilt on every update. The error text is appended after a blank
			// line only when an error exists; otherwise the placeholder is filled with an empty
			// string.
			string bidiErrorExtra = "";
			if (_binding.BidiBindingError != null)
			{
				bidiErrorExtra = string.Format(Translation.T("\n\n{0}"), _binding.BidiBindingError);
			}
			_bidiButton.TooltipInfo = new CantabileTooltipInfo(Translation.T("Bi-Direction Binding Mode"), string.Format(Translation.T("Controls bi-direction binding between the source and target.{0}"), bidiErrorExtra));

			// Lit when either a pre-delay is set or the scheduler is anything other than
			// Immediate.
			_scheduleButton.StateChecked = _binding.PreDelay != 0 || _binding.Scheduler != SchedulerType.Immediate;

			// Source name
			var srcBP = _binding.ResolveSourceBindingPoint();
			// The binding points are dereferenced below without null checks; the display code
			// relies on them being resolvable objects.
			var tarBP = _binding.ResolveTargetBindingPoint();

			// An unresolved source still shows the stored object name, so the user can see what is
			// missing.
			_source.Text = source == null ? _binding.SourceObject : source.DisplayName;
			// This text may be replaced by a dash in the MIDI branch below for event kinds that do
			// not use a MIDI channel.
			_sourcePoint.Text = DashString(srcBP.DisplayName);

			// Source event info
			if (srcBP.IsMidi)
			{
				// Event kind
				_eventKind.Text = MidiControllerEvent.EventKindToDisplayString(_binding.SourceMidiEventKind);

				// Controller
				_eventController.Text = MidiControllerEvent.FormatControllerNumber(_binding.SourceMidiEventKind, _binding.SourceController, false);

				// Omni channel
				if (!MidiControllerEvent.DoesUseMidiChannel(_binding.SourceMidiEventKind))
					_sourcePoint.Text = "-";

				// In the MIDI case both the kind and controller columns are shown. Kinds without a
				// channel have already had the source point text replaced by a dash above.
				_eventKind.Visible = true;
				_eventController.Visible = true;
			}
			else if (srcBP.ParameterKind == BindingPointParameterKind.Transient)
			{
				// Transient sources store a keystroke as text. It is parsed to show just the key,
				// and the controller column is hidden.
				var kinfo = PCKeyboard.KEYINFO.Parse(_binding.SourceParameter);
				_eventKind.Text = kinfo.Key;
				_eventController.Text = "-";
				_eventKind.Visible = true;
				_eventController.Visible = false;
			}
			else if (srcBP.ParameterKind == BindingPointParameterKind.TransportPosition ||
					 srcBP.ParameterKind == BindingPointParameterKind.TransportRange ||
					 srcBP.ParameterKind == BindingPointParameterKind.String)
			{
				// These kinds store their parameter as text, which is shown as-is in the event
				// column.
				_eventKind.Text = _binding.SourceParameter;
				_eventController.Text = "-";
				_eventKind.Visible = true;
				_eventController.Visible = false;
			}
			else if (srcBP.ParameterKind != BindingPointParameterKind.None)
			{
				// Any other parameter kind stores an integer in SourceController, which the
				// binding point's own parameter formatter turns into display text.
				_eventKind.Text = srcBP.GetParameters().FormatParameter(_binding.SourceController);
				_eventController.Text = "-";
				_eventKind.Visible = true;
				_eventController.Visible = false;
			}
			else
			{
				// Source points without parameters hide both event columns.
				_eventKind.Text = "-";
				_eventController.Text = "-";
				_eventKind.Visible = false;
				_eventController.Visible = false;
			}

			// Condition
			_condition.Text = DashString(_binding.FormatCondition());
			// The condition text is still computed even when hidden, so the button shows current
			// text if conditions become allowed.
			_condition.Hidden = !_binding.IsConditionAllowed;

			// Target name
			_target.Text = DashString(target == null ? string.Format(Translation.T("(missing target='{0}')"), _binding.TargetObject) : target.DisplayName);
			// A missing target shows "(missing target='name')" with the stored name, rather than a
			// blank.
			_targetPoint.Text = DashString(tarBP.DisplayName);
			// The target point button is only meaningful once the target object resolves.
			_targetPoint.Visible = target != null;

			// Target action
			_actionKind.ColumnSpan = 1;
			// The span and Gone flag are reset before branching, because the Executable and
			// Command branches widen the action column to two cells and collapse the controller
			// column. Without this reset, a row switched back to MIDI would keep the merged
			// layout.
			_actionController.Gone = false;
			if (tarBP.IsMidi)
			{
				// Event kind
				_actionKind.Text = MidiControllerEvent.EventKindToDisplayString(_binding.TargetMidiEventKind);

				// Controller
				if (_binding.TargetMidiEventKind == MidiControllerEventKind.SysEx)
				{
					// SYSEX
					var wip=_binding.SysexExpression ?? "";
					// The SysEx preview is built from a possibly null expression. Text longer than
					// 64 characters is cut and followed by "...", so a 100-character script shows
					// 67 characters. Newlines in the kept part become spaces to keep the preview
					// on one line.
					if (wip.Length > 64)
						wip=wip.Substring(0, 64) + "...";
					wip = wip.Replace("\n", " ");
					_actionController.Text = string.IsNullOrEmpty(wip) ? Translation.T("(no data)") : wip;
				}
				else
				{
					// Non-SysEx kinds format TargetParameter as a controller number, passing true
					// for the target side.
					_actionController.Text = MidiControllerEvent.FormatControllerNumber(_binding.TargetMidiEventKind, _binding.TargetParameter, true);
				}

				// Omni channel
				if (!MidiControllerEvent.DoesUseMidiChannel(_binding.TargetMidiEventKind))
					_targetPoint.Text = "-";

				// MIDI targets show both the action kind and controller columns.
				_actionController.Visible = true;
				_actionKind.Visible = true;
			}
			else if (tarBP.ParameterKind == BindingPointParameterKind.Executable)
			{
				// Shows the configured command line, or a placeholder when none has been entered.
				if (string.IsNullOrEmpty(_binding.ScriptCommand))
				{
					_actionKind.Text = Translation.T("(not configured)");
				}
				else
				{
					_actionKind.Text = _binding.ScriptCommand;
				}
				// The command line takes both action columns, and the controller column is removed
				// from layout.
				_actionKind.ColumnSpan = 2;
				_actionController.Text = "-";
				_actionKind.Visible = true;
				_actionController.Gone = true;
			}
			else if (tarBP.ParameterKind == BindingPointParameterKind.Command)
			{
				// GUI commands are stored by id and shown by the name CommandList reports for that
				// id.
				if (string.IsNullOrEmpty(_binding.GuiCommand))
				{
					_actionKind.Text = Translation.T("(not configured)");
				}
				else
				{
					_actionKind.Text = CommandList.Instance.NameOfCommand(_binding.GuiCommand);
				}
				_actionController.Text = "-";
				_actionKind.Visible = true;
				_actionKind.ColumnSpan = 2;
				_actionController.Gone = true;
			}
			else if (tarBP.ParameterKind != BindingPointParameterKind.None)
			{
				// Other parameter kinds format the integer TargetParameter through the target
				// point's own formatter.
				_actionKind.Text = tarBP.GetParameters().FormatParameter(_binding.TargetParameter);
				_actionController.Text = "-";
				_actionKind.Visible = true;
				_actionController.Visible = false;
			}
			else
			{
				// Targets without parameters hide both action columns.
				_actionKind.Text = "-";
				_actionController.Text = "-";
				_actionKind.Visible = false;
				_actionController.Visible = false;
			}

			// Mapping description
			switch (_binding.MappingKind)
			{
				// No mapping applies, so the value column is hidden.
				case BindingMappingKind.None:
					_valueMapping.Text = "-";
					_valueMapping.Visible = false;
					break;

				case BindingMappingKind.Invalid:
					// The invalid label stays visible so the user can click it;
					// OnValueMappingClick then explains what to change.
					_valueMapping.Text = Translation.T("(Invalid Binding)");
					_valueMapping.Visible = true;
					break;

				case BindingMappingKind.BooleanRange:
					// Only Invert reads "Inverted"; every other switch mode reads "Normal".
					_valueMapping.Text = _binding.SwitchMode == SwitchMode.Invert ? Translation.T("Inverted") : Translation.T("Normal");
					_valueMapping.Visible = true;
					break;

				case BindingMappingKind.LatchMode:
					// Latch modes are shown through LatchModeString.
					_valueMapping.Text = LatchModeString(_binding.LatchMode);
					_valueMapping.Visible = true;
					break;

				case BindingMappingKind.Value:
					// Without a sequence, the single value is held in TargetRangeMax. For banked
					// program targets, " - patch (bank)" is appended only when a patch list file
					// is named, loads, and contains both a bank and a patch for that value. Any
					// failed step leaves the plain value.
					if (_binding.TargetSequence == null)
					{
						_valueMapping.Text = Binding.FormatValue(tarBP.Kind, _binding.TargetRangeMax);
						if (tarBP.Kind == BindingPointKind.Banked_Program)
						{
							var filename=_binding.PatchListFileName;
							if (filename!=null)
							{
								var pl=PatchNameList.LoadOrNull(CantabileApp.Instance.ResourceFolder, filename);
								if (pl!=null)
								{
									var(bank, patch)=pl.Find((int)_binding.TargetRangeMax);
									if (bank!=null && patch!=null)
									{
										_valueMapping.Text+=string.Format(" - {0} ({1})", patch.Name, bank.Name);
									}
								}
							}
						}
					}
					else
					{
						// A sequence shows every element formatted for the target kind, joined by
						// the list separator and a space; three values become three entries with
						// two separators.
						_valueMapping.Text = String.Join(BindingValueField.ListSeparator+" ", _binding.TargetSequence.Select(x => Binding.FormatValue(tarBP.Kind, x)));
					}
					_valueMapping.Visible = true;
					break;

				case BindingMappingKind.ValueRange:
					// Shows "min / max" using the target kind's formatting. For example, if the
					// values format as 0 and 127, the text is "0 / 127".
					_valueMapping.Text = string.Format("{0} / {1}", Binding.FormatValue(tarBP.Kind, _binding.TargetRangeMin), Binding.FormatValue(tarBP.Kind, _binding.TargetRangeMax));
					_valueMapping.Visible = true;
					break;

				case BindingMappingKind.MappingRange:
					// Source limits are formatted with the source point's kind and target limits
					// with the target's, giving text like "0,127 → 0,100".
					_valueMapping.Text = string.Format("{0},{1} → {2},{3}", 
						Binding.FormatValue(srcBP.Kind, _binding.SourceRangeMin),
						Binding.FormatValue(srcBP.Kind, _binding.SourceRangeMax),
						Binding.FormatValue(tarBP.Kind, _binding.TargetRangeMin),
						Binding.FormatValue(tarBP.Kind, _binding.TargetRangeMax));
					_valueMapping.Visible = true;
					break;

				case BindingMappingKind.EncodedMapping:
					// Relative encodings carry no absolute source range, so only the target range
					// is shown. Absolute encodings use the same four-value form as MappingRange.
					if (Binding.IsRelativeControllerEncoding(_binding.ControllerEncoding))
					{
						_valueMapping.Text = string.Format(Translation.T("Relative → {0},{1}"),
							Binding.FormatValue(tarBP.Kind, _binding.TargetRangeMin),
							Binding.FormatValue(tarBP.Kind, _binding.TargetRangeMax));
					}
					else
					{
						_valueMapping.Text = string.Format("{0},{1} → {2},{3}", 
							Binding.FormatValue(srcBP.Kind, _binding.SourceRangeMin),
							Binding.FormatValue(srcBP.Kind, _binding.SourceRangeMax),
							Binding.FormatValue(tarBP.Kind, _binding.TargetRangeMin),
							Binding.FormatValue(tarBP.Kind, _binding.TargetRangeMax));
					}
					_valueMapping.Visible = true;
					break;

				case BindingMappingKind.SwitchMode:
					// Uses the command wording: Normal reads "On" and Invert reads "Off".
					_valueMapping.Text = SwitchModeStringForCommand(_binding.SwitchMode);
					_valueMapping.Visible = true;
					break;

				case BindingMappingKind.EncodedIndex:
					// Indexed encodings only show whether the controller encoding is relative or
					// absolute.
					if (Binding.IsRelativeControllerEncoding(_binding.ControllerEncoding))
					{
						_valueMapping.Text = Translation.T("Relative");
					}
					else
					{
						_valueMapping.Text = Translation.T("Absolute");
					}
					_valueMapping.Visible = true;
					break;

				default:
					// Unhandled kinds show their enum name. Visibility is not changed here, so it
					// stays as it was.
					_valueMapping.Text = "NotImpl - " + _binding.MappingKind.ToString();
					break;
			}

			// User Notes
			_userNotes.Text = string.IsNullOrEmpty(_binding.UserNotes) ? "-" : _binding.UserNotes;
		}

		/// <summary>
		/// Maps switch modes to the labels used for command targets. Any mode not listed returns a
		/// dash.
		/// </summary>
		static string SwitchModeStringForCommand(SwitchMode val)
		{
			switch (val)
			{
				case SwitchMode.Normal:
					return Translation.T("On");

				case SwitchMode.Invert:
					return Translation.T("Off");

				case SwitchMode.FastAutoRepeat:
					return Translation.T("Auto-Repeat (Fast)");

				case SwitchMode.SlowAutoRepeat:
					return Translation.T("Auto-Repeat (Slow)");
			}
			return "-";
		}

		/// <summary>
		/// Maps latch modes to labels. Any value not listed returns a dash.
		/// </summary>
		static string LatchModeString(LatchMode val)
		{
			switch (val)
			{
				case LatchMode.Off:
					return Translation.T("Off");

				case LatchMode.On:
					return Translation.T("On");

				case LatchMode.Toggle:
					return Translation.T("Toggle");
			}
			return "-";
		}

		/// <summary>
		/// Opens the learn dialog for this binding within its owning rack.
		/// </summary>
		void OnLearnSource()
		{
			LearnBindingDialog.Present(_binding.OwningRack, null, _binding);
		}

		/// <summary>
		/// Builds the source chooser from the rack's bindable objects that can act as sources,
		/// sorted by display name.
		/// </summary>
		void OnSourcePopup()
		{
			new PopupMenu<IBindingClass>()
			{
				// A null item is placed first; FormatItem shows it as "(learn)" and ClickItem
				// treats it as a request to learn the source.
				LoadItems = new IBindingClass[] { null }.Concat(_binding.OwningRack.GetBindableObjects(true).Where(x => x.IsSource).OrderBy(x => x.DisplayName)),
				FormatItem = x => x == null ? Translation.T("(learn)") : x.DisplayName,
				ClickItem = x => 
				{
					// Choosing the learn entry starts the learn dialog and changes nothing else
					// here.
					if (x == null)
					{
						OnLearnSource();
						return;
					}

					// Objects without indices clear any previous indices before the name is set.
					// For indexed objects, the dialog is seeded with the current indices only when
					// the same object is already selected; otherwise it starts empty. Cancelling
					// that dialog leaves both the indices and the object unchanged.
					if (x.GetIndexCount() == 0)
					{
						_binding.SourceIndicies = null;
						_binding.SourceObject = x.Name;
					}
					else
					{
						var dlg=new BindingIndiciesDialog(x, _binding.SourceObject == x.Name ? (object[]) _binding.SourceIndicies : null);
						if (dlg.DoModal())
						{
							_binding.SourceIndicies =  dlg.SelectedIndicies;
							_binding.SourceObject = x.Name;
						}
					}
				},
				SelectedItem = _binding.ResolveSource() == null ? null : _binding.ResolveSource().Class,
				Title = Translation.T("Choose Source"),
			}.Track(_source, Gravity.Bottom|Gravity.Left);
		}

		/// <summary>
		/// The source point chooser needs a resolved source. If there is none, a warning names the
		/// stored object instead of opening an empty list.
		/// </summary>
		void OnSourcePointPopup()
		{
			var source=_binding.ResolveSource();
			if (source==null)
			{
				MessageBox.Warning(string.Format("'{0}' not found", _binding.SourceObject));
				return;
			}


			new PopupMenu<BindingPoint>()
			{
				// The same flag pair is passed for SelectedIndex below, so the highlighted index
				// lines up with the listed points.
				LoadItems = source.GetBindingPoints(true, false),
				FormatItem = x => x.DisplayName,
				ClickItem = x =>
				{
					// After a point is chosen, OnEventKindClick is handed to PostedCallback.Invoke
					// rather than called inside the click handler. It then resolves the new point
					// and opens the parameter dialog that point needs, if any.
					_binding.SourceBindingPoint = x.UniqueName;
					PostedCallback.Invoke(OnEventKindClick);
				},
                SelectedIndex = source.GetBindingPoints(true, false).IndexWhere(x => x.UniqueName == _binding.SourceBindingPoint),
				Title = Translation.T("Choose ") + source.GetBindingPointPickerTitle(false),
			}.Track(_sourcePoint, Gravity.Bottom|Gravity.Left);
		}

		bool OnSourcePointQuickEntry(string str)
		{
			// Returning false tells the caller the entry was not applied when no source resolves.
			var source=_binding.ResolveSource();
			if (source ==null)
				return false;
			// The points are materialised into a list so their count can bound the parse and the
			// parsed value can index into them.
			var points=source.GetBindingPoints(true, false).ToList();

			var idx = IntegerText.Parse(str, 0, points.Count-1);
			// The parsed number is an index into the point list, and the list's count bounds the
			// accepted range. For example, with 17 points, input 3 picks the fourth point and input
			// 17 is rejected by the parse.
			_binding.SourceBindingPoint = points[idx].UniqueName;
			return true;
		}

		void OnEventKindPopup()
		{
			// MIDI points offer event kinds. IntegerPopup points offer values from their
			// parameters, but only when those parameters implement IBindableParametersPopup. Any
			// other point opens nothing.
			var srcBP=_binding.ResolveSourceBindingPoint();

			// MIDI?
			if (srcBP.IsMidi)
			{
				new PopupMenu<MidiControllerEventKind>()
				{
					LoadItems = EventKindsInOrder,
					FormatItem = x => MidiControllerEvent.EventKindToDisplayString(x),
					ClickItem = x =>
					{
						_binding.SourceMidiEventKind = x;
					},
					SelectedItem = _binding.SourceMidiEventKind,
					Title = Translation.T("Choose MIDI Event Kind"),
				}.Track(_eventKind, Gravity.Bottom|Gravity.Left);
				return;
			}

			if (srcBP.ParameterKind == BindingPointParameterKind.IntegerPopup)
			{
				// The pattern match both tests and casts; parameters without popup support fall
				// through silently.
				if (srcBP.GetParameters() is IBindableParametersPopup parms)
				{
					new PopupMenu<int>()
					{
						LoadItems = parms.EnumParameters(),
						FormatItem = x => parms.FormatParameterTransient(x),
						ClickItem = x =>
						{
							_binding.SourceController = x;
						},
						SelectedItem = _binding.SourceController,
						Title = parms.ParameterPopupTitle,
					}.Track(_eventKind, Gravity.Bottom|Gravity.Left);
				}
			}
		}

		/// <summary>
		/// Each check is independent, but a point has a single ParameterKind, so at most one dialog
		/// opens. Every dialog is seeded with the current value and writes back only on confirm.
		/// Kinds not listed, including MIDI, do nothing on click.
		/// </summary>
		void OnEventKindClick()
		{
			var srcBP=_binding.ResolveSourceBindingPoint();
			if (srcBP.ParameterKind == BindingPointParameterKind.IntegerCustom)
			{
				var dlg = new CustomEventDialog(_binding.SourceController);
				if (dlg.DoModal())
				{
					_binding.SourceController = dlg.EventNumber;
				}
			}

			if (srcBP.ParameterKind == BindingPointParameterKind.Transient)
			{
				var dlg=new PromptKeyDialog(Translation.T("Enter Keystroke"), _binding.SourceParameter);
				if (dlg.DoModal())
				{
					_binding.SourceParameter=dlg.Key;
				}
			}

			if (srcBP.ParameterKind==BindingPointParameterKind.TransportPosition)
			{
				// The stored text is parsed to seed the dialog, and the result is formatted back
				// to text, so SourceParameter keeps its text form.
				var dlg=new TransportPositionDialog(TransportPosition.TryParse(_binding.SourceParameter));
				if (dlg.DoModal())
				{
					_binding.SourceParameter=dlg.Value.Format();
				}
			}

			if (srcBP.ParameterKind==BindingPointParameterKind.TransportRange)
			{
				// Transport ranges follow the same round trip through text as transport positions.
				var dlg=new TransportRangeDialog(TransportRange.TryParse(_binding.SourceParameter));
				if (dlg.DoModal())
				{
					_binding.SourceParameter=dlg.Value.Format();
				}
			}

			if (srcBP.ParameterKind==BindingPointParameterKind.String)
			{
				var dlg=new StringExpressionDialog(_binding.SourceParameter);
				if (dlg.DoModal())
				{
					_binding.SourceParameter=dlg.Value;
				}
			}
		}

		/// <summary>
		/// Typed entry is not accepted for the event kind.
		/// </summary>
		bool OnEventKindQuickEntry(string str)
		{
			return false;
		}

		/// <summary>
		/// For MIDI kinds with a fixed controller list, any integer is parsed and then checked
		/// against that list. Values outside the list raise a FormatException carrying a message.
		/// Program change input is shifted by ProgramNumber.BaseProgram before the check; if that
		/// were 1, typing 1 would store 0. Kinds without a list use their own parsing, and non-MIDI
		/// points return false.
		/// </summary>
		bool OnEventControllerQuickEntry(string str)
		{
			// MIDI?
			if (_binding.ResolveSourceBindingPoint().IsMidi)
			{
				var ctrls = MidiControllerEvent.ControllerNumbers(_binding.SourceMidiEventKind, false);
				if (ctrls != null)
				{
					var controller = IntegerText.Parse(str, null, null);
					if (_binding.SourceMidiEventKind == MidiControllerEventKind.ProgramChange)
						controller -= ProgramNumber.BaseProgram;

					if (!ctrls.Contains(controller))
					{
						throw new FormatException(Translation.T("Invalid controller value"));
					}

					_binding.SourceController = controller;
					return true;
				}


				switch (_binding.SourceMidiEventKind)
				{
					case MidiControllerEventKind.MovePitchWheelAsCC:
						// Pitch wheel moved as CC stores a program mask parsed from the text.
						_binding.SourceController = ProgramMask.Parse(str);
						break;

					case MidiControllerEventKind.RPN:
					case MidiControllerEventKind.NRPN:
					case MidiControllerEventKind.RPN_DataEntry:
					case MidiControllerEventKind.NRPN_DataEntry:
						// RPN and NRPN numbers are limited to 0 through 16383, the range of a
						// 14-bit MIDI parameter number. Other kinds without a controller list
						// return true with nothing stored.
						_binding.SourceController = IntegerText.Parse(str, 0, 16383);
						break;
				}

				return true;
			}

			return false;
		}

		void OnEventControllerPopup()
		{
			// MIDI?
			if (_binding.ResolveSourceBindingPoint().IsMidi)
			{
				// Kinds without a fixed controller list have no popup; OnEventControllerClick
				// handles those through dialogs.
				var ctrls = MidiControllerEvent.ControllerNumbers(_binding.SourceMidiEventKind, false);
				if (ctrls == null)
					return;

				new PopupMenu<int>()
				{
					LoadItems = ctrls,
					FormatItem = x => MidiControllerEvent.FormatControllerNumber(_binding.SourceMidiEventKind, x, false),
					ClickItem = x =>
					{
						_binding.SourceController = x;
					},
					SelectedItem = _binding.SourceController,
					Title = Translation.T("Choose Controller"),
				}.Track(_eventController, Gravity.Bottom|Gravity.Left);
			}
		}

		/// <summary>
		/// Clicking only opens a dialog for MIDI kinds whose numbers are entered free-form, not
		/// chosen from a list.
		/// </summary>
		void OnEventControllerClick()
		{
			// MIDI?
			if (_binding.ResolveSourceBindingPoint().IsMidi)
			{
				switch (_binding.SourceMidiEventKind)
				{
					case MidiControllerEventKind.MovePitchWheelAsCC:
						DoPromptProgramNumber();
						break;

					case MidiControllerEventKind.RPN_DataEntry:
					case MidiControllerEventKind.NRPN_DataEntry:
				    case MidiControllerEventKind.RPN:
					case MidiControllerEventKind.NRPN:
						DoPromptRpnNumber();
						break;
				}
			}
		}

		void DoPromptProgramNumber()
		{
			// The program mask dialog is seeded with the current SourceController and writes the
			// mask back only on confirm.
			var dlg = new ProgramMaskDialog(_binding.SourceController, false);
			if (dlg.DoModal())
			{
				_binding.SourceController = dlg.ProgramMask;
			}
		}

		void DoPromptRpnNumber()
		{
			// The RPN dialog edits SourceController as a parameter number, written back only on
			// confirm.
			var dlg = new RpnDialog(_binding.SourceController, Translation.T("Parameter Number"));
			if (dlg.DoModal())
			{
				_binding.SourceController = dlg.ParameterNumber;
			}
		}

		void OnConditionClick()
		{
			// The dialog receives the binding itself. The DoModal result is not checked and
			// nothing is copied back here.
			var dlg = new BindingConditionDialog(_binding);
			dlg.DoModal();
		}

		void OnTargetPopup()
		{
			// Targets can only be chosen once the source resolves. Unlike the source list, there
			// is no learn entry.
			if (_binding.ResolveSource() == null)
				return;

			new PopupMenu<IBindingClass>()
			{
				// The list holds the rack's target-capable objects sorted by display name. Objects
				// that need indices get a "..." suffix to show that a further dialog follows.
				LoadItems = _binding.OwningRack.GetBindableObjects(true).Where(x => x.IsTarget).OrderBy(x => x.DisplayName),
				FormatItem = x => x.DisplayName + (x.GetIndexCount() > 0 ? "..." : ""),
				ClickItem = x =>
				{
					// Indexed targets follow the same rule as sources: seed with the current
					// indices only for the same object, and change nothing on cancel.
					if (x.GetIndexCount() == 0)
					{
						_binding.TargetIndicies = null;
						_binding.TargetObject = x.Name;
					}
					else
					{
						var dlg=new BindingIndiciesDialog(x, _binding.TargetObject == x.Name ? (object[]) _binding.TargetIndicies : null);
						if (dlg.DoModal())
						{
							_binding.TargetIndicies = dlg.SelectedIndicies;
							_binding.TargetObject = x.Name;
						}
					}
				},
				SelectedItem = _binding.ResolveTarget() == null ? null : _binding.ResolveTarget().Class,
				Title = Translation.T("Choose Target"),
			}.Track(_target, Gravity.Bottom|Gravity.Left);
		}


		void OnTargetPointClick()
		{
			// Only warns when a target name is stored but cannot be resolved. An empty target name
			// returns silently.
			var bt=_binding.ResolveTarget();
			if (bt == null)
			{
				if (string.IsNullOrEmpty(_binding.TargetObject))
					return;

				MessageBox.Warning(string.Format("'{0}' not found", _binding.TargetObject));
				return;
			}
		}

		void OnTargetPointPopup()
		{
			// An unresolved target opens nothing. The flag pair here is the reverse of the source
			// side's.
			var bt=_binding.ResolveTarget();
			if (bt==null)
				return;

			new PopupMenu<BindingPoint>()
			{
				LoadItems = bt.GetBindingPoints(false, true),
				FormatItem = x => x.DisplayName,
				ClickItem = x => _binding.TargetBindingPoint = x.UniqueName,
                SelectedIndex = bt.GetBindingPoints(false, true).IndexWhere(x => x.UniqueName == _binding.TargetBindingPoint),
				Title = Translation.T("Choose ") + bt.GetBindingPointPickerTitle(true),
			}.Track(_targetPoint, Gravity.Bottom|Gravity.Left);
		}

		void OnActionKindPopup()
		{
			// Mirrors OnEventKindPopup for the target side, using the target event kind list and
			// TargetParameter.
			var tarBP=_binding.ResolveTargetBindingPoint();
			if (tarBP.IsMidi)
			{
				new PopupMenu<MidiControllerEventKind>()
				{
					LoadItems = TargetEventKindsInOrder,
					FormatItem = x => MidiControllerEvent.EventKindToDisplayString(x),
					ClickItem = x =>
					{
						_binding.TargetMidiEventKind = x;
					},
					SelectedItem = _binding.TargetMidiEventKind,
					Title = Translation.T("Choose MIDI Event Kind"),
				}.Track(_actionKind, Gravity.Bottom|Gravity.Left);
				return;
			}

			if (tarBP.ParameterKind == BindingPointParameterKind.IntegerPopup)
			{
				if (tarBP.GetParameters() is IBindableParametersPopup parms)
				{
					new PopupMenu<int>()
					{
						LoadItems = parms.EnumParameters(),
						FormatItem = x => parms.FormatParameterTransient(x),
						ClickItem = x =>
						{
							_binding.TargetParameter = x;
						},
						SelectedItem = _binding.TargetParameter,
						Title = parms.ParameterPopupTitle,
					}.Track(_actionKind, Gravity.Bottom|Gravity.Left);
				}
			}
		}

		/// <summary>
		/// Opens the dialog for the target point's parameter kind. Each dialog writes back only on
		/// confirm.
		/// </summary>
		void OnActionKindClick()
		{
			var tarBP=_binding.ResolveTargetBindingPoint();

			if (tarBP.ParameterKind == BindingPointParameterKind.IntegerCustom)
			{
				var dlg = new CustomEventDialog(_binding.TargetParameter);
				if (dlg.DoModal())
				{
					_binding.TargetParameter = dlg.EventNumber;
				}
			}

			if (tarBP.ParameterKind==BindingPointParameterKind.Executable)
			{
				// Both the command line and the working directory are replaced together on
				// confirm.
				var dlg=new ExecuteProgramDialog(_binding.ScriptCommand, _binding.ScriptWorkingDirectory);
				if (dlg.DoModal())
				{
					_binding.ScriptCommand=dlg.CommandLine;
					_binding.ScriptWorkingDirectory=dlg.WorkingDirectory;
				}

			}

			if (tarBP.ParameterKind==BindingPointParameterKind.Command)
			{
				// The chosen command is stored by id; UpdateDisplay later shows its name.
				var dlg=new Cantabile.Dialogs.ChooseCommandDialog(_binding.GuiCommand);
				if (dlg.DoModal())
				{
					_binding.GuiCommand=dlg.SelectedCommand;
				}
			}
		}

		/// <summary>
		/// Uses the same list check and program-change shift as OnEventControllerQuickEntry. RPN
		/// and NRPN numbers are parsed here by RpnNumber.Parse rather than a plain integer range.
		/// Unlisted kinds return true with nothing stored, and non-MIDI points return false.
		/// </summary>
		bool OnActionControllerQuickEntry(string str)
		{
			// MIDI?
			if (_binding.ResolveTargetBindingPoint().IsMidi)
			{
				var ctrls = MidiControllerEvent.ControllerNumbers(_binding.TargetMidiEventKind, true);
				if (ctrls != null)
				{
					var controller = IntegerText.Parse(str, null, null);
					if (_binding.TargetMidiEventKind == MidiControllerEventKind.ProgramChange)
						controller -= ProgramNumber.BaseProgram;

					if (!ctrls.Contains(controller))
					{
						throw new FormatException(Translation.T("Invalid controller value"));
					}

					_binding.TargetParameter = controller;
					return true;
				}

				switch (_binding.TargetMidiEventKind)
				{
					case MidiControllerEventKind.MovePitchWheelAsCC:
						_binding.TargetParameter = ProgramMask.Parse(str);
						break;

					case MidiControllerEventKind.RPN_DataEntry:
					case MidiControllerEventKind.NRPN_DataEntry:
				    case MidiControllerEventKind.RPN:
					case MidiControllerEventKind.NRPN:
						_binding.TargetParameter = RpnNumber.Parse(str);
						break;
				}

				return true;
			}

			return false;
		}

		void OnActionControllerPopup()
		{
			// MIDI?
			if (_binding.ResolveTargetBindingPoint().IsMidi)
			{
				// Kinds without a fixed controller list open no popup.
				var ctrls = MidiControllerEvent.ControllerNumbers(_binding.TargetMidiEventKind, true);
				if (ctrls == null)
					return;

				new PopupMenu<int>()
				{
					LoadItems = ctrls,
					FormatItem = x => MidiControllerEvent.FormatControllerNumber(_binding.TargetMidiEventKind, x, true),
					ClickItem = x =>
					{
						_binding.TargetParameter = x;
					},
					SelectedItem = _binding.TargetParameter,
					Title = Translation.T("Choose Controller"),
				}.Track(_actionController, Gravity.Bottom|Gravity.Left);
			}
		}

		/// <summary>
		/// RPN kinds open the parameter number dialog. SysEx opens a script dialog that receives
		/// the binding together with the current expression. Other kinds do nothing on click.
		/// </summary>
		void OnActionControllerClick()
		{
			// MIDI?
			if (_binding.ResolveTargetBindingPoint().IsMidi)
			{
				switch (_binding.TargetMidiEventKind)
				{
					case MidiControllerEventKind.RPN_DataEntry:
					case MidiControllerEventKind.NRPN_DataEntry:
				    case MidiControllerEventKind.RPN:
					case MidiControllerEventKind.NRPN:
						DoPromptTargetRpnNumber();
						break;

					case MidiControllerEventKind.SysEx:
						var dlg = new SysExDialog(_binding, _binding.SysexExpression);
						if (dlg.DoModal())
						{
							_binding.SysexExpression = dlg.SysExScript;
						}
						break;

				}
			}
		}

		void DoPromptTargetProgramNumber()
		{
			// Seeds the program mask dialog with TargetParameter and writes the mask back only on
			// confirm.
			var dlg = new ProgramMaskDialog(_binding.TargetParameter, false);
			if (dlg.DoModal())
			{
				_binding.TargetParameter = dlg.ProgramMask;
			}
		}

		void DoPromptTargetRpnNumber()
		{
			// Edits TargetParameter as an RPN parameter number, written back only on confirm.
			var dlg = new RpnDialog(_binding.TargetParameter, Translation.T("Parameter Number"));
			if (dlg.DoModal())
			{
				_binding.TargetParameter = dlg.ParameterNumber;
			}
		}


		/// <summary>
		/// Opens the editor that matches the current mapping kind. BooleanRange, LatchMode and
		/// SwitchMode have no case here, so clicking them does nothing.
		/// </summary>
		void OnValueMappingClick()
		{
			switch (_binding.MappingKind)
			{
				case BindingMappingKind.None:
					// No target action
					break;

				case BindingMappingKind.Invalid:
					MessageBox.Information(Translation.T("This binding is invalid because you haven't selected a compatible source and target.\n\nTip: If you're trying to bind button controller to an action, try selecting \"Controller (Button)\" or \"Controller (No Edge Button)\"as the event."));
					break;


				case BindingMappingKind.Value:
					// Banked program targets get a dialog specific to that kind; any other single
					// value uses the generic single value dialog.
					if (_binding.ResolveTargetBindingPoint().Kind==BindingPointKind.Banked_Program)
					{
						var dlg=new BindingBankedProgramValueDialog(_binding);
						dlg.DoModal();
					}
					else
					{
						var dlg = new BindingSingleValueDialog(_binding);
						dlg.DoModal();
					}
					break;

				case BindingMappingKind.ValueRange:
					{
						var dlg = new BindingOnOffValueDialog(_binding);
						dlg.DoModal();
					}
					break;

				case BindingMappingKind.MappingRange:
					{
						var dlg = new BindingMappingValueDialog(_binding);
						dlg.DoModal();
					}
					break;

				case BindingMappingKind.EncodedMapping:
					{
						var dlg = new BindingEncodedMappingValueDialog(_binding);
						dlg.DoModal();
					}
					break;

				case BindingMappingKind.EncodedIndex:
					{
						var dlg = new BindingEncodedIndexValueDialog(_binding);
						dlg.DoModal();
					}
					break;
			}
		}

		bool OnValueMappingQuickEntry(string str)
		{
			// Typed entry is not accepted for value mapping.
			return false;
		}

		Menu GetContextMenu()
		{
			// Labels are computed on each request, so the menu always reflects current state.
			// Routing reads "Continue" both for Continue itself and whenever routing mode is not
			// supported.
			string routingModeStr = Translation.T("Continue");
			if (_binding.SupportsRoutingMode)
			{
				switch (_binding.RoutingMode)
				{
					case MidiHookRoutingMode.Suppress:
						routingModeStr = Translation.T("Suppress");
						break;

					case MidiHookRoutingMode.Blocking:
						routingModeStr = Translation.T("Blocking");
						break;
				}
			}

			string bidiModeString = Translation.T("Disabled");
			switch (_binding.BidiMode)
			{
				case BindingBidiMode.Half:
						bidiModeString = Translation.T("Half");
					break;

				case BindingBidiMode.Full:
						bidiModeString = Translation.T("Full");
					break;
			}

			// A failed bidirectional setup is flagged in the submenu title, whatever mode is
			// selected.
			if (_binding.BidiBindingError != null)
			{
				bidiModeString = bidiModeString + Translation.T(", failed");
			}

			// The menu holds the bidi and routing submenus and a re-trigger item, then a colour
			// menu, then cut, copy, paste and delete. Those four are routed by command id,
			// followed by a move menu given this binding as a one-element array.
			return new Menu(null)
			{
				InitItems = new MenuBase[]
				{
					new Menu(string.Format(Translation.T("Bi-directional Mode ({0})"), bidiModeString))
					{
						// The whole bidi submenu is hidden in editions without the feature.
						Hidden = !Edition.Has(Feature.BidiBindings),
						InitItems = new MenuBase[]
						{
							new MenuItem(Translation.T("&Disabled"))
							{
								Checked = _binding.BidiMode == BindingBidiMode.Off,
								Clicked = (mi) => OnSetReverseBindingMode(BindingBidiMode.Off),
							},
							new MenuItem(Translation.T("&Half"))
							{
								Checked = _binding.BidiMode == BindingBidiMode.Half,
								Clicked = (mi) => OnSetReverseBindingMode(BindingBidiMode.Half),
							},
							new MenuItem(Translation.T("&Full"))
							{
								Checked = _binding.BidiMode == BindingBidiMode.Full,
								Clicked = (mi) => OnSetReverseBindingMode(BindingBidiMode.Full),
							},
						}
					},
					new Menu(string.Format(Translation.T("Routing Mode ({0})"), routingModeStr))
					{
						InitItems = new MenuBase[]
						{
							new MenuItem(Translation.T("&Continue"))
							{
								// When routing is unsupported, all three items are disabled and
								// Continue is shown as checked, matching the effective behaviour.
								Checked = _binding.RoutingMode==MidiHookRoutingMode.Continue || _binding.SupportsRoutingMode==false,
								Clicked = (mi) => _binding.RoutingMode = MidiHookRoutingMode.Continue,
								Enabled = _binding.SupportsRoutingMode,
							},
							new MenuItem(Translation.T("&Suppress"))
							{
								Checked = _binding.RoutingMode==MidiHookRoutingMode.Suppress && _binding.SupportsRoutingMode,
								Clicked = (mi) => _binding.RoutingMode = MidiHookRoutingMode.Suppress,
								Enabled = _binding.SupportsRoutingMode,
							},
							new MenuItem(Translation.T("&Block until complete (and then suppress)"))
							{
								Checked = _binding.RoutingMode==MidiHookRoutingMode.Blocking && _binding.SupportsRoutingMode,
								Clicked = (mi) => _binding.RoutingMode = MidiHookRoutingMode.Blocking,
								Enabled = _binding.SupportsRoutingMode,
							}
						}
					},
					new MenuItem(string.Format(Translation.T("Re-trigger Period ({0})..."), _binding.TriggerPeriod == 0 ? Translation.T("None") : string.Format("{0} ms", _binding.TriggerPeriod)))
					{
						// A period of zero is labelled "None"; otherwise the value is shown in
						// milliseconds, so 250 reads "250 ms".
						Clicked = (mi) => OnChooseTriggerPeriod(),
					},
					new MenuSeparator(),
					new ColorMenu(_binding),
					new MenuSeparator(),
					new MenuItem(Translation.T("C&ut"), "edit.cut"),
					new MenuItem(Translation.T("&Copy"), "edit.copy"),
					new MenuItem(Translation.T("&Paste"), "edit.paste"),
					new MenuItem(Translation.T("&Delete"), "edit.delete"),
					new MoveBindingMenu(_binding.OwningManager, new Binding[]{ _binding }),
				}
			};
		}


		/// <summary>
		/// The active object is the bound binding, or null once the row has been retired.
		/// </summary>
		bool IViewWithActiveObject.MonitorsActiveObject { get	{ return false; } }
		object IViewWithActiveObject.ActiveObject { get	{ return _binding; } }

		/// <summary>
		/// Reached through the dispatcher for "tools.invokeBinding"; it does the same as the play
		/// button.
		/// </summary>
		[Command("tools.invokeBinding")]
		void OnInvokeBinding()
		{
			_binding.UserInvoke();
		}


		/// <summary>
		/// The requested id is ignored; the same dispatcher handles every command.
		/// </summary>
		ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
		{
			return _commandDispatcher;
		}

		void OnChooseTriggerPeriod()
		{
			// The period is written back only when the dialog is confirmed.
			var dlg = new TriggerPeriodDialog(_binding.TriggerPeriod);
			if (dlg.DoModal())
			{
				_binding.TriggerPeriod = dlg.TriggerPeriod;
			}
		}

		/// <summary>
		/// Turning the mode Off clears the shown flag, so a later error will be reported again.
		/// After the mode is set, an error that has not been shown yet is displayed once and marked
		/// as shown.
		/// </summary>
		void OnSetReverseBindingMode(BindingBidiMode mode)
		{
			if (!Edition.Has(Feature.BidiBindings))
			{
				// Don't need standard edition warning message box because the function will be grayed out
				return;
			}

			if (mode==BindingBidiMode.Off)
			{
				_binding.BidiBindingErrorShown=false;
			}

			_binding.BidiMode=mode;
			if (_binding.BidiBindingError != null && !_binding.BidiBindingErrorShown)
			{
				MessageBox.Error(_binding.BidiBindingError);
				_binding.BidiBindingErrorShown = true;
			}
		}

		/// <summary>
		/// While an unshown error exists, a click only reports it and does not change the mode.
		/// Otherwise the mode cycles Off, Half, Full and back to Off; from Half it returns to Off
		/// instead of Full when an error is present.
		/// </summary>
		void OnBidiButtonClick()
		{
			if (!Edition.Has(Feature.BidiBindings))
			{
				// Don't need standard edition warning message box because the function will be grayed out
				return;
			}

			if (_binding.BidiBindingError != null && !_binding.BidiBindingErrorShown)
			{
				MessageBox.Error(_binding.BidiBindingError);
				_binding.BidiBindingErrorShown = true;
				return;
			}

			// Cycle through Disabled->Half->Full->Disabled
			switch (_binding.BidiMode)
			{
				case BindingBidiMode.Off:
					OnSetReverseBindingMode(BindingBidiMode.Half);
					break;

				case BindingBidiMode.Half:
					OnSetReverseBindingMode(_binding.BidiBindingError == null ? BindingBidiMode.Full : BindingBidiMode.Off);
					break;

				case BindingBidiMode.Full:
					OnSetReverseBindingMode(BindingBidiMode.Off);
					break;
			}

		}

		/// <summary>
		/// Holds a pre-delay and a post-delay in milliseconds together with a blocking flag.
		/// </summary>
		class Delays
		{
			public int pre;
			public int post;
			public bool blocking;

			public Delays(int pre, int post, bool blocking)
			{
				this.pre=pre;
				this.post=post;
				this.blocking=blocking;
			}
			public int Order
			{
				get
				{
					// Sorts by total delay, with blocking ahead of non-blocking at the same total.
					// For pre 10 and post 5, blocking gives 150 and non-blocking gives 151.
					return (pre+post)*10 + (blocking ? 0 : 1);
				}
			}

			public override string ToString()
			{
			   // Formats as "10/5ms", with " (non-blocking)" appended when blocking is false.
			   return string.Format("{0}/{1}ms{2}", pre, post, blocking ? "" : " (non-blocking)");
			}

			public override bool Equals(object obj)
			{
				// Two instances are equal when all three fields match.
				return pre== ((Delays)obj).pre && post==((Delays)obj).post && blocking==((Delays)obj).blocking;
			}

			public override int GetHashCode()
			{
				// XOR of the three field hashes, so instances that Equals treats as equal also
				// hash alike.
				return pre.GetHashCode() ^ post.GetHashCode() ^ blocking.GetHashCode();
			}
		};

		void OnScheduleButtonClick()
		{
			// The schedule dialog receives the binding itself; the DoModal result is not used
			// here.
			var dlg=new BindingScheduleDialog(_binding);
			dlg.DoModal();
		}

	}
}
