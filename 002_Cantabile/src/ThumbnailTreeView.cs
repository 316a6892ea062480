/*
 * Shows a hierarchy of timing statistics as an indented list of rows that can be expanded and
 * collapsed, built on a virtual list. The statistics tree is mirrored into TreeNode objects that
 * hold expansion state and parent links. The visible rows live in _allitems, a depth-first
 * flattening of every node whose ancestors are all expanded. The virtual list calls GetItemCount
 * and GetItemView, and each row view is bound to the node at its index and formats its times
 * against the ledger and the totals sequence. Expanding or collapsing a node splices its
 * descendants into or out of _allitems and reports the same indices to the virtual list in one
 * update batch, so the two stay in step.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;

sealed class ThumbnailTreeView : VirtualListHost
{
    /// <summary>
    /// Mirror of one statistics node that adds the expansion flag and parent link the row views
    /// need; the root is a node with null data whose children are the top-level rows.
    /// </summary>
    sealed class TreeNode
    {
        public TimingStatistics data;
        public bool expanded;
        public TreeNode parent;
        public ObservableList<TreeNode> children = new ObservableList<TreeNode>();

        public TreeNode(TimingStatistics node)
        {
            data = node;

            // Adding a node to children sets its parent link, and removing it clears the link, so
            // parent always reflects the list that holds the node.
            children.onItemAdded = (i, v) =>
            {
                v.parent = this;
            };

            children.onItemRemoved = (i, v) => { v.parent = null; };
        }

        /// <summary>
        /// The root has no parent and returns -1, so top-level rows get depth 0, their children 1,
        /// and so on; Bind uses this value as the indent level.
        /// </summary>
        public int GetDepth()
        {
            if ( parent == null )
                return -1;

            return parent.GetDepth() + 1;
        }

        public bool HasChildren()
        {
            return children != null && children.Count > 0;
        }

    }

    sealed class CellText : TextView
    {
        public CellText() : base(StringDecoder.GetString(1410052408))
        {
            Width = AutoSize.FillParent;
            Height = 24;
            MaxLines = 1;
        }
    }

    sealed class TreeRowView : ThemedControl
    {
        TreeNode _node;
        int _level;
        LinearLayout _layout;
        TextView _nameText;
        TextView _averageText;
        TextView _maxText;
        ViewSelectButton _toggle;

        public TreeRowView() : base(StringDecoder.GetString(1410057566))
        {
            InitSubViews = new View[]
            {
                _layout = new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.VCenter | Gravity.Left,
                    ShouldClip = true,

                    InitSubViews = new View[]
                    {
                        _toggle = new ViewSelectButton { Click = OnToggleClicked },
                        _nameText = new CellText(),
                    },
                },
                _maxText = new CellText { Gravity = Gravity.VCenter | Gravity.Right },
                _averageText = new CellText { Gravity = Gravity.VCenter | Gravity.Right },
            };
        }

        void OnToggleClicked()
        {
            SuperviewOfType<ThumbnailTreeView>().SetItemExpansion(_node, !_node.expanded);
        }

        public override string OnGetClassName()
        {
            return StringDecoder.GetString(1409929055);
        }

        public int GetLevel()
        {
            return _level;
        }

        /// <summary>
        /// Indents the toggle and name by 20 pixels per level, so a node at depth 2 starts 40
        /// pixels in.
        /// </summary>
        public void SetLevel(int level)
        {
            _level = level;
            _layout.MarginLeft = level * 20;
        }

        public bool IsChecked()
        {
            return _toggle.StateChecked;
        }

        public void SetChecked(bool value)
        {
            _toggle.StateChecked = value;
        }

        public bool IsToggleVisible()
        {
            return _toggle.Visible;
        }

        public void SetToggleVisible(bool value)
        {
            _toggle.Visible = value;
        }

        /// <summary>
        /// Scales value by totals.GetStartTicks() * tree.Level over totals.GetEndTicks() *
        /// tree.Index2. For example, value 500, start ticks 2, Level 1, end ticks 1000 and Index2 1
        /// give 1.0, and 100 is passed to the format. Results under 0.001 get a fixed string
        /// instead.
        /// </summary>
        public string FormatShare(uint value, ItemTree tree, IEventSequence totals)
        {
            double share = value * (double)totals.GetStartTicks() * tree.Level / (totals.GetEndTicks() * tree.Index2);
            if ( share < 0.001 )
                return StringDecoder.GetString(1410057326);

            return string.Format(StringDecoder.GetString(1409929071), share * 100);
        }

        /// <summary>
        /// Called for fresh and recycled views alike, so every displayed field is reset from the
        /// node here. The toggle is hidden on leaves and shows the node's current expansion state.
        /// </summary>
        public void Bind(TreeNode node, ItemTree tree, IEventSequence totals)
        {
            _node = node;
            SetChecked(node.expanded);
            SetLevel(node.GetDepth());
            SetToggleVisible(node.HasChildren());
            _nameText.Text = node.data.Name;
            _averageText.Text = FormatShare(node.data.GetAverageTime(), tree, totals);
            _maxText.Text = FormatShare(node.data.MaxTime, tree, totals);
        }
    }

    /// <summary>
    /// Totals, ledger and flat mode are read at bind time, so changing totals alone does not
    /// refresh rows already on screen.
    /// </summary>
    IEventSequence _totals;
    ItemTree _ledger;
    bool _flat;
    TreeNode _root;


    public ThumbnailTreeView() : base(Columns())
    {
        // The empty root has null data, so the first SetRoot with a real tree always fails
        // IsSameStructure and rebuilds.
        _root = new TreeNode(null);
        _root.expanded = true;
        GetVirtualList().HighlightSingleSelection = true;
    }

    public IEventSequence GetTotals()
    {
        return _totals;
    }

    public void SetTotals(IEventSequence totals)
    {
        _totals = totals;
    }

    public ItemTree GetLedger()
    {
        return _ledger;
    }

    /// <summary>
    /// Assigning the ledger that is already set does nothing; any other value goes through SetRoot,
    /// which may update in place or rebuild.
    /// </summary>
    public void SetLedger(ItemTree ledger)
    {
        if ( _ledger == ledger )
            return;

        SetRoot(ledger);
    }

    public bool IsFlat()
    {
        return _flat;
    }

    public void SetFlat(bool flat)
    {
        if ( _flat == flat )
            return;

        // Save
        _flat = flat;

        // Update our data
        var r = _ledger;
        // Clearing first leaves a root with null data, which forces the second call to rebuild
        // from scratch under the new flat setting instead of trying an in-place update.
        SetRoot(null);
        SetRoot(r);
    }

    // 将 TreeNode 结构更新到新的根节点
    void SetRoot(ItemTree tree)
    {
        if ( tree != null )
        {
            _ledger = tree;
            // In flat mode the rows come from tree.BuildMergedCopy(), but _ledger still keeps the
            // tree that was passed in, and that tree is what formatting uses.
            ItemTree item = _flat ? tree.BuildMergedCopy() : tree;
            if ( IsSameStructure(_root, item) )
            {
                // 树结构未变，更新项
                UpdateItem(_root, item);
                // The row list is unchanged, so only the views on screen are re-bound; rows that
                // scroll into view later are bound by GetItemView.
                foreach ( var v in GetVirtualList().GetActiveViews() )
                {
                    ((TreeRowView)v.View).Bind(_allitems[v.Index], _ledger, GetTotals());
                }
            }
            else
            {
                // 树结构不同，重建
                _root = RebuildItem(item);
                // The new root has to be expanded because CollectChildItems only walks down from
                // it, and SetItemExpansion refuses to toggle the root anyway.
                _root.expanded = true;
                RebuildAllItems();
                GetVirtualList().ReloadItems();
            }
        }
        else
        {
            _ledger = null;
            _root = new TreeNode(null);
            _root.expanded = true;
            RebuildAllItems();
            GetVirtualList().ReloadData();
        }
    }

    // 树形结构是否相同?
    bool IsSameStructure(TreeNode item, TimingStatistics node)
    {
        // A node with no data, such as the empty root, never counts as the same structure, so
        // SetRoot rebuilds.
        if ( item.data == null )
        {
            return false;
        }

        if ( item.data.Name != node.Name )
        {
            return false;
        }

        // 折叠的节点不需比较子节点
        if ( !item.expanded )
        {
            // Under a collapsed node nothing is displayed, so its children need not match;
            // UpdateItem rebuilds them instead.
            return true;
        }

        if ( item.data.Children == null && node.Children == null )
        {
            return true;
        }

        if ( item.data.Children == null || node.Children == null )
        {
            return false;
        }

        if ( item.data.Children.Count != node.Children.Count )
        {
            return false;
        }

        // Recursion compares children by position, so reordered children with the same names count
        // as a different structure.
        for ( int i = 0; i < item.data.Children.Count; i++ )
        {
            if ( !IsSameStructure(item.children[i], node.Children[i]) )
            {
                return false;
            }
        }

        return true;
    }

    // 更新数据
    void UpdateItem(TreeNode item, TimingStatistics node)
    {
        item.data = node;

        // 折叠的节点重建子节点
        if ( !item.expanded )
        {
            item.children.Clear();
            if ( node.Children != null )
            {
                foreach ( var c in node.Children )
                {
                    item.children.Add(RebuildItem(c));
                }
            }
            return;
        }

        if ( item.data.Children == null && node.Children == null )
        {
            return;
        }

        // 更新子结点
        for ( int i = 0; i < item.children.Count; i++ )
        {
            UpdateItem(item.children[i], node.Children[i]);
        }
    }


    /// <summary>
    /// Builds a fresh subtree in which every node is collapsed, because expanded defaults to false.
    /// </summary>
    TreeNode RebuildItem(TimingStatistics node)
    {
        TreeNode o = new TreeNode(node);
        if ( node.Children !=null )
        {
            foreach ( var c in node.Children )
            {
                o.children.Add(RebuildItem(c));
            }
        }

        return o;
    }

    // 展开后的项目
    List<TreeNode> _allitems = new List<TreeNode>();

    /// <summary>
    /// Appends children in display order and descends only into expanded ones, so _allitems holds
    /// exactly the visible rows.
    /// </summary>
    void CollectChildItems(TreeNode item)
    {
        foreach ( var c in item.children)
        {
            _allitems.Add(c);
            if ( c.expanded )
            {
                CollectChildItems(c);
            }
        }
    }

    void RebuildAllItems()
    {
        _allitems.Clear();
        CollectChildItems(_root);
    }

    static Column[] Columns()
    {
        return new Column[]
        {
            new Column{
                Key = "name",
                Title = Localizer.Translate("Name", null),
                Width = 300,
            },
            new Column{
                Key = "selfms",
                Title = Localizer.Translate("Self (ms)", null),
                Width = 90,
                TextAlignment = Gravity.VCenter | Gravity.Right,
            },
            new Column{
                Key = "totalms",
                Title = Localizer.Translate("Total (ms)", null),
                Width = 90,
                TextAlignment = Gravity.VCenter | Gravity.Right,
            },
        };
    }

    public override int GetItemCount()
    {
        return _allitems.Count;
    }

    /// <summary>
    /// Every row has a fixed height of 24, matching the cell text height.
    /// </summary>
    public override Size GetItemSize(int index)
    {
        return new Size(0, 24);
    }

    public override View GetItemView(int index)
    {
        var v = GetVirtualList().GetReusableView<TreeRowView>();
        if ( v == null)
        {
            v = new TreeRowView();
        }

        v.Bind(_allitems[index], _ledger, GetTotals());
        return v;
    }

    /// <summary>
    /// Inserts visible descendants in display order starting at index and leaves index just past
    /// the last one inserted, which tells the caller how many rows were added.
    /// </summary>
    void InsertFlattenedItems( TreeNode item, ref int index)
    {
        for ( int i=0; i<item.children.Count; i++)
        {
            var c = item.children[i];
            _allitems.Insert(index++, c);
            if ( c.HasChildren() && c.expanded)
            {
                InsertFlattenedItems(c, ref index);
            }
        }
    }

    /// <summary>
    /// Removes at the same index each time because the list shifts left after every removal. Each
    /// child is counted, plus the visible descendants of expanded children, which mirrors what
    /// InsertFlattenedItems added.
    /// </summary>
    int RemoveFlattenedItems(TreeNode item, int index)
    {
        int count = 0;
        for ( int i = 0; i<item.children.Count; i++)
        {
            var c = item.children[i];
            _allitems.RemoveAt(index);
            count++;
            if ( c.HasChildren() && c.expanded)
            {
                count += RemoveFlattenedItems(c, index );
            }
        }

        return count;
    }

    /// <summary>
    /// Expands or collapses one node and keeps _allitems and the virtual list's rows consistent. It
    /// does nothing for the root, for a leaf, or when the state would not change.
    /// </summary>
    void SetItemExpansion(TreeNode item, bool expanded)
    {
        // 跳过根节点
        if ( item == _root )
            return;

        // 折叠状态改变?
        if ( item.expanded == expanded || !item.HasChildren())
            return;

        // 查找项的索引
        int index = _allitems.IndexOf(item);

        // 保存
        item.expanded = expanded;

        // 更新图形样式
        var v = GetVirtualList().FindActiveItem<TreeRowView>(index);
        if ( v!= null)
        {
            v.SetChecked(item.expanded);
        }

        // For example, an item at index 3 with two children, the second of them expanded with one
        // child, inserts rows 4, 5 and 6 and leaves n at 7.
        if (expanded)
        {
            // 添加子阵列
            int n = index + 1;
            InsertFlattenedItems(item, ref n);

            // 修改视图
            GetVirtualList().StartUpdates();
            for ( int i=index+1; i<n; i++)
            {
                GetVirtualList().InsertItem(i);
            }
            GetVirtualList().EndUpdates();
        } else
        {
            // 移除子阵列
            var removed = RemoveFlattenedItems(item, index+1);

            // 修改视图
            GetVirtualList().StartUpdates();
            for ( int i=0; i<removed; i++)
            {
                GetVirtualList().DeleteItem(index + 1);
            }
            GetVirtualList().EndUpdates();

        }
    }

    protected override void OnKey(Key e)
    {
        // 按下 Ctrl?
        if ( e.IsPress && ( e.Modifiers & KeyModifier.Control ) == KeyModifier.Control)
        {
            if ( ContainingWindow != null )
            {
                var item = GetVirtualList().CurrentItem;
                if ( item >=0 && item < _allitems.Count)
                {
                    var i = _allitems[item];
                    switch(e.KeyCode)
                    {
                        case KeyCode.Left:
                            if ( i.children == null || i.children.Count == 0 || i.expanded == false )
                            {
                                var p = i.parent;
                                if (p != null )
                                {
                                    SetItemExpansion(p, false);
                                    GetVirtualList().MoveCurrentItem(_allitems.IndexOf(p), SelectMode.Default, true, true);
                                }
                            }
                            else
                            {
                                SetItemExpansion(i, false);
                            }
                            return;


                        case KeyCode.Right:
                            SetItemExpansion(i, true);
                            return;
                    }
                }
            }
        }

        // Keys without Ctrl, and Ctrl with keys other than Left and Right, go to the base class.
        base.OnKey(e);
    }
}
