/*
 * Keeps a registry of loaded songs and racks, each entry holding a reference count and a nested
 * suspend count, and looks entries up by case-insensitive file path. GetOrCreate and
 * RegisterDocument add entries, and AddRef starts a document running on its first reference.
 * ReleaseItem removes and stops an entry when its count reaches zero, deferring through
 * CommandQueue while the document is changing. SuspendItem and ResumeItem act only on the first
 * suspend and the last resume. SuspendAll and ResumeAll set a global flag and begin or end
 * processing on suspended entries in view order, and RunBatched lifts that state around an action.
 * The document count and the suspended count are published through two system variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class NameMatcher
{
    SystemVariableStore _variables;
    AppHost _host;
    /// <summary>
    /// Nesting depth of BeginBatch/EndBatch pairs; only the outermost pair resets or acts on
    /// _resumeAfterBatch.
    /// </summary>
    int _batchDepth;
    /// <summary>
    /// Set when RunBatched lifted a global suspension, so the outermost EndBatch calls SuspendAll
    /// again.
    /// </summary>
    bool _resumeAfterBatch;
    /// <summary>
    /// Set by SuspendAll and cleared by ResumeAll; while set, suspending or resuming an item also
    /// begins or ends its processing.
    /// </summary>
    bool _suspended;
    /// <summary>
    /// Number of entries with SuspendCount above zero, changed only on the 0 to 1 and 1 to 0
    /// transitions.
    /// </summary>
    int _suspendedCount;
    List<RegistryEntry> _entries;

    public NameMatcher(AppHost host, SystemVariableStore variables)
    {
        _host = host;
        _variables = variables;
        _entries = new List<RegistryEntry>();
        // The two variables this class notifies as documents are added, removed, suspended and
        // resumed: the number of documents and the number suspended.
        _variables.Register(StringDecoder.GetString(1409915342), GetCountText);
        _variables.Register(StringDecoder.GetString(1409915360), GetSuspendedCountText);
    }

    /// <summary>
    /// Does nothing when no entry matches oldName. The `as Song` cast passes null to the host when
    /// the entry holds a rack.
    /// </summary>
    public void RenameEntry(string oldName, string newName)
    {
        var cs = FindEntry(oldName);
        if (cs == null)
            return;

        cs.Document.SetFilePath(newName);

        _host.NotifySongLoaded(cs.Document as Song);
    }

    public bool Contains(string name)
    {
        return FindEntry(name) != null;
    }

    /// <summary>
    /// Linear scan using NameEquals, so paths differing only in case match, and the first match
    /// wins.
    /// </summary>
    RegistryEntry FindEntry(string name)
    {
        foreach (var i in _entries)
        {
            if (NameEquals(i.Document.GetFilePath(), name))
            {
                return i;
            }
        }

        return null;
    }

    /// <summary>
    /// Asking for RackDocument accepts either kind; any other T must match the stored type exactly,
    /// so GetEntry&lt;Song&gt; on a rack entry throws instead of returning null.
    /// </summary>
    public T GetEntry<T>(string name) where T : RackDocument
    {
        var cs = FindEntry(name);
        if (cs == null)
            return null;

        if (cs.Document.GetType() != typeof(T) && typeof(T)!=typeof(RackDocument))
        {
            throw new InvalidOperationException(string.Format(StringDecoder.GetString(1409915385), name, cs.Document.GetType() == typeof(Song) ? StringDecoder.GetString(1410065979) : StringDecoder.GetString(1410065984)));
        }
        return (T)cs.Document;
    }

    /// <summary>
    /// A null name skips the lookup, so every such call creates a new entry; if fileName is also
    /// null, the new document is left empty. For example, name "a" with fileName "t" loads from
    /// "t", sets the path to "a" and saves to "a", while name "a" alone just loads from "a".
    /// </summary>
    public T GetOrCreate<T>(string name, string fileName, ValueContext context) where T : RackDocument, new()
    {
        bool by = typeof(T) == typeof(Song);
        using (AppLogger.Scope(StringDecoder.GetString(1409914921) + (by ? StringDecoder.GetString(1410069293) : StringDecoder.GetString(1410072476)) + StringDecoder.GetString(1410071983) + name + StringDecoder.GetString(1409914933) + fileName + StringDecoder.GetString(1410061852)))
        {
            // Find existing item
            var cs = (RegistryEntry)null;
            if (name != null)
            {
                cs = FindEntry(name);
                if (cs != null)
                {
                    // Check type
                    if (cs.Document.GetType() != typeof(T))
                    {
                        throw new InvalidOperationException(string.Format(StringDecoder.GetString(1409915385), name, cs.Document.GetType() == typeof(Song) ? StringDecoder.GetString(1410065979) : StringDecoder.GetString(1410065984)));
                    }
                }
            }

            // Create a runtime item?
            if (cs==null)
            {
                cs = new RegistryEntry();
                cs.Document = new T();

                if ((fileName ?? name) != null)
                {
                    AppLogger.Log(StringDecoder.GetString(1409914954));
                    cs.Document.LoadFile(fileName ?? name, null);
                    // The path is set to name after loading so that later FindEntry calls locate
                    // the entry by name, not by the file it was loaded from.
                    cs.Document.SetFilePath(name);
                }

                if (name != null && fileName != null)
                {
                    // Only when both are given, writing the content loaded from fileName out under
                    // name.
                    cs.Document.SaveFile(name, true);
                }

                _entries.Add(cs);

                _variables.NotifyChanged(StringDecoder.GetString(1409915342));
            }
            else
            {
                AppLogger.Log(StringDecoder.GetString(1409914977));
            }

            // Reached for both new and existing entries, so every successful call must be matched
            // by a ReleaseItem.
            AddRef(cs, context);

            return (T)cs.Document;
        }
    }

    /// <summary>
    /// Matches by object reference rather than path, so registering the same rack again only adds a
    /// reference.
    /// </summary>
    public void RegisterDocument(AudioMidiRack rack, ValueContext context)
    {
        using (AppLogger.Scope(StringDecoder.GetString(1409914996) + rack.GetDisplayFilePath() + StringDecoder.GetString(1410061592)))
        {
            // Find existing item
            var cs = _entries.FirstOrDefault(x => x.Document == rack);
            if (cs == null)
            {
                // Create it
                cs = new RegistryEntry();
                cs.Document = rack;
                _entries.Add(cs);
                _variables.NotifyChanged(StringDecoder.GetString(1409915342));
            }

            AddRef(cs, context);
        }
    }

    /// <summary>
    /// Starts the document only on its first reference, through the context when one is given. If a
    /// deferred release is pending, the document was never stopped, so the flag is cleared and it
    /// is not run again. For example, RefCount 0 with PendingRelease true becomes RefCount 1, and
    /// the queued removal then returns early.
    /// </summary>
    void AddRef(RegistryEntry entry, ValueContext context)
    {
        if (entry.PendingRelease)
        {
            AppLogger.LogVerbose(StringDecoder.GetString(1409915025));
            entry.PendingRelease = false;
        }
        else
        {
            if (entry.RefCount == 0)
            {
                if (context != null)
                {
                    context.RunDocument(entry.Document);
                }
                else
                {
                    entry.Document.Run(_host, null);
                }
            }
        }
        entry.RefCount++;

        AppLogger.LogVerbose(StringDecoder.GetString(1409915058) + entry.RefCount + StringDecoder.GetString(1409915079) + entry.SuspendCount);
    }

    /// <summary>
    /// Returns when the document has no path; otherwise loads that path into a new instance of the
    /// matching type, held only in a local variable.
    /// </summary>
    public void CreateNamedCopy(RackDocument document)
    {
        if (document.GetFilePath() == null)
            return;

        RackDocument instance;
        if (document is Song)
        {
            instance = new Song();
        }
        else
        {
            instance = new AudioMidiRack();
        }

        instance.LoadFile(document.GetFilePath(), null);
    }

    /// <summary>
    /// Reloads a registered document in place without changing its reference or suspend counts.
    /// keepOpen is held true from the stop through the restart.
    /// </summary>
    public void RefreshItem(RackDocument document, ValueContext context)
    {
        if (document == null || string.IsNullOrEmpty(document.GetFilePath()))
            return;

        var cs = _entries.FirstOrDefault(x => x.Document == document);
        if (cs == null)
            return;

        using (AppLogger.Scope(StringDecoder.GetString(1409915103) + (document.IsSong() ? StringDecoder.GetString(1410069293) : StringDecoder.GetString(1410072476)) + StringDecoder.GetString(1410071983) + document.GetDisplayFilePath() + StringDecoder.GetString(1409915113)))
        {
            cs.Document.keepOpen = true;

            if (context != null)
            {
                context.StopDocument(cs.Document);
            }
            else
            {
                cs.Document.Stop();
            }

            cs.Document.ClearStates();

            // Load errors are swallowed, so the document is run again after ClearStates whether or
            // not the reload succeeded.
            try
            {
                cs.Document.LoadFile(document.GetFilePath(), null);
            } catch { }

            if (context != null)
            {
                context.RunDocument(cs.Document);
            }
            else
            {
                cs.Document.Run(_host, null);
            }

            cs.Document.keepOpen = false;
        }
    }

    /// <summary>
    /// True only when exactly one reference is held; First throws if the document is not
    /// registered.
    /// </summary>
    public bool IsActive(RackDocument document)
    {
        return _entries.First(x => x.Document == document).RefCount == 1;
    }

    /// <summary>
    /// Does nothing for null or unregistered documents. The reference count is decremented first,
    /// and only a count of exactly zero continues to removal.
    /// </summary>
    public void ReleaseItem(RackDocument document, ValueContext context)
    {
        if (document == null)
            return;

        var cs = _entries.FirstOrDefault(x => x.Document == document);
        if (cs == null)
            return;

        using (AppLogger.Scope(StringDecoder.GetString(1409915120) + (document.IsSong() ? StringDecoder.GetString(1410069293) : StringDecoder.GetString(1410072476)) + StringDecoder.GetString(1410071983) + document.GetDisplayFilePath() + StringDecoder.GetString(1410061592)))
        {

            cs.RefCount--;

            AppLogger.LogVerbose(StringDecoder.GetString(1409915058) + cs.RefCount + StringDecoder.GetString(1409915079) + cs.SuspendCount);

            if (cs.RefCount != 0)
                return;

            // While the document is changing, removal is queued. An AddRef before the queued
            // action runs clears PendingRelease, and the action then does nothing.
            if (document.IsChanging())
            {
                AppLogger.LogVerbose(StringDecoder.GetString(1409915650));
                cs.PendingRelease = true;
                CommandQueue.Instance.RunOrDefer(() =>
                {
                    if (!cs.PendingRelease)
                        return;

                    cs.PendingRelease = false;
                    using (AppLogger.Scope(StringDecoder.GetString(1409915317) + (document.IsSong() ? StringDecoder.GetString(1410069293) : StringDecoder.GetString(1410072476)) + StringDecoder.GetString(1410071983) + document.GetDisplayFilePath() + StringDecoder.GetString(1410061592)))
                    {
                        RemoveEntry(cs, context);
                    }
                });
            }
            else
            {
                RemoveEntry(cs, context);
            }
        }
    }

    /// <summary>
    /// The entry leaves the list and the count variable is notified before the document is stopped.
    /// </summary>
    void RemoveEntry(RegistryEntry entry, ValueContext context)
    {

        AppLogger.LogVerbose(StringDecoder.GetString(1409915703));

        _entries.Remove(entry);
        _variables.NotifyChanged(StringDecoder.GetString(1409915342));

        if (context != null)
        {
            context.StopDocument(entry.Document);
        }
        else
        {
            entry.Document.Stop();
        }
    }

    /// <summary>
    /// First throws for an unregistered document. Suspensions nest: two calls raise SuspendCount to
    /// 2, the second only logs, and two ResumeItem calls are then needed.
    /// </summary>
    public void SuspendItem(RackDocument document)
    {
        var cs = _entries.First(x => x.Document == document);
        using (AppLogger.Scope(StringDecoder.GetString(1409915719) + (document.IsSong() ? StringDecoder.GetString(1410069293) : StringDecoder.GetString(1410072476)) + StringDecoder.GetString(1410071983) + document.GetDisplayFilePath() + StringDecoder.GetString(1410061592)))
        {
            cs.SuspendCount++;

            AppLogger.LogVerbose(StringDecoder.GetString(1409915058) + cs.RefCount + StringDecoder.GetString(1409915079) + cs.SuspendCount);

            if (cs.SuspendCount == 1)
            {
                _suspendedCount++;
                _variables.NotifyChanged(StringDecoder.GetString(1409915360));

                AppLogger.LogVerbose(StringDecoder.GetString(1409915735));

                cs.Document.Activate();

                AppLogger.LogVerbose(StringDecoder.GetString(1409915753));

                // SuspendAll has already run over the earlier entries, so this newly suspended
                // entry starts processing immediately.
                if (_suspended)
                {
                    BeginEntryProcessing(cs);
                }
            }
            else
            {
                AppLogger.LogVerbose(StringDecoder.GetString(1409915772));
            }
        }
    }

    /// <summary>
    /// Mirrors SuspendItem in reverse: processing is ended before Deactivate, and only the
    /// transition to zero does any work.
    /// </summary>
    public void ResumeItem(RackDocument document)
    {
        var cs = _entries.FirstOrDefault(x => x.Document == document);
        if (cs == null)
            return;

        using (AppLogger.Scope(StringDecoder.GetString(1409915802) + (document.IsSong() ? StringDecoder.GetString(1410069293) : StringDecoder.GetString(1410072476)) + StringDecoder.GetString(1410071983) + document.GetDisplayFilePath() + StringDecoder.GetString(1410061592)))
        {
            cs.SuspendCount--;

            AppLogger.LogVerbose(StringDecoder.GetString(1409915058) + cs.RefCount + StringDecoder.GetString(1409915079) + cs.SuspendCount);

            if (cs.SuspendCount == 0)
            {
                if (_suspended)
                {
                    EndEntryProcessing(cs);
                }

                AppLogger.LogVerbose(StringDecoder.GetString(1409915816));
                cs.Document.Deactivate();

                AppLogger.LogVerbose(StringDecoder.GetString(1409915837));
                _suspendedCount--;
                _variables.NotifyChanged(StringDecoder.GetString(1409915360));
            }
            else
            {
                AppLogger.LogVerbose(StringDecoder.GetString(1409915859));
            }
        }
    }

    /// <summary>
    /// Begins processing on suspended entries from the highest view index down; ResumeAll ends them
    /// in ascending order. ToList snapshots the selection before the loop.
    /// </summary>
    public void SuspendAll()
    {
        using (AppLogger.Scope(StringDecoder.GetString(1409915872)))
        {
            _suspended = true;

            foreach (var i in _entries.Where(a => a.SuspendCount > 0).OrderByDescending(a => a.Document.GetViewIndex()).ToList())
            {
                BeginEntryProcessing(i);
            }

            // Notified even if no entry changed, because GetSuspendedCount reports zero until
            // _suspended is set.
            _variables.NotifyChanged(StringDecoder.GetString(1409915360));
        }
    }

    public void ResumeAll()
    {
        using (AppLogger.Scope(StringDecoder.GetString(1409915903)))
        {
            foreach (var i in _entries.Where(a => a.SuspendCount > 0).OrderBy(a => a.Document.GetViewIndex()).ToList())
            {
                EndEntryProcessing(i);
            }

            _suspended = false;

            _variables.NotifyChanged(StringDecoder.GetString(1409915360));
        }
    }

    /// <summary>
    /// Only the outermost call clears _resumeAfterBatch, so nested batches share one decision.
    /// </summary>
    public void BeginBatch()
    {
        if (_batchDepth == 0)
        {
            _resumeAfterBatch = false;
        }

        _batchDepth++;
    }

    /// <summary>
    /// Only when the outermost batch ends after a lifted suspension: suspends everything again and
    /// waits for queued commands to flush.
    /// </summary>
    public void EndBatch()
    {
        _batchDepth--;

        if (_batchDepth == 0 && _resumeAfterBatch)
        {
            SuspendAll();
            CommandQueue.Instance.WaitForFlush();
        }
    }

    /// <summary>
    /// A nested call finds _suspended already false after the outer ResumeAll, so only the
    /// outermost call resumes. EndBatch runs in finally, so the suspension is restored even if the
    /// action throws.
    /// </summary>
    public void RunBatched(Action action)
    {
        BeginBatch();
        try
        {
            if (_suspended)
            {
                ResumeAll();
                CommandQueue.Instance.WaitForFlush();

                _resumeAfterBatch = true;
            }

            action?.Invoke();
        }
        finally
        {
            EndBatch();
        }
    }

    void BeginEntryProcessing(RegistryEntry entry)
    {
        AppLogger.LogVerbose(StringDecoder.GetString(1409915415) + entry.Document.GetDisplayFilePath() + StringDecoder.GetString(1410061592));
        entry.Document.BeginProcessing();
        AppLogger.LogVerbose(StringDecoder.GetString(1409915433) + entry.Document.GetDisplayFilePath() + StringDecoder.GetString(1410061592));
    }

    void EndEntryProcessing(RegistryEntry entry)
    {
        AppLogger.LogVerbose(StringDecoder.GetString(1409915452) + entry.Document.GetDisplayFilePath() + StringDecoder.GetString(1410061592));
        entry.Document.EndProcessing();
        AppLogger.LogVerbose(StringDecoder.GetString(1409915478) + entry.Document.GetDisplayFilePath() + StringDecoder.GetString(1410061592));
    }

    /// <summary>
    /// Logs the total number of entries and the number with a nonzero SuspendCount.
    /// </summary>
    void LogCounts()
    {
        AppLogger.LogVerbose(StringDecoder.GetString(1409915497), _entries.Count, _entries.Count(a => a.SuspendCount > 0));
    }

    /// <summary>
    /// Case-insensitive, culture-aware comparison; two nulls compare equal, while null and a
    /// non-null string do not.
    /// </summary>
    public static bool NameEquals(string first, string second)
    {
        return string.Compare(first, second, true) == 0;
    }

    public void ShutdownAll()
    {
        foreach (var i in _entries)
        {
            i.Document.Shutdown();
        }
    }

    /// <summary>
    /// Iterates a ToList snapshot of the entries.
    /// </summary>
    public void TerminateAll()
    {
        foreach (var i in _entries.ToList() )
        {
            i.Document.GetBindingManager().RefreshClips();
        }
    }

    public int Count()
    {
        return _entries.Count;
    }

    /// <summary>
    /// Returns zero unless SuspendAll is in effect, even when individual items are suspended.
    /// </summary>
    public int GetSuspendedCount()
    {
        if (!_suspended)
            return 0;

        return _suspendedCount;
    }

    /// <summary>
    /// Saves only entries that are not suspended. Racks use their own SaveIfModified; other
    /// documents are saved to their own path when modified and a path is set.
    /// </summary>
    public void ReinitializeIdle()
    {
        foreach (var item in _entries.Where(a => a.SuspendCount == 0))
        {
            if (item.Document.IsRackDocument())
            {
                ((AudioMidiRack)item.Document).SaveIfModified();
            }
            else
            {
                if (item.Document.IsModified() && !string.IsNullOrEmpty(item.Document.GetFilePath()))
                {
                    item.Document.SaveFile(item.Document.GetFilePath(), true);
                }
            }
        }
    }

    /// <summary>
    /// Intended for a using block: while the returned object lives, every rack registered at this
    /// moment holds an extra reference and cannot reach zero.
    /// </summary>
    public IDisposable BeginScope()
    {
        return new ScopeTracker(this);
    }

    /// <summary>
    /// Lazy projection over the live list, so adding or removing entries while enumerating makes
    /// the enumeration throw.
    /// </summary>
    public IEnumerable<RackDocument> GetItems()
    {
        return _entries.Select(a => a.Document);
    }

    /// <summary>
    /// Adds one extra suspension to an already suspended entry; Deferred blocks repeats until
    /// ResumeDeferred. For example, SuspendCount 1 becomes 2, so another caller's ResumeItem leaves
    /// the item suspended.
    /// </summary>
    public void DeferSuspend(RackDocument document)
    {
        var cs = _entries.FirstOrDefault(x => x.Document == document);
        if (cs == null || cs.SuspendCount==0 || cs.Deferred)
            return;
        AppLogger.LogVerbose(StringDecoder.GetString(1409915536) + document.GetDisplayFilePath() + StringDecoder.GetString(1410061592));
        SuspendItem(cs.Document);
        cs.Deferred = true;
    }

    /// <summary>
    /// Undoes each deferred suspension once and clears its flag.
    /// </summary>
    public void ResumeDeferred()
    {
        foreach (var cs in _entries)
        {
            if (cs.Deferred)
            {
                AppLogger.LogVerbose(StringDecoder.GetString(1409915560) + cs.Document.GetDisplayFilePath() + StringDecoder.GetString(1410061592));
                ResumeItem(cs.Document);
                cs.Deferred = false;
            }
        }
    }

    /// <summary>
    /// Resets routing state only on entries that are currently suspended.
    /// </summary>
    public void ClearPending()
    {
        EnumerableExtensions2.ForEachItem(_entries.Where(a => a.SuspendCount > 0), a =>
        {
            a.Document.ResetRoutingState();
        });
    }

    /// <summary>
    /// Reader for the count variable registered in the constructor.
    /// </summary>
    private object GetCountText()
    {
        return _entries.Count.ToString();
    }

    private object GetSuspendedCountText()
    {
        return GetSuspendedCount().ToString();
    }

    sealed class ScopeTracker : IDisposable
    {
        public ScopeTracker(NameMatcher owner)
        {
            _owner = owner;
            // Takes only racks and increments RefCount directly rather than through AddRef, so
            // nothing is run. Dispose releases through ReleaseItem, which can remove a rack whose
            // other references are gone.
            _entries = owner._entries.Where(a => a.Document is AudioMidiRack).ToList();
            foreach (var i in _entries)
            {
                i.RefCount++;
            }
        }

        NameMatcher _owner;
        List<RegistryEntry> _entries;

        public void Dispose()
        {
            foreach (var i in _entries)
            {
                _owner.ReleaseItem(i.Document, null);
            }
            // Cleared so that a second Dispose releases nothing.
            _entries.Clear();
        }
    }

    /// <summary>
    /// RefCount counts holders, and the entry is removed when it reaches zero. SuspendCount counts
    /// nested suspensions. Deferred marks the extra suspension added by DeferSuspend, and
    /// PendingRelease marks a queued removal that AddRef can cancel.
    /// </summary>
    sealed class RegistryEntry
    {
        public RackDocument Document;
        public int RefCount;
        public int SuspendCount;
        public bool Deferred;
        public bool PendingRelease;
    }
}
