global using EditCommandTarget = Cantabile.SlotButtonWithRename;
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

        public void SetRenameHandler(Action handler)
        {
            OnRename = handler;
        }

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

    /// <summary>
    /// The button that shows one field of a table slot: a drop-down button (its owner's context
    /// menu, popup arrow and pointer lock) that also takes typed text as a quick entry.
    /// </summary>
    public class SlotButton : DropDownButton, IQuickEntry
    {
        public SlotButton(string title) : base(title)
        {
        }

        public Func<string, bool> QuickEntry { get; set; }

        public bool OnQuickEntry(string str)
        {
            return QuickEntry != null && QuickEntry(str);
        }
    }

    /// <summary>
    /// A view that takes text typed while it has focus as a quick entry; true when it was used.
    /// </summary>
    public interface IQuickEntry
    {
        bool OnQuickEntry(string str);
    }
}
