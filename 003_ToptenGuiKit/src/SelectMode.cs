/*
 * Selection modes in which the later names are aliases. Unselect equals Default (0) and Add equals
 * Extend (3), so a switch cannot list both names of an alias pair.
 */
namespace Topten.GuiKit
{
    public enum SelectMode
    {
        Default,
        MoveOnly,
        Select,
        Extend, 
        MoveAndToggle,
        ExtendAndToggle,

        // Other names used for the same modes
        Single = Default,
        Set = Default,
        Replace = Default,
        SetSelection = Default,
        New = Default,
        Unselect = Default,
        Add = Extend,
        ExtendSelection = Extend,
    }
}
