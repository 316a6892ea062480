using System;

internal sealed partial class NativeProcessor : AudioDevice
{
    // Upper limit on the number of channels
    const int MaxChannels = 32;

    /// <summary>
    /// Each count must be in the range 0 to 32. The counts are passed to the native side through
    /// codes 1000 and 1001 before the object is used.
    /// </summary>
    public NativeProcessor(int inputCount = 4, int outputCount = 4)
        : base(IntPtr.Zero, DeviceInfo.Test)
    {
        if (inputCount < 0 || inputCount > MaxChannels)
            throw new ArgumentOutOfRangeException(StringDecoder.GetString(1410029821));
        if (outputCount < 0 || outputCount > MaxChannels)
            throw new ArgumentOutOfRangeException(StringDecoder.GetString(1410030346));

        InvokeNative(1000, inputCount);
        InvokeNative(1001, outputCount);
    }

    // Get the current transport position
    public long GetPositionTicks()
    {
        // The position is the StartTime of the timing snapshot, and each call reads a new
        // snapshot.
        return GetTransportInfo().StartTime;
    }

    // Get the transport length
    public long GetLengthTicks()
    {
        return GetTransportInfo().EndTime;
    }

    // Read the transport timing from the native side
    public unsafe TransportTiming GetTransportInfo()
    {
        TransportTiming info = default(TransportTiming);
        // The native side fills the struct through a pointer to this stack local, so it must not
        // keep the pointer after the call.
        InvokeNative(1002, (nint)(&info));
        return info;
    }

    // Process a block at a specific timestamp
    public void ProcessBlockAt(int[] channels, float[] samples, long timestamp)
    {
        // Scheduled blocks need a timestamp of zero or more. Negative values are kept for the
        // immediate path.
        if (timestamp < 0)
            throw new ArgumentOutOfRangeException(StringDecoder.GetString(1410030359));

        SubmitBlock(channels, samples, timestamp);
    }

    // Process a block immediately
    public void ProcessBlock(int[] channels, float[] samples)
    {
        // long.MinValue marks the block as due immediately, not at a time.
        SubmitBlock(channels, samples, long.MinValue);
    }

    // Queue one buffer of samples for each of the given input channels; the native side
    // reads the buffers during the call
    unsafe void SubmitBlock(int[] channels, float[] samples, long timestamp)
    {
        ValidateChannels(channels, GetInputChannels().Length);
        fixed (int* pChannels = channels)
        fixed (float* pSamples = samples)
        {
            var buffers = new BlockBuffers()
            {
                Timestamp = timestamp,
                Samples = pSamples,
                Channels = pChannels,
                ChannelCount = channels.Length,
                FrameCount = samples.Length,
            };
            CheckError((ErrorCode)(int)InvokeNative(1003, (nint)(&buffers)));
        }
    }

    // Channels of the capture last set up
    int[] _captureChannels = new int[0];

    // Set up a capture of the given output channels, starting at a timestamp, for a number of samples
    public unsafe void ProcessSpan(int[] channels, long timestamp, int count)
    {
        ValidateChannels(channels, GetOutputChannels().Length);
        fixed (int* pChannels = channels)
        {
            var buffers = new ProcessBuffers()
            {
                Timestamp = timestamp,
                Data = pChannels,
                Count = channels.Length,
                Stride = count,
            };
            CheckError((ErrorCode)(int)InvokeNative(1004, (nint)(&buffers)));
        }
        _captureChannels = channels;
    }

    // Read the capture back: its status, its channels and the samples of each
    public unsafe ParameterSnapshot GetSnapshot()
    {
        var status = GetStatus();
        var matrix = new float[_captureChannels.Length][];
        for (int i = 0; i < matrix.Length; i++)
        {
            matrix[i] = new float[Math.Max(status.GetSecondIndex(), 0)];
            fixed (float* pSamples = matrix[i])
            {
                InvokeNative(1006, i, (nint)pSamples);
            }
        }
        return new ParameterSnapshot(status, _captureChannels, matrix);
    }

    // Read the peak level of each input and output channel
    public unsafe FloatArrayPair GetLevels()
    {
        var inputs = new float[GetInputChannels().Length];
        var outputs = new float[GetOutputChannels().Length];
        fixed (float* pInputs = inputs)
        fixed (float* pOutputs = outputs)
        {
            InvokeNative(1007, (nint)pInputs, (nint)pOutputs);
        }
        return new FloatArrayPair(inputs, outputs);
    }

    // Read the current status from the native side
    public unsafe ViewportState GetStatus()
    {
        StatusData status = default(StatusData);
        InvokeNative(1005, (nint)(&status));
        // A nonzero integer flag reads as true.
        return new ViewportState(status.IsPlaying != 0, status.IsLooping != 0, status.Position, status.Length, status.Numerator, status.Denominator);
    }

    public void Start()
    {
        InvokeNative(1009);
    }

    public void Stop()
    {
        InvokeNative(1010);
    }

    // Check a set of channel indices against the available channel count
    static void ValidateChannels(int[] channels, int channelCount)
    {
        // A valid set holds 1 to 32 indices, each in [0, channelCount). For example, with
        // channelCount 4 the allowed indices are 0 to 3.
        ArgumentNullException.ThrowIfNull(channels, StringDecoder.GetString(1410030482));

        if (channels.Length == 0)
            throw new ArgumentException(StringDecoder.GetString(1410030495), StringDecoder.GetString(1410030509));

        if (channels.Length > MaxChannels)
            throw new ArgumentOutOfRangeException(StringDecoder.GetString(1410030522), $"{StringDecoder.GetString(1410030418)}{MaxChannels}{StringDecoder.GetString(1410030535)}");

        foreach (int channel in channels)
        {
            if (channel < 0 || channel >= channelCount)
                throw new ArgumentOutOfRangeException(StringDecoder.GetString(1410030551), $"{StringDecoder.GetString(1410030556)}{channel}{StringDecoder.GetString(1410030573)}{channelCount - 1}");
        }
    }

    // Convert a native error code to an exception
    static void CheckError(ErrorCode code)
    {
        // Ok returns. Any code not named here is reported as an argument error.
        switch (code)
        {
            case ErrorCode.Ok:
                return;

            case ErrorCode.InvalidState:
                throw new InvalidOperationException(StringDecoder.GetString(1410030083));

            case ErrorCode.Overflow:
                throw new InvalidOperationException($"{StringDecoder.GetString(1410030121)}{256}{StringDecoder.GetString(1410061852)}");

            default:
                throw new ArgumentException(StringDecoder.GetString(1410030174));
        }
    }

    /// <summary>
    /// The field order and types are the layout the native call writes into, so don't reorder them.
    /// </summary>
    struct StatusData
    {
        public long Position;
        public long Length;
        public int Numerator;
        public int Denominator;
        public int Flags;
        public int IsPlaying;
        public int IsLooping;
        public int Reserved;
    }

    unsafe struct BlockBuffers
    {
        public long Timestamp;
        public float* Samples;
        public int* Channels;
        public int ChannelCount;
        public int FrameCount;
    }

    enum ErrorCode
    {
        Ok,
        InvalidState,
        Overflow,
    }

    unsafe struct ProcessBuffers
    {
        public long Timestamp;
        public int* Data;
        public int Count;
        public int Stride;
    }
}
