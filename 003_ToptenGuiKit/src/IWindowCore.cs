/*
 * Minimal window view: native handle and current DPI scale factor.
 */
using System;

namespace Topten.GuiKit
{
    public interface IWindowCore
    {
        IntPtr Handle { get; }
        ScaleFactor DpiScale { get; }
    }
}
