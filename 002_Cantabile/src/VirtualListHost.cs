/*
 * Base for column lists backed by a virtual list: subclasses supply item count and views, and
 * selection changes reach them through OnSelectionChanged.
 */
using Topten.GuiKit;

public abstract class VirtualListHost : ColumnListBase, IVirtualListProvider
{
	public VirtualListHost(Topten.GuiKit.ColumnHeaders.Column[] columns) : base(columns)
	{
		// The provider is set before the first reload, so the reload runs with this object as
		// provider.
		GetVirtualList().Provider = this;
		reloadList();
		GetVirtualList().SelectionChanged += selectionChanged;
	}

	private void reloadList()
	{
		GetVirtualList().ReloadData();
	}

	protected virtual void OnSelectionChanged() { }

	public abstract int GetItemCount();

	public abstract View GetItemView(int item);

	public virtual void SetList(VirtualList list)
	{
	}

	public virtual Size GetItemSize(int item)
	{
		// Default row is 30 high; zero width.
		return new Size(0, 30);
	}

	public virtual bool IsHeaderItem(int item)
	{
		return false;
	}

	public virtual string GetItemAutomationText(int item)
	{
		return null;
	}

	private void selectionChanged()
	{
		OnSelectionChanged();
	}
}
