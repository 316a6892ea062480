using System;

namespace Topten.GuiKit.Gtl
{
    /// <summary>
    /// Marks a static method that scripts use to convert a value to the method's return type
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ImplicitConversionAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a parameter that scripts don't pass: it takes the context's implicit argument of
    /// this name
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class ImplicitArgumentAttribute : Attribute
    {
        public ImplicitArgumentAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// The values of a parenthesized tuple in a script, eg: (4, 2)
    /// </summary>
    public class TupleList<T> : System.Collections.Generic.List<T>
    {
    }
}
