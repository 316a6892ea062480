/*
 * Helpers that treat arbitrary objects as script values. Method calls and property reads try
 * IScriptHost first and fall back to reflection, and reads use dictionary keys as a last resort.
 * The other helpers quote strings for JSON, strip markup tags, decide truthiness and turn null
 * into an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

internal static class ValueHelpers
{
	/// <summary>
	/// Returns false for a null target or when reflection can't invoke the member. A false from the
	/// host's TryInvoke falls through to reflection.
	/// </summary>
	internal static bool TryInvokeMethod(object obj, string member, Type[] types, object[] parameters, out object result)
	{
		result = null;

		if (obj == null)
		{
			return false;
		}

		// See if the object implements the IScriptHost interface
		IScriptHost methodsProvider = obj as IScriptHost;
		if (methodsProvider != null)
		{
			if (methodsProvider.TryInvoke(member, parameters, out result))
				return true;
		}

		Type objType = obj.GetType();
		try
		{
			result = objType.InvokeMember(member,
				 BindingFlags.InvokeMethod,
				 Type.DefaultBinder,
				 obj, // target,
				 parameters);  //  no named parameters
		}
		catch (TargetInvocationException ex)
		{
			// An exception thrown inside the invoked method is rethrown rather than turned into
			// false.
			throw ex.InnerException;
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}

	internal static bool TryGetProperty(object obj, string prop, out object val)
	{
		val = null;
		if (obj == null)
		{
			return false;
		}

		// See if the object implements the IScriptHost interface
		IScriptHost methodsProvider = obj as IScriptHost;
		if (methodsProvider != null)
		{
			if (methodsProvider.TryGetValue(prop, out val))
				return true;
		}

		Type objType = obj.GetType();
		PropertyInfo pi = objType.GetProperty(prop);
		if (pi != null)
		{

			val = pi.GetValue(obj, null);
			return true;
		}

		// A public property found by reflection wins over a dictionary key of the same name, such
		// as "Count" on a Hashtable.
		IDictionary dict = obj as IDictionary;
		if (dict != null)
		{
			if (dict.Contains(prop))
			{
				val = dict[prop];
				return true;
			}
		}

		return false;
	}


	//
	// Poor man's JSON stringifier
	//
	internal static string QuoteString(string s)
	{
		if (s == null || s.Length == 0)
			return "\"\"";

		int len = s.Length;
		StringBuilder b = new StringBuilder(len + 4);
		char c;

		b.Append('\"');
		for (int i = 0; i < len; i++)
		{
			c = s[i];
			if (c == '\\' || c == '\"')
			{
				b.Append('\\');
				b.Append(c);
			}
			// The '>' is escaped too, in the \u form JSON allows, so output can sit inside markup.
			else if (c == '>')
				b.Append("\\u003e");
			else if (c == '\b')
				b.Append("\\b");
			else if (c == '\t')
				b.Append("\\t");
			else if (c == '\n')
				b.Append("\\n");
			else if (c == '\f')
				b.Append("\\f");
			else if (c == '\r')
				b.Append("\\r");
			else if (c < ' ')
			{
				string t = "000" + ((int)c).ToString("x");
				b.Append("\\u" + t.Substring(t.Length - 4));
			}
			else
			{
				b.Append(c);
			}
		}
		b.Append('\"');
		return b.ToString();
	}


	//
	// Poor man's HTML stripper
	//
	internal static string StripTags(string html)
	{
		// Skips everything from '<' to the next '>'. The output is never longer than the input, so
		// the buffer is sized to the input. A stray '>' is also dropped, so "a>b" gives "ab".
		int array_index = 0;
		bool inside = false;
		char[] array = new char[html.Length];

		for (int i = 0; i < html.Length; ++i)
		{
			char let = html[i];
			if (let == '<')
			{
				inside = true;
				continue;
			}
			if (let == '>')
			{
				inside = false;
				continue;
			}
			if (!inside)
			{
				array[array_index] = let;
				++array_index;
			}
		}
		return new string(array, 0, array_index);
	}



	/// <summary>
	/// Null is false. Strings and DisplayText are true when non-empty, and other enumerables are
	/// true when they yield one element. Remaining reference types are true. Value types go through
	/// Convert.ToBoolean, so 0 is false.
	/// </summary>
	internal static bool IsTruthy(object v)
	{
		if (v == null)
			return false;

		string s = v as string;
		if (s == null)
		{
			DisplayText pn = v as DisplayText;
			if (pn != null)
			{
				s = pn.ToString();
			}
		}
		if (s != null) 
		{
			return (s.Length > 0);
		}

		if (v is IEnumerable)
		{
			IEnumerable col = (IEnumerable)v;
			IEnumerator iter = col.GetEnumerator();
			// Enumerators that implement IDisposable are disposed; for the rest the using gets
			// null and skips disposal.
			using (iter as IDisposable)
				return (iter.MoveNext()); 
		}

		Type t = v.GetType();
		if (t.IsClass || t.IsInterface)
		{
			return true;
		}

		return Convert.ToBoolean(v);
	}

	internal static string ToStringOrEmpty(object v)
	{
		if (v == null)
			return String.Empty;
		return v.ToString();
	}
}
