using System;
using System.Collections.Generic;

/// <summary>
/// The variables and script objects an expression is evaluated against. A value added as global
/// also answers for its own members, so its functions can be called without its name in front.
/// A variable holding a Func&lt;object&gt; is read through it each time.
/// </summary>
public class DebugLog : IScriptRunner
{
	Dictionary<string, object> _values = new Dictionary<string, object>();
	List<IScriptRunner> _globals = new List<IScriptRunner>();

	public void Add(string name, object value, bool global = false)
	{
		_values.Add(name, value);
		if (global)
			_globals.Add(value as IScriptRunner ?? new ArrayCast(value));
	}

	public void SetVariable(string name, object value)
	{
		_values[name] = value;
	}

	public void RegisterScriptObject(string name, IScriptRunner runner, bool global)
	{
		Add(name, runner, global);
	}

	public bool TryInvoke(string name, object[] args, out object result)
	{
		foreach (var runner in _globals)
		{
			if (runner.TryInvoke(name, args, out result))
				return true;
		}
		result = null;
		return false;
	}

	public bool TryGetValue(string name, out object value)
	{
		if (_values.TryGetValue(name, out value))
		{
			if (value is Func<object> getter)
				value = getter();
			return true;
		}
		foreach (var runner in _globals)
		{
			if (runner.TryGetValue(name, out value))
				return true;
		}
		value = null;
		return false;
	}
}
