using System.Collections.Generic;
using Topten.JsonKit;

/// <summary>
/// An audio capture read back from the test driver: whether it is complete, where it was asked to
/// start and did start, its length, the frames captured so far and each channel's samples.
/// </summary>
internal sealed class CaptureInfo
{
    [Json("complete")]
    public bool IsComplete;

    [Json("requestedStart")]
    public long RequestedStart;

    [Json("startSample")]
    public long StartSample;

    [Json("length")]
    public int Length;

    [Json("framesCaptured")]
    public int FramesCaptured;

    [Json("sampleRate")]
    public int SampleRate;

    [Json("channels")]
    public List<ChannelMessage> Channels;
}
