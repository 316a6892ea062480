/*
 * Holds a rack document's audio and MIDI port lists together with its owner, parent rack, gain,
 * song-controlled flag and custom button specs. Port lists are replaced through undoable
 * AudioPortsChange and MidiPortsChange actions, whose Undo and Redo call InternalSetAudioPorts or
 * InternalSetMidiPorts to swap the list when idle and re-parent the ports. While processing,
 * between OnStartProcessing and OnPlayStopping, a PortBinder attaches audio ports and opens MIDI
 * ports, and the swap methods rebind any list they install during that time. Names, display
 * titles, gain and modification marking are routed through the parent rack when one is set.
 */
using Cantabile.Racks;
using System;
using System.Collections.Generic;
using Topten.JsonKit;

public class AudioMidiRack : RackDocument
{
	/// <summary>
	/// Set through SetOwner; while non-null, SongControlled reads true and ignores writes,
	/// SaveIfUnparented does nothing, and AllowsEmbeddedRacks depends on the owner's document.
	/// </summary>
	private RackHost2 owner;
	/// <summary>
	/// Host this rack is embedded in; it supplies the name fallback, the display-title prefix, the
	/// public gain and, when it handles child modifications, the modified state.
	/// </summary>
	private RackHost2 parentRack;
	private CustomSourceItem customSourceItem;
	private bool _saveWithParentSong;
	/// <summary>
	/// Non-null only from OnStartProcessing until OnPlayStopping; the port swap methods test it to
	/// decide whether old ports must be detached or closed and new ones attached or opened.
	/// </summary>
	private PortBinder portBinder;
	[JsonAttribute("audioPorts")]
	private List<ChannelRouting2> audioPorts = new();
	public PrioritizedEvent AudioPortsChanged = new();
	[JsonAttribute("midiPorts")]
	private List<ChannelStrip> midiPorts = new();
	public PrioritizedEvent MidiPortsNotifier = new();
	public PrioritizedEvent ParentChanged = new();
	public PrioritizedEvent GainChanged = new();
	/// <summary>
	/// Requested gain; it reaches the main output as trim only while SongControlled is true, and it
	/// is kept so that toggling that flag can reapply it.
	/// </summary>
	private float _gain = 1f;
	private bool _songControlled = true;
	public PriorityEvent<int> ButtonPressed = new();
	/// <summary>
	/// Cached result of GetCustomButtonCount; -1 marks it stale and forces a recount, which
	/// SetCustomButton triggers.
	/// </summary>
	private int customButtonCount = -1;
	[JsonAttribute("customButtons", KeepInstance = true)]
	private Dictionary<int, CustomButton> customButtons = new();

	// Constructor
	public AudioMidiRack()
	{
		InitDefaultPorts();
		SetViewIndex(int.MaxValue - 1);
	}

	public virtual PluginOrder CreateSessionHandle()
	{
		return PluginOrder.MainWindow;
	}

	// Save when not owned by anything else
	public void SaveIfUnparented()
	{
		if (IsOwnerless())
		{
			SaveFile(GetFilePath(), true);
		}
	}

	// An embedded rack (no file, no name of its own) goes by its host's name, as its document name
	// does
	public override string GetName()
	{
		return base.GetName() ?? GetParentRack()?.GetName();
	}

	// Title
	public override string GetDisplayName()
	{
		// Builds a nested title when the parent rack's document is an AudioMidiRack: a parent
		// titled "Song" and this rack titled "Piano" give "Song:Piano", and the parent's own title
		// recurses the same way. Any missing link falls back to the base title.
		if (GetParentRack() == null)
			return base.GetDisplayName();

		if (GetParentRack().GetDocument() == null)
			return base.GetDisplayName();

		var parent = GetParentRack().GetDocument() as AudioMidiRack;
		if (parent == null)
			return base.GetDisplayName();

		return parent.GetDisplayName() + ":" + base.GetDisplayName();
	}

	public bool HasOwner()
	{
		return owner != null;
	}

	public bool IsOwnerless()
	{
		return owner == null;
	}

	public RackHost2 GetOwner()
	{
		return owner;
	}

	public void SetOwner(RackHost2 value)
	{
		owner = value;
	}

	public override bool CanUndoChanges()
	{
		// Node racks can always undo; other racks can undo only when the application is set to
		// show environment ports.
		if (this is NodeBase)
			return true;
		return AppHost.GetInstance().GetShowEnvironmentPorts();
	}

	public override bool AllowsEmbeddedRacks()
	{
		// Embedding is refused only when an owner exists and its document is itself a rack
		// document; unowned racks always allow it.
		if (owner != null && owner.GetDocument().IsRackDocument())
			return false;
		return true;
	}

	public List<ChannelRouting2> GetAudioPorts()
	{
		return audioPorts;
	}

	public void SetAudioPorts(List<ChannelRouting2> ports)
	{
		// Does not touch the list itself: the action captures the current and new lists, and
		// running or undoing it on the undo stack calls InternalSetAudioPorts with one of them.
		ObservableExtensions.SubscribeObserver(GetUndoStack(), new AudioPortsChange(audioPorts, ports));
	}

	private void InternalSetAudioPorts(List<ChannelRouting2> value)
	{
		RunWhenIdle(() =>
		{
			// Order matters: old ports are detached while still owned by this rack, ownership
			// moves to the new list, and only then are the new ports attached. The binding steps
			// run only during processing.
			if (portBinder != null)
				audioPorts?.ForEach(x => x.Detach());
			audioPorts?.ForEach(x => x.SetOwner(null));
			audioPorts = value;
			audioPorts?.ForEach(x => x.SetOwner(this));
			if (portBinder != null)
				audioPorts?.ForEach(x => x.Attach(portBinder));

			// Notify change
			AudioPortsChanged.Invoke();
			// After the swap, listeners, both main endpoints and the parent rack are notified, and
			// this rack is marked modified without asking it to notify its parent.
			GetMainInput().NotifyStructureChanged();
			GetMainOutput().NotifyStructureChanged();
			MarkModified(false, ModifySource.RackAudioPorts);
			GetParentRack()?.NotifyStructureChanged();
		});
	}

	public List<ChannelStrip> GetMidiPorts()
	{
		return midiPorts;
	}

	public void SetMidiPorts(List<ChannelStrip> ports)
	{
		ObservableExtensions.SubscribeObserver(GetUndoStack(), new MidiPortsChange(midiPorts, ports));
	}

	private void InternalSetMidiPorts(List<ChannelStrip> value)
	{
		RunWhenIdle(() =>
		{
			// Same sequence as the audio swap, with Close and Open in place of Detach and Attach
			// and its own ModifySource.
			if (portBinder != null)
				midiPorts?.ForEach(x => x.Close());
			midiPorts?.ForEach(x => x.SetOwner(null));
			midiPorts = value;
			midiPorts?.ForEach(x => x.SetOwner(this));
			if (portBinder != null)
				midiPorts?.ForEach(x => x.Open(portBinder));

			// Notify change
			MidiPortsNotifier.Invoke();
			GetMainInput().NotifyStructureChanged();
			GetMainOutput().NotifyStructureChanged();
			MarkModified(false, ModifySource.RackMidiPorts);
			GetParentRack()?.NotifyStructureChanged();
		});
	}

	/// <summary>
	/// Default layout is a two-channel input plus a MIDI input for every rack except BoundedList,
	/// and a two-channel output plus a MIDI output for every rack except MetronomePlugin;
	/// OnAfterLoad trims loaded ports by the same rule.
	/// </summary>
	private void InitDefaultPorts()
	{
		// Set some default ports
		if (this is not BoundedList)
		{
			GetAudioPorts().Add(new ChannelRouting2()
			{
				Name = Localizer.Translate(StringDecoder.GetString(1409934403), null),
				IsInput = true,
				Channels = new List<NamedItem3>()
				{
					new NamedItem3() { Name = Localizer.Translate(StringDecoder.GetString(1410069597), null) },
					new NamedItem3() { Name = Localizer.Translate(StringDecoder.GetString(1410069638), null) }
				}
			});
			GetMidiPorts().Add(new ChannelStrip()
			{
				Name = Localizer.Translate(StringDecoder.GetString(1409929937), null),
				IsInput = true,
			});
		}
		if (this is not MetronomePlugin)
		{
			GetAudioPorts().Add(new ChannelRouting2()
			{
				Name = Localizer.Translate(StringDecoder.GetString(1409936862), null),
				IsInput = false,
				Channels = new List<NamedItem3>()
				{
					new NamedItem3() { Name = Localizer.Translate(StringDecoder.GetString(1410069597), null) },
					new NamedItem3() { Name = Localizer.Translate(StringDecoder.GetString(1410069638), null) }
				}
			});
			GetMidiPorts().Add(new ChannelStrip()
			{
				Name = Localizer.Translate(StringDecoder.GetString(1409929955), null),
				IsInput = false,
			});
		}
		// These ports are added straight to the lists without going through the swap methods, so
		// ownership is set here directly.
		midiPorts.ForEach(x => x.SetOwner(this));
		audioPorts.ForEach(x => x.SetOwner(this));
	}

	/// <summary>
	/// The early save is skipped when keepOpen is set; the output refresh on every port and the
	/// base unload run either way.
	/// </summary>
	protected internal override void OnBeforeUnload()
	{
		// Save state early when being destroyed
		if (!keepOpen)
		{
			SaveIfModified();
		}

		audioPorts.ForEach(x => x.RefreshOutputs());
		midiPorts.ForEach(x => x.RefreshOutputs());

		base.OnBeforeUnload();
	}

	public RackHost2 GetParentRack()
	{
		return parentRack;
	}

	public void SetParentRack(RackHost2 value)
	{
		// Reassigning the same parent is a no-op, so no events fire and no wires are re-marked.
		if (parentRack == value)
			return;
		parentRack = value;
		ParentChanged.Invoke();

		// Notify gain changed
		if (parentRack != null)
		{
			// GainChanged fires only when a parent is attached, since GetGain reads the parent's
			// gain and returns NaN without one.
			GainChanged.Invoke();
		}

		// Every wire depending on the main output is then passed to MarkWireChanged; a rack
		// without a main output skips this.
		RefreshChildren();
	}

	internal void RefreshChildren()
	{
		var outputs = GetMainOutput();
		if (outputs == null)
			return;

		foreach (RoutableObject2 item in outputs.GetDependentWires())
		{
			MarkWireChanged(item);
		}
	}

	public override void MarkModified(bool notifyParent, ModifySource source)
	{
		// Changes made during loading are ignored. If the parent handles child modifications, only
		// the parent is marked and this rack stays unmodified; otherwise this rack is marked and,
		// when notifyParent is true, the parent is marked as well with RackParentNotify.
		if (IsInLoadScope())
			return;

		if (GetParentRack() != null && GetParentRack().HandlesChildModifications())
		{
			GetParentRack().MarkModified(false, ModifySource.RackParentNotify);
			return;
		}

		base.MarkModified(notifyParent, source);

		if (notifyParent && GetParentRack() != null)
		{
			GetParentRack().MarkModified(false, ModifySource.RackParentNotify);
		}
	}

	public IndicatorState GetMaxInputChannels()
	{
		// Without a binder the result is None. Otherwise the highest GetOutputSource value among
		// MIDI input ports wins, by the enum's ordering; output ports are skipped, so a rack with
		// no MIDI inputs also yields None.
		if (portBinder == null)
			return IndicatorState.None;

		IndicatorState total = IndicatorState.None;
		for (int i = 0; i < GetMidiPorts().Count; i++)
		{
			var port = GetMidiPorts()[i];
			if (!port.IsInput)
				continue;

			var latency = port.GetState().GetOutputSource();
			if (latency > total)
			{
				total = latency;
			}
		}

		return total;
	}

	internal float GetGainValue()
	{
		return _gain;
	}

	internal void SetGainValue(float gain)
	{
		_gain = gain;

		// With SongControlled false, the trim is forced to 1.0 while _gain keeps the requested
		// value: SetGainValue(0.5f) then stores 0.5 but trims by 1.0. Without a main output
		// nothing is trimmed, yet GainChanged still fires.
		if (GetMainOutput() != null)
		{
			GetMainOutput().SetGainTrim(SongControlled ? gain : 1.0f);
		}

		// Notify change
		GainChanged.Invoke();
	}

	public float GetGain()
	{
		// The public gain is the parent rack's Gain; with no parent the getter returns NaN and
		// SetGain does nothing.
		var parent = GetParentRack();
		if (parent != null)
			return parent.Gain;
		return float.NaN;
	}

	public void SetGain(float value)
	{
		var parent = GetParentRack();
		if (parent != null)
			parent.Gain = value;
	}

	protected internal override IEnumerable<IAliasable> GetBindableItems()
	{
		// One CustomSourceItem is created lazily and yielded on every enumeration.
		if (customSourceItem == null)
			customSourceItem = new CustomSourceItem(this);
		yield return customSourceItem;
	}

	[JsonAttribute("saveWithParentSong", Deprecated = true)]
	public bool SaveWithParentSong
	{
		set
		{
			// In the legacy format rack's could be set to save with their parent song
			// So, store this state for reference on loading (below)
			_saveWithParentSong = value;
		}

		// The getter always reports false; the stored value is used only by OnAfterLoad.
		get { return false; }
	}

	protected internal override void OnAfterLoad()
	{
		// Legacy parent songs from version <=3  implicitly saved their child racks.
		// To "fix" we'll now mark these racks to always save so
		// they will be saved to their own files.
		if (_saveWithParentSong)
			SetModifiedBehaviour(ModifiedBehaviour.Always);

		// Loaded lists are trimmed by the same rule as InitDefaultPorts: a BoundedList keeps no
		// inputs and a MetronomePlugin keeps no outputs.
		if (this is BoundedList)
		{
			audioPorts.RemoveAll(x => x.IsInput);
			midiPorts.RemoveAll(x => x.IsInput);
		}

		if (this is MetronomePlugin)
		{
			audioPorts.RemoveAll(x => !x.IsInput);
			midiPorts.RemoveAll(x => !x.IsInput);
		}

		// Set the rack reference
		audioPorts?.ForEach(x => x.SetOwner(this));
		// Every loaded port, audio and MIDI, is pointed back at this rack.
		midiPorts?.ForEach(x => x.SetOwner(this));

		// Notify port changed
		if (keepOpen)
		{
			// Only racks with keepOpen raise the MIDI port event after load; no audio port event
			// is raised here.
			MidiPortsNotifier.Invoke();
		}

		base.OnAfterLoad();
	}

	// Song controlled and associated behaviour of the container window state
	[JsonAttribute("songControlled")]
	public bool SongControlled
	{
		get
		{
			// Owned racks always report true and ignore writes. For unowned racks a real change
			// marks the rack modified and reapplies _gain, so the output trim switches between the
			// gain and 1.0.
			if (HasOwner())
				return true;
			return _songControlled;
		}
		set
		{
			if (_songControlled == value)
				return;
			if (HasOwner())
				return;

			_songControlled = value;
			MarkModified(false, ModifySource.RackSongControlled);
			SetGainValue(_gain);
		}
	}

	protected override bool ShouldRememberState()
	{
		// Reads the stored flag rather than the property, so an owner does not affect the result.
		return !_songControlled;
	}

	public void SaveIfModified()
	{
		// A rack without a file path is never saved by this method.
		if (GetFilePath() == null)
			return;

		switch (GetModifiedBehaviour())
		{
			case ModifiedBehaviour.Never:
				return;

			// These three behaviours save only when IsModified is true; Always and any unlisted
			// behaviour save unconditionally.
			case ModifiedBehaviour.SignificantChanges:
			case ModifiedBehaviour.AnyChange:
			case ModifiedBehaviour.AnyChangeExceptViaBindings:
				if (!IsModified())
					return;
				break;

			case ModifiedBehaviour.Always:
			default:
				break;
		}

		// Save it
		SaveFile(GetFilePath(), true);
	}

	protected override void OnNameChanged()
	{
		// Refresh all ports
		midiPorts.ForEach(x => x.RefreshInputs());
		audioPorts.ForEach(x => x.RefreshInputs());

		base.OnNameChanged();
	}

	// Press a custom button
	public void PressButton(int index)
	{
		ButtonPressed.Raise(index);
	}

	// Update the spec for a custom button
	public void SetCustomButton(int index, CustomButton spec)
	{
		// Replaces any spec at that index and resets the cached count to -1 so the next
		// GetCustomButtonCount recounts.
		customButtons[index] = spec;
		MarkModified(false, ModifySource.RackCustomButton);
		customButtonCount = -1;
	}

	// Get a custom button spec
	public CustomButton GetCustomButton(int index)
	{
		if (customButtons.TryGetValue(index, out CustomButton value))
			return value;
		return null;
	}

	// Count custom buttons
	public int GetCustomButtonCount()
	{
		// Only indexes 0 to 2 with a non-empty caption are counted: captions at 0 and 2 with an
		// empty one at 1 give 2. Specs stored at other indexes are never counted.
		if (customButtonCount >= 0)
			return customButtonCount;

		customButtonCount = 0;
		for (int i = 0; i < 3; i++)
		{
			if (!String.IsNullOrEmpty(GetCustomButton(i)?.Caption))
				customButtonCount++;
		}

		return customButtonCount;
	}

	// Get nth custom button
	public int GetCustomButtonIndex(int n)
	{
		// Maps the n-th captioned button to its index: with captions at 0 and 2, n = 0 gives 0, n
		// = 1 gives 2, and n = 2 gives -1.
		for (int i = 0; i < 3; i++)
		{
			if (!String.IsNullOrEmpty(GetCustomButton(i)?.Caption))
			{
				if (n == 0)
					return i;
				n--;
			}
		}

		return -1;
	}

	public AudioMidiRack CloneRack()
	{
		// Copies by serializing this rack to JSON and loading that text into a new rack under the
		// same file path, inside a DirectoryScope for that path that is disposed on return.
		using var scope = new DirectoryScope(GetFilePath());
		var json = Json.Format(this);
		var newRack = new AudioMidiRack();
		newRack.LoadFile(GetFilePath(), json);
		return newRack;
	}

	protected internal override void OnStartProcessing()
	{
		// Binds every current port; ports installed later during this run are bound by the swap
		// methods, because portBinder is now set.
		portBinder = new PortBinder(this);
		portBinder.Connect();
	}

	protected internal override void OnPlayStopping()
	{
		// Assumes OnStartProcessing ran first; portBinder is null otherwise.
		portBinder.Disconnect();
		// Clearing the field stops later port swaps from binding or unbinding.
		portBinder = null;
	}

	internal PortBinder GetPortBinder()
	{
		return portBinder;
	}

	private sealed class AudioPortsChange : UndoableAction<RackDocument>
	{
		/// <summary>
		/// Holds references to both lists, so undo and redo reinstall those same list objects.
		/// </summary>
		private List<ChannelRouting2> oldPorts;
		private List<ChannelRouting2> newPorts;

		public AudioPortsChange(List<ChannelRouting2> oldPorts, List<ChannelRouting2> newPorts)
		{
			SetName(Localizer.Translate(StringDecoder.GetString(1410023022), null));
			this.oldPorts = oldPorts;
			this.newPorts = newPorts;
		}

		public override void Redo(RackDocument document)
		{
			(document as AudioMidiRack).InternalSetAudioPorts(newPorts);
		}

		public override void Undo(RackDocument document)
		{
			(document as AudioMidiRack).InternalSetAudioPorts(oldPorts);
		}
	}

	private sealed class MidiPortsChange : UndoableAction<RackDocument>
	{
		/// <summary>
		/// Same pattern for MIDI ports, swapping through InternalSetMidiPorts.
		/// </summary>
		private List<ChannelStrip> oldPorts;
		private List<ChannelStrip> newPorts;

		public MidiPortsChange(List<ChannelStrip> oldPorts, List<ChannelStrip> newPorts)
		{
			SetName(Localizer.Translate(StringDecoder.GetString(1410065927), null));
			this.oldPorts = oldPorts;
			this.newPorts = newPorts;
		}

		public override void Redo(RackDocument document)
		{
			(document as AudioMidiRack).InternalSetMidiPorts(newPorts);
		}

		public override void Undo(RackDocument document)
		{
			(document as AudioMidiRack).InternalSetMidiPorts(oldPorts);
		}
	}

	/// <summary>
	/// Attaches and opens every current port while playback runs; a port list swapped during play
	/// is rebound by InternalSetAudioPorts and InternalSetMidiPorts.
	/// </summary>
	internal sealed class PortBinder
	{
		private AudioMidiRack owner;

		public PortBinder(AudioMidiRack owner)
		{
			this.owner = owner;
		}

		public void Connect()
		{
			// Audio ports are attached before MIDI ports are opened; Disconnect releases them in
			// the same order.
			owner.audioPorts.ForEach(x => x.Attach(this));
			owner.midiPorts.ForEach(x => x.Open(this));
		}

		public void Disconnect()
		{
			owner.audioPorts.ForEach(x => x.Detach());
			owner.midiPorts.ForEach(x => x.Close());
		}
	}

	public sealed class CustomButton
	{
		/// <summary>
		/// A button is counted and indexed only when Caption is non-empty; the tooltip fields do
		/// not affect that.
		/// </summary>
		[JsonAttribute("caption")]
		public string Caption;

		[JsonAttribute("tooltipTitle")]
		public string TooltipTitle;

		[JsonAttribute("tooltipDescription")]
		public string TooltipDescription;
	}
}
