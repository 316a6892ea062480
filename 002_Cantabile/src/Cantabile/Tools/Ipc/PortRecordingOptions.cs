/*
 * Holds two lists of port names that JsonKit maps to the JSON keys "recordPorts" and
 * "autoRecordPorts".
 */
using Topten.JsonKit;

namespace Cantabile.Tools.Ipc;

public sealed class PortRecordingOptions
{
    [Json("recordPorts")]
    public string[] RecordPorts;
    [Json("autoRecordPorts")]
    public string[] AutoRecordPorts;
}
