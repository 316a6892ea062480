using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native value control whose settings are one struct. Setting the struct keeps it here (so the
/// delegates it holds stay reachable) and copies it, laid out for native code, to the native object.
/// </summary>
internal class NativeHandleBase<T> : NativeValueControl where T : struct
{
    T _value;

    public NativeHandleBase(IntPtr handle) : base(handle)
    {
    }

    public void SetValue(T value)
    {
        _value = value;
        Initialize();
    }

    protected override void Initialize()
    {
        int size = Marshal.SizeOf<T>();
        IntPtr p = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.StructureToPtr(_value, p, false);
            var bytes = new byte[size];
            Marshal.Copy(p, bytes, 0, size);
            SetByteArray(0, bytes);
        }
        finally
        {
            Marshal.FreeHGlobal(p);
        }
    }
}
