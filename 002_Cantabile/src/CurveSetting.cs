using Cantabile.Core;

/// <summary>
/// A curve's kind and amount, as a mapping keeps them and the curve editor edits them.
/// </summary>
public struct CurveSetting
{
    public CurveKind Kind;
    public double Value;

    public CurveSetting(CurveKind kind, double value)
    {
        Kind = kind;
        Value = value;
    }
}
