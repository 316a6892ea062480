/*
 * Exposes audio gain controls as named binding points: master input and output gain, song-adjusted
 * gains, input and output level meters, and per-port send and return levels. Each Action method
 * builds a binding point whose getter and setter delegates call into the AppHost; where it sets
 * IndexSetter it subscribes the point's publish method to a change event at the given index, and
 * ResetHandler removes that subscription. GetChildren lists enabled ports under prefixed names
 * that FindPort parses back when FindBinding or FindTarget resolves a sub-command. Song gain
 * points move their subscription to the new song's event whenever the current song changes.
 */
using Cantabile.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;

sealed class AudioGainBindings : ValueBinding
{
	/// <summary>
	/// Host that every master and port binding here reads and writes through; the lambdas below
	/// capture it.
	/// </summary>
	AppHost _audio;

	public AudioGainBindings(AppHost audio)
		: base("cantabile.audio", Localizer.Translate("Audio Related Functions", null))
	{
		_audio = audio;
	}

	[Action("outputGain", "Output Gain")]
	BindingHandle getOutputGain()
	{
		var binding = new BindingPoint();
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.GainLevel);
		binding.ValueGetter = () => _audio.GetMasterOutputGain();
		binding.ValueSetter = (x) => _audio.SetMasterOutputGain((float)x);
		// The lambda captures this binding, so the PublishValue subscribed here is the same one
		// ResetHandler later removes.
		binding.IndexSetter = (index) => _audio.MasterOutputGainChanged.AddAction(binding.PublishValue, index);
		binding.ResetHandler = () => _audio.MasterOutputGainChanged.RemoveAction(binding.PublishValue);
		return binding;
	}

	[Action("inputGain", "Input Gain")]
	BindingHandle GetInputGain()
	{
		var binding = new BindingPoint();
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.GainLevel);
		binding.ValueGetter = () => _audio.GetMasterInputGain();
		binding.ValueSetter = (x) => _audio.SetMasterInputGain((float)x);
		binding.IndexSetter = (index) => _audio.MasterInputGainChanged.AddAction(binding.PublishValue, index);
		binding.ResetHandler = () => _audio.MasterInputGainChanged.RemoveAction(binding.PublishValue);
		return binding;
	}

	[Action("songOutputGain", "Output Gain (Song Adj)")]
	BindingHandle getSongOutputGain()
	{
		// Takes per-song delegates instead of a fixed object because the song they act on is
		// looked up again on each call.
		var binding = new SongGainParameter();
		binding.GainGetter = (x) => x.GetOutputGain();
		binding.GainSetter = (x, v) => x.SetOutputGain((float)v);
		binding.SourceGetter = (x) => x.OutputGainChanges;
		return binding;
	}

	[Action("songInputGain", "Input Gain (Song Adj)")]
	BindingHandle GetSongInputGain()
	{
		var binding = new SongGainParameter();
		binding.GainGetter = (x) => x.GetInputGain();
		binding.GainSetter = (x, v) => x.SetInputGain((float)v);
		binding.SourceGetter = (x) => x.InputGainChanges;
		return binding;
	}

	[Action("outputAudioLevel", "Output Audio Level", ShowInMenu = false)]
	IBindingSource getOutputLevel()
	{
		// True selects the master output indicators; false selects the inputs.
		return new LevelMeter(true);
	}

	[Action("inputAudioLevel", "Input Audio Level", ShowInMenu = false)]
	IBindingSource GetInputAudioLevel()
	{
		return new LevelMeter(false);
	}

	public override IEnumerable<ResourceEntry> GetChildren()
	{
		// With the flag off, nothing is listed, not even the base class's children.
		if (!AppEnvironment.IsFormatEnabled(FeatureFlag.AudioBindings))
			yield break;

		foreach (var entry in base.GetChildren())
			yield return entry;

		var tracks = _audio.GetAudioInputPorts();
		// Only enabled ports are listed, e.g. a port named Main yields "send-level-Main", which
		// FindPort later parses back.
		foreach (var i in tracks.Where(x => x.Enabled))
		{
			yield return new ResourceEntry()
			{
				name = string.Format("send-level-{0}", i.GetName()),
				path = string.Format(Localizer.Translate("'{0}' Send Level", null), i.GetName()),
				data = ItemKind.Value,
			};
		}

		var returns = _audio.GetOutputPorts();
		foreach (var i in returns.Where(x => x.Enabled))
		{
			yield return new ResourceEntry()
			{
				name = string.Format("return-level-{0}", i.GetName()),
				path = string.Format(Localizer.Translate("'{0}' Return Level", null), i.GetName()),
				data = ItemKind.Value,
			};
		}
	}

	public override IBindingSource FindBinding(string subCommand)
	{
		// As a source, the point republishes on each port Changed event, but only when the gain
		// actually differs.
		var send = FindPort(subCommand);
		if (send != null)
		{
			var binding = new BindingPoint();
			binding.SetPointKind(BindingPointKind.Value);
			binding.SetParameterKind(ParameterValueType.GainLevel);
			binding.ValueGetter = () => send.GetGain();
			// Kept in a variable so RemoveHandler receives the same delegate instance that
			// AddHandler registered.
			Action<Cantabile.AudioPort> onChanged = (port) => binding.PublishIfChanged();
			binding.IndexSetter = (index) => send.Changed.AddHandler(onChanged, index);
			binding.ResetHandler = () => send.Changed.RemoveHandler(onChanged);
			return binding;
		}

		return base.FindBinding(subCommand);
	}

	public override IBindingTarget FindTarget(string subCommand)
	{
		var send = FindPort(subCommand);
		if (send != null)
		{
			// As a target the point only reads and writes gain; it subscribes to no events.
			var binding = new BindingPoint();
			binding.SetPointKind(BindingPointKind.Value);
			binding.SetParameterKind(ParameterValueType.GainLevel);
			binding.ValueGetter = () => send.GetGain();
			binding.ValueSetter = (x) => send.SetGain((float)x);
			return binding;
		}

		return base.FindTarget(subCommand);
	}

	Cantabile.AudioPort FindPort(string subCommand)
	{
		if (subCommand == null)
			return null;

		IEnumerable<Cantabile.AudioPort> ports;
		string name;
		if (subCommand.StartsWith("send-level-"))
		{
			ports = _audio.GetAudioInputPorts();
			// 11 is the length of "send-level-", so "send-level-Main" gives "Main"; likewise 13
			// below for "return-level-".
			name = subCommand.Substring(11);
		}
		else if (subCommand.StartsWith("return-level-"))
		{
			ports = _audio.GetAudioOutputPorts();
			name = subCommand.Substring(13);
		}
		else
		{
			return null;
		}

		// An exact name match wins; aliases are checked only if no enabled port has that name, and
		// disabled ports never match.
		var send = ports.FirstOrDefault(x => x.Enabled && x.GetName() == name);
		if (send == null)
		{
			send = ports.FirstOrDefault(x => x.Enabled && x.SplitAliases().Contains(name));
		}
		return send;
	}

	sealed class LevelMeter : BindingPoint, IGainSetter
	{
		bool _isOutput;
		/// <summary>
		/// Last level passed to SetLevel; reset to 0 on attach and reset so an old reading is not
		/// reported.
		/// </summary>
		float _holdValue;

		public LevelMeter(bool isOutput)
		{
			_isOutput = isOutput;
		}

		public override BindingPointKind GetKind()
		{
			return BindingPointKind.Value;
		}

		public override ParameterValueType GetCurrentKind()
		{
			return ParameterValueType.GainLevel;
		}

		public override double GetValue()
		{
			return _holdValue;
		}

		public override void RaiseIndexChanged(int indexParam)
		{
			_holdValue = 0;
			// Registers this meter against the master output or input indicators; RaiseReset
			// removes it by target.
			AppHost.GetInstance().tempoTapState.Add(
				_isOutput ? AppHost.GetInstance().GetMasterIndicatorOutputs() : AppHost.GetInstance().GetMasterIndicatorInputs(), this
			);
			base.RaiseIndexChanged(indexParam);
		}

		public override void RaiseReset()
		{
			AppHost.GetInstance().tempoTapState.RemoveByTarget(this);
			_holdValue = 0;
			base.RaiseReset();
		}

		void IGainSetter.SetLevel(float v)
		{
			// Stored first so GetValue matches the value being published.
			_holdValue = v;
			PublishValue((double)v);
		}
	}

	sealed class SongGainParameter : BindingPoint
	{
		public Func<Song, double> GainGetter;
		public Action<Song, double> GainSetter;
		public Func<Song, PrioritizedEvent> SourceGetter;
		/// <summary>
		/// Remembered so Attach, run again after a song change, subscribes at the same index.
		/// </summary>
		int _index;
		PrioritizedEvent _source;

		public SongGainParameter()
		{
			SetPointKind(BindingPointKind.Value);
			SetParameterKind(ParameterValueType.GainLevel);
		}

		public override double GetValue()
		{
			var song = AppHost.GetInstance().GetCurrentSong();
			if (song == null)
				return 1;
			return GainGetter(song);
		}

		public override void SetValue(double value)
		{
			var song = AppHost.GetInstance().GetCurrentSong();
			if (song != null)
				GainSetter(song, value);
		}

		void OnSongChanged(Song song)
		{
			// Detach first so the previous song's event stops publishing, then subscribe to the
			// new current song's source.
			Detach();
			Attach();
		}

		void Attach()
		{
			var song = AppHost.GetInstance().GetCurrentSong();
			if (song == null)
				return;

			var source = SourceGetter(song);
			if (source == null)
				return;

			_source = source;
			_source.AddAction(PublishValue, _index);
		}

		void Detach()
		{
			if (_source != null)
				_source.RemoveAction(PublishValue);
			_source = null;
		}

		public override void RaiseIndexChanged(int indexParam)
		{
			_index = indexParam;
			// Watches for song changes at index 0, then subscribes to the current song's gain
			// event right away.
			AppHost.GetInstance().songChangedHandler.AddHandler(OnSongChanged, 0);
			Attach();
		}

		public override void RaiseReset()
		{
			// The song handler is removed before Detach so a song change cannot attach again
			// afterwards.
			AppHost.GetInstance().songChangedHandler.RemoveHandler(OnSongChanged);
			Detach();
			base.RaiseReset();
		}
	}
}
