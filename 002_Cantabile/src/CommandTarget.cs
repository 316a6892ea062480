using Topten.GuiKit;

public abstract class CommandTarget : MenuCommandDispatcher
{
    protected abstract AudioMidiRack GetRack();

    /// <summary>
    /// Registers itself so its command-attributed methods receive dispatched commands.
    /// </summary>
    public CommandTarget()
    {
        base.AddTarget(this);
    }

    // The rack's audio and MIDI ports are pages of its properties window.
    [Command("edit.properties")]
    [Command("edit.audioPorts")]
    [Command("edit.midiPorts")]
    private void OnEditProperties(string command, object param)
    {
        var rack = GetRack();
        // With no rack there is nothing to edit, so the command does nothing.
        if (rack == null)
            return;

        var window = new ItemPropertiesWindow(rack, param);
        window.DoModal();
    }
}
