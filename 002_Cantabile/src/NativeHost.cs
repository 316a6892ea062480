/*
 * Wraps a native host object. Commands go out through InvokeNative with numeric codes, and native
 * events come back through one callback that is dispatched to an INativeListener. At most one host
 * exists per thread, tracked in the thread-static Current, which the constructor sets and Dispose
 * clears. Posted actions are pinned with a GCHandle until they run. The host also keeps a revision
 * counter, a mode with a change event, and a set of child handle objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

public sealed partial class NativeHost : NativeHandleObject
{
    /// <summary>
    /// ThreadStatic gives each thread its own value, so a host created on one thread is not Current
    /// on another.
    /// </summary>
    [ThreadStatic]
    public static NativeHost Current;

    private NativeIndexCallback _callback;
    private INativeListener _listener;
    private string _label;
    private uint _revision;
    private uint _mode;
    public PrioritizedEvent2<uint, uint> modeChanges = new PrioritizedEvent2<uint, uint>();
    private HashSet<NativeHandleObject> _children = new HashSet<NativeHandleObject>();

    public unsafe NativeHost(INativeListener listener, int bufferSize = 1024)
    {
        if (Current != null)
        {
            throw new InvalidOperationException(StringDecoder.GetString(1410027694));
        }
        Current = this;
        _listener = listener;
        var args = new NativeInitArgs { bufferSize = bufferSize };
        Initialize(NativeInterop.Interop_Construct(NativeFunction.CreateHost, (nint)(&args)));
        // The delegate is kept in _callback so it stays reachable for as long as native code may
        // call it.
        InvokeNative(0, _callback = new NativeIndexCallback(OnNativeCallback));
    }

    public override void Dispose()
    {
        // With a zero handle, Dispose returns at once.
        if (GetHandle3() == IntPtr.Zero)
        {
            return;
        }

        // The loop iterates a copy because matching children are removed from the set inside it.
        // Only children pending release are released here; the rest stay in the set.
        foreach (NativeHandleObject child in new List<NativeHandleObject>(_children))
        {
            if (child.IsPendingRelease())
            {
                _children.Remove(child);
                child.ReleaseNow();
            }
        }

        Close();
        if (Current == this)
        {
            Current = null;
        }
        base.Dispose();
    }

    private unsafe void OnNativeCallback(int reason, nint data)
    {
        switch ((CallbackReason)reason)
        {
            case CallbackReason.ActivateRequested:
                _listener.OnActivateRequested();
                return;

            case CallbackReason.Opened:
                _listener.OnNativeOpened();
                return;

            case CallbackReason.TickRequested:
                _listener.OnTickRequested();
                return;

            case CallbackReason.Closed:
                _listener.OnNativeClosed();
                return;

            case CallbackReason.RegisterCallback:
            {
                // The handle is copied out first so the completion lambda uses the copy rather
                // than reading through data later. The registration result is then written back
                // into the same request.
                CallbackRequest* request = (CallbackRequest*)data;
                nint handle = request->handle;
                request->resultHandle = RegisterCallback(request->count, request->enabled != 0, result =>
                {
                    // The reply is a stack struct whose address is handed to native code for the
                    // duration of the call.
                    var response = new CallbackRequest { handle = handle, resultHandle = result };
                    InvokeNative(14, (nint)(&response));
                });
                return;
            }

            case CallbackReason.ReleaseHandle:
                ReleaseHandle(data);
                return;
        }
    }

    public nint RegisterCallback(int count, bool enabled, Action<nint> callback)
    {
        return _listener.RegisterNativeCallback(count, enabled, callback);
    }

    public void ReleaseHandle(nint handle)
    {
        _listener.ReleaseNativeHandle(handle);
    }

    public void Suspend()
    {
        InvokeNative(2);
    }

    public void Resume()
    {
        InvokeNative(3);
    }

    public bool IsRunning()
    {
        return InvokeNative(4) != IntPtr.Zero;
    }

    public void Activate()
    {
        if (!IsRunning())
        {
            throw new InvalidOperationException(StringDecoder.GetString(1410028307));
        }
        InvokeNative(6);
    }

    public void Post(Action action)
    {
        // The action is wrapped in a callback that frees its own GCHandle before running, so the
        // pin lasts until native code invokes it once.
        GCHandle handle = default;
        Action callback = () =>
        {
            handle.Free();
            action();
        };
        handle = GCHandle.Alloc(callback);
        InvokeNative(5, callback);
    }

    public string GetStatus()
    {
        return GetStringValue(7, 0);
    }

    public void Open()
    {
        InvokeNative(8);
    }

    public void Close()
    {
        InvokeNative(9);
    }

    public bool TryPost(Action action)
    {
        GCHandle handle = default;
        Action callback = () =>
        {
            handle.Free();
            action();
        };
        handle = GCHandle.Alloc(callback);
        // A zero return means native code did not take the callback, so the handle is freed here
        // instead and false is returned.
        if (InvokeNative(11, callback) == IntPtr.Zero)
        {
            handle.Free();
            return false;
        }
        return true;
    }

    public string GetLabel()
    {
        return _label;
    }

    public void SetLabel(string label)
    {
        InvokeNative(1, _label = label);
    }

    public bool TryGetRevision(ref uint revision)
    {
        // For example, if the caller holds 3 and the host is at 5, revision becomes 5 and true is
        // returned; an immediate second call then returns false.
        if (revision == _revision)
        {
            return false;
        }
        revision = _revision;
        return true;
    }

    public void IncrementRevision()
    {
        _revision++;
    }

    public uint GetMode()
    {
        return _mode;
    }

    public void SetMode(uint mode)
    {
        if (_mode != mode)
        {
            // The old mode is captured first so handlers receive the old and new pair. Native code
            // is told before the event is raised, and setting the same mode again does nothing.
            uint oldMode = _mode;
            _mode = mode;
            InvokeNative(10, (int)mode);
            modeChanges.Raise(oldMode, _mode);
        }
    }

    public void Run(ConditionCallback condition)
    {
        // A condition that is already true returns without calling native code.
        if (condition())
        {
            return;
        }
        InvokeNative(13, condition);
    }

    public T RunTask<T>(Task<T> task)
    {
        Run(() => task.IsCompleted);
        // Result is read only after Run has waited for completion.
        return task.Result;
    }

    public void RunTask(Task task)
    {
        Run(() => task.IsCompleted);
    }

    public void SetChild(NativeHandleObject child, bool add)
    {
        if (add)
        {
            _children.Add(child);
            return;
        }
        _children.Remove(child);
    }

    public int GetPendingCount()
    {
        return (int)InvokeNative(12);
    }

    public interface INativeListener
    {
        void OnActivateRequested();

        void OnTickRequested();

        public void OnNativeOpened()
        {
        }

        public void OnNativeClosed()
        {
        }

        nint RegisterNativeCallback(int count, bool enabled, Action<nint> callback);

        void ReleaseNativeHandle(nint handle);
    }

    public struct CallbackRequest
    {
        public int count;
        public int enabled;
        public nint handle;
        public nint resultHandle;
    }

    public struct NativeInitArgs
    {
        public int bufferSize;
    }
}
