/*
 * Disposable tooltip popup presented for a view with tooltip info, or hidden.
 */
using System;

namespace Topten.GuiKit
{
    public interface ITooltipPopup : IDisposable
    {
        void Hide();
        void Present(View view, TooltipInfo info);
    }
}
