/*
 * Hosts a set of pages in one dialog, with a selector panel on top, a frame holding every page
 * view, and OK/Cancel buttons below. AddPage creates a selector item for each page and hides its
 * view. Each selection change runs SyncSelectedPage, which works out which page appears and which
 * disappears. The outgoing page may veto the change; otherwise visibility, page hooks and focus
 * are updated in a fixed order. On OK, every page is validated in add order, and only if all pass
 * are they applied and base.OnOK called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

public class PagedDialog : Dialog {
	/// <summary>
	/// Holds a page's name, description, view and default flag, plus virtual hooks that PagedDialog
	/// calls on selection changes, validation and OK.
	/// </summary>
	public class DialogPage {
		private string name;

		private string description;

		private View view;

		private bool isDefault;

		private ItemSelectorPanel.PageSelectorItem pageItem;

		/// <summary>
		/// Set by SyncSelectedPage to the focused view inside this page while it is visible, and
		/// used to restore focus when the page is shown again.
		/// </summary>
		internal View focusedView;

		public DialogPage(string name = null, string description = null)
		{
			SetName(name);
			SetDescription(description);
		}

		public string Name()
		{
			return name;
		}

		public void SetName(string value)
		{
			name = value;
		}

		public string Description()
		{
			return description;
		}

		public void SetDescription(string value)
		{
			description = value;
		}

		public virtual View GetView()
		{
			return view;
		}

		public virtual void SetView(View value)
		{
			view = value;
		}

		public bool IsDefault()
		{
			return isDefault;
		}

		public void SetDefault(bool value)
		{
			isDefault = value;
		}

		internal ItemSelectorPanel.PageSelectorItem GetPageItem()
		{
			return pageItem;
		}

		internal void SetPageItem(ItemSelectorPanel.PageSelectorItem value)
		{
			pageItem = value;
		}

		/// <summary>
		/// Reports failure by throwing: ValidatePages catches OperationCanceledException and
		/// ValidationErrorBase; the empty default lets the page pass.
		/// </summary>
		public virtual void Validate2()
		{
		}

		public virtual void Apply()
		{
		}

		public virtual void SetActive(bool changing)
		{
		}

		/// <summary>
		/// Returning false makes SyncSelectedPage reselect this page and leave all visibility
		/// unchanged.
		/// </summary>
		public virtual bool CanDeactivate(bool userInitiated)
		{
			return true;
		}

		public virtual void OnVisibilityChanged(bool willClose)
		{
		}

		public virtual void OnFocusChanged(bool isClosing)
		{
		}

		/// <summary>
		/// Needs AddPage to have run first, since the page item is null until then; the message
		/// reaches every page of the dialog, this one included.
		/// </summary>
		protected void NotifyOwner(string name, object data)
		{
			(GetPageItem().ContainingWindow as PagedDialog).NotifyPages(name, data);
		}

		public virtual void ReceiveMessage(string name, object data)
		{
		}
	}

	private ItemSelectorPanel selector;

	private FrameLayout pageContainer;

	private List<DialogPage> pages;

	/// <summary>
	/// Its negation is passed to the page hooks, so they receive true during the syncs in
	/// OnWillOpen and OnDidOpen, and false for ordinary selection changes.
	/// </summary>
	private bool inUserMode;

	/// <summary>
	/// Makes SyncSelectedPage return at once while it reselects a page that refused to deactivate,
	/// so the nested selection event does nothing.
	/// </summary>
	private bool isReverting;

	public PagedDialog()
	{
		pages = new List<DialogPage>();
		inUserMode = true;
		LinearLayout layout = new LinearLayout(Orientation.Vertical);
		layout.Padding = new EdgeInsets(10.0);
		layout.Spacing = 10.0;
		View[] subViews = new View[3];
		selector = new ItemSelectorPanel
		{
			CenterContainer = new LinearLayout(0)
			{
				Height = AutoSize.WrapContent,
				Weight = 3.0
			},
			SelectionChanged = OnSelectedPageChanged
		};
		subViews[0] = selector;
		pageContainer = new FrameLayout
		{
			Width = AutoSize.WrapContent,
			Height = AutoSize.WrapContent
		};
		subViews[1] = pageContainer;
		subViews[2] = new OKCancelButtons(0);
		layout.InitSubViews = subViews;
		Content = layout;
	}

	/// <summary>
	/// Every page view stays in the frame and fills it, and only the selected one is unhidden; add
	/// order sets the selector order and the validate and apply order.
	/// </summary>
	public void AddPage(DialogPage category)
	{
		category.GetView().Width = AutoSize.FillParent;
		category.GetView().Height = AutoSize.FillParent;
		pages.Add(category);
		category.SetPageItem(new ItemSelectorPanel.PageSelectorItem(category.Name(), category.GetView()));
		selector.CenterContainer.SubViews.Add(category.GetPageItem());
		pageContainer.SubViews.Add(category.GetView());
		category.GetView().Hidden = true;
	}

	public void AddPages(IEnumerable<DialogPage> categories)
	{
		foreach (DialogPage category in categories)
		{
			AddPage(category);
		}
	}

	/// <summary>
	/// Returns null when nothing is selected.
	/// </summary>
	public DialogPage FindSelectedPage()
	{
		selector.GetSelected();
		return pages.FirstOrDefault(IsSelectedPage);
	}

	public void SelectPage(DialogPage category)
	{
		// A null page clears the selection, which OnWillClose uses to deactivate the current page.
		selector.SelectItem(category?.GetPageItem());
	}

	private void SyncSelectedPage()
	{
		if (isReverting)
		{
			return;
		}
		DialogPage activating = null;
		DialogPage deactivating = null;
		ItemSelectorPanel.PageSelectorItem selectedItem = selector.GetSelected();
		View inactiveFocusedView = selector.InactiveFocusedView;
		// A hidden page that should now show becomes the one activating, and a visible page that
		// should now hide becomes the one deactivating; if several match, the last one wins.
		foreach (DialogPage item in pages)
		{
			// Remember the focused view only for the page now on screen, so it can be restored
			// when the page is shown again; hidden pages keep the focus they stored earlier.
			if (!item.GetView().Hidden && inactiveFocusedView != null && inactiveFocusedView.IsSubviewOf(item.GetView()))
			{
				item.focusedView = inactiveFocusedView;
			}
			else if (!item.GetView().Hidden)
			{
				item.focusedView = null;
			}
			bool hidden = item.GetView().Hidden;
			bool shouldHide = item.GetPageItem() != selectedItem;
			if (hidden != shouldHide)
			{
				if (hidden)
				{
					activating = item;
				}
				else
				{
					deactivating = item;
				}
			}
		}
		// Veto: the selector is put back on the outgoing page with isReverting set, and the method
		// returns before any hook or visibility change.
		if (deactivating != null && !deactivating.CanDeactivate(!inUserMode))
		{
			isReverting = true;
			selector.SelectItem(deactivating.GetPageItem());
			isReverting = false;
			return;
		}
		// SetActive runs before the new view is shown; the old view is then hidden, the new one
		// shown, and the visibility, focus and TakeFocus steps follow.
		if (activating != null)
		{
			activating.SetActive(!inUserMode);
		}
		if (deactivating != null)
		{
			deactivating.GetView().Hidden = true;
		}
		if (activating != null)
		{
			activating.GetView().Hidden = false;
		}
		if (deactivating != null)
		{
			deactivating.OnVisibilityChanged(!inUserMode);
		}
		if (activating != null)
		{
			activating.OnFocusChanged(!inUserMode);
		}
		if (activating != null)
		{
			// The remembered view is reused only if it still lies inside the page's view;
			// otherwise the page view itself takes focus.
			if (activating.focusedView != null && activating.focusedView.IsSubviewOf(activating.GetView()))
			{
				activating.focusedView.TakeFocus(false);
			}
			else
			{
				activating.GetView().TakeFocus(false);
			}
		}
	}

	protected override void OnWillOpen()
	{
		if (selector.GetSelected() == null)
		{
			// Picks the first page marked default, or else the first page added; with no pages at
			// all, pages[0] throws, so at least one page must exist.
			selector.SelectItem(pages.FirstOrDefault(page => page.IsDefault())?.GetPageItem() ?? pages[0].GetPageItem());
		}
		inUserMode = false;
		SyncSelectedPage();
		inUserMode = true;
		base.OnWillOpen();
	}

	protected override void OnDidOpen()
	{
		base.OnDidOpen();
		inUserMode = false;
		SyncSelectedPage();
		inUserMode = true;
	}

	protected override void OnWillClose()
	{
		// Clearing the selection makes the current page the deactivating one, so its CanDeactivate
		// and OnVisibilityChanged receive false; inUserMode is then left false.
		inUserMode = true;
		SelectPage(null);
		inUserMode = false;
		base.OnWillClose();
	}

	private void SelectAdjacentPage(int direction)
	{
		// Direction 1 moves forward and -1 backward, considering only page items that are enabled
		// and visible; if none is found, the selection stays.
		ItemSelectorPanel.PageSelectorItem next = selector.FindNextView(selector.GetSelected(), direction, view => view is ItemSelectorPanel.PageSelectorItem && !view.StateDisabled && view.Visible, true) as ItemSelectorPanel.PageSelectorItem;
		if (next != null)
		{
			selector.SelectItem(next);
		}
	}

	protected override bool OnPreviewKeyEvent(Key e)
	{
		// Ctrl+Tab steps forward, Ctrl+Shift+Tab back, Ctrl+PageUp forward, Ctrl+PageDown back;
		// each handled key is consumed by returning true.
		if (e.IsPress && Keyboard.IsKeyPressed(KeyCode.Control))
		{
			switch (e.KeyCode)
			{
			case KeyCode.Tab:
				SelectAdjacentPage(Keyboard.IsKeyPressed(KeyCode.Shift) ? (-1) : 1);
				return true;
			case KeyCode.PageUp:
				SelectAdjacentPage(1);
				return true;
			case KeyCode.PageDown:
				SelectAdjacentPage(-1);
				return true;
			}
		}
		return base.OnPreviewKeyEvent(e);
	}

	/// <summary>
	/// Stops at the first failing page and selects it; cancellation does so silently, while a
	/// validation error also shows its message and calls OnErrorShown, and later pages are not
	/// validated.
	/// </summary>
	protected virtual bool ValidatePages()
	{
		foreach (DialogPage item in pages)
		{
			try
			{
				item.Validate2();
			}
			catch (OperationCanceledException)
			{
				selector.SelectItem(item.GetPageItem());
				return false;
			}
			catch (ValidationErrorBase error)
			{
				selector.SelectItem(item.GetPageItem());
				MessageBox.Error(error.Message);
				error.OnErrorShown();
				return false;
			}
		}
		return true;
	}

	protected virtual void ApplyPages()
	{
		foreach (DialogPage item in pages)
		{
			item.Apply();
		}
	}

	/// <summary>
	/// If any page fails validation, nothing is applied and base.OnOK is not reached.
	/// </summary>
	protected override void OnOK()
	{
		if (ValidatePages())
		{
			ApplyPages();
			base.OnOK();
		}
	}

	/// <summary>
	/// Delivers to every page in add order, the sending page included.
	/// </summary>
	public void NotifyPages(string name, object data)
	{
		foreach (DialogPage item in pages)
		{
			item.ReceiveMessage(name, data);
		}
	}

	private void OnSelectedPageChanged(ItemSelectorPanel.PageSelectorItem category, bool userInitiated)
	{
		SyncSelectedPage();
	}

	private bool IsSelectedPage(DialogPage category)
	{
		return category.GetPageItem() == selector.GetSelected();
	}
}
