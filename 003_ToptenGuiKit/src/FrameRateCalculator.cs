using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// Calculates the current frame rate of a view.
    /// </summary>
    public class FrameRateCalculator
    {
        /// <summary>
        /// Timestamps are in AnimationTimer.CurrentTime units; Value treats 1 as one second.
        /// </summary>
        Queue<double> _frameTimes = new Queue<double>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public FrameRateCalculator()
        {
        }

        /// <summary>
        /// Update the frame rate calculator.  Call this from your onDraw method.
        /// </summary>
        public void Update()
        {
            // Entries pile up until Value is read, because only the getter prunes.
            _frameTimes.Enqueue(AnimationTimer.CurrentTime);
        }

        /// <summary>
        /// The current frame count averaged over one second
        /// </summary>
        public int Value
        {
            get
            {
                var now = AnimationTimer.CurrentTime;
                // Drops frames older than one second; the count left is the frames per second.
                while (_frameTimes.Count > 0 && _frameTimes.Peek() + 1 < now)
                {
                    _frameTimes.Dequeue();
                }
                return _frameTimes.Count;
            }
        }
    }
}
