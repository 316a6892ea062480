using System;
using Topten.GuiKit;

namespace Cantabile
{
    /// <summary>
    /// A SlotButton control with support for a rename command
    /// </summary>
    public class SlotButtonWithRename : SlotButton, IProvideCommandTarget
    {
        CommandDispatcher _commandDispatcher;

        public SlotButtonWithRename(string title) : base(title)
        {
            // The dispatcher is given this button so the command attribute below is found on it.
            _commandDispatcher = new CommandDispatcher(this);
        }

        /// <summary>
        /// Called in response to an edit.rename command
        /// </summary>
        public Action OnRename { get; set; }

        [Command("edit.rename")]
        private void OnRenameHandler()
        {
            // Throws if OnRename was never set and the rename command arrives.
            OnRename();
        }

        public ICommandTarget GetCommandTarget(string id)
        {
            return _commandDispatcher;
        }
    }
}
