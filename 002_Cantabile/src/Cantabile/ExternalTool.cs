/*
 * Holds a user-defined command that is stored through JSON attributes and can be run from a menu.
 * Invoke first saves the song if the command uses a song token and the song has no file name. It
 * then resolves variables in the command and folder, asks for confirmation if that option is set,
 * and passes the result to Platform.Exec. UpdateMenu replaces any tool entries already in a menu
 * with a separator followed by one ToolMenuItem per tool, whose click calls Invoke. Both methods
 * do nothing when the edition lacks the MenuTools feature.
 */
using Cantabile.Environment;
using Cantabile.Layout.Containers;
using Cantabile.Racks;
using Cantabile.Utils;
using DarkView;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

namespace Cantabile
{
    public class ExternalTool
    {
        public ExternalTool()
        {
            // New tools appear in the Tools menu by default; every other flag starts false.
            ShowInToolsMenu = true;
        }

        [Json("menuIext")]
        public string MenuText { get; set; }

        [Json("command")]
        public string Command { get; set; }

        [Json("initialDirectory")]
        public string InitialDirectory { get; set; }

        [Json("showInToolsMenu")]
        public bool ShowInToolsMenu { get; set; }

        [Json("showOnAudioFiles")]
        public bool ShowOnAudioFiles { get; set; }

        [Json("showOnMidiFiles")]
        public bool ShowOnMidiFiles { get; set; }

        [Json("promptBeforeExecuting")]
        public bool PromptBeforeExecuting { get; set; }

        [Json("runOnStartup")]
        public bool RunOnStartup { get; set; }


        // Does this tool comamnd reference anything to do with the song file?
        public bool DoesCommandUsesSongFile
        {
            get
            {
                // The match ignores case, so "$(songfile)" anywhere in the command also counts.
                foreach (var token in new string[] { "$(SongTitle)", "$(SongFile)", "$(SongFolder)" })
                {
                    if (Command.IndexOf(token, StringComparison.InvariantCultureIgnoreCase) >= 0) 
                        return true;
                }
                return false;
            }
        }

        public void Invoke()
        {
            if (!Edition.Has(Feature.MenuTools))
                return;

            // If references the song file, ensure the song is saved
            if (DoesCommandUsesSongFile && string.IsNullOrEmpty(CantabileApp.Instance.Song.FileName))
            {
                // If SaveSong returns false, the tool is not run.
                if (!SongSaveActions.SaveSong(CantabileApp.Instance.Song))
                    return;
            }

            var vr = CantabileApp.Instance.Environment.VariableResolver;
            var resolvedCommand = vr.Resolve(this.Command);
            var resolvedInitialDirectory = vr.Resolve(this.InitialDirectory);


            // Prompt first?
            if (PromptBeforeExecuting)
            {
                // The prompt reads: the resolved command, an "In folder:" line only when a folder
                // resolved to a non-empty value, a blank line, then the question.
                var msg = string.Format("{0}\n", resolvedCommand ?? "");
                if (!string.IsNullOrEmpty(resolvedInitialDirectory))
                {
                    msg += string.Format("In folder: {0}\n", resolvedInitialDirectory);
                }
                msg += "\nAre you sure you want to execute this command?";
                if (!MessageBox.PromptYesNo(msg))
                    return;
            }

            Platform.Exec(resolvedCommand, resolvedInitialDirectory);
        }

        // Separator inserted above the tools
        class ToolSeparator : MenuSeparator
        {
        }

        // A menu item that invokes a tool
        class ToolMenuItem : MenuItem
        {
            ExternalTool _tool;

            public ToolMenuItem(ExternalTool tool)
                : base(tool.MenuText, null)
            {
                _tool = tool;
            }

            /// <summary>
            /// Clicking the item runs the full Invoke path, including its edition check, save step
            /// and optional prompt.
            /// </summary>
            protected override void OnClicked()
            {
                _tool.Invoke();
            }
        }

        // Update the Tools menu to include an entry for each Tool command
        public static void UpdateMenu(Menu m, MenuBase before, IEnumerable<ExternalTool> items)
        {
            if (!Edition.Has(Feature.MenuTools))
                return;

            // Remove old tools
            m.Items.RemoveAll(x => x is ToolMenuItem || x is ToolSeparator);
            // When there are no tools, the old entries are already gone and no separator is added,
            // so the menu shows no tool section at all.
            if (!items.Any())
            {
                return;
            }

            // Find insertion point
            var pos = m.Items.IndexOf(before);

            // Insert before the given menu item
            m.Items.Insert(pos, new ExternalTool.ToolSeparator());
            // Tool entries follow the separator in the order given, all placed ahead of the item
            // passed as before.
            m.Items.InsertRange(pos + 1, items.Select(x => new ExternalTool.ToolMenuItem(x)));
        }
    }
}
