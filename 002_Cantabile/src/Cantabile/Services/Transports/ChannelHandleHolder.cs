/*
 * Builds a resource whose handle comes from a kind-57 lookup with a zero pointer, then passes it
 * ChannelOptions.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Cantabile.Services.Transports;

internal sealed partial class ChannelHandleHolder : ResourceBase<ChannelHandleHolder.ChannelOptions>
{
    public ChannelHandleHolder(ChannelHandleHolder.ChannelOptions options) : base(NativeHandleLookup.dje_z9WA5FYGV_ejd((NativeHandleKind)57, System.IntPtr.Zero))
    {
        mvb(options);
    }
}
