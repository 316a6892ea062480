/*
 * Lets a view report a default or cancel role and be invoked.
 */
namespace Topten.GuiKit
{
    interface IButtonLikeView
    {
        bool GetIsDefault();
        bool GetIsCancel();
        void Invoke();
    }
}
