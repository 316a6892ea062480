/*
 * Wraps one Recorder and keeps recording settings, with most JSON properties reading and writing
 * the recorder directly. The recorder's tracks are rebuilt from the enabled audio and MIDI ports
 * whose descriptions are in the record port set, each track enabled when its port is also in the
 * auto-record set. StartRecording builds the tracks and registers the recorder, and StopRecording
 * stops it, waits, clears the tracks and unregisters; in between, the recorder's started, stopped
 * and changed callbacks refresh the tracks and raise the public events. The deprecated JSON fields
 * are read only by LoadRecordingSettings, which turns them into a RecordingSet.
 */
using Topten.GuiKit;
using Topten.JsonKit;
using Cantabile.Core;
using Cantabile.Recordings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

public sealed partial class RecordingSettings
{
    AppHost m_host;
    /// <summary>
    /// True from StartRecording to StopRecording; TryAutoRecord, ResumeRecording, StopIfRecording
    /// and RefreshRecordTracks do nothing while it is false.
    /// </summary>
    bool m_active;
    Recorder m_recorder;
    ProfilerReader.CallsiteInfo m_callsite;
    float m_minimumRecordingLength;
    /// <summary>
    /// Set only through SetAutoRecordArmed; the recorder is armed only when this is true and
    /// ShouldAutoRecord holds.
    /// </summary>
    bool m_autoRecordArmed;

    /// <summary>
    /// These deprecated fields are loaded from older settings and used only by
    /// LoadRecordingSettings; a null m_location means there is nothing to convert.
    /// </summary>
    [Json("location", Deprecated = true)]
    string m_location;

    [Json("filename", Deprecated = true)]
    public string FileNameFormat;

    [Json("counter", Deprecated = true)]
    int m_counter;

    [Json("enableAutoRecord", Deprecated = true)]
    bool m_enableAutoRecord;

    [Json("recordPorts", Deprecated = true)]
    Dictionary<string, bool> m_oldRecordPorts;

    public PrioritizedEvent RecordPortChanged = new PrioritizedEvent();
    public PrioritizedEvent AutoRecordChanged = new PrioritizedEvent();
    public PrioritizedEvent RecordPortsChanged = new PrioritizedEvent();
    public PrioritizedEvent RecordingStarted = new PrioritizedEvent();
    public PriorityEvent<Recorder2> RecordingStopped = new PriorityEvent<Recorder2>();
    public PrioritizedEvent StateChanged = new PrioritizedEvent();
    /// <summary>
    /// Raised when the user changes the ports or the auto-record flag here, so the attached
    /// recording set takes them back (its handlers join RecordPortChanged and AutoRecordChanged).
    /// </summary>
    public PrioritizedEvent FlushStagedRecordingItem = new PrioritizedEvent();

    /// <summary>
    /// Both sets hold the strings from IndicatorDefinition.Describe(), so ports are matched by that
    /// text.
    /// </summary>
    HashSet<string> m_recordPorts = new HashSet<string>();
    HashSet<string> m_autoRecordPorts = new HashSet<string>();

    [Json("pinNewRecordings")]
    public bool PinNewRecordings = true;

    [Json("maximumUnpinnedAge")]
    public int MaximumUnpinnedAge = 7;

    [Json("maximumPinnedAge")]
    public int MaximumPinnedAge = 7;

    /// <summary>
    /// Unless loaded settings set this, conversion treats MIDI inputs and audio inputs as the
    /// auto-record port categories.
    /// </summary>
    [Json("autoRecordPorts", Deprecated = true)]
    AutoRecordPortFlags m_oldAutoRecordPorts = AutoRecordPortFlags.MidiInput | AutoRecordPortFlags.AudioInput;

    // Constructor
    public RecordingSettings(AppHost host)
    {
        m_host = host;
        // The property setters at the end of the constructor write into the recorder, so they must
        // run after it is created here.
        m_recorder = new Recorder();
        m_recorder.SetName(StringDecoder.GetString(1410047490));
        m_callsite = new ProfilerReader.CallsiteInfo(Localizer.Translate(StringDecoder.GetString(1410047490), null), 100);
        // The same decoded string names the recorder and, translated, the profiler callsite
        // registered for its handle.
        ProfilerReader.RegisterSession(m_recorder.GetHandle3(), m_callsite);
        m_recorder.SetInputDevice(host.GetTransport());
        m_recorder.AddStartedHandler(OnRecordingStarted);
        m_recorder.AddStoppedHandler(OnRecordingStopped);
        m_recorder.AddChangedHandler(OnRecorderChanged);
        FlushStagedRecordingItem.Link(RecordPortChanged);
        FlushStagedRecordingItem.Link(AutoRecordChanged);
        AudioFormat = SampleType.Int16LSB;
        AutoRecordTimeout = 5f;
        MinimumRecordingLength = 5f;
        AudioNoiseThreshold = 0.05f;
    }

    internal void StartRecording()
    {
        // Does nothing when the recording feature is disabled; a second call while already active
        // only logs.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.Recording))
            return;

        if (m_active)
        {
            AppLogger.Log(StringDecoder.GetString(1409913022));
            return;
        }

        using (AppLogger.Scope(StringDecoder.GetString(1409913055)))
        {
            // Tracks are built before Register, without the gates that RefreshRecordTracks
            // applies.
            UpdateRecordTracks();
            m_recorder.Register();
            m_active = true;
        }
    }

    internal void StopRecording()
    {
        if (!m_active)
        {
            AppLogger.Log(StringDecoder.GetString(1409913074));
            return;
        }

        using (AppLogger.Scope(StringDecoder.GetString(1409913615)))
        {
            // m_active is cleared first, so a recorder change raised while stopping finds
            // RefreshRecordTracks returning early instead of rebuilding tracks that are about to
            // be cleared.
            m_active = false;
            StopAndWait();
            ClearRecordTracks();
            m_recorder.Unregister();
        }
    }

    public string GetOutputPath()
    {
        return m_recorder.GetFilePath();
    }

    public void SetOutputPath(string path)
    {
        m_recorder.SetFilePath(path);
        // Arming is rechecked because an empty path makes ShouldAutoRecord false.
        UpdateArmed();
    }

    [Json("audioFormat")]
    public SampleType AudioFormat
    {
        get { return m_recorder.GetSampleType(); }
        set { m_recorder.SetSampleType(value); }
    }

    [Json("midiTimeFormat")]
    public MidiRecorderTimeFormat MidiTimeFormat
    {
        get { return m_recorder.GetTimeFormat(); }
        set { m_recorder.SetTimeFormat(value); }
    }

    [Json("waveFormat")]
    public WaveWriterFormat WaveFormat
    {
        get { return m_recorder.GetFileFormat(); }
        set { m_recorder.SetFileFormat(value); }
    }

    [Json("autoRecordTimeout")]
    public float AutoRecordTimeout
    {
        get { return (float)m_recorder.GetFlushInterval(); }
        set { m_recorder.SetFlushInterval(value); }
    }

    [Json("audioNoiseThreshold")]
    public float AudioNoiseThreshold
    {
        get { return m_recorder.GetSilenceThreshold(); }
        set { m_recorder.SetSilenceThreshold(value); }
    }

    [Json("minimumRecordingLength")]
    public float MinimumRecordingLength
    {
        get { return m_minimumRecordingLength; }
        set { m_minimumRecordingLength = value; }
    }

    /// <summary>
    /// The MIDI file options of the recording page; like the minimum length, only stored here.
    /// </summary>
    [Json("enableMidiLooping")]
    public bool EnableMidiLooping;

    [Json("recordingTimeAheadMs")]
    public int RecordingTimeAheadMs;

    [Json("recordingUserLatencyMs")]
    public int RecordingUserLatencyMs;

    public bool IsAutoRecordArmed()
    {
        return m_autoRecordArmed;
    }

    public void SetAutoRecordArmed(bool value)
    {
        // Returns early when nothing changes, so AutoRecordChanged is raised only when the flag
        // actually flips.
        if (m_autoRecordArmed == value)
            return;
        m_autoRecordArmed = value;
        UpdateArmed();
        AutoRecordChanged.Invoke();
    }

    void UpdateArmed()
    {
        // For example, being armed with no tracks or no file path leaves the recorder disarmed.
        m_recorder.SetIsArmed(m_autoRecordArmed && ShouldAutoRecord());
    }

    void OnRecordingStarted(Recorder2 recorder)
    {
        RecordingStarted.Invoke();
        UpdateRecordingState();
    }

    // The record buttons and bindings read the recorder's state again on StateChanged.
    void UpdateRecordingState()
    {
        StateChanged.Invoke();
    }

    void OnRecorderChanged()
    {
        // StateChanged is raised on every change; tracks are refreshed only while the recorder is
        // neither writing nor capturing.
        UpdateRecordingState();
        if (!IsBusy())
            RefreshRecordTracks();
    }

    void OnRecordingStopped(Recorder2 recorder)
    {
        try
        {
            // Handlers run first. The finally block then begins a recorder still in Pending state,
            // logging any error from that, and disposes it in every case, so handlers must not
            // keep the recorder. If a handler throws, the exception leaves after the finally block
            // and the refresh below does not run.
            RecordingStopped.Raise(recorder);
        }
        finally
        {
            try
            {
                if (recorder.GetState() == RecorderState.Pending)
                    recorder.Begin();
            }
            catch (Exception ex)
            {
                AppLogger.LogError(StringDecoder.GetString(1409912949), ex);
            }
            recorder.Dispose();
        }

        UpdateRecordingState();
        RefreshRecordTracks();
    }

    public bool ShouldAutoRecord()
    {
        if (string.IsNullOrEmpty(m_recorder.GetFilePath()))
            return false;

        // The null-conditional chain makes a missing engine or driver compare unequal to
        // OfflineRender, so only a known offline render device stops auto-recording here.
        if (m_host.GetEngine()?.GetAudioDriver()?.GetDeviceType() == AudioBackendKind.OfflineRender)
            return false;

        return HasTrackItems();
    }

    public bool HasTrackItems()
    {
        return m_recorder.GetTracks().Count != 0;
    }

    public void TryAutoRecord()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.Recording))
            return;

        if (!ShouldAutoRecord())
            return;

        // Starts only while active and idle, after the feature, path, device and track checks have
        // passed.
        if (!m_active || IsBusy())
            return;

        m_recorder.Start();
    }

    public void ResumeRecording()
    {
        if (m_active && IsBusy())
            m_recorder.Stop();
    }

    public void StopIfRecording()
    {
        if (m_active)
            StopAndWait();
    }

    void StopAndWait()
    {
        if (!IsBusy())
            return;

        m_recorder.Stop();

        var timer = Stopwatch.StartNew();
        // NativeHost.Current.Run is given a condition that ends it once the recorder is idle or
        // more than 2000 ms have passed. A recorder still busy after that is only logged, and the
        // caller carries on.
        NativeHost.Current.Run(new ConditionCallback(() => !IsBusy() || timer.ElapsedMilliseconds > 2000L));

        if (IsBusy())
            AppLogger.Log(StringDecoder.GetString(1409913635));
    }

    public bool IsBusy()
    {
        return m_recorder.IsWriting() || m_recorder.IsCapturing();
    }

    public IEnumerable<string> GetRecordPorts()
    {
        // Returns the live set, not a copy, so it reflects later changes.
        return m_recordPorts;
    }

    public void SetRecordPorts(IEnumerable<string> ports)
    {
        // The set is rebuilt from the given ports, collapsing duplicates. RecordPortsChanged is
        // raised here, while the single-port toggles raise RecordPortChanged.
        m_recordPorts = new HashSet<string>(ports);
        RefreshRecordTracks();
        RecordPortsChanged.Invoke();
    }

    public bool IsRecordPortEnabled(IndicatorDefinition port)
    {
        return m_recordPorts.Contains(port.Describe());
    }

    public void SetRecordPortEnabled(IndicatorDefinition port, bool enable)
    {
        if (IsRecordPortEnabled(port) == enable)
            return;

        if (enable)
            m_recordPorts.Add(port.Describe());
        else
            m_recordPorts.Remove(port.Describe());

        RefreshRecordTracks();
        RecordPortChanged.Invoke();
    }

    public IEnumerable<string> GetAutoRecordPorts()
    {
        return m_autoRecordPorts;
    }

    public void SetAutoRecordPorts(IEnumerable<string> ports)
    {
        m_autoRecordPorts = new HashSet<string>(ports);
        RefreshRecordTracks();
        RecordPortsChanged.Invoke();
    }

    public bool IsAutoRecordPortEnabled(IndicatorDefinition port)
    {
        return m_autoRecordPorts.Contains(port.Describe());
    }

    public void SetAutoRecordPortEnabled(IndicatorDefinition port, bool enable)
    {
        if (IsAutoRecordPortEnabled(port) == enable)
            return;

        if (enable)
            m_autoRecordPorts.Add(port.Describe());
        else
            m_autoRecordPorts.Remove(port.Describe());

        RefreshRecordTracks();
        // The auto-record toggle raises RecordPortChanged too, the same event as the record port
        // toggle.
        RecordPortChanged.Invoke();
    }

    void RefreshRecordTracks()
    {
        // Each gate leaves the current tracks in place; the recorder's changed and stopped
        // callbacks call this again later.
        if (!m_active)
            return;

        if (IsBusy())
            return;

        if (!AppHost.GetInstance().IsEngineRunning())
            return;

        UpdateRecordTracks();
    }

    void UpdateRecordTracks()
    {
        var tracks = new List<MidiBindingFilter>();

        // Audio ports are bound through their main track and MIDI ports through a newly created
        // route. A port in the record set but not in the auto-record set still gets a track,
        // disabled.
        foreach (var port in AppHost.GetInstance().GetAudioPorts().Where(x => x.Enabled && IsRecordPortEnabled(x)))
        {
            var track = new MidiBindingFilter();
            track.SetBinding(port.GetMainTrack());
            track.SetLabel(port.GetName());
            track.SetEnabled(IsAutoRecordPortEnabled(port));
            tracks.Add(track);
        }

        foreach (var device in AppHost.GetInstance().GetMidiPorts().Where(x => x.Enabled && IsRecordPortEnabled(x)))
        {
            var track = new MidiBindingFilter();
            track.SetTarget(device.CreateRoute());
            track.SetLabel(device.GetName());
            track.SetEnabled(IsAutoRecordPortEnabled(device));
            tracks.Add(track);
        }

        // Tracks are collected first and swapped in one update, so the recorder's list is changed
        // only between StartUpdate and EndUpdate.
        m_recorder.GetTracks().StartUpdate();
        m_recorder.GetTracks().Clear();
        m_recorder.GetTracks().AddRange(tracks);
        m_recorder.GetTracks().EndUpdate();

        // The new track count feeds ShouldAutoRecord, so arming is rechecked.
        UpdateArmed();
    }

    void ClearRecordTracks()
    {
        m_recorder.GetTracks().Clear();
        // With no tracks HasTrackItems is false, so this disarms the recorder.
        UpdateArmed();
    }

    // Convert old recording settings
    public RecordingSet LoadRecordingSettings()
    {
        try
        {
            // Returns null when there is no old location, when the old recordings file is missing,
            // or when anything below throws, in which case the error is logged.
            if (m_location == null)
                return null;

            var recordingsFile = Path.Combine(m_location, StringDecoder.GetString(1409985186));
            if (!SafeIo.FileExists(recordingsFile))
                return null;

            var set = new RecordingSet();
            set.SetRecordingFolder(m_location);
            set.RecordingFileNameFormat = FileNameFormat;
            set.Counter = m_counter;
            set.EnableAutoRecord = m_enableAutoRecord;
            // Record ports are only the old keys mapped to true.
            set.RecordPorts = m_oldRecordPorts.Where(x => x.Value).Select(x => x.Key).ToArray();

            var autoRecordPorts = new HashSet<string>();

            if ((m_oldAutoRecordPorts & AutoRecordPortFlags.MidiInput) == AutoRecordPortFlags.MidiInput)
            {
                // Auto-record ports are current host ports in the flagged categories whose
                // description is any old key, even one mapped to false. For example, with the
                // default flags and an old entry A mapped to false, a MIDI input described as A
                // becomes an auto-record port but not a record port.
                foreach (var route in AppHost.GetInstance().GetMidiInputPorts().Where(x => m_oldRecordPorts.ContainsKey(x.Describe())))
                    autoRecordPorts.Add(route.Describe());
            }

            if ((m_oldAutoRecordPorts & AutoRecordPortFlags.MidiOutput) == AutoRecordPortFlags.MidiOutput)
            {
                foreach (var route in AppHost.GetInstance().GetMidiOutputPorts().Where(x => m_oldRecordPorts.ContainsKey(x.Describe())))
                    autoRecordPorts.Add(route.Describe());
            }

            if ((m_oldAutoRecordPorts & AutoRecordPortFlags.AudioInput) == AutoRecordPortFlags.AudioInput)
            {
                foreach (var track in AppHost.GetInstance().GetAudioInputPorts().Where(x => m_oldRecordPorts.ContainsKey(x.Describe())))
                    autoRecordPorts.Add(track.Describe());
            }

            if ((m_oldAutoRecordPorts & AutoRecordPortFlags.AudioOutput) == AutoRecordPortFlags.AudioOutput)
            {
                foreach (var port in AppHost.GetInstance().GetAudioOutputPorts().Where(x => m_oldRecordPorts.ContainsKey(x.Describe())))
                    autoRecordPorts.Add(port.Describe());
            }

            set.AutoRecordPorts = autoRecordPorts.ToArray();

            Json.ParseFileInto(recordingsFile, set.GetRecordings(), JsonOptions.None);
            // Each loaded recording gets its path set from its name and the old recordings file.
            EnumerableExtensions2.ForEachItem<RecentFileEntry>(set.GetRecordings(), x => x.SetPathFromName(recordingsFile));

            var newFile = Path.Combine(m_location, StringDecoder.GetString(1409913677));
            // The converted set is saved to a second file in the same folder; the old file is not
            // touched here.
            set.Save(newFile);
            return set;
        }
        catch (Exception ex)
        {
            AppLogger.LogErrorMessage(string.Format(Localizer.Translate(StringDecoder.GetString(1409913708), null), ex.Message), Array.Empty<object>());
            return null;
        }
    }
}
