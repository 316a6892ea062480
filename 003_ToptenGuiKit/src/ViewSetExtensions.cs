using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Lets a view built inside an initializer be kept in a field or set up further in place:
    /// <c>new Button(...) { ... }.Set(out _button)</c>.
    /// </summary>
    public static class ViewSetExtensions
    {
        public static T Set<T>(this T obj, out T target)
        {
            target = obj;
            return obj;
        }

        public static T Set<T>(this T obj, Action<T> setup)
        {
            setup(obj);
            return obj;
        }
    }
}
