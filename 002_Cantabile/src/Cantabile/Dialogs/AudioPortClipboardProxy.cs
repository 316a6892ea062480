/*
 * Presents an audio port to the JSON serializer as direction, enabled and default flags, name,
 * aliases and channels. Each channel is wrapped in a channel proxy with the same site, and that
 * proxy wraps its assignments in turn.
 */
using Cantabile.Ports;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

namespace Cantabile.Dialogs
{
    // Used for clipboard serialization
    class AudioPortClipboardProxy
    {
        AudioPortsEditor.ISite _site;
        IAudioPort _port;

        public AudioPortClipboardProxy(AudioPortsEditor.ISite site, IAudioPort port)
        {
            _site = site;
            _port = port;
        }

        [Json("isInput")]
        public bool IsInput
        {
            get { return _port.IsInput; }
        }

        [Json("enabled")]
        public bool Enabled
        {
            // A port that does not support a feature is never asked for it; the value is written
            // as false instead.
            get { return _port.SupportsEnabled ? _port.Enabled : false;  }
        }

        [Json("default")]
        public bool Default
        {
            get { return _port.SupportsDefault ? _port.Default : false; }
        }

        [Json("name")]
        public string Name
        {
            get { return _port.Name; }
        }

        [Json("aliases")]
        public string Aliases
        {
            // Aliases are written as null for ports without alias support.
            get { return _port.SupportsAliases ? _port.Aliases : null; }
        }

        [Json("channels")]
        public IEnumerable<AudioPortChannelClipboardProxy> Channels
        {
            // AllChannels is enumerated afresh each time the serializer reads this property.
            get { return _port.AllChannels.Select(x => new AudioPortChannelClipboardProxy(_site, x)); }
        }
    }
}
