/*
 * Submenu that moves a set of bindings into a chosen group. It lists one item per existing group,
 * adds a separator only when groups exist, and ends with "New Group...". Picking a group moves the
 * selection there. "New Group..." creates a group, inserts it and moves the bindings into it as
 * one undoable step.
 */
using Cantabile;
using Cantabile.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile
{
    public class MoveBindingMenu : Menu
    {
        BindingManager _manager;
        IEnumerable<Binding> _selection;

        public MoveBindingMenu(BindingManager manager, IEnumerable<Binding> selection) : 
            base(Translation.T("Move To Group"))
        {
            _manager = manager;
            _selection = selection;

            foreach (var g in manager.Groups)
            {
                base.Items.Add(new BindingGroupMenuItem(g));
            }

            if (manager.Groups.Any())
            {
                base.Items.Add(new MenuSeparator());
            }

            base.Items.Add(new MenuItem(Translation.T("New Group...")) { Clicked = OnNewGroup });
        }

        void OnNewGroup(MenuItem mi)
        {
            // A null result means no group was created, so nothing is inserted or moved.
            var g = AddGroupFooterSlot.CreateNewGroup();
            if (g == null)
                return;

            // Insertion and move share one undo group, titled in the plural when more than one
            // binding is selected.
            _manager.UndoManager.StartGroup(_selection.Count() > 1 ? Translation.T("Move Bindings") : Translation.T("Move Binding"));
            _manager.InsertGroup(-1, g);
            _manager.MoveBindings(_selection, g, -1);
            _manager.UndoManager.EndGroup();
        }

        protected override void OnContainedItemClicked(MenuItem item)
        {
            // Only group items move bindings; "New Group..." acts through its own Clicked handler.
            var gmi = item as BindingGroupMenuItem;
            if (gmi != null)
            {
                _manager.MoveBindings(_selection, gmi.Group, -1);
            }
        }
    }
}
