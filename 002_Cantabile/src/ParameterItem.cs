using System.Linq;

internal sealed class ParameterItem : RegisteredListItem, IHandleSource
{
    private TransportController source;
    
    /// <summary>
    /// The default of 3 is kept only on the managed side until SetRepeatCount pushes a value to the
    /// native object.
    /// </summary>
    private int repeatCount = 3;
    
    public ParameterItem() : 
            base(NativeInterop.Interop_Construct((NativeFunction)42, 0))
    {
    }
    
    public TransportController GetSource()
    {
        return this.source;
    }
    
    public void SetSource(TransportController value)
    {
        // Stores the managed reference and forwards its native handle in one step, so the cached
        // value and the native state are set together.
        InvokeNative(1, HandleExtensions2.GetNativeHandle(source = value));
    }
    
    public int GetRepeatCount()
    {
        return this.repeatCount;
    }
    
    public void SetRepeatCount(int value)
    {
        InvokeNative(2, repeatCount = value);
    }
    
    nint IHandleSource.GetHandle2()
    {
        return this.InvokeNative(0);
    }
}
