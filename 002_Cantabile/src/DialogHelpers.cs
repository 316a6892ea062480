using Topten.GuiKit;

/// <summary>
/// Asks the system's file dialogs: a file to open, a file to save to, or a folder. Each returns
/// false when the user cancels.
/// </summary>
internal static class DialogHelpers
{
    public static bool PromptForFile(FileDialog dlg)
    {
        return dlg.PromptOpen();
    }

    public static bool PromptForFileWithOption(FileDialog dlg)
    {
        return dlg.PromptSave();
    }

    public static bool PromptFolderDialog(FileDialog dlg)
    {
        return dlg.Prompt();
    }
}
