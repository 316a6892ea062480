using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// Collects gradient stops in position order, for Skia's gradient shaders
    /// </summary>
    public class GradientBuilder
    {
        List<GradientStop> _stops = new List<GradientStop>();

        public void Add(IEnumerable<KeyValuePair<double, Color>> stops)
        {
            _stops.AddRange(stops.Select(x => new GradientStop(x.Key, x.Value)));
            _stops.Sort((a, b) => a.Position.CompareTo(b.Position));
        }

        public IReadOnlyList<GradientStop> Stops => _stops;

        public float[] StopPositionsF => _stops.Select(x => (float)x.Position).ToArray();
    }
}
