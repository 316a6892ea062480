using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Topten.GuiKit;
using Topten.JsonKit;

internal sealed class SessionInfo
{
	[Json("name")]
	public string Name;

	[Json("state")]
	public string State;

	[Json("rtg")]
	public bool Rtg;

	[Json("registered")]
	public bool Registered;

	/// <summary>
	/// Rtg is true whenever a wiring path exists. Registered also needs that path's parent to list
	/// it among its children, and any null along that chain yields false.
	/// </summary>
	public static SessionInfo FromSession(RoutableObject2 session)
	{
		return new SessionInfo
		{
			Name = BuildSessionKey(session),
			State = session.GetStatus().ToString(),
			Rtg = session.GetWiringPath() != null,
			Registered = session.GetWiringPath()?.GetParent()?.GetLinks().Contains(session.GetWiringPath()) == true,
		};
	}

	public static string BuildSessionKey(RoutableObject2 session)
	{
		// The name is used when GetName is not null. Otherwise the key is built from route, ports
		// and target, for example route "Main", source port 2, target "Synth", port 0 gives
		// "Main:2:Synth:0". Null parts become empty segments.
		return session?.GetName() ?? $"{session?.GetRoute()?.GetDisplayName()}:{session?.GetSourcePort()}:{session?.GetTargetName()}:{session?.GetTargetPort()}";
	}
}
