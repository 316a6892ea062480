/*
 * Builds the right-click menus that insert snippets into a text editor: sys-ex pattern menus, a
 * sys-ex expression menu, and the general variable menu with its submenus. Each class passes a
 * callback that returns the target editor to VariableMenuBase and fills InitItems from a static
 * factory, so the menus differ only in their item lists and insert handling. SysexExpressionMenu
 * rewrites "$(...)" interpolations into expression syntax and nests the general variable menu as a
 * submenu. The VariableMenu factories can add a Browse item or a Counter submenu to the standard
 * set. This line aliases HelpMenu to SysexVariableMenu for every file in the project.
 */
global using HelpMenu = Cantabile.SysexVariableMenu;
using System;
using System.Text;
using Topten.GuiKit;
using Topten.RichTextKit;

namespace Cantabile
{
    /// <summary>
    /// The standard variables menu that most text boxes provide
    /// </summary>
    public class SysexVariableMenu : VariableMenuBase
    {
        /// <summary>
        /// The callback is handed to the base class unchanged; this class only supplies the item
        /// list.
        /// </summary>
        public SysexVariableMenu(Func<TextEditor> getTargetFieldCallback)
            : base(getTargetFieldCallback)
        {
            // A fresh array is built for every menu instance, so no two menus share MenuBase
            // objects.
            InitItems = CreateStandardItems();
        }

        /// <summary>
        /// Groups run from the start and end bytes, through wildcards and the channel, controller
        /// and value variables, to bit-range slices and complete master volume and balance
        /// messages, then a Help item that opens the sys-ex pattern guide through Platform.OpenURL.
        /// </summary>
        static MenuBase[] CreateStandardItems()
        {
            return new MenuBase[]
            {
                new VariableItem("F0 ", Translation.T("Sys-ex Start"), true),
                new VariableItem("F7 ", Translation.T("Sys-ex End"), true),

                new MenuSeparator() ,

                new VariableItem("?", Translation.T("Wildcard Nibble"), true),
                new VariableItem("??", Translation.T("Wildcard Byte"), true),
                new VariableItem("[0101??00]", Translation.T("Binary Bits with Wildcard"), true),

                new MenuSeparator() ,

                new VariableItem("ch", Translation.T("Channel Number")),
                new VariableItem("cc", Translation.T("Controller or (N)RPN Parameter Number")),
                new VariableItem("val", Translation.T("Controller or (N)RPN Value")),

                new MenuSeparator() ,

            new VariableItem("ch[3..0]", Translation.T("Channel Number (4 bit)")),
            new VariableItem("[0]$(cc[6..0])", Translation.T("Controller (Fine Part)"), true),
            new VariableItem("[0]$(cc[13..7])", Translation.T("Controller (Coarse Part)"), true),
            new VariableItem("[0]$(val[6..0])", Translation.T("Value (Fine Part)"), true),
            new VariableItem("[0]$(val[13..7])", Translation.T("Value (Coarse Part)"), true),

            new MenuSeparator() ,

            new VariableItem("f0 7f $(cc) 04 01 [0]$(val[6..0]) [0]$(val[13..7]) F7", Translation.T("Master Volume"), true),
            new VariableItem("f0 7f $(cc) 04 00 [0]$(val[6..0]) [0]$(val[13..7]) F7", Translation.T("Master Balance"), true),

            new MenuSeparator() ,

                new MenuItem("&Help...")
                {
                    Clicked = (mi) => Platform.OpenURL("http://www.sequencer-docs.example/guides/sysexPatterns"),
                },
            };
        }
    }


    /// <summary>
    /// Offers only the start and end bytes, the wildcard patterns and Help, without the channel,
    /// controller and value variables of SysexVariableMenu.
    /// </summary>
    public class BasicSysexVariableMenu : VariableMenuBase
    {
        /// <summary>
        /// Like the full sys-ex menu, it forwards the target callback and sets its own item list.
        /// </summary>
        public BasicSysexVariableMenu(Func<TextEditor> getTargetFieldCallback)
            : base(getTargetFieldCallback)
        {
            InitItems = CreateStandardItems();
        }

        /// <summary>
        /// The first two groups match SysexVariableMenu item for item, so a change to those shared
        /// snippets must be made in both factories.
        /// </summary>
        static MenuBase[] CreateStandardItems()
        {
            return new MenuBase[]
            {
                new VariableItem("F0 ", Translation.T("Sys-ex Start"), true),
                new VariableItem("F7 ", Translation.T("Sys-ex End"), true),

                new MenuSeparator() ,

                new VariableItem("?", Translation.T("Wildcard Nibble"), true),
                new VariableItem("??", Translation.T("Wildcard Byte"), true),
                new VariableItem("[0101??00]", Translation.T("Binary Bits with Wildcard"), true),

                new MenuSeparator() ,

                new MenuItem(Translation.T("&Help..."))
                {
                    Clicked = (mi) => Platform.OpenURL("http://www.sequencer-docs.example/guides/sysexPatterns"),
                },
            };
        }
    }


    /// <summary>
    /// The variables menu used by variables fields
    /// </summary>
    public class SysexExpressionMenu : VariableMenuBase
    {
        /// <summary>
        /// Used for fields that hold an expression rather than a byte pattern, so some inserted
        /// text has to follow expression syntax.
        /// </summary>
        public SysexExpressionMenu(Func<TextEditor> getTargetFieldCallback)
            : base(getTargetFieldCallback)
        {
            InitItems = CreateStandardItems();
        }

        /// <summary>
        /// Takes the base class's insert text and, only when it begins with "$(", turns it into
        /// space-separated expression tokens. Literal runs become quoted strings and the inside of
        /// each "$(...)" is kept as code. Example: "$(yyyy)-$(mm)-$(dd)" becomes: yyyy "-" mm "-"
        /// dd, with a trailing space. Text that does not start with "$(" is returned as is, even if
        /// it contains "$(" later on.
        /// </summary>
        protected override string GetInsertTextForVariableItem(VariableItem vi)
        {
            // All insert text starts from the base class; this override only rewrites it
            // afterward.
            var result = base.GetInsertTextForVariableItem(vi);

            // Convert $(xxxx) interpolations into simple text literals between string append operations nesting 
            // the original code.
            if (result.StartsWith("$("))
            {
                // The builder collects tokens and each one is followed by a space, so the output
                // always ends in a space when anything was appended.
                var sb = new StringBuilder();
                // pos marks the first character not yet copied; p2 is where the next "$(" opener
                // was found.
                int pos = 0;
                int p2;
                // Each pass handles one top-level "$(...)". In the date example, openers are found
                // at 0, 8 and 14.
                while ((p2 = result.IndexOf("$(", pos)) >= 0)
                {
                    // When p2 equals pos, two interpolations touch or the string starts with one,
                    // so no empty "" literal is written.
                    if (p2 > pos)
                    {
                        // The text between the previous ")" and this "$(" is wrapped in double
                        // quotes. In the example, the "-" at index 7 becomes "\"-\" ".
                        sb.AppendFormat("\"{0}\" ", result.Substring(pos, p2 - pos));
                    }

                    // Skips past "$(" so p2 points at the first character of the inner code.
                    p2 += 2;

                    // Finds the ")" that matches the opener, skipping nested pairs. For a nested
                    // call such as "$(cc(controller,channel))" this stops at the outer ")". If no
                    // matching ")" exists, p3 is -1 and Substring throws.
                    var p3 = FindMatchingParen(result, p2);
                    // Copies the inner code without its delimiters. For "$(yyyy)" that is "yyyy",
                    // taken from index 2 up to the ")" at 6.
                    sb.Append(result.Substring(p2, p3 - p2));
                    sb.Append(" ");

                    // Resumes after the closing ")". In the example pos becomes 7, then 13, then
                    // 19, the string length.
                    pos = p3 + 1;
                }
                // Catches trailing literal text after the last interpolation; in the date example
                // pos reaches the end, so nothing is added.
                if (pos < result.Length)
                {
                    // Wraps the trailing literal in quotes, the same way as the literals between
                    // interpolations.
                    sb.AppendFormat("\"{0}\" ", result.Substring(pos, result.Length - pos));
                }
                // The rewritten expression replaces the base text entirely.
                return sb.ToString();
            }

            // Plain snippets such as "value " or "clamp(x,min,max)" reach this point and are
            // inserted unchanged.
            return result;
        }

        // Returns the index of the ")" that closes a "(" just before start, or -1 if none.
        static int FindMatchingParen(string s, int start)
        {
            // Depth starts at zero because the "(" of "$(" lies before start and is never counted.
            int depth = 0;
            // Scans forward only from start, so text before the opener has no effect on the
            // result.
            for (int i = start; i < s.Length; i++)
            {
                // Each inner "(", such as the one after "cc" in "cc(controller,channel))", raises
                // depth so that its own ")" is not taken as the match.
                if (s[i] == '(')
                {
                    depth++;
                }
                else if (s[i] == ')')
                {
                    // A ")" seen at depth zero closes the opener. For "cc(controller,channel))",
                    // depth goes to 1 at "(", back to 0 at the first ")", and the second ")" is
                    // returned.
                    if (depth == 0)
                        return i;
                    depth--;
                }
            }
            // Reached when the string ends while still inside the interpolation.
            return -1;
        }

        /// <summary>
        /// Every item except the nested submenu and Help is flagged true. Hex bytes use "0x" form
        /// and the byte pattern uses an x-prefixed string, both in expression syntax. The helper
        /// functions are listed with placeholder arguments for the user to replace.
        /// </summary>
        static MenuBase[] CreateStandardItems()
        {
            // The nested "Other Variables" entry is a full VariableMenu made with a null target
            // callback and a title. Help opens the expressions guide rather than the patterns
            // guide.
            return new MenuBase[]
            {
                new VariableItem("value ", Translation.T("Binding Source Value"), true),

                new MenuSeparator() ,

                new VariableItem("0xF0 ", Translation.T("Sys-ex Start"), true),
                new VariableItem("0xF7 ", Translation.T("Sys-ex End"), true),

                new MenuSeparator() ,

                new VariableItem("x\"F7000000F0\"", Translation.T("Sys-ex Pattern"), true),

                new MenuSeparator() ,

                new VariableItem("length(x)", Translation.T("Length of string or array"), true),
                new VariableItem("utf7(x)", Translation.T("UTF7 encode a string"), true),
                new VariableItem("clamp(x,min,max)", Translation.T("Clamp a value to a range"), true),
                new VariableItem("hi7(x)", Translation.T("Get the high 7-bits of a 14-bit value"), true),
                new VariableItem("lo7(x)", Translation.T("Get the low 7-bits of a 14-bit value"), true),
                new VariableItem("hibyte(x)", Translation.T("Get the high byte of a 16-bit value"), true),
                new VariableItem("lobyte(x)", Translation.T("Get the low byte of a 16-bit value"), true),
                new VariableItem("int(x)", Translation.T("Convert value to integer"), true),
                new VariableItem("substr(str,from[,length])", Translation.T("Extract a substring"), true),
                new VariableItem("midivarlen(value)", Translation.T("MIDI encode a value"), true),
                new VariableItem("RolandCheckSum(array)", Translation.T("Roland checksum of an array of bytes"), true),
                new VariableItem("RolandPack16(value)", Translation.T("Packs a 16-bit value as 4 bytes"), true),
                new VariableItem("RolandPack8(value)", Translation.T("Packs an 8-bit value as 2 bytes"), true),
                new VariableItem("var x=expression;\n", Translation.T("Declare a local variable"), true),
                new MenuSeparator() ,

                VariableMenu.Create(null, Translation.T("Other Variables")),

                new MenuSeparator() ,

                new MenuItem("&Help...")
                {
                    Clicked = (mi) => Platform.OpenURL("http://www.sequencer-docs.example/guides/sysexExpressions"),
                },
            };
        }
    }



    /// <summary>
    /// The standard variables menu that most text boxes provide
    /// </summary>
    public class VariableMenu : VariableMenuBase
    {
        /// <summary>
        /// Items are not set here; the static factories assign InitItems and any extras after
        /// construction.
        /// </summary>
        public VariableMenu(Func<TextEditor> getTargetFieldCallback)
            : base(getTargetFieldCallback)
        {
        }

        /// <summary>
        /// The title is optional, so a top-level menu can keep its default title while a nested
        /// copy gets a label.
        /// </summary>
        public static Menu Create(Func<TextEditor> getTargetFieldCallback, string title = null)
        {
            // The callback may be null, as when SysexExpressionMenu nests this menu.
            var m = new VariableMenu(getTargetFieldCallback);
            // Builds the standard submenus, from Songs through Gain, for this instance.
            m.InitItems = CreateStandardItems();

            if (title != null)
            {
                m.Title = title;
            }

            // Returned as Menu so callers can attach it or nest it like any other menu.
            return m;
        }

        /// <summary>
        /// Adds a Browse item at the top that picks a file and replaces the editor's selection with
        /// its path.
        /// </summary>
        public static Menu CreateWithBrowseFile(bool insertQuotesIfContainsSpaces, Func<TextEditor> getTargetFieldCallback)
        {
            var m = new VariableMenu(getTargetFieldCallback);

            // InitItems is assigned before the inserts, so index 0 and 1 place Browse and its
            // separator ahead of the standard submenus.
            m.InitItems = CreateStandardItems();

            // The handler refers to m, so it works on this menu's current TextEditor each time it
            // is clicked.
            m.Items.Insert(0, new MenuItem(Translation.T("&Browse..."))
            {
                Clicked = (mi) =>
                {
                    // Get the current selection
                    var sel = m.TextEditor.Selection;

                    // The selection is read before the dialog opens and put back afterward, so the
                    // path replaces the text that was selected when the menu was used.
                    var dlg = new FileDialog();
                    // If the open prompt returns false, the editor and its selection are left
                    // unchanged.
                    if (dlg.PromptOpen())
                    {
                        var file = dlg.FileName;
                        // The space test reads dlg.FileName, which is the same value as file at
                        // this point. Example: a path containing "My Songs" is inserted with
                        // double quotes around it.
                        if (insertQuotesIfContainsSpaces && dlg.FileName.Contains(' '))
                        {
                            // Quoting is applied only when the caller asked for it and the path
                            // has a space; other paths are inserted bare.
                            file = string.Format("\"{0}\"", file);
                        }

                        // Restore the selection and replace its text
                        m.TextEditor.Selection = sel;
                        // Replaces only the restored selection; an empty selection makes this an
                        // insertion at the caret.
                        m.TextEditor.ReplaceSelection(file);
                        // Hands focus back to the editor after the dialog so the user can keep
                        // typing.
                        m.TextEditor.TakeFocus(false);
                    }
                },
            });

            // Index 1 puts the separator directly under Browse, above the first standard submenu.
            m.Items.Insert(1, new MenuSeparator());

            // Callers get the menu with Browse already in place.
            return m;
        }

        /// <summary>
        /// Same layout as the file variant, but Browse inserts a folder path and never adds quotes.
        /// </summary>
        public static Menu CreateWithBrowseFolder(Func<TextField> getTargetFieldCallback)
        {
            var m = new VariableMenu(getTargetFieldCallback);

            m.InitItems = CreateStandardItems();

            m.Items.Insert(0, new MenuItem(Translation.T("&Browse..."))
            {
                Clicked = (mi) =>
                {
                    // Get the current selection
                    var sel = m.TextEditor.Selection;

                    // The same FileDialog class is used, through Prompt instead of PromptOpen, and
                    // the result is read from Folder.
                    var dlg = new FileDialog();
                    // A false prompt result leaves the selection untouched, as in the file
                    // variant.
                    if (dlg.Prompt())
                    {
                        // Restore the selection and replace its text
                        m.TextEditor.Selection = sel;
                        // The folder string is inserted exactly as the dialog reports it.
                        m.TextEditor.ReplaceSelection(dlg.Folder);
                        m.TextEditor.TakeFocus(false);
                    }
                },
            });

            // Keeps the separator directly below Browse, matching the file variant.
            m.Items.Insert(1, new MenuSeparator());

            return m;
        }

        /// <summary>
        /// Appends a Counter submenu whose items insert one to five "#" characters; the labels name
        /// 1 to 5 digit counters.
        /// </summary>
        public static Menu CreateWithCounter(Func<TextField> getTargetFieldCallback)
        {
            var m = new VariableMenu(getTargetFieldCallback);

            m.InitItems = CreateStandardItems();

            // Add, not Insert, so Counter appears after the Gain submenu at the bottom.
            m.Items.Add(new Menu(Translation.T("&Counter"))
            {
                InitItems = new MenuBase[]
                {
                    new VariableItem("#", Translation.T("1 digit counter")),
                    new VariableItem("##", Translation.T("2 digit counter")),
                    new VariableItem("###", Translation.T("3 digit counter")),
                    new VariableItem("####", Translation.T("4 digit counter")),
                    new VariableItem("#####", Translation.T("5 digit counter")),
                }
            });

            // The returned menu holds the standard submenus plus Counter and nothing else.
            return m;
        }


        /// <summary>
        /// Creates the standard variable menu
        /// </summary>
        /// <returns>A collection of menu items</returns>
        static MenuBase[] CreateStandardItems()
        {
            // The Date, Time and Onscreen Keyboard groups include whole "$(...)" strings flagged
            // true, some with nested parentheses. This is the kind of text that
            // SysexExpressionMenu's rewrite and paren matching handle. Single-name items carry
            // labels only where the name alone would be unclear.
            return new MenuBase[]
            {
                new Menu(Translation.T("&Songs"))
                {
                    // Songs is split by separators into file, set list, state and song groups,
                    // each with current, next or previous forms where the names show them.
                    InitItems = new MenuBase[]
                    {
                        new VariableItem("SongFile"),
                        new VariableItem("SongFolder"),
                        new VariableItem("SongTitle"),
                        new MenuSeparator() ,

                        new VariableItem("SetListFile"),
                        new VariableItem("SetListFolder"),
                        new VariableItem("SetListTitle"),
                        new MenuSeparator() ,

                        new VariableItem("State"),
                        new VariableItem("NextState"),
                        new VariableItem("PreviousState"),
                        new MenuSeparator() ,

                        new VariableItem("Song"),
                        new VariableItem("NextSong"),
                        new VariableItem("PreviousSong"),
                    }
                },
                new Menu(Translation.T("&Plugins"))
                {
                    InitItems = new MenuBase[]
                    {
                        new VariableItem("SelectedPluginName"),
                        new VariableItem("SelectedPluginProgramName"),
                        new VariableItem("FirstPluginName"),
                        new VariableItem("FirstPluginProgramName"),
                        new VariableItem("FirstSynthPluginName"),
                        new VariableItem("FirstSynthPluginProgramName"),
                        new VariableItem("FirstEffectPluginName"),
                        new VariableItem("FirstEffectPluginProgramName"),
                    }
                },
                new Menu(Translation.T("&Media Files"))
                {
                    InitItems = new MenuBase[]
                    {
                        new VariableItem("FirstMediaFile"),
                        new VariableItem("FirstMediaFileFolder"),
                        new VariableItem("FirstMediaFileTitle"),
                        new VariableItem("SelectedMediaFile"),
                        new VariableItem("SelectedMediaFileFolder"),
                        new VariableItem("SelectedMediaFileTitle"),
                        new VariableItem("MasterMediaFile"),
                        new VariableItem("MasterMediaFileFolder"),
                        new VariableItem("MasterMediaFileTitle"),
                    },
                },
                new Menu(Translation.T("&Folders"))
                {
                    InitItems = new MenuBase[]
                    {
                        new VariableItem("AppData"),
                        new VariableItem("CommonAppData"),
                        new VariableItem("CommonDesktop"),
                        new VariableItem("Desktop"),
                        new VariableItem("Favorites"),
                        new VariableItem("MyDocuments"),
                        new VariableItem("MyMusic"),
                        new VariableItem("MyPictures"),
                        new VariableItem("ProgramFiles"),
                        new VariableItem("ProgramFilesX86"),
                        new VariableItem("System"),
                        new VariableItem("SystemX86"),
                        new VariableItem("Temp"),
                        new VariableItem("Windows"),
                    }
                },
                new Menu(Translation.T("&Date"))
                {
                    InitItems = new MenuBase[]
                    {
                        new VariableItem("$(yyyy)-$(mm)-$(dd)", true),
                        new VariableItem("$(dd)-$(mm)-$(yyyy)", true),
                        new VariableItem("$(dd)-$(mmm)-$(yyyy)", true),
                        new MenuSeparator() ,

                        new VariableItem("dy", Translation.T("Day (short)")),
                        new VariableItem("day", Translation.T("Day (long)")),
                        new MenuSeparator() ,

                        new VariableItem("d", Translation.T("Date")),
                        new VariableItem("dd", Translation.T("Date")),
                        new VariableItem("m", Translation.T("Month")),
                        new VariableItem("mm", Translation.T("Month")),
                        new VariableItem("mmm", Translation.T("Month Name (short)")),
                        new VariableItem("mmmm", Translation.T("Month Name (long)")),
                        new VariableItem("yy", Translation.T("Year")),
                        new VariableItem("yyyy", Translation.T("Year")),
                        new MenuSeparator() ,

                        new VariableItem("w", Translation.T("Week of Year")),
                        new VariableItem("ww", Translation.T("Week of Year")),
                        new VariableItem("wwm", Translation.T("Week of Month")),
                        new VariableItem("wwmm", Translation.T("Week of Month")),
                    }
                },
                new Menu(Translation.T("&Time"))
                {
                    InitItems = new MenuBase[]
                    {
                        new VariableItem("TransportPosition"),
                        new VariableItem("TransportPositionMusical"),
                        new VariableItem("TransportPositionRealtime"),
                        new VariableItem("TransportPositionShort"),
                        new VariableItem("TransportPositionBeat"),
                        new MenuSeparator() ,

                        new VariableItem("$(hh)-$(min)-$(sec)$(am)", true),
                        new VariableItem("$(h24)-$(min)-$(sec)", true),
                        new MenuSeparator() ,

                        new VariableItem("h", Translation.T("Hour")),
                        new VariableItem("hh", Translation.T("Hour")),
                        new VariableItem("h24", Translation.T("24 Hour")),
                        new VariableItem("hh24", Translation.T("24 Hour")),
                        new VariableItem("min", Translation.T("Minutes")),
                        new VariableItem("sec", Translation.T("Seconds")),
                        new VariableItem("am", Translation.T("am/pm")),
                    }
                },
                new Menu(Translation.T("Onscreen &Keyboard"))
                {
                    InitItems = new MenuBase[]
                    {
                        new VariableItem("$(cc(controller,channel))", true),
                        new VariableItem("$(finecc(controller,channel))", true),
                        new VariableItem("$(program(channel))", true),
                        new VariableItem("$(bankedProgram(channel))", true),
                        new VariableItem("$(pitchBend(channel))", true),
                        new VariableItem("$(channelPressure(channel))", true),
                        new VariableItem("$(rpnCoarse(parameter,channel))", true),
                        new VariableItem("$(rpnFine(parameter,channel))", true),
                        new VariableItem("$(nrpnCoarse(parameter,channel))", true),
                        new VariableItem("$(nrpnFine(parameter,channel))", true),
                    }
                },
                new Menu(Translation.T("Metr&ics"))
                {
                    InitItems = new MenuBase[]
                    {
                        new VariableItem("Load"),
                        new MenuSeparator() ,

                        new VariableItem("MemoryUsage"),
                        new VariableItem("MemoryWorkingSet"),
                        new VariableItem("MemoryPageFaults"),
                        new MenuSeparator() ,

                        new VariableItem("BatteryLevel"),
                        new VariableItem("BatteryTime"),
                        new VariableItem("BatteryState"),
                        new VariableItem("IsBatteryCharging"),
                        new VariableItem("IsMainsPowered"),
                    }
                },
                new Menu(Translation.T("&Gain"))
                {
                    InitItems = new MenuBase[]
                    {
                        new VariableItem("MasterInputGain"),
                        new VariableItem("MasterOutputGain"),
                    }
                },
            };
        }
    }
}
