/*
 * Edits a MidiCompositeEvent property of a target object through reflection, in one horizontal
 * row. Refresh reads the property into the controls and shows either the event selector with its
 * data-type combo or, for SysEx events, a read-only text field and a button. OnEditorChanged
 * builds a new event from whichever set is visible and writes it back. The shared updating flag
 * keeps control changes made by Refresh from being written back, and keeps a write-back from
 * re-entering.
 */
using Cantabile.Bindings;
using Cantabile.Core;
using System.Reflection;
using Topten.GuiKit;

// Simple control to edit MIDI data
public sealed class MidiEventEditor2 : LinearLayout, IOptionBound
{
	// Constructor
	public MidiEventEditor2(object target, PropertyInfo prop)
		: base(Orientation.Horizontal)
	{
		Width = AutoSize.FillParent;
		Height = AutoSize.WrapContent;
		Spacing = 5;
		Gravity = Gravity.CenterVertical;

		textField = new SelectorView()
		{
			TextChanged = OnEditorChanged,
			Width = AutoSize.FillParent
		};
		dataTypeLabel = new Label("Type:");
		dataType = new ChannelComboBox()
		{
			SelectionChanged = OnEditorChanged,
			Width = 80
		};
		dataType.SetIncludeNone(true);
		sysEx = new TextField()
		{
			Width = AutoSize.FillParent,
			Gone = true,
			ReadOnly = true
		};
		sysExBtn = new Button("...")
		{
			MinHeight = 22,
			Height = AutoSize.FillParent,
			Gone = true,
			Click = OnEditSysEx
		};

		InitSubViews =
		[
			textField,
			dataTypeLabel,
			dataType,
			sysEx,
			sysExBtn,
		];

		// Save state
		this.target = target;
		this.prop = prop;

		// Initial update
		Refresh();
	}

	// Update from property
	public void Refresh()
	{
		if (updating)
			return;
		updating = true;

		// The property must hold a MidiCompositeEvent; a non-SysEx event spreads its text, kind
		// and first data over the selector and its second data over the combo.
		var composite = (MidiCompositeEvent)prop.GetValue(target);
		bool isSysEx = composite.Kind == MidiCompositeEventKind.SysEx;
		if (isSysEx)
		{
			sysEx.Text = composite.SysExData;
			value = composite.SysExData;
		}
		else
		{
			// Update value
			textField.SetDefaultText(composite.Text);
			textField.SetEventKind(composite.Kind);
			textField.SetValue(composite.FirstData);
			dataType.SetIncludeNone(composite.IsFlagged);
			dataType.SelectedItem = composite.SecondData;
			// The data-type combo is enabled only for kinds for which HasUnitSuffix returns true.
			dataType.Enabled = MidiCompositeEvent2.HasUnitSuffix(composite.Kind);
		}

		// Update visibility
		textField.Gone = isSysEx;
		dataTypeLabel.Gone = isSysEx;
		dataType.Gone = isSysEx;

		sysEx.Gone = !isSysEx;
		sysExBtn.Gone = !isSysEx;

		updating = false;
	}


	// Message handler
	protected void OnEditorChanged()
	{
		if (updating)
			return;
		updating = true;

		// Which constructor is used depends on visibility, which Refresh keeps in step
		// with the event kind.
		if (sysEx.Gone)
		{
			// Non-SysEx events are rebuilt from the selector's value and the combo selection;
			// SysEx events are rebuilt from the text kept in value.
			prop.SetValue(target, new MidiCompositeEvent(textField.ReadValue(), dataType.SelectedItem));
		}
		else
		{
			prop.SetValue(target, new MidiCompositeEvent(value));
		}

		updating = false;
	}

	// Sysex button handler
	private void OnEditSysEx()
	{
		var relayArgs = new DebugLog();

		// Binding details are passed to the dialog only when the target is an IEditorHost whose
		// editor is a BindingSlot; otherwise the argument list stays empty.
		var slot = (target as IEditorHost)?.GetEditor() as BindingSlot;
		if (slot != null)
		{
			relayArgs.Add("destination", slot.ReadSourceValue());
			relayArgs.Add(StringDecoder.GetString(1410064828), slot.GetTitle());
			relayArgs.Add("defaults", new MidiGenerator());
		}

		var dlg = new HexEditDialog(value, relayArgs);
		// The edit is applied and written back only when the dialog returns true.
		if (dlg.DoModal())
		{
			value = dlg.GetText();
			sysEx.Text = dlg.GetText();
			OnEditorChanged();
		}
	}

	private readonly SelectorView textField;
	private readonly ChannelComboBox dataType;
	private readonly TextField sysEx;
	private readonly Button sysExBtn;
	private readonly Label dataTypeLabel;
	private object target;
	private PropertyInfo prop;
	private bool updating;
	/// <summary>
	/// Current SysEx text, kept in step with the sysEx field and used when writing back.
	/// </summary>
	private string value;
}
