using System;

/// <summary>
/// The clip that plays an audio file (a MIDI file plays through AudioMixer). The native kind
/// number is picked here: no file names the audio clip's kind.
/// </summary>
public sealed class NativeWrapper : TransportClip
{
    const NativeFunction AudioClipFunction = (NativeFunction)55;

    public NativeWrapper(string name) : base(NativeInterop.Interop_Construct(AudioClipFunction, IntPtr.Zero), name)
    {
    }
}
