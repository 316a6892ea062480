using System.Collections.Generic;

namespace Topten.GuiKit
{
    public static class IListExtensions
    {
        /// <summary>
        /// Adds items to the end of a list, one after the other
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
                list.Add(item);
        }
    }
}
