using System;

namespace Topten.GuiKit.Interop
{
    // Constants of the Windows SDK used by the toolkit
    public static partial class WinApi
    {
        // Window messages
        public const uint WM_ACTIVATE = 0x0006;
        public const uint WM_SETFOCUS = 0x0007;
        public const uint WM_KILLFOCUS = 0x0008;
        public const uint WM_ENABLE = 0x000A;
        public const uint WM_SIZE = 0x0005;
        public const uint WM_PAINT = 0x000F;
        public const uint WM_CLOSE = 0x0010;
        public const uint WM_QUERYENDSESSION = 0x0011;
        public const uint WM_ERASEBKGND = 0x0014;
        public const uint WM_ENDSESSION = 0x0016;
        public const uint WM_CANCELMODE = 0x001F;
        public const uint WM_SETCURSOR = 0x0020;
        public const uint WM_MOUSEACTIVATE = 0x0021;
        public const uint WM_GETMINMAXINFO = 0x0024;
        public const uint WM_DRAWITEM = 0x002B;
        public const uint WM_MEASUREITEM = 0x002C;
        public const uint WM_WINDOWPOSCHANGING = 0x0046;
        public const uint WM_WINDOWPOSCHANGED = 0x0047;
        public const uint WM_COPYDATA = 0x004A;
        public const uint WM_NOTIFY = 0x004E;
        public const uint WM_CONTEXTMENU = 0x007B;
        public const uint WM_SETICON = 0x0080;
        public const uint WM_NCDESTROY = 0x0082;
        public const uint WM_NCHITTEST = 0x0084;
        public const uint WM_GETDLGCODE = 0x0087;
        public const uint WM_NCMOUSEMOVE = 0x00A0;
        public const uint WM_NCLBUTTONDOWN = 0x00A1;
        public const uint WM_NCLBUTTONUP = 0x00A2;
        public const uint WM_NCRBUTTONDOWN = 0x00A4;
        public const uint WM_NCRBUTTONUP = 0x00A5;
        public const uint WM_NCMBUTTONDOWN = 0x00A7;
        public const uint WM_NCMBUTTONUP = 0x00A8;
        public const uint WM_NCMBUTTONDBLCLK = 0x00A9;
        public const uint WM_KEYFIRST = 0x0100;
        public const uint WM_KEYDOWN = 0x0100;
        public const uint WM_KEYUP = 0x0101;
        public const uint WM_CHAR = 0x0102;
        public const uint WM_SYSKEYDOWN = 0x0104;
        public const uint WM_SYSKEYUP = 0x0105;
        public const uint WM_SYSCHAR = 0x0106;
        public const uint WM_SYSDEADCHAR = 0x0107;
        public const uint WM_KEYLAST = 0x0109;
        public const uint WM_IME_STARTCOMPOSITION = 0x010D;
        public const uint WM_IME_ENDCOMPOSITION = 0x010E;
        public const uint WM_IME_COMPOSITION = 0x010F;
        public const uint WM_COMMAND = 0x0111;
        public const uint WM_SYSCOMMAND = 0x0112;
        public const uint WM_HSCROLL = 0x0114;
        public const uint WM_VSCROLL = 0x0115;
        public const uint WM_ENTERIDLE = 0x0121;
        public const uint WM_CTLCOLORMSGBOX = 0x0132;
        public const uint WM_CTLCOLOREDIT = 0x0133;
        public const uint WM_CTLCOLORLISTBOX = 0x0134;
        public const uint WM_CTLCOLORBTN = 0x0135;
        public const uint WM_CTLCOLORDLG = 0x0136;
        public const uint WM_CTLCOLORSCROLLBAR = 0x0137;
        public const uint WM_CTLCOLORSTATIC = 0x0138;
        public const uint WM_MOUSEFIRST = 0x0200;
        public const uint WM_MOUSEMOVE = 0x0200;
        public const uint WM_LBUTTONDOWN = 0x0201;
        public const uint WM_LBUTTONUP = 0x0202;
        public const uint WM_LBUTTONDBLCLK = 0x0203;
        public const uint WM_RBUTTONDOWN = 0x0204;
        public const uint WM_RBUTTONUP = 0x0205;
        public const uint WM_RBUTTONDBLCLK = 0x0206;
        public const uint WM_MBUTTONUP = 0x0208;
        public const uint WM_MOUSEWHEEL = 0x020A;
        public const uint WM_MOUSEHWHEEL = 0x020E;
        public const uint WM_CAPTURECHANGED = 0x0215;
        public const uint WM_POWERBROADCAST = 0x0218;
        public const uint WM_POINTERUPDATE = 0x0245;
        public const uint WM_POINTERDOWN = 0x0246;
        public const uint WM_POINTERUP = 0x0247;
        public const uint WM_POINTERCAPTURECHANGED = 0x024C;
        public const uint WM_IME_NOTIFY = 0x0282;
        public const uint WM_IME_CONTROL = 0x0283;
        public const uint WM_IME_REQUEST = 0x0288;
        public const uint WM_MOUSELEAVE = 0x02A3;
        public const uint WM_DPICHANGED = 0x02E0;
        public const uint WM_COPYGLOBALDATA = 0x0049;
        // Private message the toolkit's timers post to their window (WM_USER range)
        public const uint WM_TICK = 0x0400 + 0x101;

        // Window styles
        public const uint WS_POPUP = 0x80000000;
        public const uint WS_CHILD = 0x40000000;
        public const uint WS_VISIBLE = 0x10000000;
        public const uint WS_DISABLED = 0x08000000;
        public const uint WS_CLIPSIBLINGS = 0x04000000;
        public const uint WS_CLIPCHILDREN = 0x02000000;
        public const uint WS_CAPTION = 0x00C00000;
        public const uint WS_BORDER = 0x00800000;
        public const uint WS_DLGFRAME = 0x00400000;
        public const uint WS_SYSMENU = 0x00080000;
        public const uint WS_THICKFRAME = 0x00040000;
        public const uint WS_SIZEBOX = 0x00040000;
        public const uint WS_MINIMIZEBOX = 0x00020000;
        public const uint WS_MAXIMIZEBOX = 0x00010000;
        public const uint WS_TABSTOP = 0x00010000;

        public const uint WS_EX_DLGMODALFRAME = 0x00000001;
        public const uint WS_EX_WINDOWEDGE = 0x00000100;
        public const uint WS_EX_CLIENTEDGE = 0x00000200;
        public const uint WS_EX_CONTROLPARENT = 0x00010000;
        public const uint WS_EX_STATICEDGE = 0x00020000;
        public const uint WS_EX_LAYERED = 0x00080000;

        // Class styles
        public const uint CS_VREDRAW = 0x0001;
        public const uint CS_HREDRAW = 0x0002;
        public const uint CS_DBLCLKS = 0x0008;

        // ShowWindow commands
        public const int SW_HIDE = 0;
        public const int SW_SHOWNORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_SHOWMAXIMIZED = 3;
        public const int SW_MAXIMIZE = 3;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SW_SHOW = 5;
        public const int SW_SHOWNA = 8;
        public const int SW_RESTORE = 9;

        // SetWindowPos flags
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOMOVE = 0x0002;
        public const uint SWP_NOZORDER = 0x0004;
        public const uint SWP_NOACTIVATE = 0x0010;
        public const uint SWP_FRAMECHANGED = 0x0020;
        public const uint SWP_NOOWNERZORDER = 0x0200;
        public const uint SWP_NOSENDCHANGING = 0x0400;

        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        // GetWindowLong indices
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;
        public const int GWL_HWNDPARENT = -8;
        internal const int GWLP_WNDPROC = -4;

        public const uint GW_CHILD = 5;

        // Power broadcasts
        public const int PBT_APMQUERYSUSPEND = 0x0000;
        public const int PBT_APMQUERYSTANDBY = 0x0001;
        public const int PBT_APMQUERYSUSPENDFAILED = 0x0002;
        public const int PBT_APMQUERYSTANDBYFAILED = 0x0003;
        public const int PBT_APMSUSPEND = 0x0004;
        public const int PBT_APMSTANDBY = 0x0005;
        public const int PBT_APMRESUMECRITICAL = 0x0006;
        public const int PBT_APMRESUMESUSPEND = 0x0007;
        public const int PBT_APMRESUMESTANDBY = 0x0008;
        public const int PBT_APMRESUMEAUTOMATIC = 0x0012;
        public const int BROADCAST_QUERY_DENY = 0x424D5144;

        public static Guid GUID_ACDC_POWER_SOURCE = new Guid("5d3e9a59-e9d5-4b00-a6bd-ff34ff516548");
        public static Guid GUID_POWERSCHEME_PERSONALITY = new Guid("245d8541-3943-4422-b025-13a784f679b7");
        public static Guid GUID_BATTERY_PERCENTAGE_REMAINING = new Guid("a7ad8041-b45a-4cae-87a3-eecbb468a9e1");

        // System commands
        public const int SC_CLOSE = 0xF060;
        public const int SC_RESTORE = 0xF120;
        public const int SC_SCREENSAVE = 0xF140;
        public const int SC_MONITORPOWER = 0xF170;

        // Menu flags
        public const uint MF_ENABLED = 0x0000;
        public const uint MF_GRAYED = 0x0001;
        public const uint MF_DISABLED = 0x0002;

        // System metrics
        public const int SM_CXICON = 11;
        public const int SM_CXDOUBLECLK = 36;
        public const int SM_CYSMICON = 50;
        public const int SM_CXDRAG = 68;
        public const int SM_REMOTESESSION = 0x1000;
        public const int SM_MAXIMUMTOUCHES = 95;

        // SystemParametersInfo
        public const uint SPI_GETKEYBOARDSPEED = 0x000A;
        public const uint SPI_GETKEYBOARDDELAY = 0x0016;
        public const uint SPI_GETNONCLIENTMETRICS = 0x0029;

        // Icons and images
        public const int ICON_SMALL = 0;
        public const int ICON_BIG = 1;
        public const uint IMAGE_ICON = 1;
        public const uint LR_LOADFROMFILE = 0x0010;

        // Mouse
        public const int MK_LBUTTON = 0x0001;
        public const int MK_RBUTTON = 0x0002;
        public const int MK_SHIFT = 0x0004;
        public const int WHEEL_DELTA = 120;
        public const uint TME_LEAVE = 0x00000002;
        public const int HTCLIENT = 1;
        public const int MA_NOACTIVATE = 3;
        public const uint PT_TOUCH = 2;

        public const int DLGC_HASSETSEL = 0x0008;

        public const uint MONITOR_DEFAULTTONEAREST = 2;

        public const int LOGPIXELSY = 90;
        public const int COLOR_WINDOW = 5;

        // Layered windows
        public const byte BLEND_AC_SRC_OVER = 0x00;
        public const byte BLEND_AC_SRC_ALPHA = 0x01;

        // Clipboard formats
        public const uint CF_UNICODETEXT = 13;
        public const uint CF_HDROP = 15;

        // IME
        public const int GCS_COMPSTR = 0x0008;
        public const int GCS_COMPATTR = 0x0010;
        public const int GCS_CURSORPOS = 0x0080;
        public const int GCS_RESULTSTR = 0x0800;
        public const uint CFS_DEFAULT = 0x0000;
        public const uint CFS_RECT = 0x0001;
        public const uint CFS_CANDIDATEPOS = 0x0040;
        public const int IMN_OPENCANDIDATE = 0x0005;
        public const int IMN_CLOSECANDIDATE = 0x0004;

        // Results
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int HRESULT_ERROR_CANCELLED = unchecked((int)0x800704C7);

        // Kernel objects
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        public const uint PAGE_READWRITE = 0x04;
        public const uint FILE_MAP_ALL_ACCESS = 0x000F001F;
        public const uint SYNCHRONIZE = 0x00100000;

        public const uint ACTCTX_FLAG_RESOURCE_NAME_VALID = 0x008;

        public static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);

        public const uint SIGDN_FILESYSPATH = 0x80058000;
    }
}
