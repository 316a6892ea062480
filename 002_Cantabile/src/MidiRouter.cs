/*
 * Wraps a native MIDI router object, created in the constructor, behind getter and setter pairs.
 * Each setter stores its value in a field and forwards it through InvokeNative with a numeric
 * selector, from 1 to 6. Each getter returns the stored field rather than querying native state.
 */
using Cantabile.Core;

public sealed class MidiRouter : ActivatableHandle, IHandleSource
{
    private IHandleSource m_target;
    private bool m_enabled;
    private TileSize m_clockSettings = new TileSize(4, 4);
    private MidiClockSensitivity m_sensitivity = MidiClockSensitivity.Balanced;
    private bool m_sendClock = true;

    /// <summary>
    /// The field defaults above are kept only in managed fields; this constructor does not forward
    /// them to the native object.
    /// </summary>
    public MidiRouter() : base(NativeInterop.Interop_Construct(NativeFunction.MidiRouter, 0))
    {
    }

    public IHandleSource GetSource()
    {
        return m_target;
    }

    public void SetSource(IHandleSource value)
    {
        // The field is assigned before the native call runs, so GetSource returns the new value
        // even if that call throws.
        InvokeNative(1, HandleExtensions.ToHandle(m_target = value));
    }

    public bool GetEnabled()
    {
        return m_enabled;
    }

    public void SetEnabled(bool value)
    {
        InvokeNative(2, m_enabled = value);
    }

    public TileSize GetClockSettings()
    {
        return m_clockSettings;
    }

    public void SetClockSettings(TileSize value)
    {
        m_clockSettings = value;
        // Packs Level into the high 16 bits and Stride into the low 16 bits, so Level 3 and Stride
        // 8 becomes 0x00030008.
        InvokeNative(3, (int)((m_clockSettings.Level << 16) & 0xFFFF0000L) | (m_clockSettings.Stride & 0xFFFF));
    }

    public MidiClockSensitivity GetSensitivity()
    {
        return m_sensitivity;
    }

    public void SetSensitivity(MidiClockSensitivity value)
    {
        InvokeNative(4, (int)(m_sensitivity = value));
    }

    public bool GetSendClock()
    {
        return m_sendClock;
    }

    public void SetSendClock(bool value)
    {
        InvokeNative(5, m_sendClock = value);
    }

    /// <summary>
    /// No field records this value, so no getter can report it.
    /// </summary>
    public void SetIgnoreStartIfAlreadyPlaying(bool value)
    {
        InvokeNative(6, value);
    }

    /// <summary>
    /// The native handle comes from selector 0, which takes no argument.
    /// </summary>
    nint IHandleSource.GetHandle2()
    {
        return InvokeNative(0);
    }
}
