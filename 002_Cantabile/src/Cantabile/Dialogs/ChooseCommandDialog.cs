/*
 * Lets the user pick one command from a list that shows each command by its display name, and
 * exposes the pick through SelectedCommand.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class ChooseCommandDialog : Dialog
    {
        protected override void OnOK()
        {
            // With nothing selected, base.OnOK is not called, so OK has no effect.
            if (_listView.SelectedItem == null)
                return;

            base.OnOK();
        }

        /// <summary>
        /// Only the item is used to look up the display name.
        /// </summary>
        string FormatCommandName(string item, int pos)
        {
            return _commandList.NameOfCommand(item);
        }

        ListBox<string> _listView;
        CommandList _commandList;

        public string SelectedCommand
        {
            get { return _listView.SelectedItem; }
        }
    }
}
