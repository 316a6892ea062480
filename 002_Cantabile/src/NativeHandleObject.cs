/*
 * Wraps a native object handle and sends calls to it through NativeInterop, each call picked by a
 * slot number. Lifetime is shared with the native side. A keep-alive callback reports whether
 * native code still holds the object, and Dispose defers its release while that is so. ReleaseNow
 * carries out a deferred release once the callback reports that the native side has let go. The
 * finalizer releases any handle that Dispose never freed. A handle is attached once through
 * Initialize, and every other call expects it to be in place.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Base class for managed objects that wrap a native handle
/// </summary>
public class NativeHandleObject : IDisposable, IHandleSource4
{
    /// <summary>
    /// Leaves the handle at zero; a subclass must call Initialize before using any native call.
    /// </summary>
    protected NativeHandleObject()
    {
    }

    /// <summary>
    /// A zero handle is accepted here and the object is left unattached, whereas Initialize throws
    /// on zero.
    /// </summary>
    protected NativeHandleObject(IntPtr n)
    {
        if (n != IntPtr.Zero)
            Initialize(n);
    }

    /// <summary>
    /// Returns IntPtr.Zero before Initialize and after the handle has been released.
    /// </summary>
    public IntPtr GetHandle3()
    {
        return _nativeObject;
    }

    /// <summary>
    /// Needs an attached handle. The delegate is kept in a field because a delegate that only
    /// native code refers to can be garbage-collected.
    /// </summary>
    protected void RegisterCallback()
    {
        _dispose_callback = NativeObjDispose;
        NativeInterop.Interop_setKeepAliveCallback(GetHandle3(), _dispose_callback);
    }

    /// <summary>
    /// A true argument marks the object as held natively, so Dispose defers. A false argument
    /// clears that mark and finishes any deferred release through ReleaseNow.
    /// </summary>
    private void NativeObjDispose(bool iManaged)
    {
        NativeHost.Current.SetChild(this, iManaged);
        _managedDisposeReceived = iManaged;
        if (!iManaged)
            ReleaseNow();
    }

    public bool IsPendingRelease()
    {
        return _disposePending;
    }

    /// <summary>
    /// Does nothing unless Dispose was deferred. Both flags are cleared before the release, so a
    /// repeated call does nothing.
    /// </summary>
    internal void ReleaseNow()
    {
        if (_disposePending)
        {
            _disposePending = false;
            _managedDisposeReceived = false;
            ReleaseResources();
        }
    }


    /// <summary>
    /// A second attach throws. A zero handle is stored, but the field was already zero, and it
    /// throws before OnInitialized runs.
    /// </summary>
    protected void Initialize(IntPtr n)
    {
        if (_nativeObject != IntPtr.Zero)
        {
            throw new InvalidOperationException($"Native object already attached");
        }

        // Store the native object
        _nativeObject = n;

        // Check valid
        if (_nativeObject == IntPtr.Zero)
        {
            throw new InvalidOperationException($"Failed to get native object from {ToString()}");
        }

        OnInitialized();
    }

    protected virtual void OnInitialized()
    {
    }


    /// <summary>
    /// Runs only if ReleaseResources never called SuppressFinalize. It skips Interop_dispose and
    /// only calls the hook and releases the handle.
    /// </summary>
    ~NativeHandleObject()
    {
        if (_nativeObject != IntPtr.Zero)
        {
            BeforeHandleFree();
            NativeInterop.Interop_release(_nativeObject);
            _nativeObject = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Once the handle is zero, later calls return at once.
    /// </summary>
    public virtual void Dispose()
    {
        if (_nativeObject == IntPtr.Zero)
            return;

        // Can't dispose while the native runtime still thinks we have it, 
        // we'll have to wait for dispose through the callback
        if (_managedDisposeReceived)
        {
            _disposePending = true;
            return;
        }

        // Dispose
        ReleaseResources();
    }

    /// <summary>
    /// The order is native dispose, then the BeforeHandleFree hook, then release, then clearing the
    /// field so later calls see zero, then suppressing the finalizer. An override should call this
    /// base method so the handle is freed.
    /// </summary>
    protected virtual void ReleaseResources()
    {
        if (_nativeObject != IntPtr.Zero)
        {
            NativeInterop.Interop_dispose(_nativeObject);

            BeforeHandleFree();
            NativeInterop.Interop_release(_nativeObject);
            _nativeObject = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }
    }

    protected virtual void BeforeHandleFree()
    {
    }


    public string GetName()
    {
        return _name;
    }

    /// <summary>
    /// Stores the name and sends it to native code in one expression, then lets subclasses react
    /// through OnNameChanged.
    /// </summary>
    public void SetName(string n)
    {
        NativeInterop.Interop_SetDebugName(_nativeObject, _name = n);
        OnNameChanged();
    }

    public bool IsFlagged()
    {
        return _saveMeSettings;
    }
    /// <summary>
    /// Stores the flag and sends it to native code in one step; IsFlagged returns the stored copy.
    /// </summary>
    public void SetFlag(bool b)
    {
        NativeInterop.Interop_SetDebugFlag(_nativeObject, _saveMeSettings = b);
    }

    protected virtual void OnNameChanged()
    {
    }

    /// <summary>
    /// Each overload forwards the slot and its argument to the matching interop entry and returns
    /// the raw pointer result.
    /// </summary>
    internal IntPtr InvokeNative(int slot)
    {
        return NativeInterop.Interop_invoke(GetHandle3(), slot);
    }
    internal IntPtr InvokeNative(int slot, bool b)
    {
        return NativeInterop.Interop_InvokeBool(GetHandle3(), slot, b);
    }
    internal IntPtr InvokeNative(int slot, int n)
    {
        return NativeInterop.Interop_InvokeInt(GetHandle3(), slot, n);
    }
    internal IntPtr InvokeNative(int slot, long n)
    {
        return NativeInterop.Interop_InvokeInt64(GetHandle3(), slot, n);
    }
    internal IntPtr InvokeNative(int slot, float n)
    {
        return NativeInterop.Interop_InvokeFloat(GetHandle3(), slot, n);
    }
    internal IntPtr InvokeNative(int slot, double n)
    {
        return NativeInterop.Interop_InvokeDouble(GetHandle3(), slot, n);
    }
    internal IntPtr InvokeNative(int slot, string s)
    {
        return NativeInterop.Interop_InvokeString(GetHandle3(), slot, s);
    }
    internal IntPtr InvokeNative(int slot, NativeHandleObject o)
    {
        // A null object is passed as a zero handle.
        return NativeInterop.Interop_InvokeObject(GetHandle3(), slot, o == null ? IntPtr.Zero : o.GetHandle3());
    }
    internal IntPtr InvokeNative(int slot, IntPtr a)
    {
        return NativeInterop.Interop_InvokePtr(GetHandle3(), slot, a);
    }
    internal IntPtr InvokeNative(int slot, int a, IntPtr b)
    {
        return NativeInterop.Interop_InvokeIntPtr(GetHandle3(), slot, a, b);
    }
    internal IntPtr InvokeNative(int slot, IntPtr a, IntPtr b)
    {
        return NativeInterop.Interop_InvokePtrPtr(GetHandle3(), slot, a, b);
    }
    /// <summary>
    /// A null delegate is passed as a zero pointer. Otherwise the caller has to keep the delegate
    /// reachable for as long as native code may call it.
    /// </summary>
    internal IntPtr InvokeNative(int slot, Delegate d)
    {
        if (d == null)
        {
            return NativeInterop.Interop_InvokePtr(GetHandle3(), slot, IntPtr.Zero);
        }
        else
        {
            return NativeInterop.Interop_InvokePtr(GetHandle3(), slot, Marshal.GetFunctionPointerForDelegate(d));
        }
    }


    protected void SetPointerValue(int slot, IntPtr p)
    {
        NativeInterop.Interop_InsertItem(GetHandle3(), slot, p);
    }

    protected void SetPointerHook(int slot, IntPtr p)
    {
        NativeInterop.Interop_UpdateItem(GetHandle3(), slot, p);
    }
    protected void SetPointerRef(int slot, IntPtr p)
    {
        NativeInterop.Interop_RemoveItem(GetHandle3(), slot, p);
    }

    protected void SetIntValue(int slot, int n)
    {
        NativeInterop.Interop_MoveItem(GetHandle3(), slot, n);
    }


    /// <summary>
    /// The result comes back through a callback; if native code never calls it, null is returned.
    /// </summary>
    internal string GetStringValue(int uSlot, int i)
    {
        string strResult = null;
        NativeInterop.Interop_GetString(GetHandle3(), uSlot, i,
            delegate (string x)
            {
                strResult = x;
            });
        return strResult;
    }

    internal float GetFloatValue(int uSlot, int a)
    {
        return NativeInterop.Interop_GetFloat(GetHandle3(), uSlot, a);
    }

    internal double GetDoubleValue(int uSlot, int a)
    {
        return NativeInterop.Interop_GetDouble(GetHandle3(), uSlot, a);
    }
    internal double GetDoubleValue(int slot, IntPtr p)
    {
        return NativeInterop.Interop_GetDoublePtr(GetHandle3(), slot, p);
    }
    internal double TransformDouble(int slot, double d)
    {
        return NativeInterop.Interop_ConvertDouble(GetHandle3(), slot, d);
    }


    internal long GetLongValue(int slot, long n)
    {
        return NativeInterop.Interop_GetInt64(GetHandle3(), slot, n);
    }

    /// <summary>
    /// The callback copies nLen bytes from the native buffer into a new array. A nonzero result
    /// throws, and a zero result without a callback returns null.
    /// </summary>
    internal byte[] GetByteArray(int slot)
    {
        byte[] value = null;
        int result = NativeInterop.Interop_GetByteArray(this.GetHandle3(), slot, delegate (int nLen, IntPtr buffer)
         {
             value = new byte[nLen];
             Marshal.Copy(buffer, value, 0, nLen);
         });
        if (result != 0)
            throw new InvalidOperationException($"Dispatch failed ({result})");
        return value;
    }

    internal void SetByteArray(int slot, byte[] value)
    {
        int result;
        if (value != null)
        {
            int nLen = value.Length;
            // Pinning keeps the array from moving during the call. The finally block unpins it
            // even if the call throws.
            GCHandle valueAlloc = GCHandle.Alloc(value, GCHandleType.Pinned);
            IntPtr ptrValue = valueAlloc.AddrOfPinnedObject();
            try
            {
                result = NativeInterop.Interop_SetByteArray(this.GetHandle3(), slot, nLen, ptrValue);
            }
            finally
            {
                valueAlloc.Free();
            }
        }
        else
        {
            // A null array is sent as length 0 with a zero pointer.
            result = NativeInterop.Interop_SetByteArray(this.GetHandle3(), slot, 0, IntPtr.Zero);
        }
        if (result != 0)
            throw new InvalidOperationException($"Dispatch failed ({result})");
    }


    /// <summary>
    /// Holds the keep-alive delegate set by RegisterCallback for as long as this object lives.
    /// </summary>
    FlagCallback _dispose_callback;

    private IntPtr _nativeObject;
    /// <summary>
    /// True while native code holds the object; Dispose checks it to decide whether to defer.
    /// </summary>
    private bool _managedDisposeReceived;
    /// <summary>
    /// Set when Dispose was deferred; ReleaseNow acts only while it is true.
    /// </summary>
    private bool _disposePending;
    private string _name;
    private bool _saveMeSettings;
}
