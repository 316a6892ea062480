using System;

/// <summary>
/// The clip that plays an audio file (a MIDI file plays through AudioMixer). The native kind
/// number is picked here: no file names the audio clip's kind.
/// </summary>
public sealed class NativeWrapper : TransportClip, IIndexedHandle
{
    const NativeFunction AudioClipFunction = (NativeFunction)55;

    public NativeWrapper(string name) : base(NativeInterop.Interop_Construct(AudioClipFunction, IntPtr.Zero), name)
    {
    }

    // A sink fed by the clip reads it through the same source handle the waveform window uses;
    // its channel count is the clip's.
    nint IIndexedHandle.GetHandle2() => ((IWindowHandleSource)this).GetHandle2();

    public int GetIndex() => GetChannelCount();
}
