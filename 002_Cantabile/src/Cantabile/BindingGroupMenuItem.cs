/*
 * Wraps a binding group as a menu item: the item's caption is the group's name, and the item keeps
 * the group for later retrieval.
 */
using Cantabile.Themes;
using Topten.GuiKit;
using B = SkiaSharp;

namespace Cantabile
{
    public class BindingGroupMenuItem : MenuItem
    {
        public BindingGroupMenuItem(BindingGroup group)
            : base(group.Name)
        {
            _group = group;
        }

        BindingGroup _group;
        public BindingGroup Group { get => _group; }
    }
}
