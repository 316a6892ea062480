using System;
using System.Collections.Generic;
using System.Linq;

namespace Cantabile.Wiring
{
    /// <summary>
    /// Auto-layout builds a grid of columns, attempting to keep outputs to the right
    /// of the inputs that connect to them.
    ///
    /// After resolving, you can ask the auto layout for the calculated grid positions
    /// of any object and actually move the objects themselves.
    /// </summary>
    internal class AutoLayout
    {
        /// <summary>
        /// Keyed by the caller's object, so each object can be added only once and every later call
        /// must pass the same object.
        /// </summary>
        private Dictionary<object, Node> _nodeMap = new Dictionary<object, Node>();
        private List<Node> _priorityQueue = new List<Node>();
        private int _maxClaimedRow = -1;
        private int _maxClaimedCol = -1;

        /// <summary>
        /// Every grid cell (column, row) already taken. Rows are assigned by walking down from a
        /// minimum row until a free cell is found.
        /// </summary>
        private System.Collections.Generic.HashSet<Tuple<int, int>> _usedPositions = new HashSet<Tuple<int, int>>();

        /// <summary>
        /// Adds a new node to be laid out
        /// </summary>
        /// <param name="o">Unique identifier for the node</param>
        /// <param name="area">Area to map the element to.
        /// -1 reserved for input port objects
        /// 0 for standard object types
        /// 1 for output ports
        /// </param>
        public void AddNode(object o, int area)
        {
            // Re-adding an object throws rather than replacing its node, because that would drop
            // the connections already recorded on it.
            if (_nodeMap.TryGetValue(o, out var node))
                throw new InvalidOperationException("Node already added");
            node = new Node
            {
                Object = o,
                Area = area,
            };
            _nodeMap.Add(o, node);
        }

        /// <summary>
        /// (Explicitly) places a node in a particular column / row 
        /// </summary>
        /// <param name="o">The node identifier</param>
        /// <param name="column">The desired column</param>
        /// <param name="row">The desired row</param>
        public void SetNodePosition(object o, int column, int row)
        {
            if (!_nodeMap.TryGetValue(o, out var node))
                throw new InvalidOperationException("Node not added");
            // An explicit position marks the node as not auto-placed. Its column is then kept, and
            // it stops the column recursion in ResolveColumn.
            node.Column = column;
            node.Row = row;
            node.AutoPlaced = false;
        }

        public void AddConnection(object a, object b)
        {
            // Get nodes
            if (!_nodeMap.TryGetValue(a, out var nodeA))
                throw new InvalidOperationException("Object A unknown");
            if (!_nodeMap.TryGetValue(b, out var nodeB))
                throw new InvalidOperationException("Object B unknown");

            // Validate
            if (nodeA.Area == 1)
                throw new InvalidOperationException("Area 1 nodes can't be the source of a connection");
            // Area 1 nodes are only ever sinks and area -1 nodes only ever sources, so edges never
            // point back into the input or output port columns.
            if (nodeB.Area == -1)
                throw new InvalidOperationException("Area -1 nodes can't be the target of a connection");

            // Already connected?
            if (nodeA.Outputs.Contains(nodeB))
                return;

            // Save it
            nodeA.Outputs.Add(nodeB);
            nodeB.Inputs.Add(nodeA);
        }

        /// <summary>
        /// With no explicit positions, everything is laid out from scratch. With some, only the
        /// auto-placed nodes are fitted around them. With none left to place, nothing changes.
        /// </summary>
        public void Resolve()
        {
            // All already laid out?
            if (_nodeMap.Values.All(x => !x.AutoPlaced))
                return;

            // Do a partial resolve that retains the existing placement?
            if (_nodeMap.Values.Any(x => !x.AutoPlaced))
            {
                PartialResolve();
                return;
            }

            FullResolve();
        }

        /// <summary>
        /// `existing` is a lazy query, re-evaluated at each use. That is harmless here because
        /// AutoPlaced is not changed inside this method.
        /// </summary>
        private void PartialResolve()
        {
            // Objects still to be placed
            var existing = _nodeMap.Values.Where(x => x.AutoPlaced);

            // Resolve columns of objects still to be placed
            foreach (var n in existing)
                n.ResolveColumn();

            // Get the last column used by other objects
            var maxColumn = _nodeMap.Values.Max(x => x.Column);

            // Move any logical ports to the end
            foreach (var i in existing.Where(x => x.Area == 1))
                i.Column = maxColumn;

            // Claim used positions
            foreach (var i in _nodeMap.Values.Where(x => !x.AutoPlaced))
            {
                // Explicit positions are claimed before any auto-placed rows are chosen, so new
                // nodes step around them. Two explicit nodes sharing a cell are claimed once.
                if (!IsPositionClaimed(i.Column, i.Row))
                    ClaimPosition(i.Column, i.Row);
            }

            // Resolve rows
            foreach (var n in existing.OrderBy(x => x.Column))
            {
                // A node starts at the lowest row among its inputs and moves down past taken
                // cells. Processing in column order lets inputs in earlier columns take their rows
                // first.
                n.Row = n.Inputs.Count == 0 ? 0 : n.Inputs.Min(x => x.Row);
                while (IsPositionClaimed(n.Column, n.Row))
                    n.Row++;
                ClaimPosition(n.Column, n.Row);
            }
        }

        /// <summary>
        /// Only used when no node has an explicit position, so all columns start at -1 and get
        /// computed here.
        /// </summary>
        private void FullResolve()
        {
            // Get all the start nodes (nodes with no inputs that have at least one output)
            var startNodes = _nodeMap.Values.Where(x => x.Inputs.Count == 0 && x.Outputs.Count > 0).ToList();

            // Resolve all the columns
            foreach (var n in _nodeMap.Values.Where(x => x.Area < 1))
                n.ResolveColumn();

            // Get the last column
            int lastCol = _nodeMap.Values.Max(x => x.Column) + 1;

            // Set final column positions for all output nodes
            foreach (var n in _nodeMap.Values.Where(x => x.Area == 1))
                n.Column = lastCol;

            // Resolve all rows
            var o = GetNextByPriority(startNodes);
            // Each start node lays out its whole downstream tree before the next start node is
            // chosen. The queue decides which start node goes first.
            while (o != null)
            {
                startNodes.Remove(o);
                PlaceNode(o, 0);
                // Claims the whole rectangle used so far, so the next tree starts in rows below
                // everything already placed. For example, after cells up to column 3 and row 2 are
                // used, the next tree begins at row 3 or later.
                SaturateClaimedPositions();
                o = GetNextByPriority(startNodes);
            }

            // Place remaining "unconnected" objects in a row at the end
            int nextSpotForDocument = 1;

            // Reset last row
            int lastPlacedRow = -1;

            // Find the last row used by placed nodes
            foreach (var i in _nodeMap.Values.Where(x => x.IsPlaced))
            {
                // Only placed nodes count (Row >= 0), so unplaced lonely nodes do not push the
                // extra row further down.
                if (i.Row > lastPlacedRow)
                    lastPlacedRow = i.Row;
            }

            // Place any unconnected (lonely) nodes
            foreach (var i in _nodeMap.Values.Where(x => x.Inputs.Count == 0 && x.Outputs.Count == 0))
            {
                if (i.Area == 0)
                {
                    // Move unconnected internal objects into the open spot
                    i.Column = nextSpotForDocument++;
                    // Unconnected area 0 nodes fill one extra row below everything, in columns 1,
                    // 2, 3 and so on.
                    i.Row = lastPlacedRow + 1;
                }
                else
                {
                    // Move unconnected external objects to the beginning (if the order changed)
                    if (i.Area == -1)
                    {
                        // Unconnected port nodes never had their column resolved here: area 1
                        // already holds the last column, and area -1 is put in column 0.
                        i.Column = 0;
                    }
                    
                    // Recalculate row to leave no gaps
                    PlaceNode(i, 0);
                }
            }
        }

        /// <summary>
        /// Places a node at the first free row at or below minRow in its column, then places its
        /// outputs recursively, each starting from this node's row.
        /// </summary>
        private void PlaceNode(Node node, int minRow)
        {
            // Guards against placing a node twice when it is reached through several inputs.
            if (node.IsPlaced)
                return;

            // Set the row placement.
            // Normally this is the same as the min row 
            node.Row = minRow;

            // Don't take the row of anything already placed
            while (IsPositionClaimed(node.Column, node.Row))
                node.Row++;
            // The node is claimed before its outputs are placed, so an output in the same column
            // cannot take this cell.
            ClaimPosition(node.Column, node.Row);

            // Update priority queue
            UpdatePriorityQueue(node);

            // Recursive call to place outputs.
            var o = node.Outputs.OrderByDescending(x => x.Column).ToList();
            var j = GetNextByPriority(o);
            while (j != null)
            {
                o.Remove(j);
                PlaceNode(j, node.Row);

                // Claim any inbetween positions so things don't try to land there
                for (int i = node.Column + 1; i < j.Column; i++)
                {
                    // Blocks the cells a long connection passes through on this row, so later
                    // nodes are not drawn on top of the wire.
                    if (!IsPositionClaimed(i, node.Row))
                        ClaimPosition(i, node.Row);
                }

                j = GetNextByPriority(o);
            }

            // Remove from the priority queue
            _priorityQueue.Remove(node);
        }

        /// <summary>
        /// Maintain a priority to nodes to follow.  This is because we need to
        /// give some inputs priority over others.
        /// </summary>
        /// <param name="node"></param>
        private void UpdatePriorityQueue(Node node)
        {
            // Queues every still-unplaced upstream node of a placed node, recursively. The same
            // node may be queued more than once; the first entry decides.
            foreach (var i in node.Inputs)
            {
                if (!i.IsPlaced)
                {
                    _priorityQueue.Add(i);
                    UpdatePriorityQueue(i);
                }
            }
        }

        /// <summary>
        /// Returns the earliest queued node that is among the contenders, or else the first
        /// contender. Returns null when the list is empty, which ends the loops that call it.
        /// </summary>
        private Node GetNextByPriority(List<Node> contenders)
        {
            if (contenders.Count == 0)
                return null;

            foreach (var i in _priorityQueue)
            {
                if (contenders.Contains(i))
                    return i;
            }

            return contenders[0];
        }

        private void ClaimPosition(int x, int y)
        {
            _usedPositions.Add(new Tuple<int, int>(x, y));
            _maxClaimedCol = Math.Max(_maxClaimedCol, x);
            // Tracks the extent of claimed cells for SaturateClaimedPositions.
            _maxClaimedRow = Math.Max(_maxClaimedRow, y);
        }

        private bool IsPositionClaimed(int x, int y)
        {
            return _usedPositions.Contains(new Tuple<int, int>(x, y));
        }

        private void SaturateClaimedPositions()
        {
            // Nothing has been claimed yet, so there is no rectangle to fill.
            if (_maxClaimedRow < 0)
                return;
            if (_maxClaimedCol < 0)
                return;

            for (int i = 0; i <= _maxClaimedCol; i++)
            {
                for (int j = 0; j <= _maxClaimedRow; j++)
                {
                    if (!IsPositionClaimed(i, j))
                        ClaimPosition(i, j);
                }
            }
        }

        public bool WasNodePlaced(object o)
        {
            if (!_nodeMap.TryGetValue(o, out var node))
                throw new InvalidOperationException("Unknown node");
            // True means the position was computed by the layout rather than set through
            // SetNodePosition.
            return node.AutoPlaced;
        }

        public (int, int) GetNodePlacement(object o)
        {
            if (!_nodeMap.TryGetValue(o, out var node))
                throw new InvalidOperationException("Unknown node");
            return (node.Column, node.Row);
        }

        class Node
        {
            public object Object;                 // The object to map
            public List<Node> Inputs = new List<Node>();
            public List<Node> Outputs = new List<Node>();
            public int Area;
            public int Column = -1;
            public int Row = -1;
            /// <summary>
            /// Row -1 means not placed yet. Column -1 means the column is not yet resolved.
            /// </summary>
            public bool IsPlaced => Row >= 0;
            public bool AutoPlaced = true;

            /// <summary>
            /// Resolves the column of the node and all parent nodes.
            /// Should only be called after all objects have been added
            /// and connected.
            /// 
            /// The column is one plus the maximum column of all parent
            /// nodes.  Input port nodes (area -1) are always in column 0.
            /// If a node doesn't have any input connections, it's
            /// column is always 1.
            /// 
            /// The column is only calculated once, then cached for future
            /// calls.  This avoids a combinatorial explosion causing re-resolving
            /// the same node from multiple child branches.
            /// 
            /// This function recursively resolves all the parent nodes.
            /// </summary>
            /// <returns></returns>
            public int ResolveColumn()
            {
                // The cached column also ends the recursion at explicitly placed nodes. An input
                // port node is in column 0; any other node with no inputs is in column 1.
                if (Column < 0)
                {
                    if (Area == -1)
                        Column = 0;
                    else if (Inputs.Count == 0)
                        Column = 1;
                    else
                        Column = Inputs.Max(x => x.ResolveColumn()) + 1;
                }
                return Column;
            }

        }
    }


}
