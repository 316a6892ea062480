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

    public static class IDataBundleExtensions
    {
        /// <summary>
        /// Gets the data of a format as a T
        /// </summary>
        public static T GetData<T>(this IDataBundle bundle, string format)
        {
            return (T)bundle.GetData(typeof(T), format);
        }
    }
}
