namespace Topten.GuiKit
{
    public static class AssignExtensions
    {
        /// <summary>
        /// Stores an object in a variable and returns it, so that a view built inside an
        /// initializer can be kept in a field
        /// </summary>
        public static T Assign<T>(this T obj, out T variable)
        {
            variable = obj;
            return obj;
        }
    }
}
