/*
 * Hook that edits a Win32 MEASUREITEMSTRUCT in place by reference.
 */
namespace Topten.GuiKit.Interop
{
    interface IMeasureItemHook
    {
        void OnMeasureItem(ref WinApi.MEASUREITEMSTRUCT mis);
    }
}
