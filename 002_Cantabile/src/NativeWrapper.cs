using System;

/// <summary>
/// The clip that plays an audio file (a MIDI file plays through AudioMixer). The native kind
/// number is picked here: no file names the audio clip's kind. A sink takes the clip as its
/// target (MixerSendBinding), so its faders read the clip's channels.
/// </summary>
public sealed class NativeWrapper : TransportClip, IIndexedHandle
{
    const NativeFunction AudioClipFunction = (NativeFunction)55;

    public NativeWrapper(string name) : base(NativeInterop.Interop_Construct(AudioClipFunction, IntPtr.Zero), name)
    {
    }

    nint IIndexedHandle.GetHandle2()
    {
        return ((IWindowHandleSource)this).GetHandle2();
    }
}
