/*
 * Allocates float sample buffers that are empty, filled with a single value, or hold a sine wave.
 * Each method rejects a negative count with ArgumentOutOfRangeException.
 */
using System;

static class SignalGenerator
{
    public static float[] CreateBuffer(int count)
    {
        if (count < 0)
            throw new ArgumentOutOfRangeException(nameof(count), count, "Sample count must be zero or greater");

        return new float[count];
    }

    public static float[] CreateFilled(int count, float fillValue)
    {
        if (count < 0)
            throw new ArgumentOutOfRangeException(nameof(count), count, "Sample count must be zero or greater");

        var buffer = new float[count];
        Array.Fill(buffer, fillValue);
        return buffer;
    }

    public static float[] GenerateSineWave(int count, double frequency, double sampleRate, float amplitude, long offset)
    {
        if (count < 0)
            throw new ArgumentOutOfRangeException(nameof(count), count, "Sample count must be zero or greater");
        // The comparison is negated so that a NaN sample rate also fails, because every comparison
        // with NaN is false; the frequency check works the same way.
        if (!(sampleRate > 0))
            throw new ArgumentOutOfRangeException(nameof(sampleRate), sampleRate, "Sample rate must be greater then zero");
        if (!(frequency >= 0))
            throw new ArgumentOutOfRangeException(nameof(frequency), frequency, "Frequency must be zero or greater");

        var buffer = new float[count];
        for (int i = 0; i < count; i++)
        {
            // Sample i has phase 2π·frequency·(i + offset)/sampleRate, so passing the running
            // sample position as offset continues one wave across buffers. For example, frequency
            // 1, sampleRate 4 and offset 0 give about 0, amplitude, 0 and -amplitude.
            buffer[i] = (float)(amplitude*Math.Sin(2 * Math.PI * frequency * (i + offset) / sampleRate));
        }
        return buffer;
    }
}
