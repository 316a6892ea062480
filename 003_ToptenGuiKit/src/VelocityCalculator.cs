namespace Topten.GuiKit
{
    /// <summary>
    /// Calculates velocity.
    /// </summary>
    public class VelocityCalculator
    {
        /// <summary>
        /// Holds at most 25 samples; Update drops the oldest before adding so the buffer never
        /// overflows.
        /// </summary>
        RingBuffer<Entry> _entries = new RingBuffer<Entry>(25);
        struct Entry
        {
            public uint timestamp;
            public Vector point;
        }

        /// <summary>
        /// Reset the velocity calculator.
        /// </summary>
        public void Reset()
        {
            _entries.Reset();
        }

        /// <summary>
        /// Update the velocity calcultor with a new value.
        /// </summary>
        /// <param name="pt"></param>
        public void Update(Vector pt)
        {
            if (_entries.IsFull)
                _entries.Dequeue(out var _);
            var jot = new Entry
            {
                timestamp = Timer.TickCount,
                point = pt
            };
            _entries.Enqueue(jot);
        }

        /// <summary>
        /// The screen-space vertical velocity 
        /// </summary>
        public float VerticalVelocity
        {
            get
            {
                // Get a time to work
                uint now = Timer.TickCount;

                int i = _entries.Count - 1;
                for (; i > 0; i--)
                {
                    // Unsigned subtraction stays correct across a tick counter wraparound. Only
                    // samples within the last 100 ms count, so a pause before release yields zero.
                    if (now - _entries[i - 1].timestamp > 100)
                        break;
                }
                // Fewer than two recent samples means no span to measure.
                if (i == _entries.Count - 1)
                {
                    // Not enough movement detected - just assume zero
                    return 0;
                }

                double dy = _entries[_entries.Count - 1].point.Y - _entries[i].point.Y;
                uint dt = _entries[_entries.Count - 1].timestamp - _entries[i].timestamp;
                if (dt == 0)
                    return 0;

                // Scales to units per second, e.g. 30 pixels over 60 ms gives 500.
                double v = dy * 1000 / dt;
                return (float)v;
            }
        }

        /// <summary>
        /// The screen-space horizontal velocity 
        /// </summary>
        public float HorizontalVelocity
        {
            get
            {
                // Get a time to work
                uint now = Timer.TickCount;

                int i = _entries.Count - 1;
                for (; i > 0; i--)
                {
                    // Same 100 ms window as the vertical velocity; keep the two in step.
                    if (now - _entries[i - 1].timestamp > 100)
                        break;
                }
                if (i == _entries.Count - 1)
                {
                    // Not enough movement detected - just assume zero
                    return 0;
                }

                double dx = _entries[_entries.Count - 1].point.X - _entries[i].point.X;
                uint dt = _entries[_entries.Count - 1].timestamp - _entries[i].timestamp;
                // Guards the division when the window's samples share one timestamp.
                if (dt == 0)
                    return 0;

                double v = dx * 1000 / dt;
                return (float)v;
            }
        }
    }
}
