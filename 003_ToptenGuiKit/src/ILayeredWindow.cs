/*
 * Updates a layered window's content from a raw DIB handle.
 */
using System;

namespace Topten.GuiKit
{
    interface ILayeredWindow
    {
        void UpdateLayeredContent(IntPtr dib);
    }
}
