/*
 * Presents a channel to the JSON serializer as its name plus a list of assignment proxies that
 * share the same site.
 */
using Cantabile.Ports;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

namespace Cantabile.Dialogs
{
    // Used for clipboard serialization
    class AudioPortChannelClipboardProxy
    {
        AudioPortsEditor.ISite _site;
        IAudioPortChannel _channel;

        public AudioPortChannelClipboardProxy(AudioPortsEditor.ISite site, IAudioPortChannel channel)
        {
            _site = site;
            _channel = channel;
        }

        [Json("name")]
        public string Name
        {
            get { return _channel.Name; }
        }

        [Json("assignments")]
        public IEnumerable<AudioPortChannelAssignmentClipboardProxy> Assignments
        {
            // Select is deferred, so assignments are read and wrapped only when the serializer
            // enumerates this property, and a new sequence is built on each get.
            get { return _channel.GetAssignments(null).Select(x => new AudioPortChannelAssignmentClipboardProxy(_site, x)); }
        }
    }
}
