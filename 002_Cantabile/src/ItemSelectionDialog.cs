/*
 * Shows the given items in a multi-select list with checkboxes, all checked at first, and on OK
 * trims the list to the checked ones. The check state lives in currentItems, which the list
 * callbacks read and write. Because items is the caller's own list, the removal is visible to the
 * caller, and RouteCollector.RemoveRoutes then receives the kept items.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using System.Linq;

public sealed class ItemSelectionDialog : Dialog
{
	private RackDocument document;
	private List<IDocumentRef> items;
	private ListBox<IDocumentRef> listBox;
	private HashSet<IDocumentRef> currentItems;

	public ItemSelectionDialog(RackDocument document, List<IDocumentRef> loadedItems)
	{
		this.document = document;
		this.items = loadedItems;
		this.currentItems = new HashSet<IDocumentRef>(loadedItems);

		Resizeable = true;
		Title = Localizer.Translate("Manage Presets", null);

		Content = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10),
			Spacing = 5,
			InitSubViews = new View[]
			{
				new Label(Localizer.Translate("Check the box next to any presets you would like to Remove.  Removed presets will no longer appear in the 'Choose Preset' menu, however the preset file themselves will remain untouched.  Once removed, presets can be added again by reconfiguring your Setlist Automation source folders.", null)),
				listBox = new ListBox<IDocumentRef>()
				{
					Width = AutoSize.FillParent,
					Height = AutoSize.FillParent,
					MinHeight = 180,
					MinWidth = 380,
					MultiSelect = true,
					Columns = new Column[] {
						new Column("Name", 150),
						new Column("Path", 210)
					},
					FormatSubItem = (item, index) =>
					{
						// Column 0 shows the file name, without extension, of the item's plugin
						// path, and any other column shows the item's name.
						if (index == 0)
							return System.IO.Path.GetFileNameWithoutExtension(item.GetDocument().GetPluginPath());
						else
							return item.GetName();
					},

					GetItemCheck = (item) => currentItems.Contains(item),
					SetItemCheck = (item, check) =>
					{
						if (check)
							currentItems.Add(item);
						else
							currentItems.Remove(item);
					},

					LoadItems = items,
				},
				new OKCancelButtons(Orientation.Horizontal),
			}
		};
	}

	protected override void OnOK()
	{
		// Example: with items A, B and C and only B unchecked, items becomes A and C before
		// RemoveRoutes runs.
		items.RemoveAll(x => !currentItems.Contains(x));
		RouteCollector.RemoveRoutes(items);
		base.OnOK();
	}
}
