/*
 * Fault-reporting settings serialized to JSON: recorded error reports, a fault file path and two
 * assert flags.
 */
using System.Collections.Generic;
using Topten.JsonKit;

internal sealed class FaultSettings
{
    [Json("faults")]
    public List<ErrorReport> Faults;

    [Json("faultFile")]
    public string FaultFile;

    [Json("nativeAsserts")]
    public bool NativeAsserts;

    [Json("debugAsserts")]
    public bool DebugAsserts;
}
