/*
 * Maps data-format names to Windows clipboard format ids. Text and file-list names map to built-in
 * formats; any other name is registered once and then cached.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit.DataTransfer
{
    static class ClipboardFormats
    {
        static Dictionary<string, uint> _registeredFormats = new Dictionary<string, uint>();

        public static uint GetClipboardFormat(string name)
        {
            if (name.ToLower() == DataFormats.Text)
                return WinApi.CF_UNICODETEXT;

            if (name.ToLower() == DataFormats.FileList)
                return WinApi.CF_HDROP;

            // The cache is keyed by the exact name, so names that differ only in case are
            // registered and cached separately.
            if (!_registeredFormats.TryGetValue(name, out var fmt))
            {
                fmt = WinApi.RegisterClipboardFormat(name);
                _registeredFormats[name] = fmt;
            }

            return fmt;
        }
    }
}
