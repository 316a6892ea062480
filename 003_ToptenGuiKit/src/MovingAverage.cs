namespace Topten.GuiKit
{
    /// <summary>
    /// The average of the last few values added
    /// </summary>
    public class MovingAverage
    {
        RingBuffer<double> _values;
        double _sum;

        public MovingAverage(int length)
        {
            _values = new RingBuffer<double>(length);
        }

        public void Add(double value)
        {
            if (_values.IsFull && _values.Dequeue(out var oldest))
                _sum -= oldest;
            _values.Enqueue(value);
            _sum += value;
        }

        /// <summary>
        /// The average (0 before any value is added)
        /// </summary>
        public double Value => _values.Count == 0 ? 0 : _sum / _values.Count;
    }
}
