/*
 * Internal GPU vendor tag: Nvidia, or Other for anything else.
 */
namespace Topten.GuiKit
{
    internal enum OpenGLVendor
    {
        Other,
        Nvidia,
    }
}
