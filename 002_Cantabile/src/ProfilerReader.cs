using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Cantabile;

/// <summary>
/// Reads profiling events from the native engine on a background thread and groups them into
/// per-frame trees of call and scope timings, with memory and CPU deltas; finished frames are
/// posted to the captured synchronization context.
/// </summary>
public sealed class ProfilerReader : IEventSequence, IDisposable
{
    public ProfilerReader(CounterHost host)
    {
        _driver = host;
        // Fires when profiling starts. It resets per-run state and takes memory and CPU baselines
        // so the first frame's deltas cover only this run, and it captures the calling context
        // that later posts go to.
        _driver.OnPrimary = () =>
        {
            _currentFrame = null;
            _trackers.Clear();
            CounterHost.GetCpuTimes(out _lastCpuTimes);
            CounterHost.GetMemoryCounters(out _lastMemory);
            _level = _driver.GetSource().GetAudioDevice().GetSampleRate();
            _index = _driver.GetSource().GetAudioDevice().GetBufferSize();
            // Captured on the starting thread; Post below fails with a null reference if it was
            // started where SynchronizationContext.Current is null.
            _context = SynchronizationContext.Current;
            using (AppLogger.Scope("MidiSpy StartListenThread"))
            {
                _stopEvent = new AutoResetEvent(false);
                _listenThread = new Thread(ListenThread);
                _listenThread.Priority = ThreadPriority.Normal;
                _listenThread.Name = "Cantabile MIDI Spy";
                _listenThread.Start();
            }
        };
        // Stopping is tied to the host's secondary callback, which signals and joins the listen
        // thread.
        _driver.OnSecondary = StopThread;

        // Handy cached values
        _startTicks = _driver.ReadCounterA();
        _endTicks = _driver.ReadCounterB();
        _count = _driver.ReadCounterC();
    }

    CounterHost _driver;
    int _level;
    int _index;
    int _count;
    long _endTicks;
    long _startTicks;
    MemoryCounters _lastMemory;
    PerfCounterRange _lastCpuTimes;

    // The thread that polls for events
    Thread _listenThread;

    // Member that tells us to stop!
    AutoResetEvent _stopEvent;

    ItemTree _currentFrame;
    ulong _frameStartTime;
    uint _frameStartTick;
    ulong _lastFrameTime;

    // To U.I. thread...
    SynchronizationContext _context;

    NodeTracker _currentTracker;

    public Action<ItemTree> FrameCompleted;
    Action<ItemTree> _frameAdded;
    bool _disposed;
    int _historyLimit = 300;

    Dictionary<nint, NodeTracker> _trackers = new Dictionary<nint, NodeTracker>();
    Dictionary<nint, TimingStatistics> _callsites = new Dictionary<nint, TimingStatistics>();
    List<ItemTree> _frames = new List<ItemTree>();

    // Cache of sessions and names
    static Dictionary<nint, System.WeakReference<ICallsiteSource>> _sSessionsByNative = new Dictionary<nint, System.WeakReference<ICallsiteSource>>();
    static Dictionary<nint, string> _sNameCache = new Dictionary<nint, string>();

    /// <summary>
    /// The start and end ticks and the count are read once at construction and are not refreshed
    /// afterwards.
    /// </summary>
    public long GetStartTicks()
    {
        return _startTicks;
    }

    public long GetEndTicks()
    {
        return _endTicks;
    }

    public int GetCount()
    {
        return _count;
    }

    public int GetHistoryLimit()
    {
        return _historyLimit;
    }

    public void SetHistoryLimit(int value)
    {
        _historyLimit = value;
    }

    public bool IsRunning()
    {
        // The stop event exists only between the primary callback and StopThread, so its presence
        // marks a running thread.
        return _stopEvent != null;
    }

    void StopThread()
    {
        using (AppLogger.Scope("MidiSpy StopThread"))
        {
            // Set before Join so the listen loop's wait returns; the loop then posts a final empty
            // frame.
            _stopEvent.Set();
            _listenThread.Join();
            _listenThread = null;
            _stopEvent.Dispose();
            _stopEvent = null;
            _currentFrame = null;
            _trackers.Clear();
        }
    }

    /// <summary>
    /// One statistics node per callsite per frame: _callsites is cleared at each frame start, so a
    /// callsite seen first in a frame adds a fresh top-level child to the current frame.
    /// </summary>
    TimingStatistics GetCallsite(nint sessionPtr, nint namePtr)
    {
        TimingStatistics node;
        if (_callsites.TryGetValue(sessionPtr, out node))
        {
            return node;
        }

        node = new TimingStatistics();

        // Get the name and line
        var source = FindSession(sessionPtr);
        // A registered session supplies name and line; otherwise the native name pointer is used,
        // and "Unknown" when that pointer is zero.
        if (source != null)
        {
            node.Name = source.GetName();
            node.Index = source.GetLine();
        }
        else
        {
            node.Name = GetName(namePtr) ?? "Unknown";
        }

        _callsites.Add(sessionPtr, node);
        _currentFrame.Children.Add(node);
        return node;
    }

    /// <summary>
    /// Trackers are keyed by the Thread event's parameter, so each native thread keeps its own call
    /// stack.
    /// </summary>
    NodeTracker GetTracker(nint id)
    {
        NodeTracker tracker;
        if (_trackers.TryGetValue(id, out tracker))
        {
            return tracker;
        }

        tracker = new NodeTracker(this);
        tracker.SetFrame(_currentFrame);
        _trackers.Add(id, tracker);
        return tracker;
    }

    /// <summary>
    /// Runs on the captured context. Frames with Index2 of zero are the end markers posted when the
    /// listen thread stops. One is added to history only when history already holds frames, and it
    /// does not raise FrameCompleted.
    /// </summary>
    void NotifyFrame(object state)
    {
        if (_disposed)
            return;

        var frame = (ItemTree)state;
        // The pending count from the host is recorded at delivery time, not when the frame was
        // captured; it is 0 when there is no current host.
        frame.Minimum = NativeHost.Current?.GetPendingCount() ?? 0;
        frame.Maximum = 0;

        if (frame.Index2 != 0)
        {
            FrameCompleted?.Invoke(frame);
        }
        else if (_frames.Count == 0)
        {
            return;
        }

        // Add to frame history
        _frames.Add(frame);

        // Descope out of range frames
        while (_frames.Count > GetHistoryLimit())
        {
            _frames.RemoveAt(0);
        }

        _frameAdded?.Invoke(frame);
    }

    public void Subscribe(Action<ItemTree> handler)
    {
        _frameAdded += handler;
    }

    public void Unsubscribe(Action<ItemTree> handler)
    {
        _frameAdded -= handler;
    }

    public IReadOnlyList<ItemTree> GetItems()
    {
        return _frames;
    }

    /// <summary>
    /// Thread and Peak events are handled even before any frame exists; all other events are
    /// dropped until a Frame event opens a frame and a Thread event has chosen a tracker.
    /// </summary>
    unsafe void ProcessEvents(NativeEvent* events, int count)
    {
        for (; count > 0; events++, count--)
        {
            var kind = events->Kind;
            switch (kind)
            {
                case EventKind.Thread:
                    _currentTracker = GetTracker(events->Param);
                    continue;

                case EventKind.Peak:
                    if (_currentFrame == null)
                        continue;
                    int peak = events->Param.ToInt32();
                    // Scale keeps the largest peak seen during the frame.
                    if (peak <= _currentFrame.Scale)
                        continue;
                    _currentFrame.Scale = peak;
                    continue;
            }

            if (_currentFrame == null && kind != EventKind.Frame)
                continue;

            if (_currentTracker == null)
                continue;

            switch (kind)
            {
                case EventKind.Frame:
                {
                    uint tick = (uint)events->Param.ToInt64();
                    uint now = Clock.GetTickCount();
                    // The subtraction is unsigned, so it still works across tick-count wraparound.
                    // A new frame starts when more than 1000 ticks have passed since the frame
                    // began; Frame events sooner than that extend the current frame.
                    if (_currentFrame == null || tick - _frameStartTick > 1000u)
                    {
                        // Finish the previous frame
                        if (_currentFrame != null)
                        {
                            // Version holds the frame's span in event-time units, from its first
                            // Frame event to the Frame event that closes it.
                            _currentFrame.Version = (uint)(events->Time - _frameStartTime);
                            _currentFrame.SortRecursively();
                            // The finished tree is handed off to the context thread, and
                            // _currentFrame is replaced right after, so this thread no longer
                            // changes it.
                            _context.Post(NotifyFrame, _currentFrame);
                        }

                        // Start a new one
                        _frameStartTime = events->Time;
                        _frameStartTick = tick;
                        _currentFrame = new ItemTree()
                        {
                            Timestamp = DateTime.Now - TimeSpan.FromMilliseconds(now - tick),
                            Level = _level,
                            Index2 = _index,
                            Sequence = 0,
                            Children = new List<TimingStatistics>(),
                        };

                        MemoryCounters memory;
                        CounterHost.GetMemoryCounters(out memory);
                        PerfCounterRange cpuTimes;
                        CounterHost.GetCpuTimes(out cpuTimes);
                        _currentFrame.Primary = memory;
                        // Memory growth since the previous frame, or since the start baseline for
                        // the first frame.
                        _currentFrame.Checksum = memory.Total - _lastMemory.Total;
                        _currentFrame.Range = PerfCounterRange.Difference(_lastCpuTimes, cpuTimes);
                        _lastMemory = memory;
                        _lastCpuTimes = cpuTimes;
                        _callsites.Clear();
                    }

                    _lastFrameTime = events->Time;
                    foreach (var tracker in _trackers.Values)
                    {
                        // Every tracker is repointed at the current frame on each Frame event;
                        // one moved to a new frame drops what it had open in the posted one.
                        tracker.SetFrame(_currentFrame);
                    }
                    break;
                }

                case EventKind.FrameEnd:
                    if (_currentFrame == null)
                        break;
                    // Records the time since the most recent Frame event, not since the frame
                    // began.
                    _currentFrame.Record((uint)(events->Time - _lastFrameTime));
                    break;

                case EventKind.CallEnter:
                    _currentTracker.BeginCall(events);
                    break;

                case EventKind.CallLeave:
                    _currentTracker.EndCall(events);
                    break;

                case EventKind.ScopeEnter:
                    _currentTracker.BeginNamedScope(events);
                    break;

                case EventKind.ScopeLeave:
                    _currentTracker.EndNamedScope(events);
                    break;

                case EventKind.ScopeNext:
                    _currentTracker.CompleteScope(events);
                    break;
            }
        }
    }

    unsafe void ListenThread(object state)
    {
        // Polls every 250 ms until stop is signalled; each pass drains what the driver has
        // buffered.
        while (!_stopEvent.WaitOne(250))
        {
            int count;
            NativeEvent* events = _driver.ReadEvents(out count);
            ProcessEvents(events, count);
        }

        // Tells the context thread that the run has ended; NotifyFrame recognises it by Index2
        // being 0.
        _context.Post(NotifyFrame, new ItemTree()
        {
            Timestamp = DateTime.Now,
            Level = 0,
            Index2 = 0,
            Sequence = 0,
            Children = new List<TimingStatistics>(),
        });
    }

    public void Dispose()
    {
        // Only stops future NotifyFrame deliveries; it does not stop the listen thread.
        _disposed = true;
    }

    // Register a weak ref to a session
    public static void RegisterSession(nint native, ICallsiteSource source)
    {
        lock (_sSessionsByNative)
        {
            _sSessionsByNative[native] = new System.WeakReference<ICallsiteSource>(source);
        }
    }

    // Unregister a session
    public static void UnregisterSession(nint native)
    {
        lock (_sSessionsByNative)
        {
            _sSessionsByNative.Remove(native);
        }
    }

    // Get from native session
    public static ICallsiteSource FindSession(nint native)
    {
        // All access to the session table is under this lock because sessions register from any
        // thread.
        lock (_sSessionsByNative)
        {
            System.WeakReference<ICallsiteSource> wr;
            if (!_sSessionsByNative.TryGetValue(native, out wr))
                return null;
            ICallsiteSource ret;
            if (!wr.TryGetTarget(out ret))
            {
                // A collected session's entry is dropped, and null is returned, so callers fall
                // back to the native name.
                _sSessionsByNative.Remove(native);
            }
            return ret;
        }
    }

    /// <summary>
    /// Keyed by pointer and never evicted, so one native string pointer always yields the same
    /// string instance; scope matching relies on that by comparing references. It is used only from
    /// the listen thread and has no lock.
    /// </summary>
    static string GetName(nint p)
    {
        if (p == IntPtr.Zero)
            return null;
        string str;
        if (_sNameCache.TryGetValue(p, out str))
            return str;
        str = Marshal.PtrToStringUTF8(p);
        _sNameCache.Add(p, str);
        return str;
    }

    public sealed class CallsiteInfo : ICallsiteSource
    {
        public CallsiteInfo(string name, int line)
        {
            _name = name;
            _line = line;
        }

        string _name;
        int _line;

        string ICallsiteSource.GetName()
        {
            return _name;
        }

        int ICallsiteSource.GetLine()
        {
            return _line;
        }
    }

    /// <summary>
    /// Rebuilds the call and scope nesting for one native thread. Any mismatched leave event, or a
    /// move to a new frame, resets it, and it stays inactive until the next call with an empty
    /// stack.
    /// </summary>
    sealed class NodeTracker
    {
        public NodeTracker(ProfilerReader owner)
        {
            _owner = owner;
        }

        ProfilerReader _owner;
        ItemTree _frame;
        NodeCursor _current;
        bool _active;
        Stack<NodeCursor> _stack = new Stack<NodeCursor>();

        public void SetFrame(ItemTree frame)
        {
            // Calls and scopes left open hold nodes of the posted frame, which the context thread
            // now reads, so they are dropped rather than recorded into it.
            if (_frame != frame)
                Reset();
            _frame = frame;
        }

        void Reset()
        {
            _active = false;
            _current = null;
            _stack.Clear();
        }

        bool IsValid()
        {
            if (!_active)
                return false;

            if (_current == null)
            {
                Reset();
                return false;
            }

            return true;
        }

        public unsafe void BeginCall(NativeEvent* e)
        {
            // After a Reset, _current is null, so a fresh call can start a new stack. While a
            // cursor is left over but inactive, calls are ignored.
            if (!_active)
            {
                if (_current != null)
                    return;
                _active = true;
            }

            // The first push stores null; popping back to it makes the next IsValid reset the
            // tracker.
            _stack.Push(_current);
            _current = new NodeCursor()
            {
                startTime = e->Time,
                node = _owner.GetCallsite(e->Param, e->Name),
                hasChild = false,
                isCall = true,
                childIndex = 0,
            };
        }

        public unsafe void EndCall(NativeEvent* e)
        {
            if (!IsValid())
                return;

            if (_current.hasChild)
                PopCurrent(e);

            if (!_current.isCall)
            {
                Reset();
                return;
            }

            _current.node.Record((uint)(e->Time - _current.startTime));
            _current = _stack.Pop();
        }

        public unsafe void BeginNamedScope(NativeEvent* e)
        {
            if (!IsValid())
                return;

            string name = ProfilerReader.GetName(e->Name);
            TimingStatistics node = null;

            // childIndex only moves forward, so repeated scopes match children in order. A name
            // that was already passed adds a new sibling rather than reusing the earlier one.
            if (_current.node.Children == null)
            {
                _current.node.Children = new List<TimingStatistics>();
            }
            else
            {
                // Names are cached, so the same name is the same instance
                for (; _current.childIndex < _current.node.Children.Count; _current.childIndex++)
                {
                    if (object.ReferenceEquals(_current.node.Children[_current.childIndex].Name, name))
                    {
                        node = _current.node.Children[_current.childIndex];
                        break;
                    }
                }
            }

            if (node == null)
            {
                node = new TimingStatistics() { Name = name };
                _current.node.Children.Add(node);
            }

            _stack.Push(_current);
            _current = new NodeCursor()
            {
                node = node,
                startTime = e->Time,
                isCall = false,
                hasChild = false,
                childIndex = 0,
            };
        }

        public unsafe void EndNamedScope(NativeEvent* e)
        {
            if (!IsValid())
                return;

            // A scope opened by CompleteScope has no leave event of its own, so it is closed here
            // before the enclosing scope.
            if (_current.hasChild)
                PopCurrent(e);

            // A scope leave that meets a call frame means the nesting is broken, so the whole
            // stack is discarded.
            if (_current.isCall)
            {
                Reset();
                return;
            }

            _current.node.Record((uint)(e->Time - _current.startTime));
            _current = _stack.Pop();
        }

        /// <summary>
        /// Closes the previous sibling scope, if any, and opens the next one; hasChild marks it so
        /// the next leave closes it implicitly.
        /// </summary>
        public unsafe void CompleteScope(NativeEvent* e)
        {
            if (!IsValid())
                return;

            if (_current.hasChild)
                PopCurrent(e);

            BeginNamedScope(e);
            _current.hasChild = true;
        }

        unsafe void PopCurrent(NativeEvent* e)
        {
            _current.node.Record((uint)(e->Time - _current.startTime));
            _current = _stack.Pop();
        }

        internal sealed class NodeCursor
        {
            public ulong startTime;
            public TimingStatistics node;
            public bool hasChild;
            public bool isCall;
            public int childIndex;
        }
    }

    public interface ICallsiteSource
    {
        string GetName();
        int GetLine();
    }
}
