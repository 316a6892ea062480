/// <summary>
/// Shows items in a horizontally scrolling, centered list where a cursor marks the selected index.
/// Selecting an item, or finishing a selection gesture, scrolls that item to the center. When
/// auto-scroll is on, a timer restarts after each selection change or user scroll and, when it
/// fires, scrolls back to the cursor item. Losing focus does the same at once. The cursor item is
/// -1 until SetCursorItem is first called, and that first call also attaches the cursor to the
/// list. RefreshContent shows the empty view whenever the provider has no items.
/// </summary>
internal class HorizontalSelectionList : Topten.GuiKit.ScrollView
{
	public HorizontalSelectionList()
	{
		Height = Topten.GuiKit.AutoSize.WrapContent;
		Width = Topten.GuiKit.AutoSize.FillParent;
		TakesFocus = true;
		ThemeClass = "interstitialgallery";
		HorizontalScrollBarStyle = Topten.GuiKit.ScrollBarStyle.None;
		VerticalScrollBarStyle = Topten.GuiKit.ScrollBarStyle.None;

		HorizontalMouseWheel = true;

		m_list = new PrimaryTouchList()
		{
			HighlightSingleSelection = false,
		};
		ContentView = m_list;

		m_list.ListLayout = new Topten.GuiKit.VirtualListHorizonalLayout
		{
			Spacing = 10,
			Centered = true,
		};

		m_list.SelectionChanged += SelectionChanged;
		m_list.SelectionGestureFinished += GestureFinished;

		// Item -1 means the cursor has not yet been added to the list's Cursors; SetCursorItem
		// checks this before its first add.
		m_cursor.DetectDeletion = true;
		m_cursor.Item = -1;
	}

	Topten.GuiKit.VirtualList.Cursor m_cursor = new Topten.GuiKit.VirtualList.Cursor();
	Topten.GuiKit.VirtualList m_list;
	Topten.GuiKit.View m_emptyListView;

	protected override bool OnShouldUseThemeClassAsOuterClass()
	{
		return true;
	}

	/// <summary>
	/// Get the list view
	/// </summary>
	/// <returns>The list</returns>
	public Topten.GuiKit.VirtualList GetItemList()
	{
		return m_list;
	}

	public Topten.GuiKit.View GetEmptyView()
	{
		return m_emptyListView;
	}

	public void SetEmptyView(Topten.GuiKit.View value)
	{
		m_emptyListView = value;
	}

	public bool IsAutoScrollEnabled()
	{
		return m_scrollOnUserInput;
	}

	public void SetAutoScroll(bool value)
	{
		// Turning auto-scroll on starts the snap-back timer right away, so the list returns to the
		// cursor item even without further input.
		m_scrollOnUserInput = value;
		if (m_scrollOnUserInput)
			ScheduleScrollIfNotActive();
	}

	public void ScrollItemIntoView(int val, bool bAnimate)
	{
		// A negative index, such as -1 when no cursor is set, leaves the scroll position
		// unchanged.
		if (val < 0)
			return;
		var rc = m_list.GetItemRect(val);
		var rcVisible = m_list.VisibleBounds;
		// The offset moves by the gap between the visible center and the item's center; for
		// example, offset 100, visible center 200 and item center 350 give 100 + 200 - 350 = -50.
		var x = m_list.ContentOffset.X + rcVisible.Center.X - rc.Center.X;
		var toPoint = new Topten.GuiKit.Vector(x, m_list.ContentOffset.Y);
		if (bAnimate)
			AnimatedScrollTo(toPoint);
		else
            m_list.ContentOffset = toPoint;
	}

	public int GetSelectedIndex()
	{
		return m_cursor.Item;
	}

	public void SetCursorItem(int val)
	{
		if (m_cursor.Item == -1)
		{
			m_list.Cursors.Add(m_cursor);
		}
		m_cursor.Item = val;
		// Changing the cursor can change the checked state, so views are refreshed here.
		RefreshContent();
	}

	public int GetCursorItem()
	{
		return m_cursor.Item;
	}

	public void SelectItem(int item)
	{
		SetCursorItem(item);
		GetItemList().MoveCurrentItem(item, Topten.GuiKit.SelectMode.Default, true, true);
		ScrollItemIntoView(GetSelectedIndex(), true);
	}

	protected void RefreshContent()
	{
		// With zero items the list is swapped for whatever view was given to SetEmptyView.
		if (m_list.Provider.GetItemCount() == 0)
		{
			ContentView = m_emptyListView;
		}
		else
		{
			ContentView = m_list;
		}

		// Only views the list currently holds are updated; the one whose index matches the cursor
		// is checked and all others are unchecked.
		foreach (var i in GetItemList().GetActiveViews())
		{
			if (i.Index == GetSelectedIndex())
			{
				i.View.StateChecked = true;
			}
			else
			{
				i.View.StateChecked = false;
			}
		}
	}

	void SelectionChanged()
	{
		// Changes made during a gesture are ignored here; GestureFinished calls this method again
		// once the gesture ends.
		if (m_list.IsGestureActive)
			return;
		ScrollItemIntoView(m_list.CurrentItem, true);
		ScheduleScrollIfNotActive();
	}

	void ScheduleScrollIfNotActive()
	{
		if (!m_scrollOnUserInput)
			return;
		// The timer is created lazily; calling Restart again on an existing timer pushes the
		// snap-back later.
		if (m_scrollResetTimer == null)
			m_scrollResetTimer = new Topten.GuiKit.Timer(6, t => ScrollCurrentIntoView(t));
		m_scrollResetTimer.Restart();
	}

	protected override void OnSuperVisibilityChanged()
	{
		// The list's current item is moved only when the cursor index lies within 0 to item count
		// - 1.
		if (GetSelectedIndex() != m_list.CurrentItem && GetSelectedIndex() >= 0 && GetSelectedIndex() < m_list.Provider.GetItemCount())
			m_list.MoveCurrentItem(GetSelectedIndex(), Topten.GuiKit.SelectMode.Default, false, true);
		base.OnSuperVisibilityChanged();
	}

	void ScrollCurrentIntoView()
	{
		if (GetSelectedIndex() != m_list.CurrentItem && GetSelectedIndex() >= 0 && GetSelectedIndex() < m_list.Provider.GetItemCount())
			m_list.MoveCurrentItem(GetSelectedIndex(), Topten.GuiKit.SelectMode.Default, false, true);
		ScrollItemIntoView(GetSelectedIndex(), true);
	}

	protected override Topten.GuiKit.View FindViewToTakeFocus()
	{
		// While the empty view is shown the list has no superview, so focus stays on this view.
		if (m_list.Superview != null)
			return m_list;
		return this;
	}

	protected override void OnFocusPresenceChanged()
	{
		base.OnFocusPresenceChanged();
		if (ActiveFocusPresence == Topten.GuiKit.Presence.Absent)
			ScrollCurrentIntoView();
	}

	protected override void OnUserScrollStarted()
	{
		// A user scroll cancels any pending snap-back; OnUserScrollFinished schedules a new one.
		if (m_scrollResetTimer != null)
		{
			m_scrollResetTimer.Dispose();
			m_scrollResetTimer = null;
		}
		base.OnScrollStarted();
	}

	protected override void OnUserScrollFinished()
	{
		ScheduleScrollIfNotActive();
		base.OnScrollFinished();
	}

	void GestureFinished(bool f)
	{
		SelectionChanged();
	}

	void ScrollCurrentIntoView(Topten.GuiKit.Timer t)
	{
		// Disposing and clearing the timer makes the next ScheduleScrollIfNotActive create a fresh
		// one.
		m_scrollResetTimer.Dispose();
		m_scrollResetTimer = null;
		ScrollCurrentIntoView();
	}

	Topten.GuiKit.Timer m_scrollResetTimer;
	bool m_scrollOnUserInput = true;
}
