/*
 * Edits one MIDI route at a time in a single shared dialog: Show creates it on first use and later
 * swaps which route it edits. SetRoute subscribes to the route's events, fills the controls
 * through UpdateDisplay and keeps a JSON snapshot of the route. Control handlers write straight
 * back to the route, so edits take effect live. Two flags stop feedback loops: _updatingDisplay
 * blocks handlers while the controls are being filled, and _updatingRoute blocks display refreshes
 * caused by the dialog's own writes. OK keeps the live edits, while Escape, a song change or any
 * other OnClose call restores the snapshot.
 */
using Cantabile.Racks;
using Cantabile.Core;
using Topten.GuiKit;
using Topten.JsonKit;

namespace Cantabile.Dialogs
{
	using static Translation;

	public partial class MidiRouteSettingsDialog : Dialog
	{
		/// <summary>
		/// Holds the previous learned note for transpose learning; SetRoute never resets it, so it
		/// carries over when the dialog switches routes.
		/// </summary>
		int _lastTransposeNote = 60;

		/// <summary>
		/// Handles the route's Monitor event while Learn is on: a note-on sets whichever of the
		/// three note fields has focus, and all other events are ignored.
		/// </summary>
		private void LearnMonitor(MidiEvent e)
		{
			var f = (Content as View).LocalFocus;
			if (f == null)
				return;

			// Focus can sit on an inner view that is not a tab stop, so its parent is the one
			// compared against the fields.
			if (!f.TabStop)
				f = f.Superview;

			if (e.IsNoteOn)
			{
				if (f == _noteRangeMin)
				{
					_noteRangeMin.SetValue(e.NoteNumber, true);
				}
				if (f == _noteRangeMax)
				{
					_noteRangeMax.SetValue(e.NoteNumber, true);
				}
				if (f == _transpose)
				{
					// Transpose learns the interval between this note and the previous learned
					// note, which starts at 60, e.g. playing 64 sets 4 and a following 62 sets -2.
					_transpose.SetValue(e.NoteNumber - _lastTransposeNote, true);
					_lastTransposeNote = e.NoteNumber;
				}
			}

		}

		protected override void OnWillClose()
		{
			base.OnWillClose();
		}

		protected override bool OnPreviewKeyEvent(Key key)
		{
			// Escape goes through OnClose while _discardChanges is still true, so the route is
			// restored to its snapshot.
			if (key.EventKind == KeyEventKind.KeyDown && key.KeyCode == KeyCodes.Escape)
			{
				OnClose();
				return true;
			}

			return base.OnPreviewKeyEvent(key);
		}

		protected override void OnOK()
		{
			// Clearing the flag first makes OnClose keep the live edits instead of restoring the
			// snapshot.
			_discardChanges = false;
			OnClose();
		}

		/// <summary>
		/// SetRoute sets _discardChanges and _originalState together; OnClose restores
		/// _originalState only while _discardChanges is true.
		/// </summary>
		MidiRoute _route;
		bool _discardChanges;
		string _originalState;

		void SetRoute(MidiRoute route)
		{
			// Detaching from the old route first stops it from driving this dialog's display,
			// title or learn handler.
			if (_route != null)
			{
				_route.ControlsChanged -= OnRouteChanged;
				_route.Changed -= UpdateTitle;
				_route.DescriptionChanged -= UpdateTitle;
				_route.Detached -= OnRouteDetached;
				_route.Monitor -= LearnMonitor;
			}

			_route = route;

			if (_route != null)
			{
				// The controls are filled before the handlers are attached, and UpdateTitle needs
				// _route to be set already.
				UpdateDisplay();
				UpdateTitle();

				_route.ControlsChanged += OnRouteChanged;
				_route.Changed += UpdateTitle;
				_route.DescriptionChanged += UpdateTitle;
				_route.Detached += OnRouteDetached;
				// Monitor is hooked only while Learn is checked, which matches what OnLearnChanged
				// does when the box toggles.
				if (_learn.Checked)
					_route.Monitor += LearnMonitor;

				// The new snapshot replaces the old one without restoring it, so edits to the
				// previously shown route remain when Show swaps routes.
				_discardChanges = true;
				_originalState = Json.Format(_route);
			}
		}

		void OnRouteDetached()
		{
			// The route is cleared before OnClose runs, so OnClose's null check skips the restore
			// for a detached route.
			SetRoute(null);
			OnClose();
		}

		bool _updatingRoute;
		void OnRouteChanged()
		{
			// Changes the dialog makes itself arrive with _updatingRoute set and are skipped,
			// because the controls already show them.
			if (!_updatingRoute)
			{
				CoalescedUpdateDisplay();
			}
		}

		/// <summary>
		/// OnRouteChanged calls this delegate instead of UpdateDisplay, so it must be assigned
		/// before any route raises ControlsChanged.
		/// </summary>
		System.Action CoalescedUpdateDisplay;

		public override void OnClose()
		{
			// The restore needs the route to still have an owner and that owner's owner.
			// Json.ParseInto writes the snapshot back into the same route object inside the
			// SuspendModified scope, and clearing _originalState prevents a second restore.
			if (_discardChanges && _route != null && _originalState != null && _route.Owner != null && _route.Owner.Owner != null)
			{
				using (_route.Owner.Owner.SuspendModified())
				{
					Json.ParseInto(_originalState, _route);
					_originalState = null;
				}
			}

			// The shared dialog is hidden rather than closed, so Show can reuse it.
			Hidden = true;
			SetRoute(null);
		}

		/// <summary>
		/// A single instance serves every route and is created lazily by Show.
		/// </summary>
		static MidiRouteSettingsDialog _sharedDialog;

		public static void Show(MidiRoute route)
		{
			// Create?
			if (_sharedDialog == null)
			{
				// A request to hide a dialog that was never created does nothing.
				if (route == null)
					return;

				_sharedDialog = new MidiRouteSettingsDialog(route);
				_sharedDialog.Owner = MainWindow.Instance;
				_sharedDialog.Placement = MainWindow.Instance.MidiRouteSettingsDialogPlacement;

				_sharedDialog.Open();

				// These handlers are registered once, when the dialog is created. A song change
				// reverts the route and hides the dialog, and saving settings copies the current
				// placement back.
				CantabileApp.Instance.SongChanged += delegate(Song oldSong)
				{
					_sharedDialog.OnClose();
				};

				MainWindow.Instance.SettingsWillSave += delegate()
				{
					MainWindow.Instance.MidiRouteSettingsDialogPlacement = _sharedDialog.Placement;
				};

			}

			// Swap to a different route
			_sharedDialog.SetRoute(route);

			// Show it...
			if (route != null)
			{
				_sharedDialog.Activate();
			}
			else
			{
				// With a null route the dialog is hidden without going through OnClose, so the
				// previous route is not reverted.
				_sharedDialog.Hidden = true;
			}
		}

		System.Action LocalChange(System.Action action)
		{
			// Wraps an action that modifies the route so that it's ignored while
			// the display is being updated from the route, and so that the changes
			// it makes to the route don't cause the display to be refreshed.

			return delegate
			{
				if (!_updatingDisplay)
				{
					_updatingRoute = true;
					action();
					_updatingRoute = false;
				}
			};
		}

		/// <summary>
		/// Works like LocalChange but also raises the route's ControlsChanged and redraws the curve
		/// plot. OnRouteChanged ignores that event because _updatingRoute is still set.
		/// </summary>
		System.Action CurveChange(System.Action action)
		{
			return delegate
			{
				if (!_updatingDisplay)
				{
					_updatingRoute = true;
					action();
					_route.FireControlsChanged();
					_plot.Invalidate();
					_updatingRoute = false;
				}
			};
		}

		void OnSourceChannelChanged()
		{
			_route.SourceChannelMask = _sourceChannel.ChannelMask;
		}

		void OnTargetChannelChanged()
		{
			_route.TargetChannel = _targetChannel.Channel;
		}

		// Update display
		bool _updatingDisplay;

		void UpdateDisplay()
		{
			// Null route, just skip
			if (_route == null)
				return;

			// Update display
			_updatingDisplay = true;
			{
				_sourceChannel.ChannelMask = _route.SourceChannelMask;
				_targetChannel.Channel = _route.TargetChannel;
				_enableSourceProgram.Checked = _route.EnableSourceProgramNumber;
				_sourceProgram.Value = _route.SourceProgramNumber;

				// Negative bounds are shown as the ends of the full range, 0 for the minimum and
				// 127 for the maximum.
				_noteRangeMin.Value = _route.KeyRangeMin < 0 ? 0 : _route.KeyRangeMin;
				_noteRangeMax.Value = _route.KeyRangeMax < 0 ? 127 : _route.KeyRangeMax;
				_transpose.Value = _route.Transpose;
				_enableConditionCC.Checked = _route.EnableConditionCC;
				_conditionCC.Value = _route.ConditionCC;
				_conditionOperator.SelectedItem = _route.ConditionOperator;
				_conditionValue.Value = _route.ConditionValue;
				_ignoreSharedTranspose.Checked = _route.IgnoreSharedTranspose;
				_notesOnly.Checked = _route.NotesOnly;
				_showKeyRange.Checked = _route.ShowKeyRange;
				_keyRangeColor.SelectedItem = _route.KeyRangeColor;

				_minInput.Value = (int)_route.VelocityCurve.InputMin;
				_maxInput.Value = (int)_route.VelocityCurve.InputMax;
				_minOutput.Value = (int)_route.VelocityCurve.OutputMin;
				_maxOutput.Value = (int)_route.VelocityCurve.OutputMax;
				// CurveAmount runs from -1 to 1 and the slider from 0 to 1, so -1 maps to 0, 0 to
				// 0.5 and 1 to 1.
				_slider.Value = (float)(_route.VelocityCurve.CurveAmount + 1) / 2f;
				// The order of the radio buttons must match the values of the CurveKind enum.
				_modeGroup.SelectedIndex = (int)_route.VelocityCurve.CurveKind;
			}
			_updatingDisplay = false;

			_plot.Invalidate();

			// Enable/disable
			EnableProgramControls();
			EnableConditionControls();
		}

		void EnableProgramControls()
		{
			bool bEnable = _enableSourceProgram.Checked;
			_sourceProgram.Enabled = bEnable;
		}

		void EnableConditionControls()
		{
			bool bEnable = _enableConditionCC.Checked;
			_conditionCC.Enabled = bEnable;
			_conditionOperator.Enabled = bEnable;
			_conditionValue.Enabled = bEnable;
		}

		void UpdateTitle()
		{
			Title = string.Format(T("Edit {0}"), _route.Description);
		}


		MidiChannelBar _sourceChannel;
		MidiChannelBar _targetChannel;
		Topten.GuiKit.CheckBox _enableSourceProgram;
		ProgramMaskField _sourceProgram;
		NoteField _noteRangeMin;
		NoteField _noteRangeMax;
		IntervalField _transpose;
		Topten.GuiKit.CheckBox _ignoreSharedTranspose;
		Topten.GuiKit.CheckBox _notesOnly;
		Topten.GuiKit.CheckBox _showKeyRange;
		BasicColorCombo _keyRangeColor;
		Topten.GuiKit.CheckBox _enableConditionCC;
		CCNumberField _conditionCC;
		Topten.GuiKit.ComboBox<ComparisonOperator> _conditionOperator;
		CCValueField _conditionValue;
		Topten.GuiKit.CheckBox _learn;
		CCValueField _minInput;
		CCValueField _maxInput;
		CCValueField _minOutput;
		CCValueField _maxOutput;
		Slider _slider;
		Topten.GuiKit.RadioButton _modeGroup;
		Topten.GuiKit.LinePlot _plot;

		void OnNoteRangeMinChanged()
		{
			_route.KeyRangeMin = _noteRangeMin.Value;
		}

		void OnNoteRangeMaxChanged()
		{
			_route.KeyRangeMax = _noteRangeMax.Value;
		}

		void OnTransposeChanged()
		{
			_route.Transpose = _transpose.Value;
		}

		void OnLearnChanged()
		{
			if (_learn.Checked)
			{
				if (_route != null)
					_route.Monitor += LearnMonitor;
			}
			else
			{
				if (_route != null)
					_route.Monitor -= LearnMonitor;
			}
		}

		void OnIgnoreSharedTransposeChanged()
		{
			_route.IgnoreSharedTranspose = _ignoreSharedTranspose.Checked;
		}

		void OnNotesOnlyChanged()
		{
			_route.NotesOnly = _notesOnly.Checked;
		}

		void OnShowKeyRangeChanged()
		{
			_route.ShowKeyRange = _showKeyRange.Checked;
		}

		void OnKeyRangeColorChanged()
		{
			_route.KeyRangeColor = _keyRangeColor.SelectedItem;
		}

		void OnMinInputChanged()
		{
			_route.VelocityCurve.InputMin = _minInput.Value;
		}

		void OnMaxInputChanged()
		{
			_route.VelocityCurve.InputMax = _maxInput.Value;
		}

		void OnMinOutputChanged()
		{
			_route.VelocityCurve.OutputMin = _minOutput.Value;
		}

		void OnMaxOutputChanged()
		{
			_route.VelocityCurve.OutputMax = _maxOutput.Value;
		}

		void OnCurveAmountChanged()
		{
			// Inverts the slider mapping from UpdateDisplay; for example, a slider value of 0.25
			// gives -0.5.
			_route.VelocityCurve.CurveAmount = _slider.Value * 2 - 1;
		}

		void OnLinearSelected()
		{
			_route.VelocityCurve.CurveKind = CurveKind.Linear;
		}

		void OnSquaredSelected()
		{
			_route.VelocityCurve.CurveKind = CurveKind.Squared;
		}

		double CalculateCurvePoint(double x)
		{
			// Returns 0 when no route or curve is set.
			if (_route != null && _route.VelocityCurve != null)
				return (float)_route.VelocityCurve.CalculatePoint(x);
			else
				return 0;
		}

		void OnEnableSourceProgramChanged()
		{
			_route.EnableSourceProgramNumber = _enableSourceProgram.Checked;
			EnableProgramControls();
		}

		void OnSourceProgramChanged()
		{
			_route.SourceProgramNumber = _sourceProgram.Value;
		}

		void OnEnableConditionCCChanged()
		{
			_route.EnableConditionCC = _enableConditionCC.Checked;
			EnableConditionControls();
		}

		void OnConditionCCChanged()
		{
			_route.ConditionCC = _conditionCC.Value;
		}

		void OnConditionOperatorChanged()
		{
			_route.ConditionOperator = _conditionOperator.SelectedItem;
		}

		void OnConditionValueChanged()
		{
			_route.ConditionValue = _conditionValue.Value;
		}

		void OnResetDefaults()
		{
			// Nothing here calls UpdateDisplay, so the display refreshes only if the route raises
			// ControlsChanged.
			_route.ResetDefaults();
		}
	}
}
