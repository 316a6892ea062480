using System;
using System.Reflection;

/// <summary>
/// Lets expressions call the public static methods and read the public static properties and
/// fields of a class (a function library, System.Math).
/// </summary>
sealed class StaticClassRunner : IScriptRunner
{
	Type _type;

	public StaticClassRunner(Type type)
	{
		_type = type;
	}

	public bool TryInvoke(string name, object[] args, out object result)
	{
		try
		{
			result = _type.InvokeMember(name, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, Type.DefaultBinder, null, args);
			return true;
		}
		catch (TargetInvocationException ex)
		{
			throw ex.InnerException;
		}
		catch (MissingMemberException)
		{
			result = null;
			return false;
		}
	}

	public bool TryGetValue(string name, out object value)
	{
		var property = _type.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
		if (property != null)
		{
			value = property.GetValue(null);
			return true;
		}
		var field = _type.GetField(name, BindingFlags.Public | BindingFlags.Static);
		if (field != null)
		{
			value = field.GetValue(null);
			return true;
		}
		value = null;
		return false;
	}
}
