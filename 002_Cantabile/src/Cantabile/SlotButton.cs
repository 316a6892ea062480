using System;
using Topten.GuiKit;

namespace Cantabile
{
    /// <summary>
    /// The button that shows one field of a table slot (a name, a preset, a route's source or
    /// target). Typed text can be handed to it as a quick entry, and a right click shows the menu
    /// its owner provides.
    /// </summary>
    public class SlotButton : Button, IQuickEntry
    {
        public SlotButton(string title) : base(title)
        {
            ThemeClass = "SlotButton";
        }

        public Func<string, bool> QuickEntry { get; set; }

        public Func<Menu> GetContextMenu { get; set; }

        public bool OnQuickEntry(string str)
        {
            return QuickEntry != null && QuickEntry(str);
        }

        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? point)
        {
            // A null menu falls back to the superview's context menu.
            var menu = GetContextMenu?.Invoke();
            if (menu != null)
            {
                TrackPopupMenu(menu, point ?? ContentBounds.Center, pointerKind);
                return;
            }

            base.OnContextMenu(pointerKind, subView, point);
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
