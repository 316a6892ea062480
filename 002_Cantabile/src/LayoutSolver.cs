/*
 * Places the nodes of a directed graph on a grid of columns and rows, and holds several small UI
 * and process helpers. Callers register nodes with AddNode, join them with AddEdge, may fix some
 * positions with SetPosition, then call Layout and read the results with GetPosition. Layout first
 * marks back edges so that cycles are ignored. It then picks columns from each node's longest
 * acyclic parent chain, and slides nodes down rows until they reach cells not yet in the shared
 * occupied set. The remaining classes launch a sibling executable, toggle a pair of buttons, wrap
 * a value with value equality, and bind an integer property to a spin field with a choice menu.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using Topten.GuiKit;

internal sealed class LayoutSolver
{
	private sealed class LayoutNode
	{
		public List<LayoutNode> Parents = new List<LayoutNode>();

		public List<LayoutNode> Children = new List<LayoutNode>();

		public int Column = -1;

		public int Row = -1;

		public bool needsPlacement = true;

		/// <summary>
		/// Holds the parents whose edge into this node closes a cycle, as found by Visit. Column
		/// and parent-queue logic skip these parents.
		/// </summary>
		public HashSet<LayoutNode> cyclicParents = new HashSet<LayoutNode>();

		public object Key;

		public int Kind;

		public bool IsPlaced()
		{
			return Row >= 0;
		}

		public bool IsAcyclicParent(LayoutNode parent)
		{
			return !cyclicParents.Contains(parent);
		}

		public bool HasNoAcyclicParents()
		{
			return !Parents.Any(IsAcyclicParent);
		}

		/// <summary>
		/// Finds the column recursively from the longest acyclic path and caches it. Kind -1 is
		/// pinned to column 0, and a node with no acyclic parents gets 1. For example, with A (kind
		/// -1), B a child of A, and C a child of both A and B, C gets max(0+1, 1+1) = 2.
		/// </summary>
		public int ComputeColumn()
		{
			if (Column < 0)
			{
				if (Kind == -1)
				{
					Column = 0;
				}
				else
				{
					Column = (from parent in Parents.Where(IsAcyclicParent)
						select parent.ComputeColumn() + 1).DefaultIfEmpty(1).Max();
				}
			}
			return Column;
		}
	}

	private struct TraversalState
	{
		public HashSet<LayoutNode> visited;

		public HashSet<LayoutNode> inProgress;
	}

	private Dictionary<object, LayoutNode> nodes = new Dictionary<object, LayoutNode>();

	private List<LayoutNode> pendingParents = new List<LayoutNode>();

	private int maxRow = -1;

	private int maxColumn = -1;

	/// <summary>
	/// Holds cells by value, since Tuple compares its items. This set is shared by all placement
	/// steps.
	/// </summary>
	private HashSet<Tuple<int, int>> occupiedCells = new HashSet<Tuple<int, int>>();

	public void AddNode(object key, int kind)
	{
		if (nodes.TryGetValue(key, out _))
		{
			throw new InvalidOperationException(StringDecoder.GetString(1409888575));
		}
		LayoutNode value = new LayoutNode
		{
			Key = key,
			Kind = kind
		};
		nodes.Add(key, value);
	}

	public void SetPosition(object key, int column, int row)
	{
		if (!nodes.TryGetValue(key, out var value))
		{
			throw new InvalidOperationException(StringDecoder.GetString(1409888598));
		}
		value.Column = column;
		value.Row = row;
		value.needsPlacement = false;
	}

	public void AddEdge(object parentKey, object childKey)
	{
		if (!nodes.TryGetValue(parentKey, out var parent))
		{
			throw new InvalidOperationException(StringDecoder.GetString(1409888617));
		}
		if (!nodes.TryGetValue(childKey, out var child))
		{
			throw new InvalidOperationException(StringDecoder.GetString(1409888642));
		}
		// Kind 1 nodes may only be children, and kind -1 nodes may only be parents.
		if (parent.Kind == 1)
		{
			throw new InvalidOperationException(StringDecoder.GetString(1409888667));
		}
		if (child.Kind == -1)
		{
			throw new InvalidOperationException(StringDecoder.GetString(1409888716));
		}
		// A repeated edge is ignored, so the Parents and Children lists stay free of duplicates.
		if (!parent.Children.Contains(child))
		{
			parent.Children.Add(child);
			child.Parents.Add(parent);
		}
	}

	public void Layout()
	{
		// Does nothing when every node is already fixed by SetPosition, including when there are
		// no nodes.
		if (!nodes.Values.All((LayoutNode node) => !node.needsPlacement))
		{
			BreakCycles();
			if (nodes.Values.Any((LayoutNode node) => !node.needsPlacement))
			{
				LayoutAroundPlaced();
			}
			else
			{
				LayoutAll();
			}
		}
	}

	private void BreakCycles()
	{
		TraversalState state;
		state.visited = new HashSet<LayoutNode>();
		state.inProgress = new HashSet<LayoutNode>();
		// Parentless nodes are visited first so that depth-first search starts from real sources.
		// The concatenation of all nodes then reaches nodes that lie only on cycles.
		foreach (LayoutNode node in nodes.Values.Where((LayoutNode n) => n.Parents.Count == 0).Concat(nodes.Values))
		{
			if (!state.visited.Contains(node))
			{
				Visit(node, ref state);
			}
		}
	}

	private void LayoutAroundPlaced()
	{
		IEnumerable<LayoutNode> unplaced = nodes.Values.Where((LayoutNode n) => n.needsPlacement);
		foreach (LayoutNode node in unplaced)
		{
			node.ComputeColumn();
		}
		// The maximum includes fixed nodes, so kind 1 nodes share the rightmost existing column
		// here, not a new one.
		int lastColumn = nodes.Values.Max((LayoutNode n) => n.Column);
		foreach (LayoutNode node in unplaced.Where((LayoutNode n) => n.Kind == 1))
		{
			node.Column = lastColumn;
		}
		// Fixed nodes claim their cells first, so unplaced nodes flow around them.
		foreach (LayoutNode node in nodes.Values.Where((LayoutNode n) => !n.needsPlacement))
		{
			if (!IsOccupied(node.Column, node.Row))
			{
				MarkOccupied(node.Column, node.Row);
			}
		}
		foreach (LayoutNode node in unplaced.OrderBy((LayoutNode n) => n.Column))
		{
			List<LayoutNode> placedParents = node.Parents.Where((LayoutNode n) => n.IsPlaced()).ToList();
			// Starts at the highest placed parent's row, or 0, and moves down to the first free
			// cell in the column.
			node.Row = ((placedParents.Count == 0) ? 0 : placedParents.Min((LayoutNode n) => n.Row));
			while (IsOccupied(node.Column, node.Row))
			{
				node.Row++;
			}
			MarkOccupied(node.Column, node.Row);
		}
	}

	private void LayoutAll()
	{
		foreach (LayoutNode node in nodes.Values.Where((LayoutNode n) => n.Kind < 1))
		{
			node.ComputeColumn();
		}
		List<LayoutNode> roots = nodes.Values.Where((LayoutNode n) => n.Kind < 1 && n.HasNoAcyclicParents() && n.Children.Count > 0).ToList();
		// Kind 1 nodes are skipped by ComputeColumn and go one column past the rest. For example,
		// if the deepest column is 3, they land in column 4.
		int lastColumn = nodes.Values.Max((LayoutNode n) => n.Column) + 1;
		foreach (LayoutNode node in nodes.Values.Where((LayoutNode n) => n.Kind == 1))
		{
			node.Column = lastColumn;
		}
		LayoutNode next;
		for (next = PickNext(roots); next != null; next = PickNext(roots))
		{
			roots.Remove(next);
			PlaceNode(next, 0);
			// After each root's tree is placed, FillGrid blocks its whole bounding rectangle, so
			// the next tree starts below it in those columns.
			FillGrid();
		}
		int nextColumn = 1;
		int lastRow = -1;
		foreach (LayoutNode node in nodes.Values.Where((LayoutNode n) => n.IsPlaced()))
		{
			if (node.Row > lastRow)
			{
				lastRow = node.Row;
			}
		}
		// Nodes with no edges are handled last. Kind 0 nodes form a new bottom row starting at
		// column 1. Other kinds take the first free row in their column.
		foreach (LayoutNode node in nodes.Values.Where((LayoutNode n) => n.Parents.Count == 0 && n.Children.Count == 0))
		{
			if (node.Kind == 0)
			{
				node.Column = nextColumn++;
				node.Row = lastRow + 1;
			}
			else
			{
				if (node.Kind == -1)
				{
					node.Column = 0;
				}
				PlaceNode(node, 0);
			}
		}
	}

	private void PlaceNode(LayoutNode node, int row)
	{
		// A node reached through several parents is placed only once, by the first path.
		if (node.IsPlaced())
		{
			return;
		}
		node.Row = row;
		while (IsOccupied(node.Column, node.Row))
		{
			node.Row++;
		}
		MarkOccupied(node.Column, node.Row);
		// Queues unplaced ancestors before placing children, so PickNext places those ancestors
		// first whenever they appear among the candidates.
		QueueParents(node);
		// Children are placed on this node's row, rightmost column first.
		List<LayoutNode> children = node.Children.OrderByDescending((LayoutNode n) => n.Column).ToList();
		LayoutNode child;
		for (child = PickNext(children); child != null; child = PickNext(children))
		{
			children.Remove(child);
			PlaceNode(child, node.Row);
			// Blocks the cells on this row between parent and child, which keeps later nodes out
			// of that horizontal run.
			for (int column = node.Column + 1; column < child.Column; column++)
			{
				if (!IsOccupied(column, node.Row))
				{
					MarkOccupied(column, node.Row);
				}
			}
		}
		// Removes one pending entry for this node now that it and its subtree are placed.
		pendingParents.Remove(node);
	}

	private void QueueParents(LayoutNode node)
	{
		// Following only acyclic parents keeps the recursion from circling a cycle that
		// BreakCycles marked.
		foreach (LayoutNode parent in node.Parents.Where(node.IsAcyclicParent))
		{
			if (!parent.IsPlaced())
			{
				pendingParents.Add(parent);
				QueueParents(parent);
			}
		}
	}

	/// <summary>
	/// Prefers the earliest queued parent found in the candidates, otherwise takes the first
	/// candidate. It returns null when no candidates remain.
	/// </summary>
	private LayoutNode PickNext(List<LayoutNode> candidates)
	{
		if (candidates.Count == 0)
		{
			return null;
		}
		foreach (LayoutNode node in pendingParents)
		{
			if (candidates.Contains(node))
			{
				return node;
			}
		}
		return candidates[0];
	}

	private void MarkOccupied(int column, int row)
	{
		occupiedCells.Add(new Tuple<int ,int>(column, row));
		// Tracks the grid extents that FillGrid uses.
		maxColumn = Math.Max(maxColumn, column);
		maxRow = Math.Max(maxRow, row);
	}

	private bool IsOccupied(int column, int row)
	{
		return occupiedCells.Contains(new Tuple<int ,int>(column, row));
	}

	private void FillGrid()
	{
		if (maxRow < 0 || maxColumn < 0)
		{
			return;
		}
		for (int column = 0; column <= maxColumn; column++)
		{
			for (int row = 0; row <= maxRow; row++)
			{
				if (!IsOccupied(column, row))
				{
					MarkOccupied(column, row);
				}
			}
		}
	}

	public bool IsMovable(object key)
	{
		if (!nodes.TryGetValue(key, out var value))
		{
			throw new InvalidOperationException(StringDecoder.GetString(1409888260));
		}
		// True for nodes that Layout may move, meaning those not fixed with SetPosition.
		return value.needsPlacement;
	}

	public (int, int) GetPosition(object key)
	{
		if (!nodes.TryGetValue(key, out var value))
		{
			throw new InvalidOperationException(StringDecoder.GetString(1409888260));
		}
		// Returns (-1, -1) for a node that has never been positioned.
		return (value.Column, value.Row);
	}

	private static void Visit(LayoutNode node, ref TraversalState state)
	{
		state.visited.Add(node);
		state.inProgress.Add(node);
		foreach (LayoutNode child in node.Children)
		{
			// An edge to a node still on the recursion stack is a back edge. The current node is
			// recorded as that child's cyclic parent rather than followed.
			if (state.inProgress.Contains(child))
			{
				child.cyclicParents.Add(node);
			}
			else if (!state.visited.Contains(child))
			{
				Visit(child, ref state);
			}
		}
		state.inProgress.Remove(node);
	}
}
[SupportedOSPlatform("windows")]
internal static class ExternalToolLauncher
{
	public static uint RunToolAndGetExitCode(string arguments, string path)
	{
		if (path == null)
		{
			// With no path given, the entry assembly's location is used. The extension is then
			// swapped to a fixed one.
			path = Assembly.GetEntryAssembly()?.Location;
		}
		path = Path.ChangeExtension(path, StringDecoder.GetString(1409912659));
		if (string.IsNullOrEmpty(path))
		{
			// Path.ChangeExtension returns null for null input, so this catches a missing entry
			// assembly as well as an empty path.
			return 2147483649u;
		}
		ProcessStartInfo startInfo = new ProcessStartInfo
		{
			FileName = path,
			Arguments = arguments,
			UseShellExecute = true,
			Verb = StringDecoder.GetString(1409912664)
		};
		try
		{
			using Process process = Process.Start(startInfo);
			if (process == null)
			{
				return 2147483650u;
			}
			// Blocks until the tool exits and returns its exit code as unsigned. Failures to start
			// give the fixed codes above and below instead.
			process.WaitForExit();
			return (uint)process.ExitCode;
		}
		catch (Exception)
		{
			return 2147483649u;
		}
	}
}
public static class ViewStateHelper
{
	public static void SetPairDisabled(IconButton first, IconButton second, bool disabled)
	{
		if (disabled)
		{
			first.StateDisabled = true;
			second.StateDisabled = true;
		}
		else
		{
			// When not forced off, the disabled state follows the PerformerFeatures flag and both
			// buttons are shown.
			first.StateDisabled = !AppEnvironment.IsFormatEnabled(FeatureFlag.PerformerFeatures);
			second.StateDisabled = !AppEnvironment.IsFormatEnabled(FeatureFlag.PerformerFeatures);
			first.Visible = true;
			second.Visible = true;
			first.Invalidate();
		}
		RestoreCheckedVisibility(first, second, disabled);
	}

	public static void RestoreCheckedVisibility(IconButton first, IconButton second, bool disabled)
	{
		// Only when disabled, a button stays visible only if it is checked.
		if (disabled)
		{
			first.Visible = first.StateChecked;
			second.Visible = second.StateChecked;
		}
	}
}
internal static class HandleExtensions3
{
	public static nint ToHandle(this IHandleHost host)
	{
		// Being an extension method, this can be called on a null host and yields a zero handle.
		if (host == null)
		{
			return IntPtr.Zero;
		}
		return host.GetHandle();
	}
}
internal sealed class ValueHolder4<T0>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 value;

	[DebuggerHidden]
	public ValueHolder4(T0 value)
	{
		this.value = value;
	}

	public T0 flushed => value;

	[DebuggerHidden]
	public override bool Equals(object obj)
	{
		ValueHolder4<T0> other = obj as ValueHolder4<T0>;
		// Equal when it is the same instance, or when it is another holder whose value the default
		// comparer reports as equal.
		return this == other || (other != null && EqualityComparer<T0>.Default.Equals(value, other.value));
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		return 1013079467 + EqualityComparer<T0>.Default.GetHashCode(value);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		string format = StringDecoder.GetString(1410060523);
		object[] args = new object[1]
		{
			value?.ToString()
		};
		return string.Format(null, format, args);
	}
}
public sealed class OptionPicker : LinearLayout, IOptionBound
{
	private bool updating;

	private object target;

	private PropertyInfo property;

	private SourceLineAttribute sourceLine;

	private NumericSpinTextField valueField;

	private Button menuButton;

	private ChoiceItemBase choices;

	public OptionPicker(object target, PropertyInfo property, SourceLineAttribute sourceLine)
		: base(Orientation.Horizontal)
	{
		this.target = target;
		this.property = property;
		this.sourceLine = sourceLine;
		// The choices are looked up on the target under the property's key; they also give the
		// field its value type (index or program number).
		choices = JsonPropertyReader.ReadJsonObject<ChoiceItemBase>(target, property, sourceLine);
		base.Width = AutoSize.FillParent;
		base.Height = AutoSize.WrapContent;
		base.Spacing = 5;
		base.InitSubViews = new View[2]
		{
			valueField = new NumericSpinTextField
			{
				Width = AutoSize.FillParent,
				TextChanged = StoreValue
			},
			menuButton = new Button(StringDecoder.GetString(1410011404))
			{
				MinHeight = 22,
				Height = AutoSize.FillParent,
				PopupMenuAlignment = Gravity.Right,
				ProvidePopupMenu = BuildMenu
			}
		};
		// The value type comes from the choices when they implement IAudioHost, otherwise it
		// defaults to Index.
		valueField.ConfigureKind((choices as IAudioHost)?.GetValueType() ?? ParameterValueType.Index);
		Refresh();
	}

	private Menu BuildMenu()
	{
		if (choices == null)
		{
			return null;
		}
		Menu menu = new Menu(null);
		try
		{
			object current = choices.GetSelectedValue();
			foreach (var (tag, name) in choices.GetChoices())
			{
				menu.Items.Add(new MenuItem(name, null)
				{
					Tag = tag,
					Clicked = delegate(MenuItem item)
					{
						// Tags are cast to int, so every choice tag must be a boxed int.
						valueField.SetValue((int)item.Tag);
					},
					Checked = object.Equals(tag, current)
				});
			}
		}
		catch (ConfigurationException2)
		{
		}
		// If listing fails with ConfigurationException2 or yields nothing, the menu still opens,
		// showing a single disabled item.
		if (menu.Items.Count == 0)
		{
			menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1409939925), null), null)
			{
				Enabled = false
			});
		}
		return menu;
	}

	/// <summary>
	/// The updating flag stops the field's TextChanged handler from writing the value straight back
	/// into the property while it is being loaded.
	/// </summary>
	public void Refresh()
	{
		if (!updating)
		{
			updating = true;
			valueField.SetValue((int)property.GetValue(target));
			updating = false;
		}
	}

	/// <summary>
	/// Runs on every text change and writes the field's value to the bound property, unless Refresh
	/// is in progress.
	/// </summary>
	private void StoreValue()
	{
		if (!updating)
		{
			updating = true;
			property.SetValue(target, (int)valueField.GetValue());
			updating = false;
		}
	}
}
