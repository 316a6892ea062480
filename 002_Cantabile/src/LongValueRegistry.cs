using System.Collections.Generic;

/// <summary>
/// The default state behaviours per object kind (and the default non-linked ones), kept in the
/// application's settings; a state cache takes its kind's defaults from here.
/// </summary>
internal class LongValueRegistry
{
    public static Dictionary<string, long> LongValuesPrimary = new Dictionary<string, long>();
    public static Dictionary<string, long> LongValuesSecondary = new Dictionary<string, long>();
}
