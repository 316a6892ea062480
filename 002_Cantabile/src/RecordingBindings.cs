/*
 * Exposes recording controls as switch bindings and keeps a list of time-signature entries in step
 * with a native map. Each binding reads state through a ValueGetter and writes through a
 * ValueSetter that RunDeferred postpones while the host is updating. Two of the bindings also
 * subscribe to a state event so that changes are published. TimeSignatureMap pushes an entry's
 * descriptor to the native side when the entry is added, changed or removed, then refreshes
 * duration and entry times; refreshes are skipped while JSON loading is under way.
 */
using System;
using System.Text;
using Cantabile.Bindings;
using Topten.GuiKit;
using Topten.JsonKit;

internal sealed class RecordingBindings : ValueBinding
{
	AppHost host;
	public RecordingBindings(AppHost a) : base(StringDecoder.GetString(1410047985), Localizer.Translate(StringDecoder.GetString(1410047490), null))
	{
		this.host = a;
	}
	/// <summary>
	/// While an update is running, the action is queued on DeferredActions with int.MaxValue, and
	/// the callback removes itself before running so it fires once; otherwise the action runs
	/// immediately.
	/// </summary>
	void RunDeferred(Action a)
	{
		if (AppHost.GetInstance().IsUpdateRunning())
		{
			Action callback = null;
			callback = () =>
			{
				AppHost.GetInstance().DeferredActions.RemoveAction(callback);
				a();
			};
			AppHost.GetInstance().DeferredActions.AddAction(callback, int.MaxValue);
			return;
		}
		a();
	}
	RecordingSettings GetRecordingSettings()
	{
		return host.GetRecordingSettings();
	}
	[ActionAttribute("toggleRecording", "Record Start/Stop")]
	BindingHandle CreateRecordingToggle()
	{
		var binding = new BindingPoint();
		binding.SetPointKind(Cantabile.Bindings.BindingPointKind.Switch);
		binding.ValueGetter = () =>
		{
			return GetRecordingSettings().IsBusy() ? 1 : 0;
		};
		binding.ValueSetter = a =>
		{
			RunDeferred(() =>
			{
				// Only a request that differs from IsBusy acts: above half calls TryAutoRecord and
				// otherwise ResumeRecording, while a request matching the current state does
				// nothing.
				if (ValueBinding.IsAboveHalf(a) != GetRecordingSettings().IsBusy())
				{
					if (ValueBinding.IsAboveHalf(a))
					{
						GetRecordingSettings().TryAutoRecord();
					}
					else
					{
						GetRecordingSettings().ResumeRecording();
					}
				}
			});
		};
		// Subscribes PublishIfChanged to the state event with the given channel, and ResetHandler
		// removes that same handler.
		binding.IndexSetter = channel =>
		{
			GetRecordingSettings().StateChanged.AddAction(binding.PublishIfChanged, channel);
		};
		binding.ResetHandler = () =>
		{
			GetRecordingSettings().StateChanged.RemoveAction(binding.PublishIfChanged);
		};
		return binding;
	}
	[ActionAttribute("toggleAutoRecord", "Auto Record On/Off")]
	BindingHandle CreateAutoRecordToggle()
	{
		var binding = new BindingPoint();
		binding.SetPointKind(Cantabile.Bindings.BindingPointKind.Switch);
		binding.ValueGetter = () =>
		{
			return GetRecordingSettings().IsAutoRecordArmed() ? 1 : 0;
		};
		binding.ValueSetter = a =>
		{
			RunDeferred(() =>
			{
				GetRecordingSettings().SetAutoRecordArmed(ValueBinding.IsAboveHalf(a));
			});
		};
		binding.IndexSetter = channel =>
		{
			GetRecordingSettings().AutoRecordChanged.AddAction(binding.PublishIfChanged, channel);
		};
		binding.ResetHandler = () =>
		{
			GetRecordingSettings().AutoRecordChanged.RemoveAction(binding.PublishIfChanged);
		};
		return binding;
	}
	[ActionAttribute("togglePin", "Pin/Unpin Last Recording")]
	IBindingTarget CreatePinToggle()
	{
		var binding = new BindingPoint();
		binding.SetPointKind(Cantabile.Bindings.BindingPointKind.Switch);
		binding.ValueGetter = () =>
		{
			// Reads from the first recording in the active set; with no set or an empty one the
			// getter throws ConfigurationException2, while the setter does nothing.
			var s = AppHost.GetInstance().GetActiveRecordingSet();
			if (s != null && s.GetRecordings().Count > 0)
			{
				return s.GetRecordings()[0].Pinned ? 1 : 0;
			}
			throw new ConfigurationException2();
		};
		binding.ValueSetter = a =>
		{
			var s = AppHost.GetInstance().GetActiveRecordingSet();
			if (s != null && s.GetRecordings().Count > 0)
			{
				var r = s.GetRecordings()[0];
				s.SetPinned(r, ValueBinding.IsAboveHalf(a));
			}
		};
		return binding;
	}
}
internal sealed partial class TimeSignatureMap : NativeHandleObject, IJsonLoading, IJsonLoaded
{
	double duration;
	bool loading;
	ObservableList<TimeSignatureMap.BeatMapEntry> entries = new ObservableList<TimeSignatureMap.BeatMapEntry>();
	public TimeSignatureMap() : base(NativeInterop.Interop_Construct(NativeFunction.TimeSignatureMapCreate, IntPtr.Zero))
	{
		entries.onItemAdded = OnItemAdded;
		entries.onItemRemoved = OnItemRemoved;
	}
	void Refresh()
	{
		// While loading, Refresh returns at once; OnJsonLoaded clears the flag and refreshes every
		// entry in one pass.
		if (loading)
		{
			return;
		}
		InvokeNative(0);
		// After native operation 0 runs, index -1 reads the total duration and each entry's index
		// reads that entry's time.
		duration = GetDoubleValue(1, -1);
		for (int i = 0; i < entries.Count; i++)
		{
			entries[i].SetTime(GetDoubleValue(1, i));
		}
	}
	public double GetDuration()
	{
		return duration;
	}
	public int FindBeatIndex(int a)
	{
		return (int)InvokeNative(2, a);
	}
	public int GetBeatTime(int a)
	{
		return (int)InvokeNative(3, a);
	}
	public CellPosition TimeToBeatPosition(double a)
	{
		// The fraction is dropped for the beat lookup and kept in the column. For example, if 10.5
		// falls in beat 2 and beat 2 starts at 8, the result is row 2, column 2.5, and
		// BeatPositionToTime gives back 8 + 2.5 = 10.5.
		int beat = FindBeatIndex((int)a);
		return new CellPosition(beat, a - GetBeatTime(beat));
	}
	public double BeatPositionToTime(CellPosition a)
	{
		return GetBeatTime(a.Row) + a.Column;
	}
	void IJsonLoading.OnJsonLoading(IJsonReader a)
	{
		loading = true;
	}
	void IJsonLoaded.OnJsonLoaded(IJsonReader a)
	{
		loading = false;
		Refresh();
	}
	public ObservableList<TimeSignatureMap.BeatMapEntry> GetEntries()
	{
		return entries;
	}
	/// <summary>
	/// The entry's descriptor is handed to the native map by pointer for the length of the call,
	/// the reverse of OnItemRemoved.
	/// </summary>
	unsafe void OnItemAdded(int a, TimeSignatureMap.BeatMapEntry b)
	{
		// The owner is set first so that later property edits on the entry notify this map.
		b.SetOwner(this);
		fixed (SlotDescriptor* p = &b.data)
		{
			SetPointerValue(a, (IntPtr)p);
		}
		Refresh();
	}
	internal unsafe void OnEntryChanged(TimeSignatureMap.BeatMapEntry b)
	{
		fixed (SlotDescriptor* p = &b.data)
		{
			// The slot is the entry's current position in the list, found by IndexOf.
			SetPointerHook(entries.IndexOf(b), (IntPtr)p);
		}
		Refresh();
	}
	void OnItemRemoved(int a, TimeSignatureMap.BeatMapEntry b)
	{
		// Clearing the slot and detaching the owner means later edits to the removed entry no
		// longer reach this map.
		SetPointerRef(a, IntPtr.Zero);
		b.SetOwner(null);
		Refresh();
	}
	public sealed class BeatMapEntry
	{
		TimeSignatureMap owner;
		internal SlotDescriptor data;
		public BeatMapEntry(TimeSignatureMap a, SlotDescriptor b)
		{
			SetOwner(a);
			data = b;
		}
		public BeatMapEntry()
		{
		}
		public TimeSignatureMap GetOwner()
		{
			return owner;
		}
		public void SetOwner(TimeSignatureMap a)
		{
			owner = a;
		}
		void NotifyOwner()
		{
			if (GetOwner() != null)
			{
				GetOwner().OnEntryChanged(this);
			}
		}
		[Json("timePosition")]
		public long TimePosition
		{
			get
			{
				return data.Id;
			}
			set
			{
				data.Id = value;
				NotifyOwner();
			}
		}
		[Json("beatNumber")]
		public int BeatNumber
		{
			get
			{
				return data.Index;
			}
			set
			{
				data.Index = value;
				NotifyOwner();
			}
		}
		[Json("timeSignature")]
		public TileSize? TimeSignature
		{
			get
			{
				// A Level of 0 means no time signature, which is why setting null zeros both Level
				// and Stride.
				if (data.Target.Level != 0)
				{
					return data.Target;
				}
				return null;
			}
			set
			{
				if (!value.HasValue)
				{
					data.Target.Level = 0;
					data.Target.Stride = 0;
				}
				else
				{
					data.Target = value.Value;
				}
				NotifyOwner();
			}
		}
		public double GetTime()
		{
			return data.Value;
		}
		/// <summary>
		/// Does not notify the owner, so Refresh can write times back without re-entering
		/// OnEntryChanged.
		/// </summary>
		internal void SetTime(double a)
		{
			data.Value = a;
		}
	}
}
