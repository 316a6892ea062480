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

    public static class DataBundleExtensions
    {
        /// <summary>
        /// Gets the data in a format as the type the caller asks for.
        /// </summary>
        public static T GetData<T>(this IDataBundle bundle, string format)
        {
            return (T)bundle.GetData(typeof(T), format);
        }
    }
}
