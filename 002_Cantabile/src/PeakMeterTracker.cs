using System.Collections.Generic;

/// <summary>
/// Manages peak meter updates.
/// 
/// Our peak meters are fed from the realtime peak meters of the various bits of audio processing.  We record the last known 
/// peak value so that when it doesn't change, we don't need to bother passing it on and repainting.
/// </summary>
public sealed class PeakMeterTracker
{
    int m_current;
    uint m_lastTicks;

    List<MeterEntry> m_peakMeters = new List<MeterEntry>();

    sealed class MeterEntry
    {
        public IAudioBuffer Source;
        public IGainSetter Target;
        public float Level;
    }

    public PeakMeterTracker()
    {
    }

    /// <summary>
    /// Gets the current value of a peak meter
    /// </summary>
    float GetPeakMeter(IAudioBuffer m)
    {
        float[] values = m.GetSamples();
        float total = 0;
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i]>total)
                total=values[i];
        }

        // Levels under 0.005 count as silence, so small noise doesn't keep repainting; with an
        // empty buffer the level is 0.
        if (total<0.005)
            total=0;

        return total;
    }

    /// <summary>
    /// Adds a peak meter to the managed list
    /// </summary>
    public void Add(IAudioBuffer m, IGainSetter ap)
    {
        m.Start();

        var p = new MeterEntry()
        {
            Source = m,
            Target = ap,
            Level = -1,
        };
        m_peakMeters.Add(p);
    }

    /// <summary>
    /// Removes a peak meter from the manage list
    /// </summary>
    public bool RemoveByTarget(IGainSetter ap)
    {
        bool found = false;
        // The loop walks backwards so RemoveAt doesn't skip entries; every entry for the target is
        // stopped and removed.
        for (int i = m_peakMeters.Count-1; i>=0; i--)
        {
            if (m_peakMeters[i].Target == ap)
            {
                m_peakMeters[i].Source.Stop();
                m_peakMeters.RemoveAt(i);
                found = true;
            }
        }

        return found;
    }

    /// <summary>
    /// Replaces the source of the managed peak meters that use the given source
    /// </summary>
    public bool ReplaceSource(IAudioBuffer meter, IAudioBuffer newSource)
    {
        bool found = false;
        for (int i = 0; i < m_peakMeters.Count; i++)
        {
            if (m_peakMeters[i].Source == meter)
            {
                m_peakMeters[i].Source.Stop();
                m_peakMeters[i].Source = newSource;
                // Resetting the level forces the new source's first reading to be pushed, even if
                // it equals the old one.
                m_peakMeters[i].Level = -1;
                m_peakMeters[i].Source.Start();
                found = true;
            }
        }

        return found;
    }

    public void Update(uint ticks)
    {
        // Unsigned subtraction handles tick wraparound; calls less than 50 ticks apart are
        // ignored.
        if (ticks-m_lastTicks<50)
            return;

        m_lastTicks = ticks;

        // Only update 10 each call
        int n=0;
        int count = 0;
        // The loop stops after at most 10 changed meters or one full pass, whichever comes first,
        // and m_current carries the rotation over to the next call, so an empty list does nothing.
        while (count<m_peakMeters.Count && n<10)
        {
            var p = m_peakMeters[m_current++ % m_peakMeters.Count];
            float value = GetPeakMeter(p.Source);

            if (value != p.Level)
            {
                p.Level = value;
                p.Target.SetLevel(value);
                n++;
            }
            count++;
        }
    }
}
