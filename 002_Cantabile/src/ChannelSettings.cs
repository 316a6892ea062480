/// <summary>
/// Wraps a native object created through interop and keeps managed copies of its source, enabled
/// and visible state. Each setter stores the value and forwards it through InvokeNative under a
/// fixed index (1, 2 or 3). Getters return only the cached copy. The controller wrapper is created
/// lazily, once, and the handle comes from InvokeNative(0).
/// </summary>
internal sealed class ChannelSettings : RegisteredListItem, IHandleSource
{
    public ChannelSettings() : base(NativeInterop.Interop_Construct(NativeFunction.CreateChannelSettings, 0))
    {
    }

    IHandleSource m_Source;
    NativeWrapper2 m_Controller;
    bool m_Enabled = true;
    bool m_Visible = true;

    public IHandleSource GetSource()
    {
        return m_Source;
    }

    public void SetSource(IHandleSource source)
    {
        InvokeNative(1, HandleExtensions.ToHandle(m_Source = source));
    }

    public NativeWrapper2 GetController()
    {
        if (m_Controller == null)
            m_Controller = new NativeWrapper2(this, 0);
        return m_Controller;
    }

    public bool IsEnabled()
    {
        return m_Enabled;
    }

    public void SetEnabled(bool enabled)
    {
        InvokeNative(2, m_Enabled = enabled);
    }

    public bool IsVisible()
    {
        return m_Visible;
    }

    public void SetVisible(bool visible)
    {
        InvokeNative(3, m_Visible = visible);
    }

    nint IHandleSource.GetHandle2()
    {
        return InvokeNative(0);
    }
}
