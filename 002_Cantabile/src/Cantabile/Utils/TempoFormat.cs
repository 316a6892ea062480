namespace Cantabile.Utils
{
    /// <summary>
    /// How tempos are shown: Auto rounds to at most three decimal places and drops trailing zeros;
    /// DP0 to DP3 show a fixed number of decimal places (see TempoFormatter.FormatTempo).
    /// </summary>
    public enum TempoFormat
    {
        Auto,
        DP0,
        DP1,
        DP2,
        DP3,
    }
}
