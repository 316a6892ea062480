using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Marks a method as the menu text provider for a command
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandTextAttribute : Attribute
    {
        string _id;

        /// <summary>
        /// The id pairs this text provider with the command of the same id; one method can serve
        /// several ids.
        /// </summary>
        public CommandTextAttribute(string id)
        {
            _id = id;
        }

        /// <summary>
        /// The command id
        /// </summary>
        public string id => _id;
    }
}
