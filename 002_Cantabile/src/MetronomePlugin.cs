// <nodoc>

public sealed class MetronomePlugin : NodeBase
{
	public MetronomePlugin()
	{
		// int.MaxValue as the view index places it after every other document in the view order.
		SetViewIndex(int.MaxValue);
	}

	public override string GetDisplayName()
	{
		return Localizer.Translate(StringDecoder.GetString(1410066051), null);
	}

	public override PluginOrder CreateSessionHandle()
	{
		// The session handle is always the metronome order.
		return PluginOrder.Metronome;
	}
}
