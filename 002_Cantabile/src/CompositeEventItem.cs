using System.Linq;

internal sealed class CompositeEventItem : RegisteredListItem, IWindowHost, IHandleSource
{
    private IWindowHandleHolder handleSource;
    
    private Cantabile.Core.MidiCompositeEventKind kind = Cantabile.Core.MidiCompositeEventKind.Controller;
    
    private int firstData;
    
    private int secondData;
    
    /// <summary>
    /// -1 is the initial index until SetEventIndex sends a value to the native object.
    /// </summary>
    private int eventIndex = -1;
    
    public CompositeEventItem() : 
            base(NativeInterop.Interop_Construct((NativeFunction)43, System.IntPtr.Zero))
    {
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public IWindowHandleHolder GetHandleSource()
    {
        return this.handleSource;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandleSource(IWindowHandleHolder value)
    {
        // Each setter uses its own native slot number; the slot numbers do not follow the order of
        // the fields, for example slot 4 is first data and slot 3 is second data.
        InvokeNative(1, NativeHandleExtensions.ToIntPtr(handleSource = value));
    }
    
    public Cantabile.Core.MidiCompositeEventKind GetKind()
    {
        return this.kind;
    }
    
    public void SetKind(Cantabile.Core.MidiCompositeEventKind value)
    {
        InvokeNative(2, (int)(kind = value));
    }
    
    public int GetFirstData()
    {
        return this.firstData;
    }
    
    public void SetFirstData(int value)
    {
        InvokeNative(4, firstData = value);
    }
    
    public int GetSecondData()
    {
        return this.secondData;
    }
    
    public void SetSecondData(int value)
    {
        InvokeNative(3, secondData = value);
    }
    
    public int GetEventIndex()
    {
        return this.eventIndex;
    }
    
    public void SetEventIndex(int value)
    {
        InvokeNative(5, eventIndex = value);
    }
    
    nint IHandleSource.GetHandle2()
    {
        return this.InvokeNative(0);
    }
}
