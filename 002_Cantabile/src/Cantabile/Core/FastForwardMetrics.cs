/*
 * Holds eight integer fast-forward settings, grouped by name into repeat and step values for two
 * speeds in musical and realtime modes, serialized by JsonKit under short keys. Default supplies
 * the starting values, and IsAllZero detects a value whose every field is zero, such as
 * default(FastForwardMetrics).
 */
using Topten.JsonKit;

namespace Cantabile.Core;

public struct FastForwardMetrics
{
    public static FastForwardMetrics Default = new FastForwardMetrics()
    {
        MusicalRepeatSpeed1 = 1000,
        MusicalRepeatSpeed2 = 1000,

        MusicalMeasuresSpeed1 = 1,
        MusicalMeasuresSpeed2 = 4,

        RealtimeRepeatSpeed1 = 1000,
        RealtimeRepeatSpeed2 = 1000,
        RealtimeMillisecondsSpeed1 = 2000,
        RealtimeMillisecondsSpeed2 = 10000,
    };

    [JsonAttribute("mr1")]
    public int MusicalRepeatSpeed1;

    [JsonAttribute("ms1")]
    public int MusicalMeasuresSpeed1;

    [JsonAttribute("mr2")]
    public int MusicalRepeatSpeed2;

    [JsonAttribute("ms2")]
    public int MusicalMeasuresSpeed2;

    [JsonAttribute("rr1")]
    public int RealtimeRepeatSpeed1;

    [JsonAttribute("rs1")]
    public int RealtimeMillisecondsSpeed1;

    [JsonAttribute("rr2")]
    public int RealtimeRepeatSpeed2;

    [JsonAttribute("rs2")]
    public int RealtimeMillisecondsSpeed2;

    public bool IsAllZero()
    {
        return Equals(default(FastForwardMetrics));
    }
}
