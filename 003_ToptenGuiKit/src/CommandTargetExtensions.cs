/*
 * Pushes command state from a command target into menu items. Each item with an Id is queried for
 * state and menu text unless CommandAuth blocks it; a blocked id is treated as Unsupported. The
 * item's enabled, hidden and checked flags and its title are then set from the result, and
 * overridden titles are restored once the target stops supplying text.
 */
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// Helpers for applying command state to menus
    /// </summary>
    public static class CommandTargetExtensions
    {
        public static void UpdateMenu(this ICommandTarget target, Menu menu, bool enableItems = true)
        {
            if (target == null)
                return;

            // Only entries of the menu's own Items that are MenuItem instances are updated; other
            // item kinds are skipped.
            foreach (var item in menu.Items.OfType<MenuItem>())
            {
                UpdateMenuItem(target, item, enableItems);
            }
        }

        public static void UpdateMenuItem(this ICommandTarget target, MenuItem menuItem, bool enableItems = true)
        {
            if (menuItem.Id == null)
                return;

            var state = CommandState.Unsupported;
            string text = null;
            if (CommandAuth.IsCommandAuthorized(menuItem.Id))
            {
                state = target.GetCommandState(menuItem.Id);
                text = target.GetCommandMenuText(menuItem.Id);
            }

            // With enableItems false, Enabled and Hidden are left untouched, but Checked and the
            // title are still updated.
            if (enableItems)
            {
                // Enabled requires Supported set and Disabled clear, so an unauthorized or unknown
                // command ends up disabled.
                menuItem.Enabled = (state & CommandState.Disabled) == 0 && (state & CommandState.Supported) != 0;
                menuItem.Hidden = (state & CommandState.Hidden) != 0;
            }

            menuItem.Checked = (state & CommandState.Checked) != 0;

            // For example, the first override saves the title "Undo" into DefaultTitle; a later
            // null text restores "Undo".
            if (text != null)
            {
                // Remember the original title so it can be restored later
                if (menuItem.DefaultTitle == null)
                    menuItem.DefaultTitle = menuItem.Title;
                menuItem.Title = text;
            }
            else if (menuItem.DefaultTitle != null)
            {
                menuItem.Title = menuItem.DefaultTitle;
            }
        }

        public static bool IsCommandEnabled(this ICommandTarget target, string id)
        {
            // A null or empty id counts as enabled without querying the target.
            if (string.IsNullOrEmpty(id))
                return true;

            var state = CommandState.Unsupported;
            if (CommandAuth.IsCommandAuthorized(id))
                state = target.GetCommandState(id);

            return (state & CommandState.Disabled) == 0 && (state & CommandState.Supported) != 0;
        }
    }
}
