using System;
using System.Collections.Generic;
using System.Reflection;

namespace Topten.GuiKit.Gtl
{
    /// <summary>
    /// What theme scripts can see: named values and types, static functions and the custom
    /// operators of types
    /// </summary>
    public class Environment
    {
        /// <summary>
        /// Named values (and types, for their members) visible to scripts
        /// </summary>
        public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Functions visible to scripts, by name (a name may have several overloads)
        /// </summary>
        public Dictionary<string, List<MethodInfo>> Functions { get; } = new Dictionary<string, List<MethodInfo>>();

        public OperatorTable Operators { get; } = new OperatorTable();

        /// <summary>
        /// Makes every public static method of a type a function of the same name
        /// </summary>
        public void RegisterStaticMethods(Type type)
        {
            foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (!Functions.TryGetValue(m.Name, out var list))
                    Functions[m.Name] = list = new List<MethodInfo>();
                list.Add(m);
            }
        }

        /// <summary>
        /// The custom operators types define for scripts
        /// </summary>
        public class OperatorTable
        {
            /// <summary>
            /// The operator methods (op_Addition, ...) registered, by name
            /// </summary>
            public Dictionary<string, List<MethodInfo>> Methods { get; } = new Dictionary<string, List<MethodInfo>>();

            /// <summary>
            /// Registers the user-defined operators of a type
            /// </summary>
            public void RegisterCustomOperators(Type type)
            {
                foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    if (!m.IsSpecialName || !m.Name.StartsWith("op_"))
                        continue;
                    if (!Methods.TryGetValue(m.Name, out var list))
                        Methods[m.Name] = list = new List<MethodInfo>();
                    list.Add(m);
                }
            }
        }
    }
}
