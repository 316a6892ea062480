using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Marks a method as the handler for a command
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandAttribute : Attribute
    {
        string _id;

        /// <summary>
        /// AllowMultiple lets one method handle several ids. ContextSensitive defaults to true.
        /// </summary>
        public CommandAttribute(string id)
        {
            _id = id;
        }

        /// <summary>
        /// Gets or sets whether the command depends on the current context
        /// </summary>
        public bool ContextSensitive { get; set; } = true;

        /// <summary>
        /// The command id
        /// </summary>
        public string id => _id;
    }
}
