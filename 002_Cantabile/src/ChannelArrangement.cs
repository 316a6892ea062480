using System;

/// <summary>
/// The speaker channels of an audio bus, one bit a channel (a plugin's bus layout).
/// </summary>
[Flags]
public enum ChannelArrangement : ulong
{
    Stereo = 3,
}
