/*
 * Keeps a media track's play ranges in step with the track's own position, view and loop-count
 * fields. Selecting a range copies its stored values into those fields and raises change events.
 * Editing positions while a named range is current moves the track onto a temporary range, so the
 * named range keeps its stored values. Saving copies the fields back into the current range,
 * re-sorts the list and marks the owning project modified. JSON stores only the current range's
 * name, and OnJsonLoaded links it back to a range object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

public sealed partial class MediaTrack : IJsonLoaded
{
    /// <summary>
    /// Range whose values are mirrored in PlayStart, PlayEnd, ViewStart, ViewEnd and LoopCount;
    /// when null, those fields hold the defaults set in SetCurrentPlayRange.
    /// </summary>
    LoopMarker m_currentPlayRange;
    /// <summary>
    /// Holds only the name read from JSON until OnJsonLoaded resolves it to a range.
    /// </summary>
    string m_currentPlayRangeName;
    /// <summary>
    /// Set only while SetCurrentPlayRange raises its events. The position, view and loop setters
    /// return early while it is set, so handlers that write values back cannot undo the selection
    /// or spawn a temporary range.
    /// </summary>
    bool m_ignoreRangeChanges;

    event Action CurrentPlayRangeChanged;
    event Action PlayRangeListChanged;
    event Action PlayPositionChanged;
    event Action ViewRangeChanged;
    event Action LoopCountChanged;

    [Json("currentPlayRange")]
    string CurrentPlayRangeName
    {
        // Reads the name from the live range object, so a rename is saved; the setter only stashes
        // a loaded name.
        get
        {
            // Ensure we save correct name
            if (m_currentPlayRange != null)
            {
                return m_currentPlayRange.GetName();
            }
            return null;
        }
        set { m_currentPlayRangeName = value; }
    }

    // Get the currently active play range
    public LoopMarker GetCurrentPlayRange()
    {
        return m_currentPlayRange;
    }

    // Set the active play range
    public void SetCurrentPlayRange(LoopMarker r)
    {
        // Reselecting the same range does nothing, so a temporary range is not dropped and no
        // events repeat.
        if (m_currentPlayRange == r)
            return;

        if (m_currentPlayRange != null)
        {
            // Leaving a temporary range discards it; leaving a named range first saves the current
            // edits into it, which also marks the project modified.
            if (m_currentPlayRange.Temporary)
            {
                PlayRanges.Remove(m_currentPlayRange);
            }
            else
            {
                SaveCurrentPlayRange();
            }
        }

        m_currentPlayRange = r;

        if (r != null)
        {
            // Example: selecting a range stored with start 100 and end 500 sets PlayStart to 100
            // and PlayEnd to 500.
            LoopCount = r.GetLoopCount();
            PlayStart = r.GetStartPosition();
            PlayEnd = r.GetEndPosition();
            ViewStart = r.GetViewStartPosition();
            ViewEnd = r.GetViewEndPosition();
        }
        else
        {
            LoopCount = 1;
            PlayStart = 0;
            PlayEnd = -1;
            ViewStart = 0;
            ViewEnd = -1;
        }

        m_ignoreRangeChanges = true;
        if (PlayPositionChanged != null)
            PlayPositionChanged();
        if (LoopCountChanged != null)
            LoopCountChanged();
        if (CurrentPlayRangeChanged != null)
            CurrentPlayRangeChanged();
        if (PlayRangeListChanged != null)
            PlayRangeListChanged();
        m_ignoreRangeChanges = false;
    }

    public void AddPlayRangeSelectedHandler(Action cb)
    {
        CurrentPlayRangeChanged += cb;
    }

    public void RemovePlayRangeSelectedHandler(Action cb)
    {
        CurrentPlayRangeChanged -= cb;
    }

    public void AddPlayRangeListChangedHandler(Action cb)
    {
        PlayRangeListChanged += cb;
    }

    public void RemovePlayRangeListChangedHandler(Action cb)
    {
        PlayRangeListChanged -= cb;
    }

    /// <summary>
    /// Name the currently transient range and add to the play
    /// </summary>
    /// <param name="sName"></param>
    public void CreatePlayRange(string sName)
    {
        // Remove anything with this name
        PlayRanges.RemoveAll(x => x.GetName() == sName);

        // Save new range using name
        if (m_currentPlayRange != null && m_currentPlayRange.Temporary)
        {
            // A temporary range is promoted in place and keeps its positions.
            m_currentPlayRange.Temporary = false;
            m_currentPlayRange.SetName(sName);
        }
        else
        {
            LoopMarker range = new LoopMarker();
            range.SetName(sName);
            // The new range takes the track's current values through SaveCurrentPlayRange below.
            m_currentPlayRange = range;
            PlayRanges.Add(m_currentPlayRange);
        }

        // Save current positions/count to range
        SaveCurrentPlayRange();

        // Notify
        if (PlayRangeListChanged != null)
            PlayRangeListChanged();
    }

    public void SaveCurrentPlayRange()
    {
        if (m_currentPlayRange != null)
        {
            // With no current range, this still re-sorts and marks the project modified.
            m_currentPlayRange.SetStartPosition(GetStartPosition());
            m_currentPlayRange.SetEndPosition(GetEndPosition());
            m_currentPlayRange.SetViewStartPosition(GetViewStartPosition());
            m_currentPlayRange.SetViewEndPosition(GetViewEndPosition());
            m_currentPlayRange.SetLoopCount(GetLoopCount());
        }

        // Make sure original order maintainted
        SortPlayRanges();

        NotifyModified();
    }

    public void SortPlayRanges()
    {
        PlayRanges.Sort((a, b) =>
        {
            // Orders by start, then end, then name ignoring case; for example, (0, 100, "b") sorts
            // before (0, 200, "a").
            if (a.GetStartPosition() < b.GetStartPosition())
                return -1;
            if (a.GetStartPosition() > b.GetStartPosition())
                return 1;
            if (a.GetEndPosition() < b.GetEndPosition())
                return -1;
            if (a.GetEndPosition() > b.GetEndPosition())
                return 1;
            return string.Compare(a.GetName(), b.GetName(), true);
        });
    }

    public void RenameCurrentPlayRange(string sName)
    {
        // A current range must be selected, because it is used here without a null check.
        m_currentPlayRange.SetName(sName);
        // Renaming a temporary range makes it permanent.
        m_currentPlayRange.Temporary = false;
        SortPlayRanges();

        if (PlayRangeListChanged != null)
            PlayRangeListChanged();

        NotifyModified();
    }

    public void DeleteCurrentPlayRange()
    {
        if (m_currentPlayRange != null)
        {
            // Kept because SetCurrentPlayRange(null) clears the field. For a temporary range that
            // call already removes it, so the Remove below finds nothing.
            LoopMarker range = m_currentPlayRange;
            SetCurrentPlayRange(null);
            PlayRanges.Remove(range);
            if (PlayRangeListChanged != null)
                PlayRangeListChanged();
            NotifyModified();
        }
    }

    // Switch to a temporary range when the positions are edited
    void CheckForRangeChanged()
    {
        if (m_ignoreRangeChanges)
            return;

        // While already on a temporary range, further edits stay only in the track fields until
        // the range is saved.
        if (m_currentPlayRange != null && m_currentPlayRange.Temporary)
            return;

        LoopMarker oldRange = m_currentPlayRange;
        // Clearing the field makes CreatePlayRange build a new range instead of renaming the old
        // one, so the old range keeps its stored values.
        m_currentPlayRange = null;
        CreatePlayRange(Localizer.Translate("media-track.temporary-range", null));
        // Marked temporary so that selecting another range discards it.
        m_currentPlayRange.Temporary = true;
        if (oldRange != null)
        {
            // Records which range the temporary one was derived from.
            m_currentPlayRange.SetDescription(oldRange.GetName());
        }
    }

    public long GetStartPosition()
    {
        return PlayStart;
    }

    public long GetEndPosition()
    {
        return PlayEnd;
    }

    /// <summary>
    /// Set loop/play range markers
    /// </summary>
    /// <param name="start">The start range in ticks</param>
    /// <param name="end">The end range in ticks</param>
    public void SetStartAndEndPositions(long start, long end)
    {
        if (m_ignoreRangeChanges)
            return;

        PlayStart = start;
        PlayEnd = end;

        // Runs after the new values are stored, so a newly created temporary range captures them.
        CheckForRangeChanged();

        if (PlayPositionChanged != null)
            PlayPositionChanged();
    }


    public void AddRangeChangedHandler(Action cb)
    {
        PlayPositionChanged += cb;
    }

    public void RemoveRangeChangedHandler(Action cb)
    {
        PlayPositionChanged -= cb;
    }

    public void AddViewChangedHandler(Action cb)
    {
        ViewRangeChanged += cb;
    }

    public void RemoveViewChangedHandler(Action cb)
    {
        ViewRangeChanged -= cb;
    }

    /// <summary>
    /// The view setters never raise ViewRangeChanged; only this call does.
    /// </summary>
    public void RaiseViewChanged()
    {
        if (ViewRangeChanged != null)
            ViewRangeChanged();
    }

    public long GetViewStartPosition()
    {
        return ViewStart;
    }

    /// <summary>
    /// View edits neither create a temporary range nor mark the project modified.
    /// </summary>
    public void SetViewStartPosition(long val)
    {
        if (m_ignoreRangeChanges)
            return;

        ViewStart = val;
    }

    public long GetViewEndPosition()
    {
        return ViewEnd;
    }

    public void SetViewEndPosition(long val)
    {
        if (m_ignoreRangeChanges)
            return;

        ViewEnd = val;
    }

    public int GetLoopCount()
    {
        return LoopCount;
    }

    public void SetLoopCount(int val)
    {
        if (m_ignoreRangeChanges)
            return;

        // Loop count changes mark the project modified but never switch to a temporary range.
        LoopCount = val;

        if (LoopCountChanged != null)
            LoopCountChanged();

        NotifyModified();
    }

    public void AddLoopCountChangedHandler(Action cb)
    {
        LoopCountChanged += cb;
    }

    public void RemoveLoopCountChangedHandler(Action cb)
    {
        LoopCountChanged -= cb;
    }

    /// <summary>
    /// Returns the live list, so callers' changes go straight into the saved state without raising
    /// events.
    /// </summary>
    public List<NamedMarker> GetMarkers()
    {
        return Markers;
    }

    public List<LoopRegion> GetLoopRanges()
    {
        return LoopRanges;
    }

    public List<LoopMarker> GetPlayRanges()
    {
        return PlayRanges;
    }

    public Cantabile.TimeFormat GetTimeFormat()
    {
        return TimeFormat;
    }

    public void SetTimeFormat(Cantabile.TimeFormat val)
    {
        TimeFormat = val;
        NotifyModified();
    }

    // Called after loading
    public void OnJsonLoaded(IJsonReader r)
    {
        // Restore current range
        if (m_currentPlayRangeName != null)
        {
            // Takes the first range with the saved name; if none matches, the current range stays
            // null.
            m_currentPlayRange = PlayRanges.FirstOrDefault(x => x.GetName() == m_currentPlayRangeName);
            m_currentPlayRangeName = null;
        }
    }
}
