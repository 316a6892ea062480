using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Topten.GuiKit.DataTransfer
{
    /// <summary>
    /// Data in one or more formats, made by the program to put on the clipboard; also the way to
    /// the clipboard's own data and a drag's data
    /// </summary>
    public class DataBundle : IDataBundle
    {
        Dictionary<string, object> _data = new Dictionary<string, object>();

        /// <summary>
        /// Adds (or replaces) the data of a format
        /// </summary>
        public void Add(string format, object data)
        {
            _data[format] = data;
        }

        public bool QueryFormat(string format) => _data.ContainsKey(format);

        public object GetData(Type type, string format)
        {
            if (!_data.TryGetValue(format, out var data))
                return null;
            if (data == null || type.IsInstanceOfType(data))
                return data;

            // Another type: through the bytes the clipboard would hold
            var bytes = DataFormats.FindFormatter(data.GetType()).Format(data, format);
            return DataFormats.FindParser(type).Parse(bytes, format);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Puts the bundle's data on the clipboard, replacing what was there
        /// </summary>
        public void SetClipboard()
        {
            if (!OpenClipboard(IntPtr.Zero))
                throw new InvalidOperationException("Unable to open the clipboard");
            try
            {
                EmptyClipboard();
                foreach (var kv in _data)
                {
                    var bytes = DataFormats.FindFormatter(kv.Value.GetType()).Format(kv.Value, kv.Key);
                    var hMem = GlobalAlloc(GMEM_MOVEABLE, (UIntPtr)bytes.Length);
                    Marshal.Copy(bytes, 0, GlobalLock(hMem), bytes.Length);
                    GlobalUnlock(hMem);
                    // The clipboard owns the memory once it's set
                    if (SetClipboardData(ClipboardFormats.GetClipboardFormat(kv.Key), hMem) == IntPtr.Zero)
                        GlobalFree(hMem);
                }
            }
            finally
            {
                CloseClipboard();
            }
        }

        /// <summary>
        /// The data on the clipboard
        /// </summary>
        public static IDataBundle FromClipboard()
        {
            if (OleGetClipboard(out var dataObject) != 0 || dataObject == null)
                return new DataBundle();
            return new DataObjectWrapper(dataObject);
        }

        /// <summary>
        /// True if the clipboard holds data of a format
        /// </summary>
        public static bool QueryClipboardFormat(string format)
        {
            return IsClipboardFormatAvailable(ClipboardFormats.GetClipboardFormat(format));
        }

        /// <summary>
        /// The data of an OLE data object (eg: one being dragged)
        /// </summary>
        public static IDataBundle FromDataObject(IDataObject dataObject)
        {
            return new DataObjectWrapper(dataObject);
        }

        const uint GMEM_MOVEABLE = 0x0002;

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        static extern bool CloseClipboard();

        [DllImport("user32.dll")]
        static extern bool EmptyClipboard();

        [DllImport("user32.dll")]
        static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

        [DllImport("user32.dll")]
        static extern bool IsClipboardFormatAvailable(uint format);

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalAlloc(uint uFlags, UIntPtr dwBytes);

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalFree(IntPtr hMem);

        [DllImport("ole32.dll")]
        static extern int OleGetClipboard(out IDataObject ppDataObj);
    }
}
