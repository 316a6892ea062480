using System;

namespace Topten.GuiKit.DataTransfer
{
    /// <summary>
    /// Bundle of data in named formats; dispose it when finished.
    /// </summary>
    public interface IDataBundle : IDisposable
    {
        bool QueryFormat(string format);
        object GetData(Type type, string format);
    }
}
