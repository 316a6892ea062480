/*
 * Exposes the current song's main-input transpose setting as bindable points and as an integer
 * value. On each song change, SetHost moves the transposeChanged link from the old song's main
 * input to the new one, then fires it. Value and title points add their publish callbacks to
 * transposeChanged or songLoadedEvent when given a priority, and remove them on reset. Song access
 * goes through GetSong, which throws when no song is hosted.
 */
using System;

internal sealed class TransposeViewModel : RackStateBinder, IIntegerValue
{
	private AppHost host;

	private PrioritizedEvent transposeChanged = new PrioritizedEvent();

	public TransposeViewModel(AppHost host)
		: base("Transpose Widget", "Controls the state of a transpose plugin")
	{
		this.host = host;
		this.host.songChangedHandler.AddHandler(delegate (Song song)
		{
			// The handler ignores its song argument and re-reads the current song from the host.
			SetHost(this.host.GetCurrentSong());
		}, 0);
		// Attaches to whichever song is current when the widget is built.
		SetHost(this.host.GetCurrentSong());
	}

	protected override void SetHost(RackDocument document)
	{
		// Captured before the base call so the old song's change source is unlinked. _host is read
		// again afterwards for the new song.
		Song oldSong = _host as Song;
		if (oldSong != null)
		{
			transposeChanged.Unlink(oldSong.GetMainInput().transposeChanged);
		}
		base.SetHost(document);
		Song newSong = _host as Song;
		if (newSong != null)
		{
			transposeChanged.Link(newSong.GetMainInput().transposeChanged);
		}
		// Fires even when the new host is not a song, so bound points re-read state after every
		// switch.
		transposeChanged.Invoke();
	}

	private Song GetSong()
	{
		// Every getter and setter below throws here when the host is not a Song.
		return (_host as Song) ?? throw new ConfigurationException2();
	}

	[ActionAttribute("transpose", "Transpose", Group = (FeatureFlag)4194304)]
	private BindingHandle GetTransposeBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(Cantabile.Bindings.BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		// The bound range is -64 to 63.
		point.RangeProvider = () => new Range2(-64.0, 63.0);
		point.ValueSetter = delegate(double value)
		{
			// Math.Round rounds halves to even, so 2.6 gives 3 but 2.5 gives 2.
			GetSong().GetMainInput().SetTranspose((int)Math.Round(value));
		};
		point.ValueGetter = () => GetSong().GetMainInput().GetTranspose();
		point.IndexSetter = delegate(int priority)
		{
			// ResetHandler must remove the same PublishIfChanged delegate that is added here.
			transposeChanged.AddAction(point.PublishIfChanged, priority);
		};
		point.ResetHandler = delegate
		{
			transposeChanged.RemoveAction(point.PublishIfChanged);
		};
		return point;
	}

	[ActionAttribute("title", "Title")]
	private IBindingSource GetTitleBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(Cantabile.Bindings.BindingPointKind.Object);
		point.ObjectGetter = () => GetSong().GetDocumentName();
		point.IndexSetter = delegate(int priority)
		{
			host.songLoadedEvent.AddAction(point.PublishObject, priority);
		};
		point.ResetHandler = delegate
		{
			host.songLoadedEvent.RemoveAction(point.PublishObject);
		};
		return point;
	}

	[ActionAttribute("learnTranspose", "Learn Transpose")]
	private IBindingTarget GetLearnTransposeBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(Cantabile.Bindings.BindingPointKind.Command);
		point.ValueSetter = delegate
		{
			Song.afterLoadAction?.Invoke();
		};
		return point;
	}

	int IIntegerValue.GetValue()
	{
		return GetSong().GetMainInput().GetTranspose();
	}

	void IIntegerValue.SetValue(int value)
	{
		GetSong().GetMainInput().SetTranspose(value);
	}

	[ActionAttribute("adjustTranspose", "Adjust Transpose")]
	private IBindingTarget GetAdjustTransposeBinding()
	{
		return new PitchAdjuster(this);
	}
}
