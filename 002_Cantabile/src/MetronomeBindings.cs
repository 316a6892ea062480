/*
 * Exposes the current song's metronome and the host's flash source as bindable actions. Each
 * Action-tagged method builds a BindingPoint whose setter and getter lambdas look up the metronome
 * through GetMetronome on every call, so they follow whichever song is current. Metronome and
 * flash change events are relayed into four PrioritizedEvent fields. Value and switch points
 * subscribe their PublishIfChanged to one of these relays when IndexSetter is called, and
 * unsubscribe in ResetHandler. A song change moves the metronome subscriptions from the old song
 * to the new one and fires all three metronome relays. Preset actions step through, or pick from,
 * lists the host supplies fresh on each call.
 */
using Cantabile.Bindings;

// <nodoc>

sealed class MetronomeBindings : ValueBinding
{
	/// <summary>
	/// Registers for song and flash changes, then calls OnSongChanged(null), which attaches to the
	/// song current at construction and fires the metronome relays once. The flash subscription is
	/// skipped when the host has no flash source.
	/// </summary>
	public MetronomeBindings(AppHost arrangement) : base(StringDecoder.GetString(1410046833), Localizer.Translate(StringDecoder.GetString(1410046849), null))
	{
		this._host = arrangement;
		_host.songChangedHandler.AddHandler(OnSongChanged, 0);
		if (_host.flashSource != null)
			_host.flashSource.SettingsChanged += OnFlashChanged;
		OnSongChanged(null);
	}

	/// <summary>
	/// Moves the three metronome subscriptions from oldSong to the song now current, so events from
	/// a replaced song no longer reach the relays. When no song is current, only the detach runs
	/// and the relays are not fired.
	/// </summary>
	void OnSongChanged(Song oldSong)
	{
		if (oldSong != null)
		{
			oldSong.Metronome.TempoChanged -= OnTempoChanged;
			oldSong.Metronome.TimeSignatureChanged -= OnTimeSignatureChanged;
			oldSong.Metronome.EngineSettingsChanged -= OnSettingsChanged;
		}
		Song song = _host.GetCurrentSong();
		if (song != null)
		{
			song.Metronome.TempoChanged += OnTempoChanged;
			song.Metronome.TimeSignatureChanged += OnTimeSignatureChanged;
			song.Metronome.EngineSettingsChanged += OnSettingsChanged;
			// Firing all three relays lets every subscribed point compare its value against the
			// new song's metronome and publish the ones that differ.
			OnTempoChanged();
			OnTimeSignatureChanged();
			OnSettingsChanged();
		}
	}

	/// <summary>
	/// Each of these relays forwards one source event into its PrioritizedEvent, so subscribed
	/// points can republish.
	/// </summary>
	void OnTempoChanged()
	{
		_tempoChanged.Invoke();
	}

	void OnTimeSignatureChanged()
	{
		_timeSignatureChanged.Invoke();
	}

	void OnSettingsChanged()
	{
		_settingsChanged.Invoke();
	}

	void OnFlashChanged()
	{
		_flashChanged.Invoke();
	}

	/// <summary>
	/// Moves the time signature by step through the host's preset list, wrapping at both ends. If
	/// the current signature is not in the list, IndexOf gives -1, so step 1 selects the first
	/// preset and step -1 gives -2, which wraps to the last. With an empty list the index stays out
	/// of range and nothing changes.
	/// </summary>
	void StepTimeSignaturePreset(int step)
	{
		Metronome2 metronome = _host.GetCurrentSong().Metronome;
		System.Collections.Generic.List<TileSize> presets = _host.TimeSignaturePresets.Invoke();
		if (presets == null)
		{
			return;
		}
		int index = presets.IndexOf(metronome.TimeSignature) + step;
		if (index >= presets.Count)
		{
			index = 0;
		}
		if (index < 0)
		{
			index = presets.Count - 1;
		}
		if (index >= 0 && index < presets.Count)
		{
			metronome.TimeSignature = presets[index];
		}
	}

	/// <summary>
	/// Returns the index of the entry closest to value, or -1 for an empty list; the strict
	/// comparison keeps the earliest of equally close entries. For example, [60, 90, 120] with 100
	/// gives distances 40, 10 and 20, and returns 1.
	/// </summary>
	int FindNearestIndex(System.Collections.Generic.List<double> values, double value)
	{
		int nearest = -1;
		double bestDistance = double.MaxValue;
		for (int i = 0; i < values.Count; i++)
		{
			double distance = System.Math.Abs(values[i] - value);
			if (distance < bestDistance)
			{
				nearest = i;
				bestDistance = distance;
			}
		}
		return nearest;
	}

	/// <summary>
	/// Steps from the nearest tempo preset rather than an exact match, so a tempo between presets
	/// still moves predictably. With presets [60, 90, 120] and tempo 100, step 1 lands on 120 and
	/// step -1 lands on 60. Wrapping and empty lists behave as in StepTimeSignaturePreset.
	/// </summary>
	void StepTempoPreset(int step)
	{
		Metronome2 metronome = _host.GetCurrentSong().Metronome;
		System.Collections.Generic.List<double> presets = _host.TempoPresets.Invoke();
		if (presets == null)
		{
			return;
		}
		int index = FindNearestIndex(presets, metronome.GetTempo()) + step;
		if (index >= presets.Count)
		{
			index = 0;
		}
		if (index < 0)
		{
			index = presets.Count - 1;
		}
		if (index >= 0 && index < presets.Count)
		{
			metronome.SetTempo(presets[index]);
		}
	}

	/// <summary>
	/// Resolves the metronome at call time so points track the current song. When no song is
	/// current it throws ConfigurationException2 instead of returning null.
	/// </summary>
	Metronome2 GetMetronome()
	{
		Metronome2 metronome = _host.GetCurrentSong()?.Metronome;
		if (metronome == null)
		{
			throw new ConfigurationException2();
		}
		return metronome;
	}

	[Action("increaseTempo", "Increase Tempo")]
	IBindingTarget IncreaseTempo()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		// Adds one and rounds to a whole number, but only while the tempo is below 300; for
		// example, 120.4 becomes 121. The incoming value is ignored.
		point.ValueSetter = (double value) =>
		{
			if (GetMetronome().GetTempo() < 300)
			{
				GetMetronome().SetTempo(System.Math.Round(GetMetronome().GetTempo() + 1));
			}
		};
		return point;
	}

	[Action("decreaseTempo", "Decrease Tempo")]
	IBindingTarget DecreaseTempo()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = OnDecreaseTempo;
		return point;
	}


	[Action("timeSignatureNumerator", "Time Signature Numerator")]
	BindingHandle TimeSignatureNumerator()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		point.RangeProvider = () => new Range2(2, 12);
		point.ValueSetter = (double value) =>
		{
			// Adding 0.49 rounds to the nearest integer but sends exact halves down, so 3.5
			// becomes 3 and 3.6 becomes 4. The result is clamped to 2..12 and replaces only Level,
			// keeping Stride.
			int val = (int)(value + 0.49f);
			if (val < 2)
				val = 2;
			if (val > 12)
				val = 12;
			GetMetronome().TimeSignature = new TileSize(val, GetMetronome().TimeSignature.Stride);
		};
		point.ValueGetter = () => GetMetronome().TimeSignature.Level;
		// IndexSetter subscribes this point's PublishIfChanged to the time-signature relay at the
		// given priority, and ResetHandler removes it. The other value and switch points repeat
		// this pair with their own relay.
		point.IndexSetter = (priority) => _timeSignatureChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _timeSignatureChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("timeSignatureDenominator", "Time Signature Denominator")]
	BindingHandle TimeSignatureDenominator()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		point.RangeProvider = () => new Range2(1, 32);
		point.ValueSetter = (double value) =>
		{
			int val = (int)(value + 0.49f);
			// Only powers of two from 1 to 32 are applied. Any other rounded value, such as 3 or
			// 12, is ignored and the signature stays unchanged.
			switch (val)
			{
				case 1:
				case 2:
				case 4:
				case 8:
				case 16:
				case 32:
					GetMetronome().TimeSignature = new TileSize(GetMetronome().TimeSignature.Level, val);
					break;
			}
		};
		point.ValueGetter = () => GetMetronome().TimeSignature.Stride;
		point.IndexSetter = (priority) => _timeSignatureChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _timeSignatureChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("timeSignatureDenominator2Power", "Time Signature Denominator (2^n)")]
	BindingHandle TimeSignatureDenominator2Power()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		point.RangeProvider = () => new Range2(0, 5);
		point.ValueSetter = (double value) =>
		{
			int val = (int)(value + 0.49f);
			if (val < 0)
				val = 0;
			if (val > 5)
				val = 5;
			// The exponent is clamped to 0..5 and shifted, so 3 sets a Stride of 1 << 3 = 8. The
			// getter reports the matching exponent through StrideLog2.
			GetMetronome().TimeSignature = new TileSize(GetMetronome().TimeSignature.Level, 1 << val);
		};
		point.ValueGetter = () => GetMetronome().TimeSignature.StrideLog2();
		point.IndexSetter = (priority) => _timeSignatureChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _timeSignatureChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("tapTempoDirect", "Tap Tempo")]
	IBindingTarget TapTempo()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = OnTapTempo;
		return point;
	}


	[Action("nextTempoPreset", "Next Tempo Preset")]
	IBindingTarget NextTempoPreset()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = OnNextTempoPreset;
		return point;
	}


	[Action("previousTempoPreset", "Previous Tempo Preset")]
	IBindingTarget PreviousTempoPreset()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = OnPreviousTempoPreset;
		return point;
	}

	[Action("selectTempoPreset", "Select Tempo Preset (Scaled)")]
	IBindingTarget SelectTempoPreset()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Float);
		point.RangeProvider = () => new Range2(0.0, 1.0);
		point.ValueSetter = (double value) =>
		{
			var presets = _host.TempoPresets();
			if (presets == null || presets.Count < 1)
				return;

			if (value < 0)
				value = 0;
			if (value > 1)
				value = 1;

			// Maps 0..1 across the list indices with the same +0.49 rounding. With 5 presets, 0.6
			// gives 4 * 0.6 + 0.49 = 2.89, which is index 2, and 1 gives index 4.
			GetMetronome().SetTempo(presets[(int)((presets.Count - 1) * value + 0.49f)]);
		};
		point.ValueGetter = GetTempoPresetScaled;
		return point;
	}

	[Action("selectTempoPresetIndexed", "Select Tempo Preset")]
	IBindingTarget SelectTempoPresetIndexed()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Index);
		point.ValueSetter = (double value) =>
		{
			// The value is truncated, not rounded. A missing list or an out-of-range index leaves
			// the tempo unchanged.
			int val = (int)value;
			var presets = _host.TempoPresets();
			if (presets == null || val < 0 || val >= presets.Count)
				return;
			GetMetronome().SetTempo(presets[val]);
		};
		point.ValueGetter = GetTempoPresetIndex;
		return point;
	}

	[Action("nextTimeSignaturePreset", "Next Time Signature Preset")]
	IBindingTarget NextTimeSignaturePreset()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = OnNextTimeSignaturePreset;
		return point;
	}

	[Action("previousTimeSignaturePreset", "Previous Time Signature Preset")]
	IBindingTarget PreviousTimeSignaturePreset()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = value => StepTimeSignaturePreset(-1);
		return point;
	}
	[Action("selectTimeSignaturePreset", "Select Time Signature Preset (Scaled)")]
	IBindingTarget SelectTimeSignaturePreset()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Float);
		point.RangeProvider = () => new Range2(0.0, 1.0);
		point.ValueSetter = (double value) =>
		{
			var presets = _host.TimeSignaturePresets.Invoke();
			if (presets == null || presets.Count < 1)
				return;

			if (value < 0)
				value = 0;
			if (value > 1)
				value = 1;

			// Uses the same scaling as SelectTempoPreset, applied to the time-signature list.
			GetMetronome().TimeSignature = presets[(int)((presets.Count - 1) * value + 0.49f)];
		};
		point.ValueGetter = GetTimeSignaturePresetScaled;
		return point;
	}

	[Action("selectTimeSignaturePresetIndexed", "Select Time Signature")]
	IBindingTarget SelectTimeSignaturePresetIndexed()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Index);
		point.ValueSetter = (double value) =>
		{
			int val = (int)value;
			var presets = _host.TimeSignaturePresets.Invoke();
			if (presets == null || val < 0 || val >= presets.Count)
				return;
			GetMetronome().TimeSignature = presets[val];
		};
		point.ValueGetter = GetTimeSignaturePresetIndex;
		return point;
	}

	[Action("enableSounds", "Sounds On/Off")]
	BindingHandle EnableSounds()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		// IsAboveHalf turns the incoming value into on or off, and the getter reports 1 or 0.
		point.ValueSetter = (double value) => GetMetronome().SetSoundsEnabled(IsAboveHalf(value));
		point.ValueGetter = () => GetMetronome().GetSoundsEnabled() ? 1 : 0;
		// Sound, volume and balance points all listen to the settings relay, which the metronome's
		// EngineSettingsChanged feeds.
		point.IndexSetter = (priority) => _settingsChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _settingsChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("tempo", "Tempo")]
	BindingHandle Tempo()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Float);
		point.RangeProvider = () => new Range2(5, 300);
		// Rounds to one decimal place before storing, so 120.26 becomes 120.3.
		point.ValueSetter = (value) => GetMetronome().SetTempo(System.Math.Round(value, 1));
		point.ValueGetter = () => GetMetronome().GetTempo();
		point.IndexSetter = (priority) => _tempoChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _tempoChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("volume", "Volume")]
	BindingHandle Volume()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.GainLevel);
		point.ValueSetter = (value) => GetMetronome().SetSoundsGain((float)value);
		point.ValueGetter = () => GetMetronome().GetSoundsGain();
		point.IndexSetter = (priority) => _settingsChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _settingsChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("measureBeatBalance", "Measure/Beat Balance")]
	BindingHandle MeasureBeatBalance()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Float);
		point.RangeProvider = () => new Range2(-1.0, 1.0);
		point.ValueSetter = (value) => GetMetronome().SetMeasureBeatBalance((float)value);
		point.ValueGetter = () => GetMetronome().GetMeasureBeatBalance();
		point.IndexSetter = (priority) => _settingsChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _settingsChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	/// <summary>
	/// Mirrors GetMetronome for the flash source: flash points throw ConfigurationException2 when
	/// the host has none, whereas the constructor just skips subscribing.
	/// </summary>
	FlashSource GetLightbar()
	{
		if (_host.flashSource == null)
			throw new ConfigurationException2();
		return _host.flashSource;
	}

	[Action("enableTempoFlash", "Flash Tempo On/Off")]
	BindingHandle EnableTempoFlash()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueSetter = (value) => GetLightbar().SetFlashEnabled(IsAboveHalf(value));
		point.ValueGetter = () => GetLightbar().GetFlashEnabled() ? 1 : 0;
		// Flash points listen to the flash relay, which the flash source's SettingsChanged feeds;
		// song changes do not fire it.
		point.IndexSetter = (priority) => _flashChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _flashChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("flashTempoWhenStopped", "Flash Tempo When Stopped")]
	BindingHandle FlashTempoWhenStopped()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueSetter = (value) => GetLightbar().SetFlashTempoWhenStopped(IsAboveHalf(value));
		point.ValueGetter = () => GetLightbar().GetFlashTempoWhenStopped() ? 1 : 0;
		point.IndexSetter = (priority) => _flashChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _flashChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	/// <summary>
	/// Subtracts one and rounds, but only while the tempo is above 30; for example, 120.6 becomes
	/// 120.
	/// </summary>
	void OnDecreaseTempo(double value)
	{
		if (GetMetronome().GetTempo() > 30.0)
		{
			GetMetronome().SetTempo(System.Math.Round(GetMetronome().GetTempo() - 1));
		}
	}

	/// <summary>
	/// Records each tap as the tick count divided by 1000 on the detector from
	/// AppHost.GetInstance(), not from _host. The tempo changes only once the detector reports
	/// multiple beats.
	/// </summary>
	void OnTapTempo(double value)
	{
		TempoDetector detector = AppHost.GetInstance().tempoDetector;
		detector.AddBeat(Clock.GetTickCount() / 1000.0);
		if (detector.HasMultipleBeats())
		{
			GetMetronome().SetTempo(detector.GetRoundedTempo());
		}
	}

	void OnNextTempoPreset(double value)
	{
		StepTempoPreset(1);
	}

	void OnPreviousTempoPreset(double value)
	{
		StepTempoPreset(-1);
	}

	/// <summary>
	/// Finds the current tempo by exact equality with List.IndexOf, so a tempo between presets
	/// passes -1 to ComputeFraction. A missing list reports 0.
	/// </summary>
	double GetTempoPresetScaled()
	{
		System.Collections.Generic.List<double> presets = _host.TempoPresets.Invoke();
		if (presets == null)
			return 0;
		return ComputeFraction(presets.IndexOf(GetMetronome().GetTempo()), presets.Count);
	}

	/// <summary>
	/// Returns -1 when the tempo matches no preset exactly, and 0 when there is no list.
	/// </summary>
	double GetTempoPresetIndex()
	{
		System.Collections.Generic.List<double> _tempoPresets = _host.TempoPresets.Invoke();

		if (_tempoPresets == null)
			return 0;

		return _tempoPresets.IndexOf(GetMetronome().GetTempo());
	}

	void OnNextTimeSignaturePreset(double value)
	{
		StepTimeSignaturePreset(1);
	}

	/// <summary>
	/// Time-signature lookups work like the tempo ones: exact match through IndexOf, and 0 when the
	/// list is missing.
	/// </summary>
	double GetTimeSignaturePresetScaled()
	{
		var timeSigs = _host.TimeSignaturePresets.Invoke();
		if (timeSigs == null)
			return 0;

		return ComputeFraction(timeSigs.IndexOf(GetMetronome().TimeSignature), timeSigs.Count);
	}

	double GetTimeSignaturePresetIndex()
	{
		System.Collections.Generic.List<TileSize> timeSigs = _host.TimeSignaturePresets.Invoke();

		if (timeSigs == null)
			return 0;

		return timeSigs.IndexOf(GetMetronome().TimeSignature);
	}

	/// <summary>
	/// The host supplies the current song, the flash source and the preset lists on every access.
	/// </summary>
	AppHost _host;
	/// <summary>
	/// Points subscribe to these relays rather than to a metronome, so their subscriptions survive
	/// song changes.
	/// </summary>
	PrioritizedEvent _tempoChanged = new PrioritizedEvent();
	PrioritizedEvent _timeSignatureChanged = new PrioritizedEvent();
	PrioritizedEvent _settingsChanged = new PrioritizedEvent();
	PrioritizedEvent _flashChanged = new PrioritizedEvent();
}
