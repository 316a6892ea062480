using System.Collections.Generic;
using Topten.JsonKit;

/// <summary>
/// Resolves through the base host first, and falls back to the filter only when that yields null.
/// Field 0 maps to the filter's input source, and any other field maps to the filter itself.
/// </summary>
internal sealed class FallbackLookup : ValueSubscriptionHost
{
	MidiFilter _filter;

	public FallbackLookup(MidiFilter filter)
	{
		_filter = filter;
	}

	public IEnumerable<string> GetStatusLines()
	{
		// Both lines are translated with no format arguments, always in this order.
		yield return Localizer.Translate("enableJsonMessages", null);
		yield return Localizer.Translate("enableTextMessages", null);
	}

	public int GetPriority()
	{
		return 1;
	}

	protected override IHandleSource ResolveSource(int field)
	{
		var r = base.ResolveSource(field);
		if (r != null)
			return r;
		if (field == 0)
			return _filter.GetInputSource();
		return _filter;
	}
}
