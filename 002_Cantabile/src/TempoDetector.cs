/*
 * Estimates tempo in beats per minute from beat timestamps in seconds, where 60 divided by the
 * beat interval gives the tempo. AddBeat starts a new run when none is active or more than two
 * seconds have passed since the last beat. Otherwise it updates the estimate by mode: an average
 * since the first beat, a moving average over up to 16 buffered beats, or by default a simple
 * average for the first intervals followed by a smoothing filter. GetRoundedTempo reports the
 * estimate rounded and clamped to the configured range.
 */
using System;
using Cantabile.Utils;
using Topten.JsonKit;

public sealed class TempoDetector
{
    public TempoDetector()
    {
        _filter.SetCutoff(0.3141592700403172);
        // This value is reported until beats arrive or SetTempo is called.
        Tempo = 120;
    }

    [Json("minTempo")]
    public double MinTempo { get; set; } = 30;

    [Json("maxTempo")]
    public double MaxTempo { get; set; } = 300;

    [Json("mode")]
    public TempoDetectorMode Mode { get; set; }


    public double GetRoundedTempo()
    {
        // Math.Round rounds halves to even by default, so 120.5 becomes 120; the result is then
        // clamped, turning 350 into 300 with the default range.
        double tempo = Math.Round(Tempo);
        if (tempo < MinTempo)
            tempo = MinTempo;
        if (tempo > MaxTempo)
            tempo = MaxTempo;
        return tempo;
    }


    public void SetTempo(double tempo)
    {
        Tempo = tempo;
        // Clearing the count makes the next AddBeat start a fresh run.
        _beatCount = 0;
    }

    public bool HasMultipleBeats()
    {
        return _beatCount > 1;
    }

    public bool IsWithinBeatWindow(double time)
    {
        if (_beatCount == 0)
            return false;
        else
            return (time - _lastValidBeatTime) < 1.0;
    }

    public void AddBeat(double time)
    {
        // A gap of exactly two seconds still counts as part of the current run.
        if (_beatCount == 0 || (time - _lastValidBeatTime) > 2)
        {
            _beatFirstTime = time;
            _lastValidBeatTime = time;
            _beatTimes.Reset();
            _beatTimes.TryEnqueue(time);
            _beatCount = 1;
        }
        else
        {
            if (Mode == TempoDetectorMode.OverallAverage)
            {
                // Example: beats at 0, 0.5 and 1.0 give 1.0 / 2 = 0.5 seconds per beat, or 120
                // BPM.
                Tempo = 60 / ((time - _beatFirstTime) / _beatCount);
            }
            else if (Mode == TempoDetectorMode.MovingAverage)
            {
                // Moving average over the buffered beats
                if (_beatTimes.IsFull())
                    _beatTimes.TryDequeue();

                // Dropping the oldest entry when the buffer is full keeps at most 16 beats; the
                // interval is the span from the entry at index 0 to this beat, divided by one less
                // than the count.
                _beatTimes.TryEnqueue(time);
                Tempo = 60 / ((time - _beatTimes[0]) / (_beatTimes.Count() - 1));
            }
            else if (_beatCount < 4)
            {
                // Initial estimate
                Tempo = 60 / ((time - _beatFirstTime) / _beatCount);
            }
            else if (_beatCount == 4)
            {
                // Seed the filter with the average interval so far
                double interval = (time - _beatFirstTime) / _beatCount;
                // Reached on the fifth beat of a run, which seeds the filter at this time with the
                // mean of the four intervals so far.
                _filter.Reset(time, interval);
                Tempo = 60 / interval;
            }
            else
            {
                // On subsequent beats use the smoothed interval
                _filter.Update(time);
                // From the sixth beat on, the filter's velocity is used as the interval in
                // seconds.
                Tempo = 60 / _filter.GetVelocity();
            }

            _lastValidBeatTime = time;
            _beatCount++;
        }
    }


    private double _beatFirstTime;
    private int _beatCount;
    private double _lastValidBeatTime;
    /// <summary>
    /// Reset and seeded at the start of every run, but read only in MovingAverage mode; its
    /// capacity of 16 bounds that window.
    /// </summary>
    RingBuffer<double> _beatTimes = new RingBuffer<double>(16);

    SmoothingFilter _filter = new SmoothingFilter();
    private double Tempo;
}
