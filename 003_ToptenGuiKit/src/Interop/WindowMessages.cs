namespace Topten.GuiKit.Interop
{
    // Window message numbers, as constants for switch statements
    static class WinMsgs
    {
        public const uint WM_DESTROY = 0x0002;
        public const uint WM_TIMER = 0x0113;
        public const uint WM_POWERBROADCAST = 0x0218;
        public const uint WM_NCDESTROY = 0x0082;
        public const int PBT_POWERSETTINGCHANGE = 0x8013;
    }

    // Window message numbers
    enum WindowMessages : uint
    {
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202,
        WM_LBUTTONDBLCLK = 0x0203,
        WM_RBUTTONDOWN = 0x0204,
        WM_RBUTTONUP = 0x0205,
        WM_RBUTTONDBLCLK = 0x0206,
        WM_DPICHANGED_BEFOREPARENT = 0x02E2,
        WM_DPICHANGED_AFTERPARENT = 0x02E3,
    }

    // Window message numbers
    enum WindowMessage : uint
    {
        WM_CLOSE = 0x0010,
        WM_INPUT = 0x00FF,
    }

    // Window style combinations
    static class WindowStyles
    {
        public const uint WS_OVERLAPPEDWINDOW = 0x00CF0000;
    }
}
