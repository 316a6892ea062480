/*
 * Holds per-point bounds (defaulting to -2 and 1), start, end, alignment and weight; the factories
 * set only Weight.
 */
using Topten.GuiKit;
using System.Linq;
internal sealed class CurvePoint {
    public double LowerBound = -2;
    public double UpperBound = 1;
    public double Start;
    public double End;
    public Gravity Alignment;
    public double Weight;
    public static CurvePoint[] CreateRepeated(int count, double weight) {
        // Each element is a separate instance, and a negative count makes Enumerable.Repeat throw.
        return Enumerable.Repeat(0, count).Select(unused => {
            return new CurvePoint {
                Weight = weight
            };
        }).ToArray();
    }
    public static CurvePoint[] FromValues(double[] values) {
        return values.Select(value => {
            return new CurvePoint {
                Weight = value
            };
        }).ToArray();
    }
}
