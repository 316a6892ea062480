/*
 * Builds a resource from a kind-59 handle lookup; since base constructors run first, the handle
 * exists before mvb receives the options.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace Cantabile.Services.Transports;

internal sealed partial class SessionHandleHolder : ResourceBase<SessionHandleHolder.HandleOptions>
{
    public SessionHandleHolder(SessionHandleHolder.HandleOptions options) : base(NativeHandleLookup.dje_z9WA5FYGV_ejd((NativeHandleKind)59, System.IntPtr.Zero))
    {
        mvb(options);
    }
}
