/*
 * Extension methods that add RouteHandler entries to a MenuContainer. Each entry carries a path, a
 * verb, a handler and a flag. There are two parallel sets, one for synchronous Action handlers and
 * one for Task-returning Func handlers. Each named wrapper only fixes the verb string before
 * forwarding, so every registration ends in the same RouteHandler constructor call.
 */
using System;
using System.Threading.Tasks;

internal static class MenuBuilderExtensions
{
	/// <summary>
	/// Path, verb, handler and flag reach RouteHandler unchanged. The wrappers above add nothing
	/// beyond the verb they choose.
	/// </summary>
	public static void AddItem(this MenuContainer menu, string path, string verb, Action<HttpExchange> handler, bool flag)
	{
		menu.Add(new RouteHandler(path, verb, handler, flag));
	}

	public static void AddFirstItem(this MenuContainer menu, string path, Action<HttpExchange> handler, bool flag)
	{
		// The First, Second, Third and Fourth wrappers differ only in the fixed verb they pass.
		// Each Task overload below passes the same verb as its Action twin, so both handler kinds
		// register under matching verbs.
		AddItem(menu, path, StringDecoder.GetString2(1409972054), handler, flag);
	}

	public static void AddSecondItem(this MenuContainer menu, string path, Action<HttpExchange> handler, bool flag)
	{
		AddItem(menu, path, StringDecoder.GetString2(1409886884), handler, flag);
	}

	public static void AddThirdItem(this MenuContainer menu, string path, Action<HttpExchange> handler, bool flag)
	{
		AddItem(menu, path, StringDecoder.GetString2(1409886897), handler, flag);
	}

	public static void AddFourthItem(this MenuContainer menu, string path, Action<HttpExchange> handler, bool flag)
	{
		AddItem(menu, path, StringDecoder.GetString2(1409886873), handler, flag);
	}

	/// <summary>
	/// Same as the Action version, but it takes an asynchronous handler. Overload resolution picks
	/// this one when the handler returns a Task.
	/// </summary>
	public static void AddItem(this MenuContainer menu, string path, string verb, Func<HttpExchange, Task> handler, bool flag)
	{
		menu.Add(new RouteHandler(path, verb, handler, flag));
	}

	public static void AddFirstItem(this MenuContainer menu, string path, Func<HttpExchange, Task> handler, bool flag)
	{
		AddItem(menu, path, StringDecoder.GetString2(1409972054), handler, flag);
	}

	public static void AddSecondItem(this MenuContainer menu, string path, Func<HttpExchange, Task> handler, bool flag)
	{
		AddItem(menu, path, StringDecoder.GetString2(1409886884), handler, flag);
	}

	public static void AddThirdItem(this MenuContainer menu, string path, Func<HttpExchange, Task> handler, bool flag)
	{
		AddItem(menu, path, StringDecoder.GetString2(1409886897), handler, flag);
	}

	public static void AddFourthItem(this MenuContainer menu, string path, Func<HttpExchange, Task> handler, bool flag)
	{
		AddItem(menu, path, StringDecoder.GetString2(1409886873), handler, flag);
	}
}
