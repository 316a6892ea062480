/*
 * Menu that rebuilds its leading entries each time it opens, from items enumerated for the
 * argument provider's current value. Entries it inserted sit at the top of Items, counted by
 * _itemCount and followed by a separator when other entries come after them. Clicking an entry
 * passes its item to ItemSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

internal sealed class ListMenu<T0> : Menu where T0 : class, INamedItem
{
    /// <summary>
    /// Number of entries this menu put at the top on the last pass. Populate removes exactly that
    /// many from index 0 before rebuilding.
    /// </summary>
    private int _itemCount;
    private string _emptyText;
    public bool PreferText;
    /// <summary>
    /// Lists the items by name instead of in the order they are enumerated.
    /// </summary>
    public bool Sorted;
    public Action<T0> ItemSelected;
    public Func<object> ArgumentProvider;

    public ListMenu(string title, string emptyText, object argument = null) : base(title)
    {
        this._emptyText = emptyText;
        // The constructor argument is captured in a provider. Replacing ArgumentProvider changes
        // what is enumerated, and setting it to null stops repopulation on open.
        this.ArgumentProvider = () => argument;
    }

    private void Populate(object argument)
    {
        for (int i = 0; i < this._itemCount; i++)
        {
            base.Items.RemoveAt(0);
        }

        // Removes the separator left from the previous pass, now that the old entries are gone.
        if (base.Items.Count > 0 && base.Items[0] is MenuSeparator)
        {
            base.Items.RemoveAt(0);
        }

        this._itemCount = 0;
        List<T0> list = GenericPickerDialog<T0>.Enumerate(argument).ToList<T0>();
        if (this.Sorted)
        {
            list = list.OrderBy(x => x.GetName()).ToList();
        }

        // An empty list shows one disabled entry with the empty text, or nothing if the empty text
        // is null.
        if (list.Count == 0)
        {
            if (this._emptyText != null)
            {
                ObservableList<MenuBase> items = base.Items;
                int index;
                this._itemCount = (index = this._itemCount) + 1;
                items.Insert(index, new MenuItem(this._emptyText, null)
                {
                    Enabled = false
                });
            }
        }
        else
        {
            foreach (T0 item in list)
            {
                string text = item.GetName();
                // With PreferText, items that implement INamedText show GetText instead of their
                // name.
                if (this.PreferText && item is INamedText)
                {
                    text = ((INamedText) item).GetText();
                }

                ObservableList<MenuBase> items = base.Items;
                int index;
                this._itemCount = (index = this._itemCount) + 1;
                items.Insert(index, new MenuItem(text, null)
                {
                    Clicked = (MenuItem menuItem) => this.ItemSelected(item)
                });
            }
        }

        // The separator is added only when entries not made by this menu follow the generated
        // ones.
        if (this._itemCount >= 0 && base.Items.Count > this._itemCount)
        {
            base.Items.Insert(this._itemCount, new MenuSeparator());
        }
    }

    protected internal override void OnMenuOpening()
    {
        if (this.ArgumentProvider != null)
        {
            this.Populate(this.ArgumentProvider());
        }

        base.OnMenuOpening();
    }
}
