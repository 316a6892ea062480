using System;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// Global registry of commands and command contexts that have been disabled
    /// </summary>
    public static class CommandAuth
    {
        /// <summary>
        /// Process-wide sets. Entries are only ever added, never removed.
        /// </summary>
        static HashSet<string> _disabledCommands = new HashSet<string>();
        static HashSet<string> _disabledContexts = new HashSet<string>();

        public static void DisableCommand(string id)
        {
            _disabledCommands.Add(id);
        }

        public static void DisableContext(string context)
        {
            _disabledContexts.Add(context);
        }

        /// <summary>
        /// Checks whether a command is allowed.  Ids of the form "context|command"
        /// are also checked against the disabled contexts.
        /// </summary>
        public static bool IsCommandAuthorized(string id)
        {
            // A null id is always authorized.
            if (id == null)
                return true;

            int sep = id.IndexOf('|');
            // sep > 0 skips ids that start with '|'. For example, "edit|copy" is blocked when
            // context "edit" is disabled, and it is also checked as a whole id.
            if (sep > 0 && _disabledContexts.Contains(id.Substring(0, sep)))
                return false;

            return !_disabledCommands.Contains(id);
        }

        /// <summary>
        /// Removes all menu items whose command is not authorized
        /// </summary>
        public static void FilterMenu(Menu menu)
        {
            menu.FilterItems(x =>
            {
                var item = x as MenuItem;
                // Separators and items without an id are always kept.
                return item == null || item.Id == null || IsCommandAuthorized(item.Id);
            });
        }
    }
}
