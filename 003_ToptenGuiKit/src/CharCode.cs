/*
 * Names special keys as char values in the Unicode private-use range U+F708 to U+F7B3, apart from
 * printable text. They are grouped in runs: editing and navigation keys, Windows keys, numpad,
 * function keys, lock keys, left and right modifiers, then browser and media keys. Because they
 * are const chars, each name can be a case label, but aliases sharing a value cannot appear
 * together in one switch.
 */
namespace Topten.GuiKit
{
    public static class CharCode
    {
        public const char Backspace = '\uF708';
        public const char Tab = '\uF709';
        public const char Clear = '\uF70C';
        public const char Return = '\uF70D';
        public const char Shift = '\uF710';
        public const char Control = '\uF711';
        public const char Alt = '\uF712';
        public const char Pause = '\uF713';
        public const char CapsLock = '\uF714';
        public const char Escape = '\uF71B';
        public const char Space = '\uF720';
        public const char PageUp = '\uF721';
        public const char PageDown = '\uF722';
        public const char End = '\uF723';
        public const char Home = '\uF724';
        public const char Left = '\uF725';
        public const char Up = '\uF726';
        public const char Right = '\uF727';
        public const char Down = '\uF728';
        public const char Insert = '\uF72D';
        public const char Delete = '\uF72E';
        /// <summary>
        /// LWin and LCommand share U+F75B, and RWin and RCommand share U+F75C. Each pair is the
        /// same key code under two names, so only one name of a pair may be used as a case label in
        /// a switch.
        /// </summary>
        public const char LWin = '\uF75B';
        public const char RWin = '\uF75C';
        public const char LCommand = '\uF75B';
        public const char RCommand = '\uF75C';
        public const char PopupMenu = '\uF75D';
        public const char Sleep = '\uF75F';
        /// <summary>
        /// Numpad digits are consecutive, so NumPad0 + n gives NumPadN; for example, NumPad7 =
        /// U+F760 + 7 = U+F767.
        /// </summary>
        public const char NumPad0 = '\uF760';
        public const char NumPad1 = '\uF761';
        public const char NumPad2 = '\uF762';
        public const char NumPad3 = '\uF763';
        public const char NumPad4 = '\uF764';
        public const char NumPad5 = '\uF765';
        public const char NumPad6 = '\uF766';
        public const char NumPad7 = '\uF767';
        public const char NumPad8 = '\uF768';
        public const char NumPad9 = '\uF769';
        public const char NumPadMultiply = '\uF76A';
        public const char NumPadAdd = '\uF76B';
        /// <summary>
        /// U+F76C is skipped between NumPadAdd and NumPadSubtract, so the numpad operators do not
        /// form one unbroken run.
        /// </summary>
        public const char NumPadSubtract = '\uF76D';
        public const char NumPadDecimal = '\uF76E';
        public const char NumPadDivide = '\uF76F';
        /// <summary>
        /// F1 to F24 are contiguous, with Fn = U+F770 + (n - 1); for example, F12 = U+F77B and F24
        /// = U+F787.
        /// </summary>
        public const char F1 = '\uF770';
        public const char F2 = '\uF771';
        public const char F3 = '\uF772';
        public const char F4 = '\uF773';
        public const char F5 = '\uF774';
        public const char F6 = '\uF775';
        public const char F7 = '\uF776';
        public const char F8 = '\uF777';
        public const char F9 = '\uF778';
        public const char F10 = '\uF779';
        public const char F11 = '\uF77A';
        public const char F12 = '\uF77B';
        public const char F13 = '\uF77C';
        public const char F14 = '\uF77D';
        public const char F15 = '\uF77E';
        public const char F16 = '\uF77F';
        public const char F17 = '\uF780';
        public const char F18 = '\uF781';
        public const char F19 = '\uF782';
        public const char F20 = '\uF783';
        public const char F21 = '\uF784';
        public const char F22 = '\uF785';
        public const char F23 = '\uF786';
        public const char F24 = '\uF787';
        public const char NumLock = '\uF790';
        public const char ScrollLock = '\uF791';
        /// <summary>
        /// The left and right modifiers alternate: LShift is U+F7A0 and RShift U+F7A1, up to RAlt
        /// at U+F7A5. They are distinct from the plain Shift, Control and Alt codes.
        /// </summary>
        public const char LShift = '\uF7A0';
        public const char RShift = '\uF7A1';
        public const char LControl = '\uF7A2';
        public const char RControl = '\uF7A3';
        public const char LAlt = '\uF7A4';
        public const char RAlt = '\uF7A5';
        public const char BrowserBack = '\uF7A6';
        public const char BrowserForward = '\uF7A7';
        public const char BrowserRefresh = '\uF7A8';
        public const char BrowserStop = '\uF7A9';
        public const char BrowserSearch = '\uF7AA';
        public const char BrowserFavorites = '\uF7AB';
        public const char BrowserHome = '\uF7AC';
        public const char VolumeMute = '\uF7AD';
        public const char VolumeDown = '\uF7AE';
        public const char VolumeUp = '\uF7AF';
        public const char MediaNext = '\uF7B0';
        public const char MediaPrevious = '\uF7B1';
        public const char MediaStop = '\uF7B2';
        public const char MediaPlayPause = '\uF7B3';
    }
}
