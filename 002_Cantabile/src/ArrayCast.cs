using System;

/// <summary>
/// Lets an expression call methods and read properties on a value that is not itself a script
/// runner (a member call on a list, say), and converts a list value to a typed array.
/// </summary>
sealed class ArrayCast : IScriptRunner
{
    object _target;

    public ArrayCast(object target)
    {
        _target = target;
    }

    public bool TryInvoke(string name, object[] args, out object result)
    {
        return ValueHelpers.TryInvokeMethod(_target, name, null, args, out result);
    }

    public bool TryGetValue(string name, out object value)
    {
        return ValueHelpers.TryGetProperty(_target, name, out value);
    }

    /// <summary>
    /// Returns the array as the given array type, each element converted to its element type.
    /// </summary>
    public static object As(object array, Type type)
    {
        if (type.IsInstanceOfType(array))
            return array;

        var source = (Array)array;
        var elementType = type.GetElementType();
        var result = Array.CreateInstance(elementType, source.Length);
        for (int i = 0; i < source.Length; i++)
        {
            result.SetValue(Convert.ChangeType(source.GetValue(i), elementType), i);
        }
        return result;
    }
}
