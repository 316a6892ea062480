/*
 * Wraps one channel assignment together with the editor site. AudioPortChannelClipboardProxy
 * creates one of these for each assignment it serializes.
 */
using Cantabile.Ports;
using Topten.JsonKit;

namespace Cantabile.Dialogs
{
    // Used for clipboard serialization
    class AudioPortChannelAssignmentClipboardProxy
    {
        AudioPortsEditor.ISite _site;
        IAudioPortChannelAssignment _assignment;

        public AudioPortChannelAssignmentClipboardProxy(AudioPortsEditor.ISite site, IAudioPortChannelAssignment assignment)
        {
            _site = site;
            _assignment = assignment;
        }
    }
}
