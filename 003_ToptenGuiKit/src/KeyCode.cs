namespace Topten.GuiKit
{
    /// <summary>
    /// Device independent codes of the keys that don't type a character (the Windows virtual
    /// key codes); <see cref="CharCode"/> holds the same keys as characters. Each code has one
    /// name here, as shortcut keys map names and codes both ways.
    /// </summary>
    public static class KeyCode
    {
        public const int Backspace = 0x08;
        public const int Tab = 0x09;
        public const int Clear = 0x0C;
        public const int Return = 0x0D;
        public const int Shift = 0x10;
        public const int Control = 0x11;
        public const int Alt = 0x12;
        public const int Pause = 0x13;
        public const int CapsLock = 0x14;
        public const int Escape = 0x1B;
        public const int Space = 0x20;
        public const int PageUp = 0x21;
        public const int PageDown = 0x22;
        public const int End = 0x23;
        public const int Home = 0x24;
        public const int Left = 0x25;
        public const int Up = 0x26;
        public const int Right = 0x27;
        public const int Down = 0x28;
        public const int Insert = 0x2D;
        public const int Delete = 0x2E;
        public const int LWin = 0x5B;
        public const int RWin = 0x5C;
        public const int PopupMenu = 0x5D;
        public const int Sleep = 0x5F;
        public const int NumPad0 = 0x60;
        public const int NumPad1 = 0x61;
        public const int NumPad2 = 0x62;
        public const int NumPad3 = 0x63;
        public const int NumPad4 = 0x64;
        public const int NumPad5 = 0x65;
        public const int NumPad6 = 0x66;
        public const int NumPad7 = 0x67;
        public const int NumPad8 = 0x68;
        public const int NumPad9 = 0x69;
        public const int NumPadMultiply = 0x6A;
        public const int NumPadAdd = 0x6B;
        public const int NumPadSubtract = 0x6D;
        public const int NumPadDecimal = 0x6E;
        public const int NumPadDivide = 0x6F;
        public const int F1 = 0x70;
        public const int F2 = 0x71;
        public const int F3 = 0x72;
        public const int F4 = 0x73;
        public const int F5 = 0x74;
        public const int F6 = 0x75;
        public const int F7 = 0x76;
        public const int F8 = 0x77;
        public const int F9 = 0x78;
        public const int F10 = 0x79;
        public const int F11 = 0x7A;
        public const int F12 = 0x7B;
        public const int F13 = 0x7C;
        public const int F14 = 0x7D;
        public const int F15 = 0x7E;
        public const int F16 = 0x7F;
        public const int F17 = 0x80;
        public const int F18 = 0x81;
        public const int F19 = 0x82;
        public const int F20 = 0x83;
        public const int F21 = 0x84;
        public const int F22 = 0x85;
        public const int F23 = 0x86;
        public const int F24 = 0x87;
        public const int NumLock = 0x90;
        public const int ScrollLock = 0x91;
        public const int LShift = 0xA0;
        public const int RShift = 0xA1;
        public const int LControl = 0xA2;
        public const int RControl = 0xA3;
        public const int LAlt = 0xA4;
        public const int RAlt = 0xA5;
        public const int BrowserBack = 0xA6;
        public const int BrowserForward = 0xA7;
        public const int BrowserRefresh = 0xA8;
        public const int BrowserStop = 0xA9;
        public const int BrowserSearch = 0xAA;
        public const int BrowserFavorites = 0xAB;
        public const int BrowserHome = 0xAC;
        public const int VolumeMute = 0xAD;
        public const int VolumeDown = 0xAE;
        public const int VolumeUp = 0xAF;
        public const int MediaNext = 0xB0;
        public const int MediaPrevious = 0xB1;
        public const int MediaStop = 0xB2;
        public const int MediaPlayPause = 0xB3;
    }
}
