using System;
using System.Linq;

/// <summary>
/// Keeps a running total alongside the ring buffer so Average is a single division instead of a
/// rescan.
/// </summary>
sealed class RollingAverage
{
    RingBuffer<double> samples;
    double total;

    public RollingAverage(int count)
    {
        samples = new RingBuffer<double>(count);
        total = 0;
    }

    /// <summary>
    /// Clears all the samples
    /// </summary>
    public void Reset()
    {
        samples.Reset();
        total = 0;
    }

    /// <summary>
    /// Add a new measurement, overwriting the oldest if reached capacity
    /// </summary>
    /// <param name="value"></param>
    public void Add(double value)
    {
        // Removing?
        if (samples.IsFull())
        {
            // The oldest sample must leave the total before the new one enters, or the sum would
            // drift from the buffer contents.
            samples.TryDequeue(out double oldest);
            total -= oldest;
        }

        // Add value
        total += value;
        samples.TryEnqueue(value);
    }

    /// <summary>
    /// Gets the current average of all the measurements
    /// </summary>
    public double Average()
    {
        // An empty buffer averages to zero rather than dividing by zero.
        if (samples.Count() == 0)
            return 0;
        return total / samples.Count();
    }
}
