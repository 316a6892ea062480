/*
 * Wraps a native volume node created in the constructor. Each setter stores the value and passes
 * it to InvokeNative under a slot number: 1 for source, 2 for volume, 3 for balance. Getters
 * return only the stored copy. As an IIndexedHandle it reads the handle from slot 0 and takes the
 * source's index, or 0 when there is no source.
 */
using System;

sealed class VolumeNode : RegisteredListItem, IIndexedHandle
{
    IIndexedHandle _Source;
    float _Volume = 1f;
    float _Balance = 0f;

    public VolumeNode() : base(NativeInterop.Interop_Construct(NativeFunction.CreateVolumeNode, IntPtr.Zero))
    {
    }

    public IIndexedHandle GetSource()
    {
        return _Source;
    }

    public void SetSource(IIndexedHandle value)
    {
        InvokeNative(1, NativeHandleExtensions2.ToNativeHandle(_Source = value));
    }

    public float GetVolume()
    {
        return _Volume;
    }

    public void SetVolume(float value)
    {
        InvokeNative(2, _Volume = value);
    }

    public float GetBalance()
    {
        return _Balance;
    }

    public void SetBalance(float value)
    {
        InvokeNative(3, _Balance = value);
    }

    nint IIndexedHandle.GetHandle2() => InvokeNative(0);
    int IIndexedHandle.GetIndex() => GetSource()?.GetIndex() ?? 0;
}
