/*
 * A JSON pair of port info entries, one for VST2 and one for VST3.
 */
using Topten.JsonKit;

internal sealed class VstPairSettings
{
    [Json("vst2")]
    public PortInfo2 Vst2;

    [Json("vst3")]
    public PortInfo2 Vst3;

    public VstPairSettings()
    {
    }
}
