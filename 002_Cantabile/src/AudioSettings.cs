using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;
using Cantabile;
using Cantabile.Core;

/// <summary>
/// Audio device settings, serialised by JsonKit under the names given in the attributes.
/// </summary>
public sealed class AudioSettings
{
    [JsonAttribute("sampleRate")]
    public int SampleRate
    {
        get { return sampleRate; }
        set { sampleRate = value; }
    }

    [JsonAttribute("bufferSize")]
    public int BufferSize
    {
        get { return bufferSize; }
        set { bufferSize = value; }
    }

    [JsonAttribute("sharedMode")]
    public bool SharedMode
    {
        get { return sharedMode; }
        set { sharedMode = value; }
    }

    private int sampleRate;
    private int bufferSize;
    private bool sharedMode;
}
