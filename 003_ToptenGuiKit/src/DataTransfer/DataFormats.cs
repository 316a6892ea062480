using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Topten.GuiKit.DataTransfer
{
    /// <summary>
    /// The standard data format names, and the conversions of data to and from the bytes held
    /// on the clipboard or in a drag
    /// </summary>
    public static class DataFormats
    {
        /// <summary>
        /// Unicode text (a string)
        /// </summary>
        public const string Text = "text";

        /// <summary>
        /// A list of file names (a FileList)
        /// </summary>
        public const string FileList = "filelist";

        /// <summary>
        /// The play list editor's entries (JSON text). Like the program's other clipboard formats its
        /// name is a hidden string whose id no file holds; the string stand-in's placeholder stands
        /// for it.
        /// </summary>
        public static string MidiFileLibraryItems => ResourceString.Placeholder("DataFormats.MidiFileLibraryItems");

        /// <summary>
        /// The parser giving data of a type from bytes
        /// </summary>
        internal static IDataParser FindParser(Type type)
        {
            if (type == typeof(string))
                return TextConverter.Instance;
            if (typeof(IEnumerable<string>).IsAssignableFrom(type) || type == typeof(string[]))
                return FileListConverter.Instance;
            throw new NotSupportedException($"No data parser for {type}");
        }

        /// <summary>
        /// The formatter giving bytes from data of a type
        /// </summary>
        internal static IDataFormatter FindFormatter(Type type)
        {
            if (type == typeof(string))
                return TextConverter.Instance;
            if (typeof(IEnumerable<string>).IsAssignableFrom(type))
                return FileListConverter.Instance;
            throw new NotSupportedException($"No data formatter for {type}");
        }

        /// <summary>
        /// Text as UTF-16 with a terminating null (as CF_UNICODETEXT holds it); the text ends at
        /// the first null
        /// </summary>
        class TextConverter : IDataParser, IDataFormatter
        {
            public static TextConverter Instance = new TextConverter();

            public object Parse(byte[] data, string format)
            {
                var str = Encoding.Unicode.GetString(data, 0, data.Length & ~1);
                int nul = str.IndexOf('\0');
                return nul < 0 ? str : str.Substring(0, nul);
            }

            public byte[] Format(object data, string format)
            {
                return Encoding.Unicode.GetBytes((string)data + "\0");
            }
        }

        /// <summary>
        /// File names as a DROPFILES block (as CF_HDROP holds it): the header, then each name in
        /// UTF-16 ending with a null, then a closing null
        /// </summary>
        class FileListConverter : IDataParser, IDataFormatter
        {
            public static FileListConverter Instance = new FileListConverter();

            const int DropFilesSize = 20;

            public object Parse(byte[] data, string format)
            {
                int offset = BitConverter.ToInt32(data, 0);
                bool wide = BitConverter.ToInt32(data, 16) != 0;
                var text = wide ? Encoding.Unicode.GetString(data, offset, (data.Length - offset) & ~1) : Encoding.Default.GetString(data, offset, data.Length - offset);
                int end = text.IndexOf("\0\0");
                if (end >= 0)
                    text = text.Substring(0, end);
                return new FileList(text.Split('\0', StringSplitOptions.RemoveEmptyEntries));
            }

            public byte[] Format(object data, string format)
            {
                var names = Encoding.Unicode.GetBytes(string.Concat(((IEnumerable<string>)data).Select(x => x + "\0")) + "\0");
                var bytes = new byte[DropFilesSize + names.Length];
                BitConverter.GetBytes(DropFilesSize).CopyTo(bytes, 0);
                BitConverter.GetBytes(1).CopyTo(bytes, 16);
                names.CopyTo(bytes, DropFilesSize);
                return bytes;
            }
        }
    }
}
