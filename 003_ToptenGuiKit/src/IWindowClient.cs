/*
 * Window content side. It extends IInputHandler with a key preview hook, attaches to and detaches
 * from a window core, and receives notices for open, close, activation, scale, theme and
 * containing-popup activity. It measures its size for a DPI and measure kind.
 */
using System;

namespace Topten.GuiKit
{
    public interface IWindowClient : IInputHandler, IDisposable
    {
        object GetContentObject();
        void AttachWindow(IWindowCore window);
        void DetachWindow();
        IntPtr Handle { get; }
        void ThemeChanged();
        void WindowWillOpen();
        void WindowDidOpen();
        void WindowWillClose();
        void WindowDidClose();
        void WindowDidChangeScale();
        void WindowActivate();
        void WindowDeactivate();
        Size? MeasureSize(ScaleFactor dpi, MeasureKind measureKind);
        void OnContainingPopupActive(bool active);
        bool OnPreviewKeyEvent(Key key);
    }
}
