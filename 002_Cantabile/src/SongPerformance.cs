/*
 * Set-list entry that links a root-relative song file with optional tempo and transpose overrides.
 * A path read from JSON is parked until OnReset can resolve it against the owner's file. The
 * loaded song is held and subscribed to while active, then released to the session on detach,
 * validation or reload. When this entry is the current track, BindSong makes it the tempo and
 * transpose source of the current song through the IDoubleValue and IIntegerHolder
 * implementations.
 */
using System.IO;
using Topten.JsonKit;

public sealed class SongPerformance : ColoredItem, IDoubleValue, IIntegerHolder
{
    /// <summary>
    /// The loaded song; while set, OnSongModifiedChanged is subscribed to its modifiedChanged
    /// event.
    /// </summary>
    Song m_activeSong;
    /// <summary>
    /// Mirrors the active song's modified state, and each change notifies the owner.
    /// </summary>
    bool m_selected;

    // Song we're linked to
    [Json( "songFile") ] string m_songFile;
    /// <summary>
    /// Path read from JSON, held until OnReset can resolve it to an existing file.
    /// </summary>
    string m_selectionStringToSortOut;

    [Json( "bankedProgramNumber") ] int m_bankedProgramNumber;
    [Json( "tempoOverride") ] double? m_tempoOverride;
    [Json("transposeOverride")] int? m_transposeOverride;
    /// <summary>
    /// Song whose metronome and main input were last pointed at this entry by BindSong.
    /// </summary>
    Song m_boundSong;
    [Json("shouldPreload")] bool m_preload = true;

    public SongPerformance() { }

    internal override void OnReset()
    {
        // If a selection string is waiting to sort out, try to resolve it to a song file
        if (!string.IsNullOrEmpty(m_selectionStringToSortOut))
        {
            // Resolved relative to the owner's current file. If no file exists there, the string
            // is kept and tried again on the next reset.
            string fullpath = PathUtil.ResolveFromFile(GetOwner().GetCurrentFilePath(), m_selectionStringToSortOut);
            if (System.IO.File.Exists(fullpath))
            {
                // Store song...
                SetSongFile(fullpath);

                // Clear it out
                m_selectionStringToSortOut = null;
            }
        }
    }

    internal override void OnBeforeJsonWriting()
    {
        // Normalize the stored song path
        m_songFile = DataDirectory.NormalizePath(m_songFile);
    }

    // Get the active song
    public Song GetActiveSong()
    {
        return m_activeSong;
    }

    // Get/set the preload flag
    public bool GetShouldPreload()
    {
        return m_preload;
    }

    public void SetShouldPreload(bool value)
    {
        if (m_preload == value)
            return;

        // The owner is marked dirty only when the flag actually changes, because equal values
        // return above.
        GetOwner().SetDirty(true);
        m_preload = value;

        if (m_preload)
        {
            // Loads the song only if none is loaded and the owner has preloading enabled.
            if (m_activeSong == null && GetOwner().IsPreloadEnabled())
            {
                OnAttached(null);
            }
        }
        else
        {
            if (m_activeSong != null)
                OnValidate();
        }
    }

    public bool IsSelected()
    {
        return m_selected;
    }

    public void SetSelected(bool value)
    {
        if (m_selected != value)
        {
            m_selected = value;
            // The owner may be null, for example before the entry is attached.
            if (GetOwner() != null)
                GetOwner().NotifySongChanged(this);
        }
    }

    void OnSongModifiedChanged()
    {
        if (m_activeSong != null)
            SetSelected(m_activeSong.IsModified());
    }

    /// <summary>
    /// Detaching drops the subscription and releases the song to the cache, as OnValidate does.
    /// </summary>
    internal override void OnDetached()
    {
        if (m_activeSong != null)
        {
            m_activeSong.modifiedChanged.RemoveAction(OnSongModifiedChanged);
            AppHost.GetInstance().GetSession().ReleaseItem(m_activeSong, null);
            m_activeSong = null;
            SetSelected(false);
        }
    }

    internal override void OnValidate()
    {
        if (m_activeSong != null)
        {
            // Unsubscribes before releasing, so the released song no longer calls back into this
            // entry.
            m_activeSong.modifiedChanged.RemoveAction(OnSongModifiedChanged);
            AppHost.GetInstance().GetSession().ReleaseItem(m_activeSong, null);
            m_activeSong = null;
            SetSelected(false);
        }
    }

    void ReloadSong()
    {
        if (m_activeSong != null)
        {
            Song oldSong = m_activeSong;
            m_activeSong.modifiedChanged.RemoveAction(OnSongModifiedChanged);
            // Cleared before OnAttached so the reload does not see the old song as current. The
            // old song is released only after the new one is attached.
            m_activeSong = null;
            OnAttached(null);
            AppHost.GetInstance().GetSession().ReleaseItem(oldSong, null);
            // False when the reload left no song loaded.
            SetSelected(m_activeSong != null && m_activeSong.IsModified());
        }
    }

    public string GetSongName()
    {
        return Path.GetFileNameWithoutExtension(GetSongFilePath());
    }

    public string GetSongFilePath()
    {
        return DataDirectory.ExpandRootToken(m_songFile);
    }

    public void SetSongFile(string value)
    {
        // Make it relative
        string relative = DataDirectory.ToRootRelativePath(value);

        // Check changed
        if (m_songFile != relative)
        {
            // Store
            m_songFile = relative;

            // If loaded and performing, reload the song
            if (GetOwner() != null && GetOwner().IsPreloadEnabled())
            {
                ReloadSong();
            }
        }
    }

    // Store relative paths
    [Json( "songFileRelative") ]
    string SongFileRelative
    {
        get
        {
            // Without an owner file, the full expanded path is written. Otherwise the path is made
            // relative to that file's folder, with the unresolved string passed as the fallback.
            if (GetOwner() == null || string.IsNullOrEmpty(GetOwner().GetCurrentFilePath()))
                return GetSongFilePath();
            else
                return PathUtil.GetRelativePathOrDefault(Path.GetDirectoryName(GetOwner().GetCurrentFilePath()), GetSongFilePath(), m_selectionStringToSortOut);
        }
        set
        {
            // Only parks the value; m_songFile changes later in OnReset.
            m_selectionStringToSortOut = value;
        }
    }

    /// <summary>
    /// Gets the song number for this bank item
    /// </summary>
    public int GetBankedProgramNumber()
    {
        return m_bankedProgramNumber;
    }

    /// <summary>
    /// Sets the song number for this bank item
    /// </summary>
    public void SetBankedProgramNumber(int value)
    {
        m_bankedProgramNumber = value;
    }

    public string GetTempoOverrideText()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.SongOverrides))
            return string.Empty;

        if (GetTempoOverride().HasValue)
            return TempoFormatter.FormatTempo(GetTempoOverride().Value) + StringDecoder.GetString(1409923844);

        return string.Empty;
    }

    public string GetTransposeOverrideText()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.SongOverrides))
            return string.Empty;

        if (GetTransposeOverride().HasValue)
        {
            // A transpose override of 0 yields empty text even though the override is set.
            if (GetTransposeOverride().Value != 0)
                return StringDecoder.GetString(1409923857) + IntervalFormat.FormatSignedInterval(GetTransposeOverride().Value, string.Empty);
        }

        return string.Empty;
    }

    public string GetOverrideText()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.SongOverrides))
            return string.Empty;

        string tempo = GetTempoOverrideText();
        string transpose = GetTransposeOverrideText();
        // Joined with ", " only when both parts are non-empty. For example, a tempo override with
        // no transpose returns the tempo text alone.
        if (transpose.Length > 0 && tempo.Length > 0)
            return tempo + ", " + transpose;

        return tempo + transpose;
    }

    /// <summary>
    /// Gets the tempo override for this song/program
    /// </summary>
    public double? GetTempoOverride()
    {
        return m_tempoOverride;
    }

    /// <summary>
    /// Sets the tempo override for this song/program
    /// </summary>
    public void SetTempoOverride(double? value)
    {
        m_tempoOverride = value;
        // Rebinds only if this entry is the current rack's current track, so other entries just
        // store the value.
        if (IsCurrentItem())
            BindSong(AppHost.GetInstance().GetCurrentSong());
    }

    /// <summary>
    /// Gets the transpose override for this song/program
    /// </summary>
    public int? GetTransposeOverride()
    {
        return m_transposeOverride;
    }

    /// <summary>
    /// Sets the transpose override for this song/program
    /// </summary>
    public void SetTransposeOverride(int? value)
    {
        m_transposeOverride = value;
        if (IsCurrentItem())
            BindSong(AppHost.GetInstance().GetCurrentSong());
    }

    bool IsCurrentItem()
    {
        // A missing rack gives null, which never equals this.
        return (AppHost.GetInstance().GetCurrentRack()?.GetCurrentTrack()) == this;
    }

    public void ClearBinding()
    {
        // Detaches the sources but leaves m_boundSong set; BindSong overwrites it next.
        if (m_boundSong != null)
        {
            m_boundSong.Metronome.SetTempoSource(null);
            m_boundSong.GetMainInput().SetTransposeSource(null);
        }
    }

    public void BindSong(Song song)
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.SongOverrides))
            return;

        // Switching songs first removes this entry as source from the previously bound song.
        if (m_boundSong != song)
            ClearBinding();

        m_boundSong = song;

        if (GetTempoOverride().HasValue)
            song.Metronome.SetTempoSource(this);
        else
            song.Metronome.SetTempoSource(null);

        if (GetTransposeOverride().HasValue)
            song.GetMainInput().SetTransposeSource(this);
        else
            song.GetMainInput().SetTransposeSource(null);
    }

    double IDoubleValue.GetValue3()
    {
        // Valid only while a tempo override is set, which is the only case in which BindSong
        // installs this entry as tempo source.
        return m_tempoOverride.Value;
    }

    void IDoubleValue.SetValue(double value)
    {
        m_tempoOverride = value;
        // Notifies the owner of the new value but does not rebind.
        GetOwner()?.OnSongChanged(LoadTarget.None, this);
    }

    int IIntegerHolder.GetValue()
    {
        // Valid only while a transpose override is set, matching when BindSong installs this entry
        // as transpose source.
        return m_transposeOverride.Value;
    }

    void IIntegerHolder.SetValue(int value)
    {
        m_transposeOverride = value;
        GetOwner()?.OnSongChanged(LoadTarget.None, this);
    }
}
