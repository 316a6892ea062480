/*
 * Draws and edits a graph of block nodes, a left and a right environment column holding ports, and
 * wires that join an output port to an input port. Callers fill the nodes and wires lists through
 * AddNode and AddWire, usually inside BeginUpdate scopes; when the outermost scope closes,
 * EndUpdate repaints, recomputes the scrollable content size and the blank-slate state. Relayout
 * sends blocks, environment ports and wires to a LayoutSolver and writes the solved grid cells
 * back as positions. OnDraw paints from the shared fields: selection, expandedNode, hoveredPort,
 * hoveredWire and the underlay and overlay painters. OnTouch passes pointer input to hover
 * tracking or to CreateGesture, whose gestures edit the model and call the ISurfaceController;
 * SetEditController must run before the first selection change, and OnLoadTheme before drawing.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

/// <summary>
/// A view that holds the node, wire and selection lists, computes all geometry from node positions
/// and theme metrics, and builds a new drag or tap gesture for each press.
/// </summary>
public sealed class RackView : Topten.GuiKit.View
{
	/// <summary>
	/// Sets up a focusable, rasterised view that fills its parent, and creates the single scope
	/// object that BeginUpdate hands out.
	/// </summary>
	public RackView()
	{
		base.DebugFlag = true;
		base.ThemeClass = StringDecoder.GetString(1409889020);
		Width = AutoSize.FillParent;
		Height = AutoSize.FillParent;
		base.RenderMode = Topten.GuiKit.RenderMode.Rasterized;
		base.Background = Color.White;
		base.TakesFocus = true;
		// The scope is built around EndUpdate, and every using block on BeginUpdate relies on
		// disposing it to close the update, so each BeginUpdate needs exactly one matching
		// dispose.
		updateScope = new ActionDisposable(this.EndUpdate);
	}

	public ISurfaceController GetEditController()
	{
		return this.controller;
	}

	public void SetEditController(ISurfaceController controller)
	{
		this.controller = controller;
	}

	/// <summary>
	/// Update scopes nest: each call raises the depth and returns the same shared scope. For
	/// example, ClearAll inside another caller's scope takes the depth from 1 to 2, and disposing
	/// it brings it back to 1 without refreshing; only the outer dispose, reaching 0, triggers the
	/// refresh.
	/// </summary>
	public System.IDisposable BeginUpdate()
	{
		this.updateDepth++;
		return this.updateScope;
	}

	/// <summary>
	/// The invalidate, content-size and blank-slate work runs only when the outermost scope closes,
	/// so batches of adds and removes are refreshed once.
	/// </summary>
	public void EndUpdate()
	{
		this.updateDepth--;
		if (this.updateDepth == 0)
		{
			base.Invalidate();
			this.UpdateContentSize();
			this.UpdateBlankSlate();
		}
	}

	/// <summary>
	/// Clears the three lists directly rather than through SetSelected, so the controller's
	/// selection notification is not raised here.
	/// </summary>
	public void ClearAll()
	{
		using (this.BeginUpdate())
		{
			this.nodes.Clear();
			this.wires.Clear();
			this.selection.Clear();
		}
	}

	public void AddNode(ItemSource node)
	{
		using (this.BeginUpdate())
		{
			this.nodes.Add(node);
		}
	}

	/// <summary>
	/// Collapses the node first if it is the expanded one, so ShouldShowPorts never refers to a
	/// node that is gone. SetSelected raises a selection notification only when the node was
	/// selected. RemoveAll drops every reference-equal entry, duplicates included.
	/// </summary>
	public void RemoveNode(ItemSource node)
	{
		using (this.BeginUpdate())
		{
			if (this.expandedNode == node)
				this.expandedNode = null;
			this.SetSelected(node, false);
			this.nodes.RemoveAll((ItemSource other) => other == node);
		}
	}
	
	/// <summary>
	/// The empty scope exists only for its dispose: at depth zero it repaints and recomputes
	/// content size and the blank-slate state.
	/// </summary>
	public void RefreshNode(ItemSource node)
	{
		using (this.BeginUpdate())
		{
		}
	}

	/// <summary>
	/// Linear search by display name; returns the first match, or null when none matches or the
	/// list is empty.
	/// </summary>
	public ItemSource FindNodeByName(string name)
	{
		return System.Linq.Enumerable.FirstOrDefault<ItemSource>(this.nodes, (ItemSource node) => node.GetDisplayName() == name);
	}

	/// <summary>
	/// Returns the live list behind a read-only interface, so callers see later changes and must
	/// not hold it across edits they expect to be frozen.
	/// </summary>
	public System.Collections.Generic.IReadOnlyList<ItemSource> GetNodes()
	{
		return this.nodes;
	}

	public System.Collections.Generic.IReadOnlyList<LinkConfig> GetWires()
	{
		return this.wires;
	}

	/// <summary>
	/// Remembering the wire in newWire lets Connect find the wire the controller adds while
	/// handling Translate and select it.
	/// </summary>
	public void AddWire(LinkConfig wire)
	{
		using (this.BeginUpdate())
		{
			this.newWire = wire;
			this.wires.Add(wire);
		}
	}

	/// <summary>
	/// Clears the drag and hover references before removing, since OnDraw skips draggingWire and
	/// highlights hoveredWire and would otherwise keep treating a removed wire specially.
	/// </summary>
	public void RemoveWire(LinkConfig wire)
	{
		using (this.BeginUpdate())
		{
			if(this.draggingWire == wire)
				this.draggingWire = null;
			if(this.hoveredWire == wire)
				this.hoveredWire = null;
			this.SetSelected(wire, false);
			this.wires.RemoveAll((LinkConfig other) => other == wire);
		}
	}

	/// <summary>
	/// A wire not in the list is ignored; otherwise the empty scope triggers the usual refresh when
	/// it is the outermost one.
	/// </summary>
	public void RefreshWire(LinkConfig wire)
	{
		if (!this.wires.Contains(wire))
			return;
		using (this.BeginUpdate())
		{
		}
	}

	public bool GetShowAllPorts()
	{
		return this.showAllPorts;
	}

	/// <summary>
	/// Stops the hover timer and collapses any expanded node, because hover expansion only matters
	/// while ports are hidden and a pending timer could otherwise expand a node after the switch.
	/// </summary>
	public void SetShowAllPorts(bool show)
	{
		this.StopHoverTimer();
		this.SetExpandedNode(null);
		this.showAllPorts = show;
		base.Invalidate();
	}

	public bool GetIsBlankSlate()
	{
		return this.isBlankSlate;
	}

	/// <summary>
	/// Centre of grid cell column 1, row 0, using the same formula Relayout writes back. With a
	/// left column 200 wide and the default gaps and node size: X = 200 + 150 + 75 = 425, Y = 100 +
	/// 25 = 125.
	/// </summary>
	public Topten.GuiKit.Vector GetNewNodePosition()
	{
		return new Topten.GuiKit.Vector(this.GetLeftEnvWidth() + ColumnGap + this.nodeSize.Width / 2.0, this.RowGap + this.nodeSize.Height / 2.0);
	}

	/// <summary>
	/// Block ports are visible either for every node in show-all mode or only for the one node
	/// expanded by hovering.
	/// </summary>
	public bool ShouldShowPorts(ItemSource node)
	{
		if(GetShowAllPorts())
			return true;
		return node == this.expandedNode;
	}

	/// <summary>
	/// Only selected nodes, including their port areas, contribute; with only wires selected the
	/// bounds are empty and nothing scrolls.
	/// </summary>
	public void EnsureSelectionVisible()
	{
		if(!this.GetSelectionBounds().IsEmpty)
			base.EnsureVisible(this.GetSelectionBounds());
	}

	/// <summary>
	/// Returns early when the item is already the sole selection, so the controller is not notified
	/// twice. Passing null clears the selection and still notifies.
	/// </summary>
	public void SelectSingle(BaseMarker item)
	{
		if (this.selection.Count == 1 && this.selection[0] == item)
			return;
		this.selection.Clear();
		if(item!=null)
			this.selection.Add(item);
		this.NotifySelectionChanged();
	}

	/// <summary>
	/// No-op when the item is already in the requested state, which also keeps the list free of
	/// duplicates.
	/// </summary>
	public void SetSelected(BaseMarker item, bool selected)
	{
		if (this.selection.Contains(item) == selected)
			return;
		if(selected)
			this.selection.Add(item);
		else
			this.selection.Remove(item);
		this.NotifySelectionChanged();
	}

	public bool IsSelected(BaseMarker item)
	{
		return this.selection.Contains(item);
	}

	public System.Collections.Generic.IReadOnlyList<BaseMarker> GetSelectedItems()
	{
		return this.selection;
	}

	/// <summary>
	/// Builds a layout problem from the current graph, solves it, and writes grid positions back.
	/// When keepPositions is true, fixed blocks and environment ports that already have a value are
	/// pinned to their current cells; otherwise every block is left for the solver. When
	/// keepPositions is false, the wire leads are also reset afterwards.
	/// </summary>
	public void Relayout(bool keepPositions)
	{
		LayoutSolver solver = new LayoutSolver();
		double leftWidth = 0.0;
		// Solver keys: each block is keyed by its own object, left environment port i by the
		// integer i+1, and right environment port i by -(i+1), so the three groups never collide.
		// The second AddNode argument is 0 for blocks, -1 for left ports and 1 for right ports.
		foreach (ItemSource current in this.nodes)
		{
			switch (current.GetKind())
			{
			case ItemKind2.Block:
				solver.AddNode(current, 0);
				break;
			case ItemKind2.LeftEnv:
				for(int i=0; i < current.GetSecondaryCount(); i++) {
					solver.AddNode(i+1, -1);
					// leftWidth is taken from the left column's position X, but only while looping
					// over its ports, so a left column with no ports leaves leftWidth at 0.
					leftWidth = current.GetPosition().X;
				}
				break;
			case ItemKind2.RightEnv:
				for (int i = 0; i < current.GetCount(); i++)
				{
					solver.AddNode(-(i+1), 1);
				}
				break;
			}
		}
		foreach (ItemSource current in this.nodes)
		{
			switch (current.GetKind())
			{
			case ItemKind2.Block:
			{
				// Only fixed blocks are pinned, and only when keeping positions; every other block
				// stays free for the solver to place.
				if (!keepPositions || !current.IsFixed())
					break;
				// Inverts the write-back formula below to recover a cell. With leftWidth 200 and a
				// block centred at X 425: (425 - 200 - 150) / 300 = 0.25, truncated to 0, plus 1
				// gives column 1. Clamping keeps columns at 1 or more and rows at 0 or more.
				int column = (int)((current.GetPosition().X - leftWidth - ColumnGap) / (this.nodeSize.Width + this.ColumnGap)) + 1;
				int row = (int)((current.GetPosition().Y - this.RowGap) / (this.nodeSize.Height + this.RowGap));
				solver.SetPosition(current, System.Math.Max(column, 1), System.Math.Max(row, 0));
				break;
			}
			case ItemKind2.LeftEnv:
				for(int i =0; i < current.GetSecondaryCount(); i++) {
					double position = current.GetValue(i);
					// A port value of exactly 0.0 counts as not yet placed, so the solver chooses
					// that port's row; placed ports are pinned to column 0 at the row that
					// contains their centre.
					if (position != 0.0) {
						int row = (int)((position - this.RowGap) / (this.nodeSize.Height + this.RowGap));
						solver.SetPosition(i+1, 0, System.Math.Max(row, 0));
					}
				}
				break;
			case ItemKind2.RightEnv:
				for (int i = 0; i < current.GetCount(); i++)
				{
					double position = current.GetValue(i);
					if (position != 0.0)
					{
						int row = (int)((position - this.RowGap) / (this.nodeSize.Height + this.RowGap));
						solver.SetPosition(-(i+1), 0, System.Math.Max(row, 0));
					}
				}
				break;
			}
		}
		// Adds one edge per wire with both ends attached. Ends on environment columns are
		// converted to the integer keys used above, and a wire whose port can no longer be found
		// by name and unit (index -1) is skipped entirely.
		using (System.Collections.Generic.IEnumerator<LinkConfig> enumerator = this.wires.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				LinkConfig wire = enumerator.Current;
				if (wire.GetLeft() != null && wire.GetRight() != null)
				{
					object leftKey = wire.GetLeft();
					object rightKey = wire.GetRight();
					if (wire.GetLeft().GetKind() == ItemKind2.LeftEnv)
					{
						int index = wire.GetLeft().IndexOfSecondaryPair(wire.GetCaption(), wire.GetUnit());
						if (index < 0)
							continue;
						leftKey = index+1;
					}
					if(wire.GetRight().GetKind()==ItemKind2.RightEnv) {
						int index = wire.GetRight().IndexOfPair(wire.GetDescription(), wire.GetUnit());
						if(index < 0)
							continue;
						rightKey = -(index+1);
					}
					solver.AddEdge(leftKey, rightKey);
				}
			}
		}
		solver.Layout();
		// Only items the solver reports as movable are written back, so pinned items keep their
		// exact positions rather than being snapped to cell centres.
		foreach (ItemSource current in this.nodes)
		{
			switch (current.GetKind())
			{
			case ItemKind2.Block:
				if (solver.IsMovable(current))
				{
					System.ValueTuple<int, int> tuple = solver.GetPosition(current);
					int column = tuple.Item1;
					int row = tuple.Item2;
					// Cell centre: for column 1, row 0 with leftWidth 200: X = 200 + 150*1 + 150*0
					// + 75 = 425, Y = 100 + 150*0 + 25 = 125; each further column adds 300 and
					// each row 150.
					current.SetPosition(new Topten.GuiKit.Vector(leftWidth + this.ColumnGap * column + this.nodeSize.Width * (column - 1) + this.nodeSize.Width / 2.0, this.RowGap + (this.RowGap + this.nodeSize.Height) * row + this.nodeSize.Height / 2.0));
				}
				break;
			case ItemKind2.LeftEnv:
			{
				for(int i=0; i < current.GetSecondaryCount(); i++) {
					if(solver.IsMovable(i+1)) {
						int row = solver.GetPosition(i+1).Item2;
						// Environment ports only get a row; their value is the cell-centre Y, for
						// example row 2 gives 100 + 150*2 + 25 = 425.
						current.SetValue(i, this.RowGap + (this.RowGap + this.nodeSize.Height) * row + this.nodeSize.Height / 2.0);
					}
				}
				break;
			}
			case ItemKind2.RightEnv:
			{
				for (int i = 0; i < current.GetCount(); i++)
				{
					if (solver.IsMovable(-(i+1)))
					{
						int row = solver.GetPosition(-(i+1)).Item2;
						current.SetValue(i, this.RowGap + (this.RowGap + this.nodeSize.Height) * row + this.nodeSize.Height / 2.0);
					}
				}
				break;
			}
			}
		}
		// A full relayout also resets both lead lengths of every wire to 10.
		if (!keepPositions)
		{
			using (System.Collections.Generic.IEnumerator<LinkConfig> enumerator = this.wires.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					LinkConfig current = enumerator.Current;
					current.SetSpacing(10.0);
					current.SetPadding(10.0);
				}
			}
		}
		this.UpdateContentSize();
		base.Invalidate();
	}

	/// <summary>
	/// The view counts as blank when it has no blocks and no wires; environment columns alone do
	/// not count. It repaints and moves the add button only when the state actually flips.
	/// </summary>
	private void UpdateBlankSlate()
	{
		bool isEmpty = System.Linq.Enumerable.Count<ItemSource>(this.nodes, (ItemSource node) => node.GetKind() == ItemKind2.Block) == 0 && this.wires.Count == 0;
		if (this.isBlankSlate != isEmpty)
		{
			this.isBlankSlate = isEmpty;
			base.Invalidate();
			this.UpdateAddButton();
		}
	}

	/// <summary>
	/// In the blank state the add button sits at a fixed spot: horizontally centred at Y 100 and
	/// the size of a node. For a visible width of 800 its left edge is 400 - 75 = 325. Otherwise
	/// the button is hidden until hovering over an empty cell sets it.
	/// </summary>
	private void UpdateAddButton()
	{
		if (this.isBlankSlate)
			this.addButtonBounds = new Topten.GuiKit.Rectangle?(new Topten.GuiKit.Rectangle(base.VisibleBounds.Width / 2.0 - this.nodeSize.Width / 2.0, 100.0, this.nodeSize.Width, this.nodeSize.Height));
		else
			this.addButtonBounds = default(Topten.GuiKit.Rectangle?);
	}

	/// <summary>
	/// Throughout this class, IsAlternate marks the input side of a port. The method builds a
	/// reference with the same fields as the queried port and compares it with hoveredPort.
	/// </summary>
	private bool IsPortHovered(ItemSource node, int index, bool isInput)
	{
		ItemReference port = new ItemReference { Source = node, Index = index, IsAlternate = isInput };
		return this.hoveredPort == port;
	}

	public ItemReference GetHoveredPort()
	{
		return this.hoveredPort;
	}

	/// <summary>
	/// Skips drawing when the wire's padded bounds are off screen. The path is a straight lead from
	/// the port to the curve start, the cubic curve, and a lead from the curve end to the far port;
	/// each lead is added only when its ends differ. Callers pass the wire's enabled flag as
	/// dashed.
	/// </summary>
	private void DrawWire(SkiaSharp.SKCanvas canvas, RackView.WireGeometry geometry, Topten.GuiKit.Color color, bool dashed, bool marked)
	{
		if (!base.VisibleBounds.IntersectsWith(geometry.GetBoundsWithMargin()))
			return;
		using (SkiaSharp.SKPath skpath = new SkiaSharp.SKPath())
		{
			using (SkiaSharp.SKPaint skpaint = new SkiaSharp.SKPaint
			{
				Color = color.ToSK(),
				IsStroke = true,
				StrokeWidth = 2f,
				IsAntialias = true
			})
			{
				if (dashed)
					skpaint.PathEffect = SkiaSharp.SKPathEffect.CreateDash(new float[]
					{
						8f,
						4f
					}, 2f);
				skpath.MoveTo(geometry.startPoint.ToSK());
				if(geometry.startPoint != geometry.curve.Start)
					skpath.LineTo(geometry.curve.Start.ToSK());
				skpath.CubicTo(geometry.curve.ControlPoint1.ToSK(), geometry.curve.ControlPoint2.ToSK(), geometry.curve.End.ToSK());
				if (geometry.endPoint!=geometry.curve.End)
					skpath.LineTo(geometry.endPoint.ToSK());
				canvas.DrawPath(skpath, skpaint);
			}
		}
		if (!dashed)
		{
			Topten.GuiKit.Vector v = geometry.PointAlong(0.5);
			// The arrow tip sits 8 units ahead of the curve midpoint along the local direction,
			// which is estimated from points at t 0.49 and 0.51.
			Topten.GuiKit.Vector v2 = (geometry.PointAlong(0.51) - geometry.PointAlong(0.49)).Normalized*8.0;
			Topten.GuiKit.Vector vector = v + v2;
			using (SkiaSharp.SKPath arrowPath = new SkiaSharp.SKPath())
			{
				using (SkiaSharp.SKPaint arrowPaint = new SkiaSharp.SKPaint
				{
					Color = color.ToSK(),
					IsStroke = false,
					StrokeWidth = 2f,
					IsAntialias = true
				})
				{
					arrowPath.MoveTo(vector.ToSK());
					// Rotating the tip about the midpoint by plus and minus 2π/3 radians (120
					// degrees) gives the other two corners of an equilateral arrowhead.
					arrowPath.LineTo(Topten.GuiKit.Vector.Rotate(vector, v, 2.0943951023931953).ToSK());
					arrowPath.LineTo(Topten.GuiKit.Vector.Rotate(vector, v, -2.0943951023931953).ToSK());
					arrowPath.Close();
					canvas.DrawPath(arrowPath, arrowPaint);
					// A marked wire gets a small dot beside the arrowhead, placed by rotating the
					// tip 36 degrees about the midpoint.
					if (marked)
						canvas.DrawOval(Topten.GuiKit.Vector.Rotate(vector, v, -0.6283185307179586).ToSK(), new SkiaSharp.SKSize(2f, 2f), arrowPaint);
				}
			}
		}
	}
	
	/// <summary>
	/// Draws each handle twice, first filled and then outlined in the focused wire colour. Handles
	/// of radius 3 mark the curve ends and appear only where a lead segment exists; handles of
	/// radius 5 mark the two port ends.
	/// </summary>
	private void DrawWireHandles(SkiaSharp.SKCanvas canvas, RackView.WireGeometry geometry)
	{
		using (SkiaSharp.SKPaint skpaint = new SkiaSharp.SKPaint())
		{
			skpaint.Color = this.wireTheme.HandleFillColor.ToSK();
			skpaint.IsStroke = false;
			skpaint.IsAntialias = true;
			if (geometry.startPoint != geometry.curve.Start)
				canvas.DrawCircle((float)geometry.curve.Start.X, (float)geometry.curve.Start.Y, 3f, skpaint);
			if (geometry.endPoint != geometry.curve.End)
				canvas.DrawCircle((float)geometry.curve.End.X, (float)geometry.curve.End.Y, 3f, skpaint);
			canvas.DrawCircle((float)geometry.startPoint.X, (float)geometry.startPoint.Y, 5f, skpaint);
			canvas.DrawCircle((float)geometry.endPoint.X, (float)geometry.endPoint.Y, 5f, skpaint);
		}
		// stroke
		using (SkiaSharp.SKPaint skpaint = new SkiaSharp.SKPaint())
		{
			skpaint.Color = this.wireTheme.Colors.Resolve(Topten.GuiKit.ControlState.Focused).ToSK();
			skpaint.IsStroke = true;
			skpaint.StrokeWidth = 2.0f;
			skpaint.IsAntialias = true;
			if (geometry.startPoint != geometry.curve.Start)
				canvas.DrawCircle((float)geometry.curve.Start.X, (float)geometry.curve.Start.Y, 3f, skpaint);
			if (geometry.endPoint != geometry.curve.End)
				canvas.DrawCircle((float)geometry.curve.End.X, (float)geometry.curve.End.Y, 3f, skpaint);
			canvas.DrawCircle((float)geometry.startPoint.X, (float)geometry.startPoint.Y, 5f, skpaint);
			canvas.DrawCircle((float)geometry.endPoint.X, (float)geometry.endPoint.Y, 5f, skpaint);
		}
	}

	/// <summary>
	/// Rightmost extent of everything except right columns, plus a 20 unit margin. A left column
	/// contributes its width, since its bounds start at 0.
	/// </summary>
	private double GetContentRightEdge()
	{
		double right = 0.0;
		foreach (ItemSource current in System.Linq.Enumerable.Where(this.nodes, (ItemSource node) => node.GetKind() != ItemKind2.RightEnv))
		{
			right = System.Math.Max(right, this.GetNodeBounds(current, false).Right + 20.0);
		}
		return right;
	}

	/// <summary>
	/// Sets the scrollable content size from the model. Height is the largest of the environment
	/// port centres plus half a port, and of block bottoms plus the full output-port area whether
	/// or not ports are shown. Width is the left column width or block right edge, plus the right
	/// column width and 20; height gets 50 more. It does nothing until the theme is loaded.
	/// </summary>
	private void UpdateContentSize()
	{
		if (this.theme == null)
			return;
		Topten.GuiKit.Size size = Topten.GuiKit.Size.Empty;
		double rightWidth = 0.0;
		foreach (ItemSource current in this.nodes)
		{
			switch (current.GetKind())
			{
			case ItemKind2.LeftEnv:
				for (int i = 0; i < current.GetSecondaryCount(); i++)
				{
					size.Height = System.Math.Max(size.Height, current.GetValue(i) + this.leftEnvTheme.PortHeight / 2.0);
				}
				size.Width = System.Math.Max(size.Width, current.GetPosition().X);
				break;
			case ItemKind2.RightEnv:
				for (int i = 0; i < current.GetCount(); i++)
				{
					size.Height = System.Math.Max(size.Height, current.GetValue(i) + this.rightEnvTheme.PortHeight / 2.0);
				}
				rightWidth = System.Math.Max(rightWidth, current.GetPosition().X);
				break;
			case ItemKind2.Block:
			{
				Topten.GuiKit.Rectangle rectangle = this.GetNodeBounds(current, false);
				size.Width = System.Math.Max(size.Width, rectangle.Right);
				size.Height = System.Math.Max(size.Height, rectangle.Bottom + this.outputPortsTheme.Padding.Height + current.GetSecondaryCount() * this.outputPortsTheme.PortHeight);
				break;
			}
			}
		}
		size.Width += rightWidth + 20.0;
		size.Height += 50.0;
		// While a gesture runs the size can only grow, so dragging something inward does not
		// shrink the content under the pointer.
		if(this.activeGesture!=null) {
			size.Width = System.Math.Max(size.Width, this.ContentSize.Width);
			size.Height = System.Math.Max(size.Height, this.ContentSize.Height);
		}
		base.ContentSize = size;
	}

	/// <summary>
	/// Left column: spans X 0 up to its position X, which serves as its width, and the full visible
	/// height. Right column: position X is also its width, and its left edge is the visible width
	/// minus that width, pushed right to the content edge if needed. For example, visible width
	/// 1000, column width 200 and content edge 900 put it at 900 rather than 800. Blocks are
	/// node-size rectangles centred on their position.
	/// </summary>
	private Topten.GuiKit.Rectangle GetNodeBounds(ItemSource node, bool includePorts)
	{
		switch (node.GetKind())
		{
		case ItemKind2.LeftEnv:
			return new Topten.GuiKit.Rectangle(0.0, base.VisibleBounds.Top, node.GetPosition().X, base.VisibleBounds.Height);
		case ItemKind2.RightEnv:
		{
			double x = base.VisibleBounds.Width - node.GetPosition().X;
			double minLeft = this.GetContentRightEdge();
			return new Topten.GuiKit.Rectangle(System.Math.Max(x, minLeft), base.VisibleBounds.Top, node.GetPosition().X, base.VisibleBounds.Height);
		}
		case ItemKind2.Block:
		{
			Topten.GuiKit.Rectangle result = new Topten.GuiKit.Rectangle(node.GetPosition() - this.nodeSize / 2.0, this.nodeSize);
			if (includePorts)
			{
				// With ports shown, the bounds grow upward by the input list and downward by the
				// output list.
				double above = this.ShouldShowPorts(node) ? (node.GetCount() * this.inputPortsTheme.PortHeight + this.inputPortsTheme.Padding.Height) : 0.0;
				double below = this.ShouldShowPorts(node) ? (node.GetSecondaryCount() * this.inputPortsTheme.PortHeight + this.outputPortsTheme.Padding.Height) : 0.0;
				result.Top -= above;
				result.Bottom += above + below;
			}
			return result;
		}
		default:
			throw new System.InvalidOperationException();
		}
	}

	/// <summary>
	/// Hit area of one port row. Block inputs are stacked upward from the block top, with index 0
	/// farthest up: with 3 inputs, row height 20, bottom padding 4 and block top 100, index 0
	/// starts at 100 - 4 - 60 = 36 and index 2 at 76. Outputs are stacked down from the block
	/// bottom. Returns an empty rectangle for hidden block ports or out-of-range indices.
	/// </summary>
	private Topten.GuiKit.Rectangle GetPortBounds(ItemSource node, bool isInput, int index)
	{
		Topten.GuiKit.Rectangle rectangle = GetNodeBounds(node, false);
		switch (node.GetKind())
		{
		case ItemKind2.Block:
			if (isInput)
			{
				if (this.ShouldShowPorts(node) && index >= 0 && index < node.GetCount())
				{
					rectangle.Top -= this.inputPortsTheme.Padding.Bottom + (node.GetCount() - index) * this.inputPortsTheme.PortHeight;
					rectangle.Height = this.inputPortsTheme.PortHeight;
					return rectangle;
				}
			}
			else
			{
				if (this.ShouldShowPorts(node) && index >= 0 && index < node.GetSecondaryCount())
				{
					rectangle.Top = rectangle.Bottom + this.outputPortsTheme.Padding.Top + index * this.outputPortsTheme.PortHeight;
					rectangle.Height = this.outputPortsTheme.PortHeight;
					return rectangle;
				}
			}
			break;
		case ItemKind2.LeftEnv:
			// Left column rows leave the outer 10 units free; that strip is where HitTestEnvPort
			// starts a slide instead of a wire.
			rectangle.Left += 10.0;
			rectangle.Width -= 10.0;
			rectangle.Top = node.GetValue(index) - this.leftEnvTheme.PortHeight / 2.0;
			rectangle.Height = this.leftEnvTheme.PortHeight;
			return rectangle;
		case ItemKind2.RightEnv:
			// Right column rows give up their outermost 10 units, which is where HitTestEnvPort's
			// strip sits for this column.
			rectangle.Width -= 10.0;
			rectangle.Top = node.GetValue(index) - this.rightEnvTheme.PortHeight / 2.0;
			rectangle.Height = this.rightEnvTheme.PortHeight;
			return rectangle;
		}
		return Topten.GuiKit.Rectangle.Empty;
	}

	/// <summary>
	/// Unpacks a reference; IsAlternate is passed as isInput, matching the convention above.
	/// </summary>
	private Topten.GuiKit.Vector? GetPortPosition(ItemReference port)
	{
		if (port == null)
			return null;
		return GetPortPosition(port.Source, port.IsAlternate, port.Index);
	}

	/// <summary>
	/// Anchor point of a wire on a port. Left columns only have outputs on their inner right edge
	/// and right columns only inputs on their inner left edge, each at the port's stored Y. A block
	/// with hidden ports returns the middle of its left or right side for any index, so all its
	/// wires meet there. Expanded ports are inset by WireIntrude and centred on their row, matching
	/// GetPortBounds.
	/// </summary>
	private Topten.GuiKit.Vector? GetPortPosition(ItemSource node, bool isInput, int index)
	{
		if (node == null)
			return default(Topten.GuiKit.Vector?);
		Topten.GuiKit.Rectangle value = this.GetNodeBounds(node, false);
		switch (node.GetKind())
		{
		case ItemKind2.LeftEnv:
			if (!isInput && index >= 0)
				return new Topten.GuiKit.Vector(value.Right, node.GetValue(index));
			return null;
		case ItemKind2.RightEnv:
			if (isInput && index >= 0)
				return new Topten.GuiKit.Vector(value.Left, node.GetValue(index));
			return null;
		case ItemKind2.Block:
			if (isInput)
			{
				if (!this.ShouldShowPorts(node))
					return new Topten.GuiKit.Vector(value.Left, value.Center.Y);
				RackView.ThemeDataComponentPorts inputTheme = this.inputPortsTheme;
				if (index >= 0)
					return new Topten.GuiKit.Vector(value.Left + inputTheme.WireIntrude, value.Top - inputTheme.Padding.Bottom - (node.GetCount() - index) * inputTheme.PortHeight + inputTheme.PortHeight / 2.0);
			}
			else
			{
				if (!this.ShouldShowPorts(node))
					return new Topten.GuiKit.Vector(value.Right, value.Center.Y);
				RackView.ThemeDataComponentPorts outputTheme = this.outputPortsTheme;
				if (index >= 0)
					return new Topten.GuiKit.Vector(value.Right - outputTheme.WireIntrude, value.Bottom + outputTheme.Padding.Top + index * outputTheme.PortHeight + outputTheme.PortHeight / 2.0);
			}
			return null;
		default:
			throw new System.InvalidOperationException();
		}
	}

	/// <summary>
	/// Inputs are found with IndexOfPair and outputs with IndexOfSecondaryPair; a missing port
	/// yields -1, which only the hidden-ports block case still turns into a position.
	/// </summary>
	private Topten.GuiKit.Vector? GetPortPosition(ItemSource node, string unit, string name, bool isInput)
	{
		if (node == null)
			return default(Topten.GuiKit.Vector?);
		int index = isInput ? node.IndexOfPair(name, unit) : node.IndexOfSecondaryPair(name, unit);
		return GetPortPosition(node, isInput, index);
	}

	/// <summary>
	/// Null when either end cannot be placed. The bend comes from GetOffset in show-all mode and
	/// from GetScale otherwise, so each mode keeps its own vertical shift. Both curve ends move
	/// down by the bend: start (100, 50) with spacing 10 and bend 5 gives a curve start of (110,
	/// 55), and the end moves left by the padding.
	/// </summary>
	private RackView.WireGeometry? GetWireGeometry(LinkConfig wire)
	{
		Topten.GuiKit.Vector v;
		Topten.GuiKit.Vector v2;
		if (!GetWireEnds(wire, out v, out v2))
			return default(RackView.WireGeometry?);
		double bend;
		if (GetShowAllPorts())
			bend = wire.GetOffset();
		else
			bend = wire.GetScale();
		
		return new RackView.WireGeometry
		{
			startPoint = v,
			curve = this.CreateCurve(v + new Topten.GuiKit.Vector(wire.GetSpacing(), bend), v2 - new Topten.GuiKit.Vector(wire.GetPadding(), -bend)),
			endPoint = v2
		};
	}

	/// <summary>
	/// Variant for live previews: the lead lengths are given and the leads are horizontal, with no
	/// bend.
	/// </summary>
	private RackView.WireGeometry GetWireGeometry(Topten.GuiKit.Vector start, Topten.GuiKit.Vector end, double startWidth, double endWidth)
	{
		return new RackView.WireGeometry
		{
			startPoint = start,
			curve = this.CreateCurve(start + new Topten.GuiKit.Vector(startWidth, 0.0), end - new Topten.GuiKit.Vector(endWidth, 0.0)),
			endPoint = end
		};
	}

	/// <summary>
	/// The geometry always runs from output to input: when the fixed port is an input, it becomes
	/// the end and the pointer or candidate port becomes the start. With no candidate, the free end
	/// follows the pointer.
	/// </summary>
	private RackView.WireGeometry GetDragWireGeometry(ItemReference from, ItemReference to, Topten.GuiKit.Vector point, double startWidth, double endWidth)
	{
		Topten.GuiKit.Vector? v = this.GetPortPosition(from);
		Topten.GuiKit.Vector one;
		if(to!=null)
			one = this.GetPortPosition(to).Value;
		else
			one = point;
		Topten.GuiKit.Vector vector = one;
		if (from.IsAlternate)
			return this.GetWireGeometry(vector, v.Value, startWidth, endWidth);
		return this.GetWireGeometry(v.Value, vector, startWidth, endWidth);
	}

	/// <summary>
	/// Builds a horizontal S-curve. The control-point reach is 1.5 times the horizontal gap, at
	/// least 100. For forward wires, a reach larger than half the gap is set to half the gap times
	/// a factor from 1 to 1.5 that grows with vertical separation up to 50. For example, from X 0
	/// to X 300 with no rise, the reach is 450, which becomes 150; with a rise of 50 it becomes
	/// 225.
	/// </summary>
	private Topten.GuiKit.Bezier CreateCurve(Topten.GuiKit.Vector start, Topten.GuiKit.Vector end)
	{
		Topten.GuiKit.Vector[] points;
		double reach = System.Math.Abs(start.X - end.X) * 1.5;
		if (reach < 100.0)
			reach = 100.0;
		if (end.X > start.X && reach > (end.X - start.X) / 2.0)
		{
			double factor = 1.0 + 0.5 * System.Math.Min(System.Math.Abs(start.Y - end.Y), 50.0) / 50.0;
			reach = (end.X - start.X) / 2.0 * factor;
		}
		points = new Topten.GuiKit.Vector[] {start,
		                       		start+new Topten.GuiKit.Vector(reach, 0.0), 
		                       		end-new Topten.GuiKit.Vector(reach, 0.0),
		                       		end	
		                       	};
				
		// Backward wires bulge outward by a quarter of the overlap and are pushed vertically by
		// the same amount, scaled by up to 3 when the ends are level. Start (300, 0) and end (100,
		// 20): reach 300, shift 50, scaled by 1 + 2*30/50 = 2.2 to 110, so the first control point
		// moves to (650, 110) and the second to (-250, -90).
		if (points[3].X < points[0].X)
		{
			double shift = (points[0].X - points[3].X) * 0.25;
			points[1].X += shift;
			points[2].X -= shift;
			double dy = points[3].Y - points[0].Y;
			double absDy = System.Math.Abs(dy);
			if (absDy < 50.0)
				shift *= 1.0 + 2.0 * (50.0 - absDy) / 50.0;
			if (dy > 0.0)
			{
				points[1].Y += shift;
				points[2].Y -= shift;
			}
			else
			{
				points[1].Y -= shift;
				points[2].Y += shift;
			}
		}
		return new Topten.GuiKit.Bezier(points);
	}

	/// <summary>
	/// Resolves the output end on the left node and the input end on the right node from the wire's
	/// unit and names; false if either node is missing or either position cannot be found.
	/// </summary>
	private bool GetWireEnds(LinkConfig wire, out Topten.GuiKit.Vector start, out Topten.GuiKit.Vector end)
	{
		start = Topten.GuiKit.Vector.Zero;
		end = Topten.GuiKit.Vector.Zero;
		LinkConfig value = wire;
		ItemSource left = value.GetLeft();
		ItemSource right = value.GetRight();
		if (left == null || right == null)
			return false;
		Topten.GuiKit.Vector? leftPosition = GetPortPosition(left, value.GetUnit(), value.GetCaption(), false);
		Topten.GuiKit.Vector? rightPosition = GetPortPosition(right, value.GetUnit(), value.GetDescription(), true);
		if (!leftPosition.HasValue || !rightPosition.HasValue)
			return false;
		start = leftPosition.Value;
		end = rightPosition.Value;
		return true;
	}

	/// <summary>
	/// Lays out count buttons of 16 units with 2 unit gaps, centred on the node and 4 units above
	/// its bottom. With 3 buttons and centre X 100: left = 100 - 24 - 2 = 74, then 92 and 110,
	/// spanning 74 to 126.
	/// </summary>
	private Topten.GuiKit.Rectangle GetButtonBounds(Topten.GuiKit.Rectangle nodeBounds, int count, int index)
	{
		Topten.GuiKit.Rectangle result = nodeBounds;
		result.Left = nodeBounds.Center.X - count * 16.0 / 2.0;
		if (count > 1)
			result.Left -= (count - 1) * 2.0 / 2.0;
		result.Left += index * 18.0;
		result.Top = result.Bottom - 16.0 - 4.0;
		result.Width = 16.0;
		result.Height = 16.0;
		return result;
	}

	/// <summary>
	/// Each button is tested one unit larger on every side; returns the button index, or -1 when
	/// there are no buttons or none contains the point.
	/// </summary>
	private int HitTestButton(ItemSource node, Topten.GuiKit.Vector point)
	{
		int count = node.GetHintCount();
		if (count == 0)
			return -1;
		Topten.GuiKit.Rectangle nodeBounds = this.GetNodeBounds(node, false);
		for (int i = 0; i < count; i++)
		{
			Topten.GuiKit.Rectangle value = this.GetButtonBounds(nodeBounds, count, i);
			if (value.Inflate(1.0, 1.0).Contains(point))
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Scans from the end of the list so later entries win. blocksOnly skips the environment
	/// columns, and includePorts extends blocks over their visible port lists.
	/// </summary>
	private ItemSource HitTestNode(Topten.GuiKit.Vector point, bool blocksOnly, bool includePorts)
	{
		for (int i = this.nodes.Count - 1; i >= 0; i--)
		{
			if (this.nodes[i].GetKind() == ItemKind2.Block || !blocksOnly)
			{
				if (this.GetNodeBounds(this.nodes[i], includePorts).Contains(point))
				{
					return this.nodes[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// A wire is hit within 8 units of either lead segment or of the curve; wires later in the list
	/// are tested first.
	/// </summary>
	private LinkConfig HitTestWire(Topten.GuiKit.Vector point)
	{
		for (int i = this.wires.Count - 1; i >= 0; i--)
		{
			LinkConfig wire = this.wires[i];
			RackView.WireGeometry? value = this.GetWireGeometry(wire);
			if (value.HasValue)
			{
				if (Topten.GuiKit.Line.DistancePointToSegment(value.Value.startPoint, value.Value.curve.Start, point) < 8.0)
					return wire;
				RackView.WireGeometry geometry = value.Value;
				if (geometry.curve.HitTest(point, 8.0))
					return wire;
				if (Topten.GuiKit.Line.DistancePointToSegment(value.Value.curve.End, value.Value.endPoint, point) < 8.0)
					return wire;
			}
		}
		return null;
	}

	/// <summary>
	/// Only selected wires have handles. The hit radius is 5 for a mouse and 20 for touch, and
	/// touch targets for the port ends sit 10 units outward. Tests run in order: start port end,
	/// end port end, then the two curve-end handles placed like GetWireGeometry places them.
	/// isHandle is true for a curve-end handle, which resizes a lead, and false for a port end,
	/// which starts a reconnect.
	/// </summary>
	private LinkConfig HitTestWireHandle(Topten.GuiKit.Vector point, Topten.GuiKit.PointerKind pointerKind, out bool isStart, out bool isHandle)
	{
		int radius = (pointerKind == Topten.GuiKit.PointerKind.Mouse) ? 5 : 20;
		foreach (LinkConfig wire in this.selection.OfType<LinkConfig>())
		{
			Topten.GuiKit.Vector start;
			Topten.GuiKit.Vector end;
			if (this.GetWireEnds(wire, out start, out end))
			{
				int inset = (pointerKind == Topten.GuiKit.PointerKind.Mouse) ? 0 : 10;
				Topten.GuiKit.Vector offset = start - new Topten.GuiKit.Vector(inset, 0.0) - point;
				if ((double)offset.Magnitude < radius)
				{
					isStart = true;
					isHandle = false;
					return wire;
				}
				offset = end + new Topten.GuiKit.Vector(inset, 0.0) - point;
				if ((double)offset.Magnitude < radius)
				{
					isStart = false;
					isHandle = false;
					return wire;
				}
				double bend = GetShowAllPorts() ? wire.GetOffset() : wire.GetScale();
				start += new Topten.GuiKit.Vector(wire.GetSpacing(), bend);
				offset = start - point;
				if ((double)offset.Magnitude < radius)
				{
					isStart = true;
					isHandle = true;
					return wire;
				}
				end -= new Topten.GuiKit.Vector(wire.GetPadding(), -bend);
				offset = end - point;
				if ((double)offset.Magnitude < radius)
				{
					isStart = false;
					isHandle = true;
					return wire;
				}
			}
		}
		isStart = false;
		isHandle = false;
		return null;
	}

	/// <summary>
	/// Inputs are checked before outputs. Right-column inputs and left-column outputs are always
	/// tested, because those columns always show their ports; block ports only when shown.
	/// </summary>
	private ItemReference HitTestNodePort(ItemSource node, Topten.GuiKit.Vector point)
	{
		if (this.ShouldShowPorts(node) || node.GetKind() == ItemKind2.RightEnv)
		{
			for (int i = 0; i < node.GetCount(); i++)
			{
				Topten.GuiKit.Rectangle rectangle = this.GetPortBounds(node, true, i);
				if (rectangle.Contains(point))
				{
					return new ItemReference
					{
						Source = node,
						IsAlternate = true,
						Index = i
					};
				}
			}
		}
		if (this.ShouldShowPorts(node) || node.GetKind() == ItemKind2.LeftEnv)
		{
			for (int i = 0; i < node.GetSecondaryCount(); i++)
			{
				if (this.GetPortBounds(node, false, i).Contains(point))
				{
					return new ItemReference
					{
						Source = node,
						IsAlternate = false,
						Index = i
					};
				}
			}
		}
		return null;
	}

	/// <summary>
	/// First port hit, scanning nodes from last to first.
	/// </summary>
	private ItemReference HitTestPort(Topten.GuiKit.Vector point)
	{
		for (int i = this.nodes.Count - 1; i >= 0; i--)
		{
			ItemReference port = this.HitTestNodePort(this.nodes[i], point);
			if (port != null)
			{
				return port;
			}
		}
		return null;
	}

	/// <summary>
	/// A direct hit on a port is accepted only if it is on another node, faces the other way, has
	/// the same display name and the controller allows it. Otherwise, with the pointer anywhere
	/// over a node (ports included), the first opposite-side port whose label equals the dragged
	/// port's name and that the controller accepts is returned. A rejected direct hit still falls
	/// through to this search.
	/// </summary>
	private ItemReference FindDropTarget(ItemReference from, Topten.GuiKit.Vector point)
	{
		ItemReference port = this.HitTestPort(point);
		if (port != null)
		{
			if (port.Source == from.Source)
				return null;
			if (port.IsAlternate == from.IsAlternate)
				return null;
			if (port.GetDisplayName() != from.GetDisplayName())
				return null;
			if(this.CanConnect(from, port))
				return port;
		}
		ItemSource node = this.HitTestNode(point, false, true);
		if (node != null)
		{
			if (from.IsAlternate)
			{
				for(int i=0; i<node.GetSecondaryCount(); i++) {
					if(node.GetSecondaryLabel(i) == from.GetDisplayName()) {
						ItemReference target = new ItemReference
						{
							Source = node,
							Index = i,
							IsAlternate = false
						};
						if (CanConnect(from, target))
							return target;
					}
				}
			}
			else
			{
				for (int i = 0; i < node.GetCount(); i++)
				{

					if (node.GetLabel(i) == from.GetDisplayName())
					{
						ItemReference target = new ItemReference
						{
							Source = node,
							Index = i,
							IsAlternate = true
						};
						if (CanConnect(from, target))
							return target;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the environment port whose outer strip, 10 units wide for a mouse or 40 for touch, is
	/// under the point. This strip starts a port slide rather than a wire. Each column's whole
	/// strip is checked first, then each port row inside it.
	/// </summary>
	private ItemReference HitTestEnvPort(Topten.GuiKit.Vector point, Topten.GuiKit.PointerKind pointerKind)
	{
		for (int i = this.nodes.Count - 1; i >= 0; i--)
		{
			ItemSource node = this.nodes[i];
			Topten.GuiKit.Rectangle leftArea;
			Topten.GuiKit.Rectangle rightArea;
			switch (node.GetKind())
			{
			case ItemKind2.Block:
				continue;
			case ItemKind2.LeftEnv:
				leftArea = this.GetNodeBounds(node, false);
				leftArea.Width = ((pointerKind == Topten.GuiKit.PointerKind.Mouse) ? 10 : 40);
				if (!leftArea.Contains(point))
					continue;
				for (int j = 0; j < node.GetSecondaryCount(); j++)
				{

					leftArea.Top = node.GetValue(j) - this.leftEnvTheme.PortHeight / 2.0;
					leftArea.Height = this.leftEnvTheme.PortHeight;
					if (leftArea.Contains(point))
					{
						return new ItemReference
						{
							Source = node,
							IsAlternate = false,
							Index = j
						};
					}
				}
				continue;
			case ItemKind2.RightEnv:
				break;
			default:
				continue;
			}
			rightArea = this.GetNodeBounds(node, false);
			rightArea.Left = rightArea.Right - ((pointerKind == Topten.GuiKit.PointerKind.Mouse) ? 10 : 40);
			rightArea.Width = ((pointerKind == Topten.GuiKit.PointerKind.Mouse) ? 10 : 40);
			if (rightArea.Contains(point))
			{
				for (int k = 0; k < node.GetCount(); k++)
				{

					rightArea.Top = node.GetValue(k) - this.rightEnvTheme.PortHeight / 2.0;
					rightArea.Height = this.rightEnvTheme.PortHeight;
					if (rightArea.Contains(point))
					{
						return new ItemReference
						{
							Source = node,
							IsAlternate = true,
							Index = k
						};
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// True within 5 units of a column's inner edge at any height; this edge starts a column
	/// resize.
	/// </summary>
	private ItemSource HitTestEnvEdge(Topten.GuiKit.Vector point)
	{
		foreach (ItemSource node in this.nodes)
		{
			switch (node.GetKind())
			{
			case ItemKind2.LeftEnv:
				if (System.Math.Abs(this.GetNodeBounds(node, false).Right - point.X) < 5.0)
					return node;
				break;
			case ItemKind2.RightEnv:
				if (System.Math.Abs(this.GetNodeBounds(node, false).Left - point.X) < 5.0)
					return node;
				break;
			}
		}
		return null;
	}

	/// <summary>
	/// Repaints only on an actual change.
	/// </summary>
	private void SetExpandedNode(ItemSource node)
	{
		if (expandedNode == node)
			return;
		expandedNode = node;
		base.Invalidate();
	}

	/// <summary>
	/// Width of the first left column, or 0 if there is none; this is the X origin of the block
	/// grid.
	/// </summary>
	private double GetLeftEnvWidth()
	{
		
		foreach (ItemSource current in this.nodes)
		{
			if (current.GetKind() == ItemKind2.LeftEnv)
				return current.GetPosition().X;
		}
		return 0.0;
	}

	/// <summary>
	/// start picks the output port on the left node, otherwise the input port on the right node;
	/// Index is -1 when the name and unit no longer match a port.
	/// </summary>
	private ItemReference GetWireEnd(LinkConfig wire, bool start)
	{
		if (start)
			return new ItemReference
			{
				Source = wire.GetLeft(),
				IsAlternate = false,
				Index = wire.GetLeft().IndexOfSecondaryPair(wire.GetCaption(), wire.GetUnit())
			};
		return new ItemReference
		{
			Source = wire.GetRight(),
			IsAlternate = true,
			Index = wire.GetRight().IndexOfPair(wire.GetDescription(), wire.GetUnit())
		};
	}

	/// <summary>
	/// Union of selected nodes' bounds including port areas; wires are ignored, and the result is
	/// empty when no node is selected.
	/// </summary>
	private Topten.GuiKit.Rectangle GetSelectionBounds()
	{
		Topten.GuiKit.Rectangle result = Topten.GuiKit.Rectangle.Empty;
		foreach (ItemSource item in this.selection.OfType<ItemSource>())
		{
			Topten.GuiKit.Rectangle rectangle = this.GetNodeBounds(item, true);
			if (result.IsEmpty)
			{
				result = rectangle;
			}
			else
			{
				result = Topten.GuiKit.Rectangle.Union(result, rectangle);
			}
		}
		return result;
	}

	/// <summary>
	/// Arms the hover expansion, except in show-all mode. The collapse check uses hoverPoint as
	/// stored by the previous call, before it is updated below. The timer is created once and is
	/// restarted on every call; when it fires it expands the block under the last point, ignoring
	/// port areas.
	/// </summary>
	private void StartHoverTimer(Topten.GuiKit.Vector point)
	{
		if (this.GetShowAllPorts())
			return;
		ItemSource node = this.HitTestNode(this.hoverPoint, true, true);
		if (node != this.expandedNode)
		{
			this.SetExpandedNode(null);
		}
		if (this.hoverTimer == null)
		{
			this.hoverTimer = new Topten.GuiKit.Timer(0.5, delegate
			{
				ItemSource hovered = this.HitTestNode(this.hoverPoint, true, false);
				if (hovered != null)
				{
					this.SetExpandedNode(hovered);
				}
			}, true);
		}
		this.hoverPoint = point;
		this.hoverTimer.Restart();
	}

	/// <summary>
	/// Safe to call before the timer has ever been created.
	/// </summary>
	private void StopHoverTimer()
	{
		Topten.GuiKit.Timer timer = this.hoverTimer;
		if (timer == null)
			return;
		timer.Stop();
	}

	/// <summary>
	/// Snaps the point to the grid cell under it and returns that cell if it is free. With left
	/// width 200 and point (400, 130): column (400 - 350) / 300 truncates to 0, row (130 - 100) /
	/// 150 to 0, giving cell (350, 100, 150, 50). Casting truncates toward zero, so a point in the
	/// gap just left of a cell also yields column 0; the Contains test rejects points in gaps.
	/// Cells touching the right column or overlapping a block with its ports also return null.
	/// </summary>
	private Topten.GuiKit.Rectangle? GetAddSlot(Topten.GuiKit.Vector point)
	{
		double left = this.GetLeftEnvWidth();
		if (point.X < left)
			return null;
		int x = (int)((point.X - left - this.ColumnGap) / (this.nodeSize.Width + this.ColumnGap));
		int y = (int)((point.Y - this.RowGap) / (this.nodeSize.Height + this.RowGap));
		if (x < 0 || y < 0)
			return null;
		Topten.GuiKit.Rectangle rectangle = new Topten.GuiKit.Rectangle(left + this.ColumnGap + x * (this.nodeSize.Width + this.ColumnGap), this.RowGap + y * (this.nodeSize.Height + this.RowGap), this.nodeSize.Width, this.nodeSize.Height);
		ItemSource first = System.Linq.Enumerable.FirstOrDefault(this.nodes, (ItemSource node) => node.GetKind() == ItemKind2.RightEnv);
		if (first != null && rectangle.Right >= this.GetNodeBounds(first, false).Left)
			return null;
		if (!rectangle.Contains(point))
			return null;
		foreach (ItemSource current in System.Linq.Enumerable.Where(this.nodes, (ItemSource node) => node.GetKind() == ItemKind2.Block))
		{
			if (this.GetNodeBounds(current, true).IntersectsWith(rectangle))
			{
				return null;
			}
		}
		return new Topten.GuiKit.Rectangle?(rectangle);
	}

	/// <summary>
	/// The controller is always asked with the output end first and the input end second, whichever
	/// end the drag started from.
	/// </summary>
	private bool CanConnect(ItemReference from, ItemReference to)
	{
		if (from.IsAlternate)
			return this.controller.Intersects(to, from);
		return this.controller.Intersects(from, to);
	}

	/// <summary>
	/// Clears newWire, then lets the controller make the connection, output end first. If the
	/// controller adds the wire through AddWire, newWire holds it and it becomes the only
	/// selection; otherwise SelectSingle(null) clears the selection.
	/// </summary>
	private void Connect(ItemReference from, ItemReference to)
	{
		this.newWire = null;
		if(from.IsAlternate)
			this.controller.Translate(to, from);
		else 
			this.controller.Translate(from, to);
		SelectSingle(newWire);
	}

	/// <summary>
	/// The controller decides whether rebinding the wire's start is possible and reports whether it
	/// happened; a null port means no change.
	/// </summary>
	private bool ReconnectStart(LinkConfig wire, ItemReference port)
	{
		if (port == null)
			return false;
		return this.controller.HitTest(wire, port);
	}

	/// <summary>
	/// Same as ReconnectStart, but for the input end through HitTestEnd.
	/// </summary>
	private bool ReconnectEnd(LinkConfig wire, ItemReference port)
	{
		if (port == null)
			return false;
		return this.controller.HitTestEnd(wire, port);
	}

	/// <summary>
	/// Every selection change goes through here and calls the controller, so a controller must be
	/// set before anything is selected.
	/// </summary>
	private void NotifySelectionChanged()
	{
		this.controller.BeginPaint();
		base.Invalidate();
	}

	/// <summary>
	/// Updates hover state on mouse move. Port hover is tested only when the point is not on a
	/// selected wire's handle, and a new port hover clears the wire hover. Wire hover is tested
	/// only outside blocks and their ports, and it clears port hover. Both cases stop the pending
	/// expansion before StartHoverTimer re-arms it.
	/// </summary>
	private void HandleMouseMove(Topten.GuiKit.Vector point)
	{
		ItemReference port = null;
		bool isStart;
		bool isHandle;
		if (this.HitTestWireHandle(point, Topten.GuiKit.PointerKind.Mouse, out isStart, out isHandle) == null)
		{
			port = this.HitTestPort(point);
		}
		if (port != this.hoveredPort)
		{
			this.hoveredWire = null;
			this.hoveredPort = port;
			base.Invalidate();
			this.StopHoverTimer();
		}
		this.StartHoverTimer(point);
		if (this.HitTestNode(point, true, true) == null)
		{
			LinkConfig wire = this.HitTestWire(point);
			if (wire != this.hoveredWire)
			{
				this.hoveredWire = wire;
				this.hoveredPort = null;
				base.Invalidate();
				this.StopHoverTimer();
			}
		}
		// Outside the blank state and while not adding, the add button follows the pointer to the
		// free grid cell under it, hidden while a wire is hovered; in the blank state
		// UpdateAddButton keeps it fixed.
		if (!this.isAdding && !this.isBlankSlate)
		{
			Topten.GuiKit.Rectangle? rectangle = null;
			if (this.hoveredWire == null)
			{
				rectangle = this.GetAddSlot(point);
			}
			Topten.GuiKit.Rectangle? oldBounds = this.addButtonBounds;
			Topten.GuiKit.Rectangle? newBounds = rectangle;
			// Repaints only when the slot appears, disappears or moves.
			if (oldBounds.HasValue != newBounds.HasValue || (oldBounds.HasValue && oldBounds.GetValueOrDefault() != newBounds.GetValueOrDefault()))
			{
				this.addButtonBounds = rectangle;
				base.Invalidate();
			}
		}
	}

	/// <summary>
	/// Alternate-button press: an already selected item keeps the whole selection, so a
	/// multi-selection survives for a menu; an unselected wire or node becomes the sole selection,
	/// and empty space clears it. Wires take priority over nodes.
	/// </summary>
	private void HandleAlternateClick(Topten.GuiKit.Vector point)
	{
		this.TakeFocus(true);
		LinkConfig wire = this.HitTestWire(point);
		if(wire!=null) {
			if (!this.IsSelected(wire))
				SelectSingle(wire);
		} else {
			ItemSource node = this.HitTestNode(point, false, true);
			if(node!=null) {
				if (!this.IsSelected(node))
					SelectSingle(node);
			} else
				SelectSingle(null);
		}
	}

	/// <summary>
	/// Wire first, then node body without ports; empty space leaves the selection as it is, and the
	/// controller is invalidated in every case.
	/// </summary>
	private void HandleDoubleClick(Topten.GuiKit.Vector point)
	{
		LinkConfig wire = this.HitTestWire(point);
		if (wire!=null)
			SelectSingle(wire);
		else {
			ItemSource node = this.HitTestNode(point, false, false);
			if(node!=null)
				SelectSingle(node);
		}
		controller.Invalidate();
	}

	/// <summary>
	/// Does nothing while an input filter reports true. Otherwise the button is drawn pressed, the
	/// controller receives the button rectangle, and the delegate passed to
	/// NotifyInputFilterRemoved clears the pressed look. Callers must ensure addButtonBounds has a
	/// value.
	/// </summary>
	private void OnAddButtonClicked()
	{
		if (this.GetInputFilter() != null && this.GetInputFilter()())
		{
			return;
		}
		this.isAdding = true;
		base.Invalidate();
		controller.Clip(this.addButtonBounds.Value);
		Topten.GuiKit.Application.NotifyInputFilterRemoved(delegate
		{
			this.isAdding = false;
			base.Invalidate();
		});
	}

	/// <summary>
	/// Chooses the gesture for a press, first match wins: add button (mouse only), selected wire
	/// handles, a block's buttons, ports or body, an environment port strip, environment ports, a
	/// wire (select only), an environment inner edge, an environment column (select only), then box
	/// select for a mouse. It returns null while another gesture runs or with Shift held.
	/// </summary>
	private Topten.GuiKit.Gesture CreateGesture(Topten.GuiKit.Touch touch)
	{
		if (this.activeGesture != null)
			return null;
		this.TakeFocus(true);
		if (Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Shift))
			return null;
		Topten.GuiKit.Vector point = touch.ViewPoint(this);
		if (this.addButtonBounds != null && touch.PointerKind == Topten.GuiKit.PointerKind.Mouse)
		{
			if (this.addButtonBounds.Value.Contains(point))
			{
				touch.Update(Topten.GuiKit.TouchState.Cancelled);
				this.OnAddButtonClicked();
				return null;
			}
		}
		bool isStart;
		bool isHandle;
		LinkConfig wire = this.HitTestWireHandle(point, touch.PointerKind, out isStart, out isHandle);
		if (wire != null)
		{
			if (isHandle)
				return this.CreateWireResizeGesture(touch, wire, isStart);
			return this.CreateWireEndDragGesture(touch, wire, isStart);
		}
		else
		{
			ItemSource node = this.HitTestNode(point, true, true);
			if (node != null)
			{
				int button = this.HitTestButton(node, point);
				if (button >= 0)
				{
					return this.CreateButtonGesture(touch, node, button);
				}
				ItemReference port = this.HitTestNodePort(node, point);
				if (port != null)
				{
					return this.CreateWireCreateGesture(touch, port);
				}
				return this.CreateNodeDragGesture(touch, node);
			}
			else
			{
				ItemReference envPort = this.HitTestEnvPort(point, touch.PointerKind);
				if (envPort != null)
				{
					return this.CreatePortSlideGesture(touch, envPort);
				}
				foreach (ItemSource current in this.nodes.Where((ItemSource other) => other.GetKind() != ItemKind2.Block))
				{
					ItemReference port = this.HitTestNodePort(current, point);
					if (port != null)
					{
						return this.CreateWireCreateGesture(touch, port);
					}
				}
				wire = this.HitTestWire(point);
				if (wire != null)
				{
					// Control toggles the wire in the selection; a plain click keeps an existing
					// multi-selection that already contains it.
					if (Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Control))
					{
						this.SetSelected(wire, !this.IsSelected(wire));
					}
					else if (!this.IsSelected(wire))
					{
						this.SelectSingle(wire);
					}
					this.SetExpandedNode(null);
					touch.Update(Topten.GuiKit.TouchState.Cancelled);
					return null;
				}
				node = this.HitTestEnvEdge(point);
				if (node != null)
				{
					return this.CreateEnvResizeGesture(touch, node);
				}
				node = this.HitTestNode(point, false, true);
				if (node != null && node.GetKind() != ItemKind2.Block)
				{
					if (Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Control))
					{
						this.SetSelected(node, !this.IsSelected(node));
					}
					else if (!this.IsSelected(node))
					{
						this.SelectSingle(node);
					}
					return null;
				}
				if (touch.PointerKind == Topten.GuiKit.PointerKind.Mouse)
				{
					return this.CreateBoxSelectGesture(touch);
				}
				return null;
			}
		}
	}

	/// <summary>
	/// Dragging a curve-end handle changes only the lead length on that side, never below 10. The
	/// end-side lead grows when dragged left: start width 30 with the pointer moved 15 left gives
	/// 30 - (-15) = 45. The overlay draws the wire while OnDraw skips it as draggingWire.
	/// </summary>
	private Topten.GuiKit.Gesture CreateWireResizeGesture(Topten.GuiKit.Touch touch, LinkConfig wire, bool isStartEnd)
	{
		double startWidth = isStartEnd ? wire.GetSpacing() : wire.GetPadding();
		Topten.GuiKit.Vector startPoint = touch.ViewPoint(this);
		this.draggingWire = wire;
		this.overlayPainter = delegate(Topten.GuiKit.DrawingContext dc)
		{
			RackView.WireGeometry? value = this.GetWireGeometry(wire);
			if (value.HasValue)
			{
				this.DrawWire(dc.Canvas, value.Value, this.wireTheme.Colors.Resolve(Topten.GuiKit.ControlState.Focused), false, wire.GetActive());
				this.DrawWireHandles(dc.Canvas, value.Value);
			}
		};
		touch.Flags |= Topten.GuiKit.TouchFlags.DragHandle;
		return new Topten.GuiKit.GestureDrag(this)
		{
			ContinueDrag = delegate(Topten.GuiKit.Touch t)
			{
				double width;
				if (isStartEnd)
				{
					width = System.Math.Max(10.0, startWidth + t.ViewPoint(this).X - startPoint.X);
					wire.SetSpacing(width);
				}
				else
				{
					width = System.Math.Max(10.0, startWidth - (t.ViewPoint(this).X - startPoint.X));
					wire.SetPadding(width);
				}
				this.Invalidate();
				// Each step of the drag calls the controller's EndPaint so it can respond to the
				// new lead length.
				this.controller.EndPaint();
			},
			Finished = delegate(Topten.GuiKit.Touch t)
			{
				this.overlayPainter = null;
				this.draggingWire = null;
				this.Invalidate();
			}
		};
	}

	/// <summary>
	/// Dragging a port end of a selected wire to another port. originalPort is the fixed end and
	/// candidatePort the end under the pointer, starting as the current one. limitX is the old
	/// curve end on the dragged side; offset shortens the dragged lead so the curve end does not
	/// pass that X.
	/// </summary>
	private Topten.GuiKit.Gesture CreateWireEndDragGesture(Topten.GuiKit.Touch touch, LinkConfig wire, bool isDraggingStart)
	{
		RackView.WireGeometry? geometry = this.GetWireGeometry(wire);
		double limitX = isDraggingStart ? geometry.Value.curve.Start.X : geometry.Value.curve.End.X;
		double offset = 0.0;
		ItemReference originalPort = this.GetWireEnd(wire, !isDraggingStart);
		ItemReference candidatePort = this.GetWireEnd(wire, isDraggingStart);
		Topten.GuiKit.Vector dragStartPoint = touch.ViewPoint(this);
		touch.Flags |= Topten.GuiKit.TouchFlags.DragHandle;
		return new Topten.GuiKit.GestureDrag(this)
		{
			DetectMovement = true,
			StartDrag = delegate(Topten.GuiKit.Touch t)
			{
				this.overlayPainter = delegate(Topten.GuiKit.DrawingContext dc)
				{
					RackView.WireGeometry preview = this.GetDragWireGeometry(originalPort, candidatePort, dragStartPoint, wire.GetSpacing() + (isDraggingStart ? offset : 0.0), wire.GetPadding() + (isDraggingStart ? 0.0 : offset));
					this.DrawWire(dc.Canvas, preview, this.wireTheme.Colors.Resolve(Topten.GuiKit.ControlState.Focused), false, false);
					this.DrawWireHandles(dc.Canvas, preview);
				};
				this.draggingWire = wire;
			},
			ContinueDrag = delegate(Topten.GuiKit.Touch t)
			{
				// dragStartPoint is overwritten with the current pointer position on every move,
				// and the preview uses it as the free end.
				dragStartPoint = touch.ViewPoint(this);
				candidatePort = this.FindDropTarget(originalPort, dragStartPoint);
				this.hoveredPort = candidatePort;
				this.StartHoverTimer(dragStartPoint);
				RackView.WireGeometry current = this.GetDragWireGeometry(originalPort, candidatePort, dragStartPoint, wire.GetSpacing(), wire.GetPadding());
				// When dragging the start: spacing 40, limit 150 and new start X 130 give 170 >
				// 150, so offset = 150 - 40 - 130 = -20. The offset never lengthens the lead (it
				// is capped at 0) and never leaves it under 10.
				if (isDraggingStart)
				{
					if (current.startPoint.X + wire.GetSpacing() > limitX)
					{
						offset = limitX - wire.GetSpacing() - current.startPoint.X;
						if (offset > 0.0)
							offset = 0.0;
						if (wire.GetSpacing() + offset < 10.0)
							offset = 10.0 - wire.GetSpacing();
					}
				}
				else if (current.endPoint.X - wire.GetPadding() < limitX)
				{
					offset = -(limitX + wire.GetPadding() - current.endPoint.X);
					if (offset > 0.0)
						offset = 0.0;
					if (wire.GetPadding() + offset < 10.0)
						offset = 10.0 - wire.GetPadding();
				}
				this.Invalidate();
				this.UpdateContentSize();
			},
			Finished = delegate(Topten.GuiKit.Touch t)
			{
				this.overlayPainter = null;
				this.draggingWire = null;
				this.hoveredPort = null;
				ItemReference oldStart = this.GetWireEnd(wire, true);
				ItemReference oldEnd = this.GetWireEnd(wire, false);
				ItemReference newStart = isDraggingStart ? candidatePort : originalPort;
				ItemReference newEnd = isDraggingStart ? originalPort : candidatePort;
				// Only one end is rebound: a changed start wins over a changed end. The lead
				// correction is kept only if the controller reports the change.
				bool changed = false;
				if (oldStart != newStart)
					changed = this.ReconnectStart(wire, newStart);
				else if (oldEnd != newEnd)
					changed = this.ReconnectEnd(wire, newEnd);
				if (changed)
				{
					if (isDraggingStart)
						wire.SetSpacing(wire.GetSpacing() + offset);
					else
						wire.SetPadding(wire.GetPadding() + offset);
				}
				this.Invalidate();
			}
		};
	}

	/// <summary>
	/// Dragging from a port draws a preview wire with 10 unit leads to the pointer or to the
	/// snapped candidate, and releasing on a candidate connects. Starting it clears the selection.
	/// </summary>
	private Topten.GuiKit.Gesture CreateWireCreateGesture(Topten.GuiKit.Touch touch, ItemReference sourcePort)
	{
		this.SelectSingle(null);
		ItemReference candidatePort = null;
		Topten.GuiKit.Vector lastPoint = touch.ViewPoint(this);
		touch.Flags |= Topten.GuiKit.TouchFlags.DragHandle;
		return new Topten.GuiKit.GestureDrag(this)
		{
			DetectMovement = true,
			StartDrag = delegate(Topten.GuiKit.Touch t)
			{
				this.overlayPainter = delegate(Topten.GuiKit.DrawingContext dc)
				{
					RackView.WireGeometry preview = this.GetDragWireGeometry(sourcePort, candidatePort, lastPoint, 10.0, 10.0);
					this.DrawWire(dc.Canvas, preview, this.wireTheme.Colors.Resolve(Topten.GuiKit.ControlState.Focused), false, false);
					this.DrawWireHandles(dc.Canvas, preview);
				};
				this.SetExpandedNode(null);
			},
			ContinueDrag = delegate(Topten.GuiKit.Touch t)
			{
				lastPoint = t.ViewPoint(this);
				candidatePort = this.FindDropTarget(sourcePort, lastPoint);
				this.hoveredPort = candidatePort;
				this.StartHoverTimer(lastPoint);
				this.Invalidate();
				this.UpdateContentSize();
			},
			ReleaseDrag = delegate(Topten.GuiKit.Touch t)
			{
				if (candidatePort != null)
				{
					this.Connect(sourcePort, candidatePort);
				}
			},
			Tap = delegate(Topten.GuiKit.Touch t)
			{
				foreach (LinkConfig item in this.wires)
				{
					if (sourcePort.IsAlternate)
					{
						if (item.GetRight() == sourcePort.Source && item.GetDescription() == sourcePort.Source.GetCategory(sourcePort.Index))
						{
							this.SetSelected(item, true);
						}
					}
					else if (item.GetLeft() == sourcePort.Source && item.GetCaption() == sourcePort.Source.GetSecondaryCategory(sourcePort.Index))
					{
						this.SetSelected(item, true);
					}
				}
			},
			Finished = delegate(Topten.GuiKit.Touch t)
			{
				this.overlayPainter = null;
				this.hoveredPort = null;
				this.Invalidate();
				this.UpdateContentSize();
			}
		};
	}

	/// <summary>
	/// The button rectangle is computed once at press; the tap counts only if released inside it.
	/// The pressed node and index drive the pressed drawing in OnDraw.
	/// </summary>
	private Topten.GuiKit.Gesture CreateButtonGesture(Topten.GuiKit.Touch touch, ItemSource node, int index)
	{
		Topten.GuiKit.Rectangle bounds = this.GetButtonBounds(this.GetNodeBounds(node, false), node.GetHintCount(), index);
		Topten.GuiKit.GestureTap tap = new Topten.GuiKit.GestureTap(this)
		{
			IsInBounds = ((Topten.GuiKit.Touch t) => bounds.Contains(t.ViewPoint(this))),
			Click = delegate(Topten.GuiKit.Touch t)
			{
				node.OnActivated(index);
			}
		};
		tap.IsPressedChanged = delegate
		{
			if (tap.IsPressed)
			{
				this.pressedButtonNode = node;
				this.pressedButtonIndex = index;
			}
			else
			{
				this.pressedButtonNode = null;
			}
			this.Invalidate();
		};
		return tap;
	}

	/// <summary>
	/// Moves the selected nodes with the pointer and snaps the dragged node to alignment guides.
	/// The snapper uses the Relayout grid: X origin at the left column width plus ColumnGap, Y
	/// origin at RowGap, with node-size cells. Each selected node's start position is saved as its
	/// anchor, and all moves are computed from anchors plus the pointer delta.
	/// </summary>
	private Topten.GuiKit.Gesture CreateNodeDragGesture(Topten.GuiKit.Touch touch, ItemSource node)
	{
		if (Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Control))
		{
			this.SetSelected(node, !this.IsSelected(node));
		}
		else if (!this.IsSelected(node))
		{
			this.SelectSingle(node);
		}
		AlignmentGuideFinder snapper = new AlignmentGuideFinder();
		snapper.SetGridOriginX(ColumnGap);
		snapper.SetGridOriginY(RowGap);
		snapper.SetColumnGap(ColumnGap);
		snapper.SetRowGap(RowGap);
		snapper.SetColumnWidth(nodeSize.Width);
		snapper.SetRowHeight(nodeSize.Height);
		ItemSource first = System.Linq.Enumerable.FirstOrDefault(this.nodes, (ItemSource other) => other.GetKind() == ItemKind2.LeftEnv);
		if (first != null)
		{
			snapper.SetGridOriginX(snapper.GetColumnGap() + first.GetPosition().X);
		}
		foreach (ItemSource item in this.selection.OfType<ItemSource>())
		{
			item.SetAnchor(item.GetPosition());
		}
		// Guides come from unselected blocks plus the dragged node's own start bounds, so it can
		// snap back to where it began.
		foreach (ItemSource current in this.nodes.Where((ItemSource other) => other.GetKind() == ItemKind2.Block && !this.IsSelected(other)))
		{
			snapper.AddRectangle(this.GetNodeBounds(current, false));
		}
		snapper.AddRectangle(this.GetNodeBounds(node, false));
		Topten.GuiKit.Vector startPoint = touch.ViewPoint(this);
		touch.Flags |= Topten.GuiKit.TouchFlags.DragHandle;
		return new Topten.GuiKit.GestureDrag(this)
		{
			DetectMovement = true,
			StartDrag = delegate(Topten.GuiKit.Touch t)
			{
				// The underlay draws a faint copy of the node at its anchor and the active guides;
				// Shift hides both. The node's position is swapped to the anchor and back only to
				// measure the ghost bounds.
				this.underlayPainter = delegate(Topten.GuiKit.DrawingContext dc)
				{
					if (snapper!=null)
					{
						if (Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Shift))
							return;
						Topten.GuiKit.Vector position = node.GetPosition();
						node.SetPosition(node.GetAnchor());
						Topten.GuiKit.Rectangle rectangle = this.GetNodeBounds(node, false);
						node.SetPosition(position);
						Topten.GuiKit.DrawableOptions drawableOptions = new Topten.GuiKit.DrawableOptions();
						drawableOptions.Alpha = 0.25f;
						dc.DrawDrawable(this.componentTheme.Background, rectangle, drawableOptions);
						Topten.GuiKit.Rectangle aabb = this.GetNodeBounds(node, false);
						using (SkiaSharp.SKPaint skpaint = new SkiaSharp.SKPaint
						{
							Color = theme.ConstructionLineColor.ToSK(),
							IsStroke = true,
							StrokeWidth = 1f,
							IsAntialias = true
						})
						{
							foreach (AlignmentGuideFinder.Guide current in snapper.GetMergedGuides(aabb))
							{
								dc.Canvas.DrawLine((float)current.From.X, (float)current.From.Y, (float)current.End.X, (float)current.End.Y, skpaint);
							}
						}
					}
				};
				this.SetExpandedNode(null);
			},
			ContinueDrag = delegate(Topten.GuiKit.Touch t)
			{
				Topten.GuiKit.Vector v = t.ViewPoint(this);
				double minLeft = this.GetLeftEnvWidth() + 20.0;

				// Move all selected items
				foreach (ItemSource item in this.selection.OfType<ItemSource>())
				{
					item.SetPosition(item.GetAnchor() + v - startPoint);

					Topten.GuiKit.Rectangle rr = GetNodeBounds(item, false);
					if (rr.Left < minLeft)
						v.X += minLeft - rr.Left;
					double portsTop = rr.Top - this.inputPortsTheme.Padding.Height - item.GetCount() * this.inputPortsTheme.PortHeight;
					if (portsTop < 0.0)
						v.Y -= portsTop;
				}

				// Apply, aligning if shift not pressed
				node.SetPosition(node.GetAnchor() + v - startPoint);
				// Snapping moves the dragged node onto a guide, and the same offset is then
				// applied to the whole selection so relative positions stay fixed.
				if (!Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Shift))
				{
					Topten.GuiKit.Vector vector = snapper.GetSnapOffset(this.GetNodeBounds(node, false));
					v += vector;
				}

				// Move all selected items again to align guidelines
				foreach (ItemSource current3 in this.selection.OfType<ItemSource>())
				{
					current3.SetPosition(current3.GetAnchor() + v - startPoint);
				}
				this.Invalidate();
				this.UpdateContentSize();
				this.controller.EndPaint();
			},
			Finished = delegate(Topten.GuiKit.Touch t)
			{
				this.underlayPainter = null;
				this.activeGesture = null;
				this.UpdateContentSize();
				this.Invalidate();
			}
		};
	}

	/// <summary>
	/// Slides one environment port vertically from where it was pressed, never above Y 40. With
	/// Control held, the move goes through ItemLayout over the port's linked group. Otherwise the
	/// port is pushed away from every other port of the column closer than 24.9.
	/// </summary>
	private Topten.GuiKit.Gesture CreatePortSlideGesture(Topten.GuiKit.Touch touch, ItemReference portRef)
	{
		Topten.GuiKit.Vector pressPoint = touch.ViewPoint(this);
		Topten.GuiKit.Vector startOffset = new Topten.GuiKit.Vector(0.0, portRef.Source.GetValue(portRef.Index));
		int portCount = (portRef.Source.GetKind() == ItemKind2.LeftEnv) ? portRef.Source.GetSecondaryCount() : portRef.Source.GetCount();
		RackView.PortSlideSource sliderSource = new RackView.PortSlideSource(portRef.Source, portRef.Index);
		ItemLayout slider = new ItemLayout(sliderSource);
		bool wasMultiSelect = false;
		this.SetExpandedNode(null);
		touch.Flags |= Topten.GuiKit.TouchFlags.DragHandle;
		return new Topten.GuiKit.GestureDrag(this)
		{
			ContinueDrag = delegate(Topten.GuiKit.Touch t)
			{
				Topten.GuiKit.Vector point = t.ViewPoint(this);
				double position = startOffset.Y + point.Y - pressPoint.Y;
				if (position < 40.0)
					position = 40.0;

				// Has the alignment toggled?
				bool multiSelect = Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Control);
				// Toggling Control in mid-drag calls Reapply on the layout before the next move.
				if (multiSelect != wasMultiSelect)
				{
					slider.Reapply();
				}
				wasMultiSelect = multiSelect;

				// Change the port position
				if(multiSelect)
				{
					slider.MoveItem(sliderSource.GetCurrentIndex(), position);
				} else {
					// The side is fixed by the first collision, and after each push the scan
					// restarts. Ports at 100 and 125 with the port dragged to 110: 110 > 100, so
					// it moves to 125, then collides with 125 and moves to 150, which is clear. A
					// push above 40 moves it 25 down instead and switches to below.
					bool? above = null;
					for(int i=0; i<portCount; i++) {
						if(i==portRef.Index)
							continue;
						double fv = portRef.Source.GetValue(i);
						if(System.Math.Abs(fv - position) < 24.9) {
							if(above==null) {
								above = position>fv;
							}
							if(above.Value)
								position = fv+25.0;
							else
								position = fv-25.0;
							if(position < 40.0) {
								position+=25.0;
								above = true;
							}
							i = -1;
						}
					}
					portRef.Source.SetValue(portRef.Index, position);
				}
				this.Invalidate();
				this.UpdateContentSize();
				this.controller.EndPaint();
			}
		};
	}

	/// <summary>
	/// Resizes a column from its inner edge, clamped to 50 through 300. While dragging, only the
	/// local width changes and OnDraw shows it through boundsAdjuster, so hit testing and layout
	/// still use the old width. The node's position is set only on release. For a right column the
	/// width grows when dragged left: anchor 200 and 30 to the left give 230.
	/// </summary>
	private Topten.GuiKit.Gesture CreateEnvResizeGesture(Topten.GuiKit.Touch touch, ItemSource node)
	{
		this.SetExpandedNode(null);
		double width = node.GetPosition().X;
		Topten.GuiKit.Vector startPoint = touch.ViewPoint(this);
		node.SetAnchor(node.GetPosition());
		RackView.NodeBoundsHandler adjuster = delegate(ItemSource item, ref Topten.GuiKit.Rectangle itemBounds)
		{
			if(item==node) {
				if(item.GetKind()==ItemKind2.LeftEnv) {
					itemBounds.Width = width;
				} else {
					itemBounds.Left = itemBounds.Right - width;
					itemBounds.Width = width;
				}
			}
		};
		this.boundsAdjuster = adjuster;

		touch.Flags |= Topten.GuiKit.TouchFlags.DragHandle;
		return new Topten.GuiKit.GestureDrag(this)
		{
			ContinueDrag = delegate(Topten.GuiKit.Touch t)
			{
				Topten.GuiKit.Vector delta = touch.ViewPoint(this);
				delta -= startPoint;
				double value;
				if(node.GetKind()==ItemKind2.LeftEnv) {
					value= node.GetAnchor().X + delta.X;
				} else {
					value= node.GetAnchor().X - delta.X;
				}
				if (value < 50.0)
					value = 50.0;
				if (value > 300.0)
					value = 300.0;
				width = value;
				this.Invalidate();
			},
			ReleaseDrag = delegate(Topten.GuiKit.Touch t)
			{
				// Committing writes the width as the position X and sets Y to 0.
				node.SetPosition(new Topten.GuiKit.Vector(width, 0.0));
			},
			Finished = delegate(Topten.GuiKit.Touch t)
			{
				this.boundsAdjuster = null;
				this.Invalidate();
			}
		};
	}

	/// <summary>
	/// Rubber-band selection from the press point. Without Control the selection is cleared at the
	/// start and replaced on release; with Control intersecting blocks are toggled. Its gesture
	/// type exempts it from the input-filter cancel in OnTouch.
	/// </summary>
	private Topten.GuiKit.Gesture CreateBoxSelectGesture(Topten.GuiKit.Touch touch)
	{
		this.SetExpandedNode(null);
		if (!Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Control))
		{
			this.SelectSingle(null);
		}
		Topten.GuiKit.Rectangle selectionRect = new Topten.GuiKit.Rectangle(touch.ViewPoint(this), Topten.GuiKit.Size.Empty);
		this.overlayPainter = delegate(Topten.GuiKit.DrawingContext dc)
		{
			dc.DrawDrawable(this.theme.BoxSelectionHighlight, selectionRect);
		};
		touch.Flags |= Topten.GuiKit.TouchFlags.DragHandle;
		return new RackView.BackgroundDragGesture(this)
		{
			ContinueDrag = delegate(Topten.GuiKit.Touch t)
			{
				selectionRect = Topten.GuiKit.Rectangle.FromCoords(selectionRect.TopLeft, t.ViewPoint(this));
				this.Invalidate();
			},
			ReleaseDrag = delegate(Topten.GuiKit.Touch t)
			{
				this.SelectInRectangle(selectionRect);
			},
			Finished = delegate(Topten.GuiKit.Touch t)
			{
				this.overlayPainter = null;
				this.Invalidate();
			}
		};
	}

	/// <summary>
	/// Only blocks are ever box-selected, by intersection rather than containment. Every
	/// SetSelected call notifies the controller, so the controller hears once for each changed
	/// block.
	/// </summary>
	private void SelectInRectangle(Topten.GuiKit.Rectangle area)
	{
		if (Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Control))
		{
			foreach (ItemSource item in from node in this.nodes
			                    where node.GetKind() == ItemKind2.Block
			                    select node)
			{
				Topten.GuiKit.Rectangle rectangle = this.GetNodeBounds(item, false);
				if (rectangle.IntersectsWith(area))
				{
					this.SetSelected(item, !this.IsSelected(item));
				}
			}
			return;
		}
		this.SelectSingle(null);
		using (IEnumerator<ItemSource> enumerator = (from node in this.nodes
		                                      where node.GetKind() == ItemKind2.Block
		                                      select node).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ItemSource block = enumerator.Current;
				if (this.GetNodeBounds(block, false).IntersectsWith(area))
				{
					this.SetSelected(block, true);
				}
			}
		}
	}

	public System.Func<bool> GetInputFilter()
	{
		return this.inputFilter;
	}

	public void SetInputFilter(System.Func<bool> filter)
	{
		this.inputFilter = filter;
	}

	/// <summary>
	/// Routes input: mouse moves update hover, alternate presses select, double presses select, and
	/// other presses try to start a gesture. The touch is then passed to any active gesture. A
	/// newly started gesture other than box select is cancelled while the input filter reports
	/// true.
	/// </summary>
	protected override void OnTouch(Topten.GuiKit.Touch touch)
	{
		bool startedGesture = false;
		if (touch.IsMouseMove)
		{
			this.HandleMouseMove(touch.ViewPoint(this));
		}
		else if (touch.State == Topten.GuiKit.TouchState.Down && touch.IsAlternate)
		{
			HandleAlternateClick(touch.ViewPoint(this));
		}
		else if (touch.State == Topten.GuiKit.TouchState.Down)
		{
			if (touch.TapCount == 2)
			{
				HandleDoubleClick(touch.ViewPoint(this));
			}
			else
			{
				startedGesture = true;
				Topten.GuiKit.Gesture gesture = this.CreateGesture(touch);
				if (gesture != null)
				{
					// Storing the gesture blocks CreateGesture until the delegate assigned here
					// clears it.
					this.activeGesture = gesture;
					this.activeGesture.Finished = delegate(Topten.GuiKit.Touch t)
					{
						this.activeGesture = null;
					};
				}
			}
		}
		this.activeGesture?.Update(touch);
		if (startedGesture && this.GetInputFilter() != null && this.GetInputFilter()() && !(this.activeGesture is RackView.BackgroundDragGesture))
		{
			touch.Update(Topten.GuiKit.TouchState.Cancelled);
		}
		else
		{
			base.OnTouch(touch);
		}
	}

	/// <summary>
	/// A curve-end handle shows an arrow and a port end a left-right cursor; an environment port
	/// strip shows left-right, an environment inner edge an arrow, and a block body a hand over its
	/// buttons or left-right elsewhere.
	/// </summary>
	protected override void OnSetCursor(Topten.GuiKit.Vector point)
	{
		bool isStart;
		bool isHandle;
		if (this.HitTestWireHandle(point, Topten.GuiKit.PointerKind.Mouse, out isStart, out isHandle) != null)
		{
			if (isHandle)
			{
				base.SetCursor(Topten.GuiKit.CursorKind.Arrow);
			}
			else
			{
				base.SetCursor(Topten.GuiKit.CursorKind.ResizeLeftRight);
			}
			return;
		}
		if (this.HitTestEnvPort(point, Topten.GuiKit.PointerKind.Mouse) != null)
		{
			base.SetCursor(Topten.GuiKit.CursorKind.ResizeLeftRight);
			return;
		}
		if (this.HitTestEnvEdge(point) != null)
		{
			base.SetCursor(Topten.GuiKit.CursorKind.Arrow);
			return;
		}
		ItemSource node = this.HitTestNode(point, true, false);
		if (node != null)
		{
			if (this.HitTestButton(node, point) >= 0)
			{
				base.SetCursor(Topten.GuiKit.CursorKind.Hand);
			}
			else
			{
				base.SetCursor(Topten.GuiKit.CursorKind.ResizeLeftRight);
			}
		}
		else
		{
			base.OnSetCursor(point);
		}
	}

	protected override void OnKey(Topten.GuiKit.Key key)
	{
		// Shift decides whether snapping and the drag ghost are shown, so pressing or releasing it
		// needs a repaint.
		if (key.KeyCode == Topten.GuiKit.KeyCode.Shift)
		{
			this.Invalidate();
		}
		// Tab flips between showing every block's ports and showing them only on hover.
		if (key.IsPress && key.KeyCode == Topten.GuiKit.KeyCode.Tab)
		{
			this.SetShowAllPorts(!this.GetShowAllPorts());
		}
		base.OnKey(key);
	}

	/// <summary>
	/// Paints in layers, each over the last: background, the drag underlay, add button and
	/// blank-slate text, unselected wires, the hovered wire, nodes, selected wires, their handles,
	/// then the gesture overlay. Wires skipped in one pass are drawn by a later pass or the
	/// overlay.
	/// </summary>
	protected override void OnDraw(Topten.GuiKit.DrawingContext context)
	{
		context.DrawDrawable(this.theme.Background, base.VisibleBounds);
		SkiaSharp.SKCanvas canvas = ((Topten.GuiKit.SkiaDrawingContext)context).Surface.Canvas;
		System.Action<Topten.GuiKit.DrawingContext> action = this.underlayPainter;
		if (action != null)
		{
			action(context);
		}
		if (this.addButtonBounds != null)
		{
			context.DrawDrawable(this.theme.AddButton, this.addButtonBounds.Value, isAdding ? Topten.GuiKit.ControlState.Pressed : Topten.GuiKit.ControlState.Normal);
			if (this.isBlankSlate)
			{
				double envWidth = 0.0;
				foreach (ItemSource current in this.nodes)
				{
					switch (current.GetKind())
					{
					case ItemKind2.LeftEnv:
					case ItemKind2.RightEnv:
						envWidth = System.Math.Max(this.GetNodeBounds(current, false).Width, envWidth);
						break;
					}
				}
				// The hint text goes below the add button, one button height further down, between
				// the widest column on each side; it is drawn only when that band is wider than a
				// node.
				var rectangle = new Topten.GuiKit.Rectangle(envWidth, this.addButtonBounds.Value.Bottom + this.addButtonBounds.Value.Height, base.VisibleBounds.Width - envWidth * 2.0, 10000.0);
				if (rectangle.Width > this.nodeSize.Width)
				{
					context.DrawText(Localizer.Translate(StringDecoder.GetString(1409889555), null), rectangle, this.theme.BlankSlateFont, this.theme.BlankSlateTextColor, Topten.GuiKit.Gravity.TopCenter, 0, Topten.GuiKit.MnemonicTextStyle.None);
				}
			}
		}
		foreach (var wire in this.wires.Where((LinkConfig wire) => !this.IsSelected(wire) && wire != this.draggingWire && wire != this.hoveredWire))
		{
			Topten.GuiKit.Color color;
			System.Nullable<RackView.WireGeometry> value = this.GetWireGeometry(wire);
			if (value.HasValue)
			{
				// Wires are coloured by unit through the theme table, falling back to gray.
				if (!this.wireTheme.TypeColors.TryGetValue(wire.GetUnit(), out color))
				{
					color = Topten.GuiKit.Color.Gray;
				}
				this.DrawWire(canvas, value.Value, color, wire.GetEnabled(), wire.GetActive());
			}
		}
		if (this.hoveredWire != null && !this.IsSelected(this.hoveredWire) && this.hoveredWire != this.draggingWire)
		{
			Topten.GuiKit.Color hoverColor;
			System.Nullable<RackView.WireGeometry> hoveredGeometry = this.GetWireGeometry(this.hoveredWire);
			if (hoveredGeometry.HasValue)
			{
				Topten.GuiKit.Color typeColor;
				if (!this.wireTheme.TypeColors.TryGetValue(this.hoveredWire.GetUnit(), out typeColor))
				{
					typeColor = Topten.GuiKit.Color.Gray;
				}
				hoverColor = Topten.GuiKit.Color.Blend(typeColor, this.wireTheme.Colors.Resolve(Topten.GuiKit.ControlState.Selected));
				this.DrawWire(canvas, hoveredGeometry.Value, hoverColor, this.hoveredWire.GetEnabled(), this.hoveredWire.GetActive());
			}
		}
		// Selected nodes and then the expanded node are moved to the end so they are drawn over
		// the others.
		List<ItemSource> ordered = this.nodes.ToList();
		
		foreach (ItemSource item in selection.OfType<ItemSource>())
		{
			ordered.Remove(item);
			ordered.Add(item);
		}
		if (this.expandedNode != null)
		{	
			ordered.Remove(this.expandedNode);
			ordered.Add(this.expandedNode);
		}

		// Ports whose label equals this marker string get the Alternate2 state in their drawing.
		string markerLabel = StringDecoder.GetString(1410011599);
		foreach (var node in ordered)
		{ 
			Topten.GuiKit.Rectangle bounds = this.GetNodeBounds(node, false);
			switch (node.GetKind())
			{
			case ItemKind2.Block:
			{
				// Off-screen blocks are skipped, with the visible test including the port lists
				// when they are shown.
				bool isExpanded = ShouldShowPorts(node);
				if (isExpanded)
				{
					if (!GetNodeBounds(node, true).IntersectsWith(base.VisibleBounds))
					{
						continue;
					}
				}
				else if (!bounds.Intersect(base.VisibleBounds))
				{
					continue;
				}
				if (isExpanded)
				{
					RackView.ThemeDataComponentPorts inputTheme = this.inputPortsTheme;
					Topten.GuiKit.Rectangle inputArea = bounds;
					// The input list is drawn directly above the block, rows from top to bottom by
					// index, matching GetPortBounds.
					inputArea.Top = bounds.Top - node.GetCount() * inputTheme.PortHeight - inputTheme.Padding.Height;
					inputArea.Height = node.GetCount() * inputTheme.PortHeight + inputTheme.Padding.Height;
					context.DrawDrawable(inputTheme.Background, inputArea);
					Topten.GuiKit.Rectangle child = inputArea.ApplyInsets(inputTheme.Padding);
					child.Height = inputTheme.PortHeight;
					for (int i = 0; i < node.GetCount(); i++)
					{
						// Port state combines hover with the node's selectable and hidden flags,
						// so themes can style each combination.
						Topten.GuiKit.ControlState controlState = (this.IsPortHovered(node, i, true)) ? Topten.GuiKit.ControlState.Selected : Topten.GuiKit.ControlState.Normal;
						if (node.IsSelectable())
						{
							controlState |= Topten.GuiKit.ControlState.Checked;
						}
						if (node.IsHidden())
						{
							controlState |= Topten.GuiKit.ControlState.Alternate;
						}
						if (node.GetLabel(i) == markerLabel)
						{
							controlState |= Topten.GuiKit.ControlState.Alternate2;
						}
						context.DrawDrawable(inputTheme.PortBackground, child, controlState);
						context.DrawText(node.GetCategory(i), child.ApplyInsets(inputTheme.PortTextPadding), inputTheme.PortFont, inputTheme.PortTextColor.Resolve(controlState), inputTheme.PortTextAlign, 1, Topten.GuiKit.MnemonicTextStyle.None);
						child.Top = child.Top + inputTheme.PortHeight;
					}
				}
				if (isExpanded)
				{
					RackView.ThemeDataComponentPorts outputTheme = this.outputPortsTheme;
					Topten.GuiKit.Rectangle outputArea = bounds;
					outputArea.Top = bounds.Bottom;
					outputArea.Height = node.GetSecondaryCount() * outputTheme.PortHeight + outputTheme.Padding.Height;
					context.DrawDrawable(outputTheme.Background, outputArea);
					Topten.GuiKit.Rectangle child = outputArea.ApplyInsets(outputTheme.Padding);
					child.Height = outputTheme.PortHeight;
					for (int j = 0; j < node.GetSecondaryCount(); j++)
					{
						Topten.GuiKit.ControlState controlState = (this.IsPortHovered(node, j, false)) ? Topten.GuiKit.ControlState.Selected : Topten.GuiKit.ControlState.Normal;
						if (node.IsSelectable())
						{
							controlState |= Topten.GuiKit.ControlState.Checked;
						}
						if (node.IsHidden())
						{
							controlState |= Topten.GuiKit.ControlState.Alternate;
						}
						if (node.GetSecondaryLabel(j) == markerLabel)
						{
							controlState |= Topten.GuiKit.ControlState.Alternate2;
						}
						context.DrawDrawable(outputTheme.PortBackground, child, controlState);
						context.DrawText(node.GetSecondaryCategory(j), child.ApplyInsets(outputTheme.PortTextPadding), outputTheme.PortFont, outputTheme.PortTextColor.Resolve(controlState), outputTheme.PortTextAlign, 1, Topten.GuiKit.MnemonicTextStyle.None);
						child.Top = child.Top + outputTheme.PortHeight;
					}
				}
				Topten.GuiKit.ControlState state = IsSelected(node) ? Topten.GuiKit.ControlState.Focused : Topten.GuiKit.ControlState.Normal;
				if (node.IsSelectable())
				{
					state |= Topten.GuiKit.ControlState.Checked;
				}
				if (node.IsHidden())
				{
					state |= Topten.GuiKit.ControlState.Alternate;
				}
				
				RackView.ThemeDataComponent themeDataComponent = this.componentTheme;
				// A non-default node colour uses its own component theme: a lazily filled cache of
				// 15 slots indexed by the colour value, each built from the component theme class
				// with that colour's faded entry. The cache is reset on every theme load.
				if (node.GetColor() != default)
				{
					themeDataComponent = this.colorThemes[(int)node.GetColor()];
					if (themeDataComponent == null)
					{
						this.colorThemes[(int)node.GetColor()] = (themeDataComponent = base.Theme.GetClass<RackView.ThemeDataComponent>(base.ResolvedThemeClass + StringDecoder.GetString(1409889714), ColorScheme.fadedColors[(int)node.GetColor()]));
					}
				}
				context.DrawDrawable(themeDataComponent.Background, bounds, state);

				Topten.GuiKit.Rectangle nameBounds = bounds;
				// The name is centred in the block above the 18 unit button row, on at most 2
				// lines.
				nameBounds.Bottom = nameBounds.Bottom - 16.0 - 2.0;
				context.DrawText(node.GetDisplayName(), nameBounds, themeDataComponent.Font, themeDataComponent.TextColor.Resolve(state), Topten.GuiKit.Gravity.Center, 2, Topten.GuiKit.MnemonicTextStyle.None);
				if (themeDataComponent.Icons != null)
				{
					int buttonCount = node.GetHintCount();
					for (int k = 0; k < buttonCount; k++)
					{
						Topten.GuiKit.Rectangle buttonBounds = this.GetButtonBounds(bounds, buttonCount, k);
						if (this.pressedButtonNode == node && this.pressedButtonIndex == k)
						{
							context.DrawDrawable(this.componentTheme.PressedIcon, buttonBounds.Inflate(2.0, 2.0));
						}
						Topten.GuiKit.IDrawable drawable;
						string key;
						// Each button shows the icon named by its hint if the theme has one; with
						// no hint, its description text is drawn instead.
						if ((key = node.GetHint(k)) != null)
						{
							if (themeDataComponent.Icons.TryGetValue(key, out drawable))
							{
								context.DrawDrawable(drawable, buttonBounds);
							}
						}
						else
						{
							string text;
							if ((text = node.GetHintDescription(k)) != null)
							{
								context.DrawText(text, buttonBounds, themeDataComponent.Font, themeDataComponent.TextColor.Resolve(Topten.GuiKit.ControlState.Normal), Topten.GuiKit.Gravity.Center, 1, Topten.GuiKit.MnemonicTextStyle.None);
							}
						}
					}
				}
				context.DrawDrawable(themeDataComponent.Overlay, bounds, state);
				continue;
			}
			case ItemKind2.LeftEnv:
			case ItemKind2.RightEnv:
			{
				bool isLeft = node.GetKind() == ItemKind2.LeftEnv;
				RackView.ThemeDataEnvPorts themeDataEnvPorts = isLeft ? this.leftEnvTheme : this.rightEnvTheme;
				// During a column resize the adjuster replaces the column's bounds with the live
				// width.
				if (this.boundsAdjuster != null)
				{
					this.boundsAdjuster(node, ref bounds);
				}
				Topten.GuiKit.ControlState state = IsSelected(node) ? Topten.GuiKit.ControlState.Focused : Topten.GuiKit.ControlState.Normal;
				context.DrawDrawable(themeDataEnvPorts.Background, bounds, state);
				// The column title sits at the top of the view, in a band twice the title font
				// size high.
				context.DrawText(node.GetDisplayName(), new Topten.GuiKit.Rectangle(bounds.Left, 0.0, bounds.Width, themeDataEnvPorts.TitleFont.Size * 2.0), themeDataEnvPorts.TitleFont, themeDataEnvPorts.TitleTextColor, Topten.GuiKit.Gravity.Center, 1, Topten.GuiKit.MnemonicTextStyle.None);
				Topten.GuiKit.Rectangle portBounds = bounds;
				portBounds.Height = themeDataEnvPorts.PortHeight;
				int l = 0;
				while (l < (isLeft ? node.GetSecondaryCount() : node.GetCount()))
				{
					portBounds.Top = node.GetValue(l) - themeDataEnvPorts.PortHeight / 2.0;
					Topten.GuiKit.ControlState controlState = this.IsPortHovered(node, l, !isLeft) ? Topten.GuiKit.ControlState.Selected : Topten.GuiKit.ControlState.Normal;
					if (isLeft)
					{
						if (node.GetSecondaryLabel(l) == markerLabel)
						{
							controlState |= Topten.GuiKit.ControlState.Alternate2;
						}
					}
					else if (node.GetLabel(l) == markerLabel)
					{
						controlState |= Topten.GuiKit.ControlState.Alternate2;
					}
					context.DrawDrawable(themeDataEnvPorts.PortBackground, portBounds, controlState);
					Topten.GuiKit.Rectangle textBounds = portBounds.ApplyInsets(themeDataEnvPorts.PortTextPadding);
					string text = isLeft ? node.GetSecondaryCategory(l) : node.GetCategory(l);
					context.DrawText(text, textBounds, themeDataEnvPorts.PortFont, themeDataEnvPorts.PortTextColor.Resolve(controlState), themeDataEnvPorts.PortTextAlignment, 1, Topten.GuiKit.MnemonicTextStyle.None);
					portBounds.Top = portBounds.Top + themeDataEnvPorts.PortHeight;
					l++;
				}
				context.DrawDrawable(themeDataEnvPorts.Overlay, bounds, state);
				continue;
			}
			default:
				throw new System.InvalidOperationException();
			}
		}
		// Selected wires are drawn after the nodes, in the focused colour, so they are not hidden
		// by them.
		using (IEnumerator<LinkConfig> enumerator = (from wire in this.selection.OfType<LinkConfig>()
		                                       where wire != this.draggingWire
		                                       select wire).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				LinkConfig selectedWire = enumerator.Current;
				System.Nullable<RackView.WireGeometry> geometry = this.GetWireGeometry(selectedWire);
				if (geometry.HasValue)
				{
					this.DrawWire(canvas, geometry.Value, wireTheme.Colors.Resolve(Topten.GuiKit.ControlState.Focused), selectedWire.GetEnabled(), selectedWire.GetActive());
				}
			}
		}
		// Handles are a separate pass so that no selected wire is drawn over another wire's
		// handles.
		using (IEnumerator<LinkConfig> enumerator = (from wire in this.selection.OfType<LinkConfig>()
		                                       where wire != this.draggingWire
		                                       select wire).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				LinkConfig selectedWire = enumerator.Current;
				System.Nullable<RackView.WireGeometry> geometry = this.GetWireGeometry(selectedWire);
				if (geometry.HasValue)
				{
					this.DrawWireHandles(canvas, geometry.Value);
				}
			}
		}
		if(overlayPainter!=null)
			overlayPainter(context);
	}

	/// <summary>
	/// Only a block's buttons have tooltips; anything else falls back to the base view.
	/// </summary>
	public override Topten.GuiKit.TooltipInfo OnGetTooltipInfo(System.Nullable<Topten.GuiKit.Vector> point)
	{
		if (point != null)
		{
			ItemSource node = this.HitTestNode(point.Value, true, true);
			if (node != null)
			{
				int button = this.HitTestButton(node, point.Value);
				if (button >= 0)
				{
					return node.GetTooltip(button)?.Resolve(this);
				}
			}
		}
		return base.OnGetTooltipInfo(point);
	}

	/// <summary>
	/// On attach, positions are restored through a relayout that keeps fixed and placed items.
	/// </summary>
	protected override void OnHostAttached()
	{
		base.OnHostAttached();
		Relayout(true);
		this.Invalidate();
	}

	/// <summary>
	/// Recentres the blank-state add button when the view's width changes.
	/// </summary>
	protected override void OnGeometryChanged(Topten.GuiKit.View.GeometryFlag flags)
	{
		base.OnGeometryChanged(flags);
		if (this.isBlankSlate)
		{
			this.UpdateAddButton();
		}
	}

	/// <summary>
	/// Loads the root theme and each sub-theme, whose class names are the view's class plus a
	/// suffix, then empties the colour cache so it is rebuilt from the new theme.
	/// </summary>
	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();
		this.theme = base.Theme.GetClass<RackView.ThemeData>(base.ResolvedThemeClass, new object[0]);
		this.leftEnvTheme = base.Theme.GetClass<RackView.ThemeDataEnvPorts>(base.ResolvedThemeClass + StringDecoder.GetString(1409889724), new object[0]);
		this.rightEnvTheme = base.Theme.GetClass<RackView.ThemeDataEnvPorts>(base.ResolvedThemeClass + StringDecoder.GetString(1409889751), new object[0]);
		this.componentTheme = base.Theme.GetClass<RackView.ThemeDataComponent>(base.ResolvedThemeClass + StringDecoder.GetString(1409889714), new object[0]);
		this.inputPortsTheme = base.Theme.GetClass<RackView.ThemeDataComponentPorts>(base.ResolvedThemeClass + StringDecoder.GetString(1409889769), new object[0]);
		this.outputPortsTheme = base.Theme.GetClass<RackView.ThemeDataComponentPorts>(base.ResolvedThemeClass + StringDecoder.GetString(1409889281), new object[0]);
		this.wireTheme = base.Theme.GetClass<RackView.ThemeDataWires>(base.ResolvedThemeClass + StringDecoder.GetString(1409889304), new object[0]);
		this.colorThemes = new RackView.ThemeDataComponent[15];
		this.UpdateContentSize();
	}

	/// <summary>
	/// Holds both nodes and wires in the order they were selected; filters by type pick out each
	/// kind.
	/// </summary>
	private System.Collections.Generic.List<BaseMarker> selection = new System.Collections.Generic.List<BaseMarker>();
	private System.Collections.Generic.List<ItemSource> nodes = new System.Collections.Generic.List<ItemSource>();
	private System.Collections.Generic.List<LinkConfig> wires = new System.Collections.Generic.List<LinkConfig>();
	/// <summary>
	/// Every block has this fixed size; grid, hit testing and the add slot all depend on it.
	/// </summary>
	private Topten.GuiKit.Size nodeSize = new Topten.GuiKit.Size
	{
		Width = 150.0,
		Height = 50.0
	};
	/// <summary>
	/// Grid spacing shared by Relayout, GetAddSlot, GetNewNodePosition and the drag snapper; one
	/// grid column spans 300 and one row 150 with the defaults.
	/// </summary>
	public double ColumnGap = 150d, RowGap = 100d;
	/// <summary>
	/// A new view starts in show-all mode and counts as blank until the first EndUpdate finds
	/// content.
	/// </summary>
	private bool showAllPorts = true, isBlankSlate = true;
	/// <summary>
	/// Nesting depth of BeginUpdate scopes; the refresh runs when it returns to zero.
	/// </summary>
	private int updateDepth;
	
	private System.IDisposable updateScope;
	private System.Func<bool> inputFilter;
	
	/// <summary>
	/// newWire is the last wire added, read by Connect. draggingWire is hidden from the normal
	/// passes while the overlay draws it, and hoveredWire gets the blended hover colour.
	/// </summary>
	private LinkConfig newWire, draggingWire, hoveredWire;
	
	/// <summary>
	/// The single block whose ports are shown because of hovering while show-all is off.
	/// </summary>
	private ItemSource expandedNode;
	private ItemReference hoveredPort;
	
	/// <summary>
	/// Null hides the add button; a value both places it and makes it clickable.
	/// </summary>
	private System.Nullable<Topten.GuiKit.Rectangle> addButtonBounds;
	private bool isAdding;
	
	/// <summary>
	/// Created on first use and reused for every hover.
	/// </summary>
	private Topten.GuiKit.Timer hoverTimer;
	private ItemSource pressedButtonNode;
	private int pressedButtonIndex;
	private Topten.GuiKit.Vector hoverPoint;
	
	
	/// <summary>
	/// The gesture in progress; CreateGesture starts no other while it is set.
	/// </summary>
	private Topten.GuiKit.Gesture activeGesture;
	private RackView.ThemeDataComponent[] colorThemes = new RackView.ThemeDataComponent[15];
	
	private ISurfaceController controller;
	/// <summary>
	/// Set by gestures while they run: the underlay paints below the nodes and the overlay paints
	/// above everything.
	/// </summary>
	private System.Action<Topten.GuiKit.DrawingContext> underlayPainter,overlayPainter;
	/// <summary>
	/// Set only during a column resize.
	/// </summary>
	private RackView.NodeBoundsHandler boundsAdjuster;
	
	RackView.ThemeData theme;
	private RackView.ThemeDataEnvPorts leftEnvTheme;
	private RackView.ThemeDataEnvPorts rightEnvTheme;
	private RackView.ThemeDataComponent componentTheme;
	private RackView.ThemeDataComponentPorts inputPortsTheme;
	private RackView.ThemeDataComponentPorts outputPortsTheme;
	private RackView.ThemeDataWires wireTheme;

	/// <summary>
	/// A wire's shape: a straight lead from startPoint to the curve, the Bezier, and a lead to
	/// endPoint.
	/// </summary>
	private struct WireGeometry
	{
		public Topten.GuiKit.Vector startPoint;
		public Topten.GuiKit.Bezier curve;
		public Topten.GuiKit.Vector endPoint;
		public Topten.GuiKit.Vector PointAlong(double t)
		{
			return this.curve.PointAt(t);
		}
		/// <summary>
		/// Used to cull wires; covers both port ends and the curve's box, plus 10 units for the
		/// stroke and arrow.
		/// </summary>
		public Topten.GuiKit.Rectangle GetBoundsWithMargin()
		{
			return Topten.GuiKit.Rectangle.Union(new Topten.GuiKit.Rectangle(this.startPoint, (this.endPoint - this.startPoint).ToSize()), this.curve.AABB).Inflate(10.0, 10.0);
		}
	}

	private class ThemeData
	{
		public Topten.GuiKit.IDrawable Background;
		public Topten.GuiKit.Font BlankSlateFont;
		public Topten.GuiKit.Color BlankSlateTextColor = Topten.GuiKit.Color.White;
		public Topten.GuiKit.IDrawable AddButton;
		public Topten.GuiKit.IDrawable BoxSelectionHighlight;
		public Topten.GuiKit.Color ConstructionLineColor = Topten.GuiKit.Color.White;
	}
	
	private class ThemeDataComponent
	{
		public Topten.GuiKit.IDrawable Background;
		public Topten.GuiKit.IColor TextColor;
		public Topten.GuiKit.Font Font;
		public Topten.GuiKit.IDrawable Overlay;
		public Topten.GuiKit.IDrawable PressedIcon;
		public Dictionary<string, Topten.GuiKit.IDrawable> Icons;
	}
	
	private class ThemeDataComponentPorts
	{
		/// <summary>
		/// Row height follows the port font: for example, a 12 unit font gives 20 unit rows.
		/// </summary>
		public double PortHeight
		{
			get
			{
				return this.PortFont.Size + 8.0;
			}
		}
		public Topten.GuiKit.IDrawable Background;
		public Topten.GuiKit.EdgeInsets Padding = Topten.GuiKit.EdgeInsets.Zero;
		public Topten.GuiKit.IDrawable PortBackground;
		public Topten.GuiKit.IColor PortTextColor;
		public Topten.GuiKit.EdgeInsets PortTextPadding = Topten.GuiKit.EdgeInsets.Zero;
		public Topten.GuiKit.Font PortFont;
		public Topten.GuiKit.Gravity PortTextAlign = Topten.GuiKit.Gravity.Center;
		/// <summary>
		/// How far a wire anchor sits inside the block's side when ports are shown.
		/// </summary>
		public double WireIntrude;
	}
	
	private class ThemeDataEnvPorts
	{
		public double PortHeight
		{
			get
			{
				return this.PortFont.Size + 8.0;
			}
		}
		public Topten.GuiKit.IDrawable Background;
		public Topten.GuiKit.IDrawable Overlay;
		public Topten.GuiKit.IDrawable PortBackground;
		public Topten.GuiKit.IColor PortTextColor;
		public Topten.GuiKit.EdgeInsets PortTextPadding = Topten.GuiKit.EdgeInsets.Zero;
		public Topten.GuiKit.Font PortFont;
		public Topten.GuiKit.Gravity PortTextAlignment = Topten.GuiKit.Gravity.CenterLeft;
		public Topten.GuiKit.Color TitleTextColor = Topten.GuiKit.Color.Clear;
		public Topten.GuiKit.Font TitleFont;
	}
	
	private class ThemeDataWires
	{
		public Dictionary<string, Topten.GuiKit.Color> TypeColors;
		public Topten.GuiKit.IColor Colors;
		public Topten.GuiKit.Color HandleFillColor = Topten.GuiKit.Color.Clear;
	}

	/// <summary>
	/// Serves only as a type marker, so OnTouch can let box selection proceed while an input filter
	/// is active.
	/// </summary>
	private sealed class BackgroundDragGesture : Topten.GuiKit.GestureDrag
	{
		public BackgroundDragGesture(Topten.GuiKit.View view) : base(view)
		{
		}
	}

	/// <summary>
	/// Exposes one environment column's linked ports to ItemLayout as a list of positions. indices
	/// maps each layout slot to a port index, and currentIndex is the dragged port's slot, or -1 if
	/// the linked group does not include it. Spacing is 25, and SetPosition clamps to 40 and
	/// returns the stored value.
	/// </summary>
	private sealed class PortSlideSource : ItemLayout.ILayoutHost
	{
		public PortSlideSource(ItemSource node, int index)
		{
			this.node = node;
			this.index = index;
			this.indices = node.GetLinkedIndices(index).ToList<int>();
			this.currentIndex = this.indices.IndexOf(index);
		}

		public int GetCurrentIndex()
		{
			return this.currentIndex;
		}
		
		public double GetSpacing()
		{
			return 25.0;
		}

		public int GetCount()
		{
			return this.indices.Count;
		}
		
		public double GetPosition(int i)
		{
			return this.node.GetValue(this.indices[i]);
		}
		
		public double SetPosition(int i, double position)
		{
			if (position < 40.0)
				position = 40.0;
			this.node.SetValue(this.indices[i], position);
			return this.GetPosition(i);
		}

		private ItemSource node;
		private int index;
		private int currentIndex;
		private List<int> indices;
	}

	/// <summary>
	/// Lets OnDraw ask a running gesture to adjust a node's bounds in place before drawing it.
	/// </summary>
	private delegate void NodeBoundsHandler(ItemSource node, ref Topten.GuiKit.Rectangle bounds);
}
