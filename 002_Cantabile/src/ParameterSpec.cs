/*
 * JSON shape holding lists of input port settings and output port statuses.
 */
using System.Collections.Generic;
using Topten.JsonKit;

internal sealed class ParameterSpec
{
    [Json("inputs")]
    public List<PortSettings> inputs;

    [Json("outputs")]
    public List<PortStatus2> outputs;
}
