using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Marks a method as the state provider for a command
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandStateAttribute : Attribute
    {
        string _id;

        /// <summary>
        /// The id pairs this provider with the handler of the same id; one method can serve several
        /// ids.
        /// </summary>
        public CommandStateAttribute(string id)
        {
            _id = id;
        }

        /// <summary>
        /// The command id
        /// </summary>
        public string id => _id;
    }
}
