using System;
using System.Runtime.InteropServices;

namespace Topten.GuiKit
{
    /// <summary>
    /// The state of the keyboard, and the translation of Windows key messages into <see cref="Key"/> events
    /// </summary>
    public static class Keyboard
    {
        /// <summary>
        /// True while a key (a <see cref="KeyCode"/>, or the code of a letter or digit) is held down
        /// </summary>
        public static bool IsKeyPressed(int keyCode)
        {
            return (GetKeyState(keyCode) & 0x8000) != 0;
        }

        /// <summary>
        /// The modifier keys held down now
        /// </summary>
        public static KeyModifier CurrentModifiers
        {
            get
            {
                var mods = KeyModifier.None;
                if (IsKeyPressed(KeyCode.Control))
                    mods |= KeyModifier.Control;
                if (IsKeyPressed(KeyCode.Alt))
                    mods |= KeyModifier.Alt;
                if (IsKeyPressed(KeyCode.Shift))
                    mods |= KeyModifier.Shift;
                return mods;
            }
        }

        /// <summary>
        /// Types a key, given by name (see <see cref="ShortcutKey.Key"/>), into the focused window
        /// </summary>
        public static bool SendKey(string key)
        {
            return ShortcutKey.SendKey(key);
        }

        const uint WM_KEYDOWN = 0x0100;
        const uint WM_KEYUP = 0x0101;
        const uint WM_CHAR = 0x0102;
        const uint WM_SYSKEYDOWN = 0x0104;
        const uint WM_SYSKEYUP = 0x0105;
        const uint WM_SYSCHAR = 0x0106;

        /// <summary>
        /// Translates a key message to a key event, or returns null for any other message (and
        /// for characters that aren't text: control characters, or the first half of a surrogate
        /// pair, which is kept in state until the second arrives)
        /// </summary>
        public static Key KeyFromMessage(uint message, IntPtr wParam, IntPtr lParam, ref object state)
        {
            long lp = lParam;
            switch (message)
            {
                case WM_KEYDOWN:
                case WM_SYSKEYDOWN:
                case WM_KEYUP:
                case WM_SYSKEYUP:
                {
                    int vk = (int)wParam & 0xFF;
                    bool extended = (lp & (1 << 24)) != 0;
                    int scanCode = (int)((lp >> 16) & 0xFF);
                    return new Key()
                    {
                        EventKind = message == WM_KEYDOWN || message == WM_SYSKEYDOWN ? KeyEventKind.Press : KeyEventKind.Release,
                        OSKeyCode = vk,
                        KeyCode = vk,
                        ScanCode = scanCode,
                        CharCode = CharCodeFromKeyCode(vk),
                        Modifiers = CurrentModifiers,
                        IsRepeat = (lp & (1 << 30)) != 0,
                        // The right Ctrl and Alt are extended keys; the right Shift has its own scan code
                        IsRightModifier = vk == KeyCode.Shift ? scanCode == 0x36 : (vk == KeyCode.Control || vk == KeyCode.Alt) && extended,
                    };
                }

                case WM_CHAR:
                case WM_SYSCHAR:
                {
                    char ch = (char)(long)wParam;
                    if (char.IsHighSurrogate(ch))
                    {
                        state = ch;
                        return null;
                    }

                    string text;
                    if (char.IsLowSurrogate(ch) && state is char high)
                        text = new string(new[] { high, ch });
                    else
                        text = new string(ch, 1);
                    state = null;

                    if (char.IsControl(text[0]))
                        return null;

                    return new Key()
                    {
                        EventKind = KeyEventKind.Characters,
                        Characters = text,
                        CharCode = text[0],
                        Modifiers = CurrentModifiers,
                        IsRepeat = (lp & (1 << 30)) != 0,
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// The character a key stands for in shortcut keys: the letter or digit itself
        /// (upper case), 0xF700 plus the code for a key named in <see cref="KeyCode"/>, else the
        /// character the keyboard layout puts on the key
        /// </summary>
        static char CharCodeFromKeyCode(int vk)
        {
            if ((vk >= '0' && vk <= '9') || (vk >= 'A' && vk <= 'Z'))
                return (char)vk;

            if (ShortcutKey.impl_NameOfVirtualKey(vk) != null)
                return (char)(0xF700 | vk);

            // MAPVK_VK_TO_CHAR; dead keys have the top bit set
            uint ch = MapVirtualKey((uint)vk, 2) & 0x7FFFFFFF;
            return char.ToUpperInvariant((char)ch);
        }

        [DllImport("user32.dll")]
        static extern short GetKeyState(int nVirtKey);

        [DllImport("user32.dll")]
        static extern uint MapVirtualKey(uint uCode, uint uMapType);
    }
}
