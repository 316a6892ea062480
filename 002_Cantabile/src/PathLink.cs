using System.Collections.Generic;

internal sealed class PathLink
{
	private readonly bool _multiOutput;
	private readonly IPluginDescriptor _scope;
	private readonly Declaration _symbol;
	private readonly PathLink _parent;
	private readonly int _index;
	private readonly int _depth;
	private readonly bool _filtered;

	private PathLink(IPluginDescriptor scope, Declaration symbol, PathLink parent, int index)
	{
		_scope = scope;
		_symbol = symbol;
		_parent = parent;
		_index = index;
		// Top-level links have depth 0, and each child is one deeper than its parent.
		_depth = parent == null ? 0 : parent.GetDepth() + 1;
		// A hidden view is never filtered. Otherwise the flag is inherited from the parent, and at
		// top level it is set when the window is open and not hidden.
		_filtered = !symbol.IsHidden() && (parent?.GetFiltered() ?? (scope.IsInstrument() && !scope.IsEffect()));
		// Only true when this view and every ancestor are enabled, ending in an enabled window.
		_multiOutput = symbol.IsEnabled() && (parent != null ? parent._multiOutput : scope.IsMultiOutput());
	}

	public IPluginDescriptor GetScope()
	{
		return _scope;
	}

	public Declaration GetSymbol()
	{
		return _symbol;
	}

	public PathLink GetParent()
	{
		return _parent;
	}

	public int GetIndex()
	{
		return _index;
	}

	public int GetDepth()
	{
		return _depth;
	}

	public bool GetFiltered()
	{
		return _filtered;
	}

	public bool IsBoundary()
	{
		return _multiOutput && !GetSymbol().IsStateDisabled();
	}

	public string BuildPath()
	{
		// Recursion builds the path from the root down, so its cost grows with depth.
		string prefix = GetParent() == null ? string.Empty : GetParent().BuildPath() + StringDecoder.GetString(1410052225);
		// Uses the first type name only, so a view with an empty type chain throws here.
		return prefix + $"{GetSymbol().GetTypeChain()[0]}{StringDecoder.GetString(1409983271)}{GetIndex()}{StringDecoder.GetString(1409983279)}";
	}

	public IEnumerable<PathLink> GetChildren()
	{
		IReadOnlyList<Declaration> members = GetSymbol().GetSubViews();
		for (int i = 0; i < members.Count; i++)
		{
			yield return new PathLink(GetScope(), members[i], this, i);
		}
	}

	public static IEnumerable<PathLink> GetTopLevel(IPluginDescriptor scope)
	{
		IReadOnlyList<Declaration> parameters = scope.GetParameters();
		for (int i = 0; i < parameters.Count; i++)
		{
			yield return new PathLink(scope, parameters[i], null, i);
		}
	}

	public IEnumerable<PathLink> GetDescendants()
	{
		Stack<PathLink> stack = new Stack<PathLink>();
		stack.Push(this);
		while (stack.Count > 0)
		{
			PathLink link = stack.Pop();
			yield return link;
			// Children are pushed in reverse, so they pop in member order and the walk is
			// pre-order: a parent first, then its subtree by index.
			List<PathLink> children = new List<PathLink>(link.GetChildren());
			for (int i = children.Count - 1; i >= 0; i--)
			{
				stack.Push(children[i]);
			}
		}
	}

	public static IEnumerable<PathLink> FromScopes(IEnumerable<IPluginDescriptor> scopes)
	{
		foreach (IPluginDescriptor scope in scopes)
		{
			foreach (PathLink top in GetTopLevel(scope))
			{
				foreach (PathLink link in top.GetDescendants())
				{
					yield return link;
				}
			}
		}
	}

	/// <summary>
	/// Starts at the parent, so the link's own symbol is never checked. A top-level link always
	/// returns false.
	/// </summary>
	public bool HasAncestorIn(HashSet<Declaration> set)
	{
		for (PathLink link = GetParent(); link != null; link = link.GetParent())
		{
			if (set.Contains(link.GetSymbol()))
			{
				return true;
			}
		}
		return false;
	}
}
