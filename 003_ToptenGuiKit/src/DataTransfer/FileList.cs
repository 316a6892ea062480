using System.Collections.Generic;

namespace Topten.GuiKit.DataTransfer
{
    /// <summary>
    /// The file names of the FileList format, in the order they were given
    /// </summary>
    public sealed class FileList : List<string>
    {
        public FileList(IEnumerable<string> names) : base(names)
        {
        }
    }
}
