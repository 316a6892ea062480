/*
 * Each time it opens, this menu is filled with one entry per object that
 * ChooseObjectDialog<T>.FindInterfaces returns for the object given by ResolveSelectedObject, and
 * those entries go above the menu's own items. The menu counts the entries it inserted, so the
 * next opening removes only those and the separator after them, leaving the fixed items in place.
 * Clicking an entry passes its object to ItemSelected. When nothing is found and an empty message
 * was given, a single disabled entry shows that message instead.
 */
using Cantabile.Dialogs;
using System;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile
{
    class ChooseObjectMenu<T> : Menu where T : class, IObjectWithDescription
    {
        public bool IsContextMenu;
        public Action<T> ItemSelected;
        /// <summary>
        /// Number of entries this menu placed at the start of Items on the last load; the clear
        /// step removes exactly this many from index 0.
        /// </summary>
        int _insertedMenuItems;
        string _emptyMessage;
        public Func<object> ResolveSelectedObject;

        public ChooseObjectMenu(string title, string emptyMessage, object o = null)
            : base(title)
        {
            _emptyMessage = emptyMessage;
            // The constructor's object becomes the default target; assigning another delegate lets
            // the target be chosen at the moment the menu opens.
            ResolveSelectedObject = () => o;
        }

        void LoadContent(object o)
        {
            // Clear
            for (int i = 0; i < _insertedMenuItems; i++)
            {
                Items.RemoveAt(0);
            }

            // After the inserted entries are removed, the separator that followed them is at index
            // 0, so it is removed as well.
            if (Items.Count > 0 && Items[0] is MenuSeparator)
            {
                Items.RemoveAt(0);
            }
            _insertedMenuItems = 0;

            var items = ChooseObjectDialog<T>.FindInterfaces(o).ToList();
            if (items.Count == 0)
            {
                if (_emptyMessage != null)
                {
                    Items.Insert(_insertedMenuItems++, new MenuItem(_emptyMessage, null)
                    {
                        Enabled = false,
                    });
                }
            }
            else
            {
                foreach (var i in items)
                {
                    var itf = i;
                    string description = i.Description;
                    // In a context menu, objects offering a context-menu description show that
                    // text instead of their usual description.
                    if (IsContextMenu && i is IObjectWithContextMenuDescription)
                    {
                        description = ((IObjectWithContextMenuDescription)i).ContextMenuDescription;
                    }

                    Items.Insert(_insertedMenuItems++, new MenuItem(description, null)
                    {
                        Clicked = (mi) =>
                        {
                            ItemSelected(itf);
                        },
                    });
                }
            }

            // Insert separator
            if (_insertedMenuItems >= 0 && Items.Count > _insertedMenuItems)
                Items.Insert(_insertedMenuItems, new MenuSeparator());
        }

        protected internal override void OnMenuOpening()
        {
            // With no resolver, the content is not reloaded and the entries from the previous load
            // stay in the menu.
            if (ResolveSelectedObject != null)
                LoadContent(ResolveSelectedObject());
            base.OnMenuOpening();
        }
    }
}
