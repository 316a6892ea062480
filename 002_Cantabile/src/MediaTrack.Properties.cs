using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Cantabile;
using Cantabile.Racks;
using Topten.JsonKit;

public sealed partial class MediaTrack : IJsonLoaded
{
    /// <summary>
    /// Owning rack; while null, NotifyModified does nothing.
    /// </summary>
    MediaPlayerRack m_project;

    public string Label;

    [Json("name")]
    string mName;

    [Json("filename")]
    string FileName;

    [Json("relativeFilename")]
    string RelativeFileName;

    [Json("tempo")]
    double? MediaTempo;

    [Json("timeSignature")]
    TileSize? TimeSignature;

    [Json("speed")]
    float Speed = 1f;

    [Json("transpose")]
    int Transpose;

    /// <summary>
    /// Defaults to true, so new tracks are unaffected by the global transpose unless this is
    /// changed.
    /// </summary>
    [Json("ignoreGlobalTranspose")]
    bool IgnoreGlobalTranspose = true;

    [Json("gain")]
    float Gain = 1f;

    [Json("audioPortAssignments")]
    public List<ChannelRoute> AudioPortAssignments = new List<ChannelRoute>();

    [Json("midiPortAssignments")]
    public List<MidiPortSettings> MidiPortAssignments = new List<MidiPortSettings>();

    /// <summary>
    /// KeepInstance makes loading fill these existing lists, so references handed out by GetMarkers
    /// and similar getters stay valid.
    /// </summary>
    [Json("markers", KeepInstance = true)]
    List<NamedMarker> Markers = new List<NamedMarker>();

    [Json("loopRanges", KeepInstance = true)]
    List<LoopRegion> LoopRanges = new List<LoopRegion>();

    [Json("playRanges", KeepInstance = true)]
    List<LoopMarker> PlayRanges = new List<LoopMarker>();

    [Json("startPosition")]
    long PlayStart;

    /// <summary>
    /// -1 for an end position means no explicit end, as restored when no range is selected.
    /// </summary>
    [Json("endPosition")]
    long PlayEnd = -1;

    [Json("viewStartPosition")]
    long ViewStart;

    [Json("viewEndPosition")]
    long ViewEnd = -1;

    [Json("loopCount")]
    int LoopCount = 1;

    [Json("timeFormat")]
    TimeFormat TimeFormat;

    public MediaTrack()
    {
    }

    // Get the project this entry belongs to
    public MediaPlayerRack GetProject()
    {
        return m_project;
    }

    // Set the project this entry belongs to
    public void SetProject(MediaPlayerRack project)
    {
        m_project = project;
    }

    public string GetName()
    {
        return mName;
    }

    public void SetName(string value)
    {
        mName = value;
    }

    // Get the media file
    public string GetFileName()
    {
        // Stored with a root token; callers always receive the expanded path.
        return DataDirectory.ExpandRootToken(FileName);
    }

    // Set the media file
    public void SetFileName(string path)
    {
        // Was the media unknown?
        if (string.IsNullOrEmpty(FileName))
        {
            // Try to determine time format
            if (MediaPlayerRack.GetMediaKind(path) == MediaKind.Midi)
                TimeFormat = TimeFormat.Musical;
            else
                TimeFormat = TimeFormat.Realtime;
        }

        FileName = DataDirectory.ToRootRelativePath(path);
    }

    /// <summary>
    /// Get the tempo of the currently playing file
    /// </summary>
    /// <returns></returns>
    public double? GetTempo()
    {
        return MediaTempo;
    }

    /// <summary>
    /// Set the tempo of the currently playing file
    /// </summary>
    /// <param name="d"></param>
    public void SetTempo(double? d)
    {
        MediaTempo = d;
    }

    /// <summary>
    /// Get the time signature of the currently playing file
    /// </summary>
    /// <returns></returns>
    public TileSize? GetTimeSignature()
    {
        return TimeSignature;
    }

    /// <summary>
    /// Set the time signature of the currently playing file
    /// </summary>
    /// <param name="ts"></param>
    public void SetTimeSignature(TileSize? ts)
    {
        TimeSignature = ts;
    }

    /// <summary>
    /// Get the speed factor for playback
    /// </summary>
    /// <returns></returns>
    public float GetSpeed()
    {
        return Speed;
    }

    /// <summary>
    /// Set the speed factor for playback
    /// </summary>
    /// <param name="speed">New speed</param>
    public void SetSpeed(float speed)
    {
        Speed = speed;
    }

    /// <summary>
    /// Get the transpose for playback
    /// </summary>
    /// <returns></returns>
    public int GetTranspose()
    {
        return Transpose;
    }

    /// <summary>
    /// Set the transpose for playback
    /// </summary>
    /// <param name="transpose">New Transpose</param>
    public void SetTranspose(int transpose)
    {
        Transpose = transpose;
    }

    public bool GetIgnoreGlobalTranspose()
    {
        return IgnoreGlobalTranspose;
    }
    public void SetIgnoreGlobalTranspose(bool val)
    {
        IgnoreGlobalTranspose = val;
    }

    public float GetGain()
    {
        return Gain;
    }

    public void SetGain(float val)
    {
        Gain = val;
    }

    /// <summary>
    /// Check if this entry is for Audio or MIDI
    /// </summary>
    public MediaKind GetMediaType()
    {
        return MediaPlayerRack.GetMediaKind(GetFileName());
    }

    /// <summary>
    /// Flag the owning project as modified
    /// </summary>
    public void NotifyModified()
    {
        if (GetProject() != null)
        {
            GetProject().MarkModified(false, ModifySource.MediaPlayer);
        }
    }

    // Normalize the media file path before reserialising
    internal void SaveRelativeFileName()
    {
        // RelativeFileName keeps its previous value when no relative path can be computed against
        // the load directory.
        FileName = DataDirectory.NormalizePath(FileName);

        // Update relative filename
        RelativeFileName = PathUtil.GetRelativePathOrDefault(RackDocument.loadDirectory, GetFileName(), RelativeFileName);
    }

    /// <summary>
    /// Apply the relative filename
    /// </summary>
    internal void ResolveRelativeFileName()
    {
        if (RelativeFileName != null)
        {
            string fullPath = PathUtil.ResolveFromDirectory(RackDocument.loadDirectory, RelativeFileName);

            // If file doesn't exists, then ignore it
            if (File.Exists(fullPath))
            {
                FileName = DataDirectory.ToRootRelativePath(fullPath);
            }
        }
    }

    // Set up default port assignments for the media
    public void AssignPorts(MediaPlayerRack project, TransportClip clip)
    {
        if (clip == null)
            return;

        PresetLibrary presets = MediaPlayerRack.Presets;

        if (GetMediaType() == MediaKind.Audio)
        {
            // Use the default preset if there is one
            AssignmentsSettings preset = presets.AudioPresets.FirstOrDefault(x => x.Name == project.GetDefaultAudioPreset());
            if (preset != null)
            {
                // Preset assignments are cloned so that later edits to this track do not change
                // the shared preset.
                AudioPortAssignments.AddRange(Json.Clone(preset.assignments));
                return;
            }

            if (project.GetAudioPorts().Count > 0)
            {
                ChannelSet port = project.GetAudioPorts()[0];
                // The value returned by GetIndex is used as the clip's channel count.
                int channelCount = ((NativeWrapper)clip).GetIndex();

                // Mono port, mix everything into it
                if (port.GetChannels().Count == 1)
                {
                    for (int i = 0; i < channelCount; i++)
                    {
                        ChannelRoute route = new ChannelRoute()
                        {
                            PortName = port.GetName(),
                            PortChannel = port.GetChannels()[0].Name,
                            SourceChannel = i,
                            FadePlacement = FadePlacement.None,
                            PanPlacement = PanPlacement.None,
                            MixLevel = 1f / channelCount,
                        };
                        AudioPortAssignments.Add(route);
                    }
                    return;
                }

                // Map channels one to one
                for (int i = 0; i < Math.Min(channelCount, project.GetAudioPorts()[0].GetChannels().Count); i++)
                {
                    ChannelItem channel = project.GetAudioPorts()[0].GetChannels()[i];
                    ChannelRoute route = new ChannelRoute()
                    {
                        PortName = project.GetAudioPorts()[0].GetName(),
                        PortChannel = channel.Name,
                        SourceChannel = i,
                        FadePlacement = FadePlacement.None,
                        MixLevel = 1f,
                    };

                    // Mono sources get no pan placement; with more than one channel, the first two
                    // are balanced left and right.
                    if (channelCount > 1)
                    {
                        if (i == 0)
                            route.PanPlacement = PanPlacement.LeftBalance;
                        else if (i == 1)
                            route.PanPlacement = PanPlacement.RightBalance;
                        else
                            route.PanPlacement = PanPlacement.None;
                    }

                    AudioPortAssignments.Add(route);
                }
                return;
            }
        }
        else
        {
            // Use the default preset if there is one
            AssignmentCollection preset = presets.MidiPresets.FirstOrDefault(x => x.Name == project.GetDefaultMidiPreset());
            if (preset != null)
            {
                MidiPortAssignments.AddRange(Json.Clone(preset.Assignments));
                return;
            }

            if (project.GetMidiPorts().Count != 0)
            {
                MidiPortSettings2 port = project.GetMidiPorts()[0];
                AudioMixer mixer = (AudioMixer)clip;
                // This replaces the list rather than appending, unlike the audio branch.
                MidiPortAssignments = new List<MidiPortSettings>();
                for (int i = 0; i < mixer.GetTracks().Count; i++)
                {
                    MidiPortSettings settings = new MidiPortSettings();
                    settings.SourceTrack = i;
                    // Tracks without events get a null port, so only tracks carrying events are
                    // routed.
                    settings.PortName = mixer.GetTracks()[i].HasEvents() ? port.GetName() : null;
                    MidiPortAssignments.Add(settings);
                }
            }
        }
    }

    // Open the media file and set up default port assignments
    public void AssignPortsFromFile(MediaPlayerRack project)
    {
        // Any failure to open or read the file is swallowed, leaving the port assignments
        // unchanged or partly filled.
        try
        {
            using (TransportClip clip = MediaPlayerRack.OpenMediaFile(GetFileName()))
            {
                AssignPorts(project, clip);
            }
        }
        catch
        {
        }
    }
}
