using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Represents a single external tool definition shown in menus.
/// </summary>
public sealed partial class ToolMenuEntry
{ 
    /// <summary>
    /// Gets or sets the display text for the menu item
    /// </summary>
    [Json("menuIext")]
    public string MenuText { get; set; }

    /// <summary>
    /// Gets or sets the command line to execute
    /// </summary>
    [Json("command")]
    public string Command { get; set; }

    string _initialDirectory;

    /// <summary>
    /// Gets the initial directory for the external process when started.
    /// </summary>
    public string GetStoredDirectory() => _initialDirectory;

    /// <summary>
    /// Sets the initial directory for the external process when started.
    /// </summary>
    public void SetStoredDirectory(string value) => _initialDirectory = value;

    /// <summary>
    /// Stored in JSON as a path relative to the data root and expanded again on load. This keeps
    /// the file valid if the data root moves.
    /// </summary>
    [Json("initialDirectory")]
    string StoredInitialDirectory
    {
        get => DataDirectory.ToRootRelativePath(GetStoredDirectory());
        set => SetStoredDirectory(DataDirectory.ExpandRootToken(value));
    }
        
    /// <summary>
    /// Gets or sets a flag controlling whether the external tool is available in the Tools menu
    /// </summary>
    [Json("showInToolsMenu")]
    public bool ShowInToolsMenu { get; set; } = true;

    /// <summary>
    /// Gets or sets a flag controlling whether the external tool is available on audio files
    /// </summary>
    [Json("showOnAudioFiles")]
    public bool ShowOnAudioFiles { get; set; } = false;

    /// <summary>
    /// Gets or sets a flag controlling whether the external tool is available on MIDI files
    /// </summary>
    [Json("showOnMidiFiles")]
    public bool ShowOnMidiFiles { get; set; } = false;

    /// <summary>
    /// Gets or sets a flag indicating whether a confirmation prompt is shown before executing the tool
    /// </summary>
    [Json("promptBeforeExecuting")]
    public bool PromptBeforeExecuting { get; set; } = false;

    /// <summary>
    /// Gets or sets a flag indicating whether the tool should be executed when Cantabile starts up.
    /// </summary>
    [Json("runOnStartup")]
    public bool RunOnStartup { get; set; } = false;

    /// <summary>
    /// Detects whether the command line of this tool contains any of the context macros.
    /// </summary>
    public bool IsScriptCommand()
    {
        // Any of these macros marks the command as depending on a project, MIDI file or audio file
        // context. They are matched without regard to case.
        foreach (var s in new string[] 
            {
                "$(projectFolder)",
                "$(midiFile)",
                "$(audioFile)"
            })
        {
            if (Command.IndexOf(s, StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs the command line in the stored initial directory, after asking first when
    /// PromptBeforeExecuting is set. Does nothing when the external tools feature is off.
    /// </summary>
    public void Execute()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.ExternalTools))
            return;

        if (PromptBeforeExecuting)
        {
            var msg = string.Format("{0}\n", Command ?? "");
            if (!string.IsNullOrEmpty(GetStoredDirectory()))
                msg += string.Format(Localizer.Translate("In folder: {0}\n", null), GetStoredDirectory());
            msg += "\n" + Localizer.Translate("Are you sure you want to execute this command?", null);
            if (!MessageBox.PromptYesNo(msg))
                return;
        }

        Platform.Exec(Command, GetStoredDirectory());
    }

    /// <summary>
    /// Populates a <see cref="Menu"/> with tool menu items, inserting a separator and the tools at the position of the specified menu item.
    /// </summary>
    /// <param name="menu"></param>
    /// <param name="refPoint"></param>
    /// <param name="tools"></param>
    public static void InsertIntoMenu(Menu menu, MenuBase refPoint, IEnumerable<ToolMenuEntry> tools)
    {
        // When the feature is off, the menu is left as it is, including any tool items added
        // earlier.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.ExternalTools))
            return;

        // Removes the tool items from an earlier call first, so calling this again replaces them
        // and does not duplicate them.
        menu.Items.RemoveAll(x => x is ToolMenuItem || x is ToolMenuSeparator);

        // With no tools, nothing is added back, not even the separator.
        if (!tools.Any())
            return;

        // The separator takes the reference item's position and the tools follow it, so the
        // reference item ends up after the last tool.
        var index = menu.Items.IndexOf(refPoint);
        menu.Items.Insert(index, new ToolMenuSeparator());
        ListExtensions.InsertItems<MenuBase>(menu.Items, index + 1, tools.Select(x => new ToolMenuItem(x)));
    }

    sealed class ToolMenuSeparator : MenuSeparator
    {
    }

    sealed class ToolMenuItem : MenuItem
    {
        public ToolMenuItem(ToolMenuEntry tool)
            : base(tool.MenuText, null)
        {
            _tool = tool;
        }

        protected override void OnClicked()
        {
            _tool.Execute();
        }

        readonly ToolMenuEntry _tool;
    }
}
