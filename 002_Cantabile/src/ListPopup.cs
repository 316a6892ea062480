/*
 * Shows a popup list of T values with an optional header message, an optional view beside the list
 * and an optional preview frame below it. The nested provider asks the popup for each row view,
 * whose text comes from the formatter or ToString and may then be adjusted by ItemViewCustomizer.
 * Finishing a click gesture or pressing Return calls OnItemActivated, which ends the popup's
 * tracking and passes the chosen item to the SetItemChosen callback; Left and Right end tracking
 * without choosing. Before opening, the popup picks its placement from the anchor's vertical
 * gravity and makes the first item current if none is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using Topten.GuiKit;

class ListPopup<T> : PopupWindow
{
    public ListPopup(string message = null)
    : base(false)
    {
        ThemeScope = "a21b55304821428f9a1f80538e4c19c9";
        Transparent = true;

        // Builds a vertical stack: header text, then a horizontal row whose scroll view holds the
        // list, then the preview frame. The initializer also assigns the view fields used below.
        PopupBackgroundView bg = new PopupBackgroundView()
        {
            ContentView = mainLayout = new LinearLayout(Orientation.Vertical)
            {
                Width = AutoSize.FillParent,
                Height = AutoSize.FillParent,
                InitSubViews = new View[] {
                    messageView=new TextView()
                    {
                        ThemeClass = "2f1e67086feb452d88a54c324cff0414",
                        Text = message??string.Empty,
                        Gone = message==null,
                        Width = AutoSize.FillParent,
                    },
                    listRow = new LinearLayout(Orientation.Horizontal)
                    {
                        ThemeClass = "7111c274dcda464fa1396f8968b17b0b",
                        Width = AutoSize.FillParent,
                        Height = AutoSize.FillParent,
                        InitSubViews = new View[]
                        {
                            scrollView = new ScrollView()
                            {
                                ContentView=listView=new PopupItemList(),
                            },
                        },
                    },
                    previewsHost = new CustomContentFrame(),
                },
            },
        };

        Content = bg;

        // The provider can be attached only here, after the initializer above has assigned
        // listView.
        listViewManaged = new ItemProvider(this);
        listView.Provider = listViewManaged;

        var layout = listView.ListLayout as VirtualListVerticalLayout;
        layout.ContentWidth = layout.CalculateWidth();
    }


    PopupItemList listView;
    ItemProvider listViewManaged;
    Func<T, string> itemStringConversion;
    Action<T> itemAction;
    TextView messageView;
    LinearLayout mainLayout;
    LinearLayout listRow;
    ScrollView scrollView;
    /// <summary>
    /// Called after a row's text is set, so it can restyle or override that text.
    /// </summary>
    public Action<T, ItemTextView> ItemViewCustomizer;

    // Get the list view
    public VirtualList GetList() => listView;

    // Get the item string conversion routine
    public Func<T, string> GetFormatter() => itemStringConversion;

    // Set the item string conversion routine
    public void SetFormatter(Func<T, string> value) => itemStringConversion = value;

    // Get the item selection action
    public Action<T> GetItemChosen() => itemAction;

    // Set the item selection action
    public void SetItemChosen(Action<T> value) => itemAction = value;

    // Get the items
    public IList<T> GetItems() => listViewManaged.Items;

    // Add multiple items
    public void AddItems(IEnumerable<T> items) => GetItems().AddRange(items);

    // Get the header message
    public string GetTitle() => messageView.Text;

    // Set the header message
    public void SetTitle(string value)
    {
        // Null hides the header; an empty string keeps it visible but blank.
        messageView.Text = value ?? string.Empty;
        messageView.Gone = value == null;
    }

    // Set the current item
    // (This also selects it)
    public void SelectItem(T value)
    {
        // IndexOf picks the first equal item; an item not in the list gives -1, which is passed on
        // unchanged.
        SelectIndex(GetItems().IndexOf(value));
    }

    // Get the current item
    public T GetSelectedItem()
    {
        // With no current item the index is negative and default(T) comes back, such as null for a
        // class or 0 for int.
        if (GetSelectedIndex() >= 0)
            return GetItems()[GetSelectedIndex()];
        else
            return default(T);
    }

    // Get the index of the current item
    public int GetSelectedIndex() => listView.CurrentItem;

    // Set the index of the current item
    // This also selects it
    public void SelectIndex(int index)
    {
        listView.MoveCurrentItem(index, SelectMode.Default, true, true);
    }

    // Get the preview content
    public View GetTopView() => previewsContent;

    // Set the preview content to display below the list
    public void SetTopView(View view)
    {
        // The old preview leaves its superview before the new one is added, and the frame
        // collapses when the view is null; for example SetTopView(null) removes the preview and
        // hides the frame.
        if (previewsContent != null)
        {
            previewsContent.RemoveFromSuperview();
        }
        previewsContent = view;
        if (previewsContent != null)
        {
            previewsHost.SubViews.Add(previewsContent);
        }
        previewsHost.Gone = (previewsContent == null);
    }

    // Get the content shown beside the list
    public View GetBottomView() => bottomView;

    // Set the content shown beside the list
    public void SetBottomView(View view)
    {
        // Unlike the preview, nothing is hidden here: the view is appended to the list row after
        // the scroll view, and null just removes the old one.
        if (bottomView != null)
        {
            bottomView.RemoveFromSuperview();
        }
        bottomView = view;
        if (bottomView != null)
        {
            listRow.SubViews.Add(bottomView);
        }
    }

    // Handle item activation
    protected virtual void OnItemActivated(int index)
    {
        // The range check drops -1 from an empty or unselected list. Tracking ends before the
        // callback, so the popup's track loop stops before the choice is handled.
        if (index >= 0 && index < GetItems().Count)
        {
            EndTrack();     // Stop menu track loop
            GetItemChosen()?.Invoke(GetItems()[index]);
        }
    }

    // Sanity check
    protected override void OnWillOpen()
    {
        // Only the vertical gravity bits are compared. Anchored at the bottom, the popup's top
        // centre is placed at the anchor; anchored at the top, its bottom centre is; both may
        // flip. Otherwise, for instance when centred, the anchor moves up 30 and the popup may
        // slide any way.
        if ((AnchorPoint & (Gravity.Top | Gravity.Bottom | Gravity.CenterVertical)) == Gravity.Bottom)
        {
            PopupPoint = Gravity.Top | Gravity.CenterHorizontal;
            PlacementStrategy = PopupPlacementStrategy.FlipTopBottom | PopupPlacementStrategy.SlideLeftRight | PopupPlacementStrategy.ResizeTopBottom;
        }
        else if ((AnchorPoint & (Gravity.Top | Gravity.Bottom | Gravity.CenterVertical)) == Gravity.Top)
        {
            PopupPoint = Gravity.Bottom | Gravity.CenterHorizontal;
            PlacementStrategy = PopupPlacementStrategy.FlipTopBottom | PopupPlacementStrategy.SlideLeftRight | PopupPlacementStrategy.ResizeTopBottom;
        }
        else
        {
            AnchorOffset = new Vector(0, -30);
            PlacementStrategy = PopupPlacementStrategy.SlideAll | PopupPlacementStrategy.ResizeTopBottom;
        }

        // Setting a current item before the base call means Return works at once and OnDidOpen has
        // a row to scroll to.
        if (listView.CurrentItem < 0 && GetItems().Count > 0)
        {
            listView.CurrentItem = 0;
        }
        base.OnWillOpen();
    }

    // Handle post layout phase
    protected override void OnDidOpen()
    {
        listView.EnsureItemVisible(listView.CurrentItem, 0);
        base.OnDidOpen();
    }

    // Return the view for a specific row
    protected virtual View CreateItemView(T value)
    {
        // Row views are reused, so the text is set on every call rather than only when a view is
        // new.
        var row = listView.CreateReusableView<ItemTextView>();
        row.Text = StringifyItem(value);

        ItemViewCustomizer?.Invoke(value, row);
        return row;
    }

    // Return text for a row
    public virtual string StringifyItem(T value)
    {
        if (GetFormatter() != null)
            return GetFormatter()(value);

        return value.ToString();
    }


    // List view managed data provider
    public sealed class ItemProvider : VirtualListManagedProvider<T>
    {
        public Action<T> activateHandler;
        ListPopup<T> Parent;

        // Constructor
        public ItemProvider(ListPopup<T> parent)
        {
            Parent = parent;
            // Every row has a fixed height of 22.
            RowHeight = 22;
        }


        // Get the view for a specific item id
        protected override View GetItemView(T id)
        {
            return Parent.CreateItemView(id);
        }

        // Invoke the activation handler for an item
        public void ActivateItem(T item)
        {
            if (activateHandler != null)
            {
                activateHandler(item);
            }
        }
    }

    // Frame that hosts the preview content
    sealed class CustomContentFrame : FrameLayout
    {
        public CustomContentFrame()
        {
            // Starts hidden; SetTopView shows it once a preview view is given.
            ThemeClass = "55d02ea387814422bc20c0d400dadc1b";
            Width = AutoSize.FillParent;
            Height = AutoSize.WrapContent;
            Gone = true;
            Padding = new EdgeInsets(5);
            Gravity = Gravity.Left | Gravity.CenterVertical;
        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            Background = GetThemeClass<ThemeData>().Background;
        }

        class ThemeData
        {
            public IDrawable Background;
        }
    }

    sealed class PopupItemList : VirtualList
    {
        public PopupItemList()
        {
            Width = AutoSize.FillParent;
            Height = AutoSize.FillParent;
            MinWidth = 280;
            ContentInsets = new EdgeInsets(3);
        }

        /// <summary>
        /// A gesture that finishes without being cancelled activates the current row, so releasing
        /// on a row chooses it.
        /// </summary>
        protected override void OnSelectionGestureFinished(Gesture gesture, bool cancelled)
        {
            if (!cancelled)
            {
                ((ListPopup<T>)ContainingWindow).OnItemActivated(CurrentItem);
            }
        }

        protected override void OnKey(Key keyCode)
        {
            // Only presses are handled here; releases and any other key fall through to the base
            // list.
            if (keyCode.IsPress)
            {
                switch (keyCode.KeyCode)
                {
                    case KeyCode.Return:
                        ((ListPopup<T>)ContainingWindow).OnItemActivated(CurrentItem);
                        return;

                    case KeyCode.Right:
                    case KeyCode.Left:
                        ((PopupWindow)ContainingWindow).EndTrack();
                        return;
                }
            }

            base.OnKey(keyCode);
        }
    }

    // List popup item
    public sealed class ItemTextView : TextView
    {
        public ItemTextView()
        {
            ThemeClass = "336a133da78d4eada03644b7e9f5638c";
            // Long item text stays on one line rather than wrapping.
            MaxLines = 1;
        }
    }

    // Preview content
    View previewsContent;

    // Content shown beside the list
    View bottomView;

    // View that contains the preview content
    CustomContentFrame previewsHost;
}
