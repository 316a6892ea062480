/*
 * Provides the rack Audio Ports and MIDI Ports commands for any dispatcher that can name a rack.
 * Subclasses implement ResolveRack, and every state, text and command method here calls it afresh.
 * The two commands are therefore enabled and labelled only while it returns a rack, and each opens
 * a modal ports dialog for that rack.
 */
using Topten.GuiKit;

namespace Cantabile
{
    public abstract class BaseRackPortsCommandTarget : RoutableObjectCommandDispatcher
    {
        protected abstract Racks.Rack ResolveRack();

        public BaseRackPortsCommandTarget()
        {
            // Registers this instance with the base dispatcher as a target, so its own attributed
            // methods take part in dispatch.
            base.AddTarget(this);
        }

        [CommandState("edit.audioPorts", "edit.midiPorts")]
        CommandState EnableRackCommands()
        {
            if (ResolveRack() != null)
                return CommandState.Available;
            else
                return CommandState.Disabled;
        }

        [CommandText("edit.audioPorts")]
        string GetAudioPortsCommandText()
        {
            if (ResolveRack() != null)
                return Translation.T("Rack &Audio Ports...");
            else
                return null;
        }

        [CommandText("edit.midiPorts")]
        string GetMidiPortsCommandText()
        {
            if (ResolveRack() != null)
                return Translation.T("Rack MIDI P&orts...");
            else
                return null;
        }

        [Command("edit.audioPorts")]
        void OnAudioPorts()
        {
            var dlg = new Dialogs.RackAudioPortsDialog(ResolveRack());
            dlg.DoModal();
        }

        [Command("edit.midiPorts")]
        void OnMidiPorts()
        {
            var dlg = new Dialogs.RackMidiPortsDialog(ResolveRack());
            dlg.DoModal();
        }
    }
}
