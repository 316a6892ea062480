/*
 * Abstract base for a panel that edits one MIDI filter item inside an owning dialog. Subclasses
 * build the view, fill their controls from the item in OnUpdateDisplay and write control values
 * back in OnApplyEdits. UpdateDisplay raises a flag so change events fired while filling controls
 * are ignored. OnChanged wraps real edits between the owner's will-edit and was-edited calls, and
 * OnMidiData lets incoming MIDI set the focused channel, note or controller field.
 */
using System;
using Topten.GuiKit;
using Cantabile.Core;

namespace Cantabile
{
	public abstract class MidiFilterPanel
	{
		public MidiFilterPanel(MidiFilterItem item)
		{
			_baseItem = item;
		}

		public MidiFilterDialog Owner;

		protected MidiFilterItem _baseItem;

		public abstract View CreateLayout();

		public void UpdateDisplay()
		{
			// Controls set here may raise change events, and OnChanged returns early while the
			// flag is set, so loading the display is not treated as a user edit.
			_ignoreChanges = true;
			OnUpdateDisplay();
			_ignoreChanges = false;
		}

		protected abstract void OnUpdateDisplay();

		protected void OnChanged()
		{
			if (_ignoreChanges)
				return;

			try
			{
				// Owner is dereferenced here, so it must be assigned before any change arrives; a
				// failed apply is logged and not rethrown.
				Owner.ItemWillBeEdited(_baseItem);
				OnApplyEdits();
				Owner.ItemWasEdited(_baseItem);
			}
			catch (Exception x)
			{
				Log.Exception("Error applying MIDI filter edits", x);
			}
		}

		protected abstract void OnApplyEdits();

		public View _view;

		bool _ignoreChanges;

		public virtual void OnMidiData(View focus, MidiEvent midi)
		{
			// Events with a negative channel are skipped, and a handled channel bar returns early
			// so the note and CC checks are not reached.
			if (focus is MidiChannelBar && midi.Channel >= 0)
			{
				var channelBar = focus as MidiChannelBar;
				channelBar.Channel = midi.Channel;
				channelBar.OnChanged();
				return;
			}

			if (focus is NoteField)
			{
				// Only note-on events set the note; other events leave the field as it is.
				if (midi.IsNoteOn)
				{
					var nf = focus as NoteField;
					nf.SetValue(midi.NoteNumber, true);
				}
			}

			if (focus is CCNumberField)
			{
				if (midi.IsController)
				{
					var nf = focus as CCNumberField;
					nf.SetValue(midi.ControllerNumber, true);
				}
			}
		}
	}
}
