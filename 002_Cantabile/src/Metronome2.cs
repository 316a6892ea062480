/*
 * Keeps a song's metronome settings: time signature, tempo and click-sound options. It pushes each
 * change into a MetronomeSettings object and the metronome plugin settings, and raises change
 * events. Tempo comes from a stored value unless an external IDoubleValue source is attached, in
 * which case that source wins. The four sound options are kept per song only while the
 * application-wide per-song flag is on; otherwise reads and writes go to the global AppHost
 * values. Saved snapshots are built, loaded and merged through IObjectState, with the bit flags
 * below choosing which groups take part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.JsonKit;

public sealed class Metronome2 : ISourceBundle, IObjectState<Metronome2.SavedState>, IEditableItem
{
    /// <summary>
    /// Each flag is a distinct power of two, so groups combine by OR, e.g. StateTimeSignature |
    /// StateTempo = 3 and all four together = 15; they also serve as the entry IDs returned by
    /// GetEntries.
    /// </summary>
    const long StateTimeSignature = 1;
    const long StateTempo = 2;
    const long StateTransport = 4;
    const long StateSounds = 8;

    public Metronome2(Song doc)
    {
        _document = doc;
        // Passes the cache two masks: one covering time signature and tempo (3), the other
        // covering all four groups (15).
        _stateManager = new ObjectStateCache<SavedState>(this, StateTimeSignature | StateTempo, StateTimeSignature | StateTempo | StateTransport | StateSounds);
    }

    double _tempo = 120.0;
    [Json("soundsGain")]
    float _soundsGain = 1;

    [Json("timeSignature")]
    public TileSize TimeSignature
    {
        get => _signature;
        set
        {
            // Compares Level and Stride rather than the reference, so assigning an equal value
            // does nothing and raises no event.
            if (_signature.Level != value.Level || _signature.Stride != value.Stride)
            {
                _signature = value;
                // Hands the settings object its own new TileSize built from the stored fields.
                _settings.SetTimeSignature(new TileSize(_signature.Level, _signature.Stride));
                TimeSignatureChanged?.Invoke();
                _document.MarkModified(false, Cantabile.Racks.ModifySource.Metronome);
            }
        }
    }

    [Json("measureSoundsEnabled")]
    bool _measureNoteEnabled = true;

    [Json("soundsEnabled")]
    bool _soundsEnabled;

    [Json("soundsMeasureBeatBalance")]
    float _soundsMeasureBeatBalance;

    [Json("tempo")]
    double DefaultTempo
    {
        get => _tempo;
        set
        {
            // No clamping is done here, unlike SetTempo, so a value loaded from JSON or a saved
            // state is stored as given.
            if (_tempo != value)
            {
                _tempo = value;
                // With a tempo source attached, GetTempo ignores _tempo, so the effective tempo
                // has not changed and no notification is needed.
                if (_metronomeNote == null)
                {
                    NotifyTempoChanged();
                }
                _document.MarkModified(false, Cantabile.Racks.ModifySource.Metronome);
            }
        }
    }

    /// <summary>
    /// Returns null when no external tempo source is attached.
    /// </summary>
    public IDoubleValue GetTempoSource()
    {
        return _metronomeNote;
    }

    /// <summary>
    /// Passing null detaches the source, and the stored _tempo becomes the effective tempo again.
    /// </summary>
    public void SetTempoSource(IDoubleValue n)
    {
        _metronomeNote = n;
        NotifyTempoChanged();
    }

    public double GetTempo()
    {
        if (_metronomeNote != null)
        {
            return _metronomeNote.GetValue3();
        }

        return _tempo;
    }

    /// <summary>
    /// Clamps to 5..300 before comparing: 400 becomes 300 and 2 becomes 5, and a request equal to
    /// the current effective tempo after clamping returns early.
    /// </summary>
    public void SetTempo(double tempo)
    {
        if (tempo < 5)
            tempo = 5;
        if (tempo > 300)
            tempo = 300;

        if (GetTempo() == tempo)
            return;

        // A stored tempo is part of the song and marks it modified; with a source attached, the
        // value is written to the source instead and _tempo is left unchanged.
        if (_metronomeNote == null)
        {
            _tempo = tempo;
            _document.MarkModified(false, Cantabile.Racks.ModifySource.Metronome);
        }
        else
        {
            _metronomeNote.SetValue(tempo);
        }

        NotifyTempoChanged();
    }

    /// <summary>
    /// Only updates the settings object and raises TempoChanged when the effective tempo differs
    /// from what the settings already hold, so repeated calls do not fire events.
    /// </summary>
    void NotifyTempoChanged()
    {
        if (GetTempo() != _settings.GetTempo())
        {
            _settings.SetTempo(GetTempo());
            TempoChanged?.Invoke();
        }
    }

    /// <summary>
    /// The per-song flag lives in the global AppHost, not in this object, so switching it affects
    /// how every getter and setter below behaves.
    /// </summary>
    public bool IsEngineOverride()
    {
        return AppHost.GetInstance().GetMetronomePerSongSounds();
    }

    public void SetEngineOverride(bool v)
    {
        if (IsEngineOverride() != v)
        {
            AppHost.GetInstance().SetMetronomePerSongSounds(v);
            // The effective sound values switch between the local fields and the global ones, so
            // the plugin settings are refreshed to match.
            UpdateAudioProcessors();
            EngineSettingsChanged?.Invoke();
        }
    }

    public float GetSoundsGain()
    {
        if (IsEngineOverride())
        {
            return _soundsGain;
        }
        else
        {
            return AppHost.GetInstance().GetMetronomeSoundsGain();
        }
    }

    public void SetSoundsGain(float value)
    {
        // Compares against the effective value, so a write that matches the current global or
        // local value is ignored. Only a local write marks the song modified, because global
        // values are not saved with the song.
        if (GetSoundsGain() != value)
        {
            if (IsEngineOverride())
            {
                _soundsGain = value;
                _document.MarkModified(false, Cantabile.Racks.ModifySource.Metronome);
            }
            else
            {
                AppHost.GetInstance().SetMetronomeSoundsGain(value);
            }

            UpdateAudioProcessors();
            EngineSettingsChanged?.Invoke();
        }
    }

    public float GetMeasureBeatBalance()
    {
        if (IsEngineOverride())
        {
            return _soundsMeasureBeatBalance;
        }
        else
        {
            return AppHost.GetInstance().GetMetronomeSoundsBalance();
        }
    }

    public void SetMeasureBeatBalance(float value)
    {
        if (GetMeasureBeatBalance() != value)
        {
            if (IsEngineOverride())
            {
                _soundsMeasureBeatBalance = value;
                _document.MarkModified(false, Cantabile.Racks.ModifySource.Metronome);
            }
            else
            {
                AppHost.GetInstance().SetMetronomeSoundsBalance(value);
            }

            UpdateAudioProcessors();
            EngineSettingsChanged?.Invoke();
        }
    }

    public bool GetSoundsEnabled()
    {
        if (IsEngineOverride())
        {
            return _soundsEnabled;
        }
        else
        {
            return AppHost.GetInstance().GetMetronomeSoundsEnabled();
        }
    }

    public void SetSoundsEnabled(bool value)
    {
        if (GetSoundsEnabled() != value)
        {
            if (IsEngineOverride())
            {
                _soundsEnabled = value;
                _document.MarkModified(false, Cantabile.Racks.ModifySource.Metronome);
            }
            else
            {
                AppHost.GetInstance().SetMetronomeSoundsEnabled(value);
            }

            UpdateAudioProcessors();
            EngineSettingsChanged?.Invoke();
        }
    }

    public bool GetMeasureSoundsEnabled()
    {
        if (IsEngineOverride())
        {
            return _measureNoteEnabled;
        }
        else
        {
            return AppHost.GetInstance().GetMetronomeMeasureSoundsEnabled();
        }
    }

    public void SetMeasureSoundsEnabled(bool value)
    {
        if (GetMeasureSoundsEnabled() != value)
        {
            if (IsEngineOverride())
            {
                _measureNoteEnabled = value;
                _document.MarkModified(false, Cantabile.Racks.ModifySource.Metronome);
            }
            else
            {
                AppHost.GetInstance().SetMetronomeMeasureSoundsEnabled(value);
            }

            UpdateAudioProcessors();
            EngineSettingsChanged?.Invoke();
        }
    }


    /// <summary>
    /// Copies the four effective sound values into the metronome plugin settings: measure sounds go
    /// to SetActive, sounds enabled to SetEnabled, gain to SetGain and balance to SetOffset. Local
    /// fields are used under the per-song flag, AppHost values otherwise.
    /// </summary>
    void UpdateAudioProcessors()
    {
        PluginSettings setup = AppHost.GetInstance().GetMetronome();
        AppHost svc = AppHost.GetInstance();
        if (IsEngineOverride())
        {
            setup.SetActive(_measureNoteEnabled);
            setup.SetEnabled(_soundsEnabled);
            setup.SetGain(_soundsGain);
            setup.SetOffset(_soundsMeasureBeatBalance);
            return;
        }

        setup.SetActive(svc.GetMetronomeMeasureSoundsEnabled());
        setup.SetEnabled(svc.GetMetronomeSoundsEnabled());
        setup.SetGain(svc.GetMetronomeSoundsGain());
        setup.SetOffset(svc.GetMetronomeSoundsBalance());
    }

    /// <summary>
    /// These write-only properties accept the older JSON layout and hand its data to the state
    /// cache when a song is read.
    /// </summary>
    [Json("states", Deprecated = true)]
    Dictionary<long, SavedState> UpdatedSavedStates
    {
        set => _stateManager.SetStates(value);
    }

    [Json("stateBehaviour", Deprecated = true)]
    int UpdatedStateBehaviour
    {
        set => _stateManager.SetBehaviour(value);
    }

    /// <summary>
    /// Name of the object kind
    /// </summary>
    string IObjectState<SavedState>.ObjectKindName => StringDecoder.GetString(1410046849);

    /// <summary>
    /// Create a saved state from the object
    /// </summary>
    /// <param name="flags">The state flags</param>
    /// <returns>The saved state</returns>
    SavedState IObjectState<SavedState>.SaveState(StateFlags flags)
    {
        // Tempo is taken from DefaultTempo, the stored value, not from an attached source. The
        // sound values are the effective ones, so they may be global values when the per-song flag
        // is off.
        return new SavedState()
        {
            MasterTransportId2 = MasterTransportId,
            TimeSignature2 = TimeSignature,
            Tempo = DefaultTempo,
            SoundsEnabled = GetSoundsEnabled(),
            SoundsGain = GetSoundsGain(),
            MeasureBeatBalance = GetMeasureBeatBalance(),
            MeasureSoundsEnabled = GetMeasureSoundsEnabled(),
        };
    }

    /// <summary>
    /// Load the object from a saved state
    /// </summary>
    /// <param name="state">The saved state</param>
    /// <param name="stateFlags">State flags used for partial loading</param>
    void IObjectState<SavedState>.LoadState(SavedState state, StateFlags stateFlags)
    {
        // Each group is applied only if its flag is set, and goes through the public setters, so
        // changes raise events and mark the document modified.
        if (stateFlags.HasFlag(StateTransport))
        {
            MasterTransportId = state.MasterTransportId2;
        }

        if (stateFlags.HasFlag(StateTimeSignature))
        {
            TimeSignature = state.TimeSignature2;
        }

        if (stateFlags.HasFlag(StateTempo))
        {
            DefaultTempo = state.Tempo;
        }

        // Sound values are applied only under the per-song flag, so loading a state never
        // overwrites the global sound settings.
        if (IsEngineOverride() && stateFlags.HasFlag(StateSounds))
        {
            SetSoundsGain(state.SoundsGain);
            SetMeasureBeatBalance(state.MeasureBeatBalance);
            SetSoundsEnabled(state.SoundsEnabled);
            SetMeasureSoundsEnabled(state.MeasureSoundsEnabled);
        }
    }

    /// <summary>
    /// Merge a saved state into another saved state
    /// </summary>
    /// <param name="mergeTarget">The state to be updated</param>
    /// <param name="mergeSource">The state to be added</param>
    /// <param name="flags">State flags controlling update</param>
    void IObjectState<SavedState>.MergeStates(SavedState mergeTarget, SavedState mergeSource, StateFlags flags)
    {
        // Copies whole groups from source to target according to the flags; groups whose flag is
        // clear keep the target's values.
        if (flags.HasFlag(StateTransport))
        {
            mergeTarget.MasterTransportId2 = mergeSource.MasterTransportId2;
        }

        if (flags.HasFlag(StateTimeSignature))
        {
            mergeTarget.TimeSignature2 = mergeSource.TimeSignature2;
        }

        if (flags.HasFlag(StateTempo))
        {
            mergeTarget.Tempo = mergeSource.Tempo;
        }

        if (flags.HasFlag(StateSounds))
        {
            mergeTarget.SoundsEnabled = mergeSource.SoundsEnabled;
            mergeTarget.SoundsGain = mergeSource.SoundsGain;
            mergeTarget.MeasureBeatBalance = mergeSource.MeasureBeatBalance;
            mergeTarget.MeasureSoundsEnabled = mergeSource.MeasureSoundsEnabled;
        }
    }

    void IObjectState<SavedState>.SetModified(bool state)
    {
        _document.MarkModified(state, Cantabile.Racks.ModifySource.MetronomeStateManager);
    }

    public string GetId()
    {
        return StringDecoder.GetString(1410046833);
    }

    IEnumerable<IdNamePair> ISourceBundle.GetEntries()
    {
        yield return new IdNamePair(StateTimeSignature, Localizer.Translate(StringDecoder.GetString(1409993991), null));
        yield return new IdNamePair(StateTempo, Localizer.Translate(StringDecoder.GetString(1410042985), null));
        yield return new IdNamePair(StateTransport, Localizer.Translate(StringDecoder.GetString(1409989906), null));
        // The sounds entry is offered only while sounds are per song, matching LoadState, which
        // ignores sounds otherwise.
        if (IsEngineOverride())
            yield return new IdNamePair(StateSounds, Localizer.Translate(StringDecoder.GetString(1409936446), null));
    }

    string ISourceBundle.GetName4()
    {
        return Localizer.Translate(StringDecoder.GetString(1410046849), null);
    }

    ISequence ISourceBundle.GetSequence()
    {
        return _stateManager;
    }

    RackDocument ISourceBundle.GetStream()
    {
        return _document;
    }

    string IEditableItem.GetDescription()
    {
        return Localizer.Translate(StringDecoder.GetString(1410046849), null);
    }

    string IEditableItem.GetName()
    {
        return StringDecoder.GetString(1410046833);
    }

    bool IEditableItem.IsDirty()
    {
        return true;
    }

    ActivatableHandle IEditableItem.GetEditor()
    {
        return _settings;
    }

    void IEditableItem.Save()
    {
        _settings.SetEnabled(true);
    }

    void IEditableItem.Revert()
    {
        _settings.SetEnabled(false);
    }

    /// <summary>
    /// Not backed by a field: reads and writes go straight to the document router's current
    /// selection by name.
    /// </summary>
    [Json("masterTransportId")]
    public string MasterTransportId
    {
        get => _document.GetRouter().GetCurrentName();
        set => _document.GetRouter().SelectByName(value);
    }

    /// <summary>
    /// Renames the transport in stored snapshots only; the router's live selection is not touched.
    /// </summary>
    public void RenameTransportId(string oldid, string newid)
    {
        foreach (var m in _stateManager.GetStateValues())
        {
            if (m.MasterTransportId2 == oldid)
                m.MasterTransportId2 = newid;
        }
    }

    /// <summary>
    /// Lets callers re-sync the plugin settings after the global metronome values change elsewhere.
    /// </summary>
    internal void RefreshEngineSettings()
    {
        UpdateAudioProcessors();
    }

    internal void OnStateLoaded()
    {
    }

    /// <summary>
    /// Occurs when the time signature is updated
    /// </summary>
    public Action TimeSignatureChanged;

    /// <summary>
    /// Occurs when the tempo is updated
    /// </summary>
    public Action TempoChanged;

    /// <summary>
    /// Occurs when the metronome sound settings change
    /// </summary>
    public Action EngineSettingsChanged;

    Song _document;
    /// <summary>
    /// When non-null, this source supplies and receives the tempo in place of _tempo.
    /// </summary>
    IDoubleValue _metronomeNote;

    /// <summary>
    /// KeepInstance makes JSON reading fill the cache built in the constructor instead of replacing
    /// it.
    /// </summary>
    [Json("stateManager", KeepInstance = true)]
    ObjectStateCache<SavedState> _stateManager;

    MetronomeSettings _settings = new MetronomeSettings();
    /// <summary>
    /// Starts at TileSize(4, 4); the TimeSignature setter replaces it only when Level or Stride
    /// differ.
    /// </summary>
    TileSize _signature = new TileSize(4, 4);

    public sealed class ReservedStateMarker
    {
    }

    /// <summary>
    /// One snapshot of the metronome, holding the fields that SaveState fills and LoadState and
    /// MergeStates read, grouped by the state flags.
    /// </summary>
    public sealed class SavedState : BehaviourSettings
    {
        [Json("masterTransportId")]
        public string MasterTransportId2;
        [Json("timeSignature")]
        public TileSize TimeSignature2;
        [Json("tempo")]
        public double Tempo;
        [Json("soundsEnabled")]
        public bool SoundsEnabled;
        [Json("measureSoundsEnabled")]
        public bool MeasureSoundsEnabled;
        [Json("soundsGain")]
        public float SoundsGain;
        [Json("soundsMeasureBeatBalance")]
        public float MeasureBeatBalance;
    }
}
