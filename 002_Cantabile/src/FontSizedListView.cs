/*
 * A horizontal, virtualized list whose item buttons take their font size from an adjustable value.
 * The view is its own list provider: it reads counts, text and colors from an IFontSizeItems
 * source and fills reusable ListItemButton views, sizing each item from the measured text. Each
 * theme load clones the theme font into a full-size font and a three-quarter-size font; the
 * checked button uses the full one, and the other buttons use the small one. Ctrl+PageUp and
 * Ctrl+PageDown change the size, which rebuilds the fonts, reloads the list and measures again.
 */
using System;
using Cantabile;
using Topten.GuiKit;

internal class FontSizedListView : HorizontalSelectionList, IVirtualListProvider
{
	public interface IFontSizeItems
	{
		int GetCount();

		string? GetItemText(int index);

		BasicColor GetItemColor(int index);
	}

	/// <summary>
	/// The virtual list reuses these buttons, so Configure sets text, color and checked state again
	/// for every index it is given.
	/// </summary>
	private sealed class ListItemButton : Button
	{
		private BasicColor _color;

		public ListItemButton()
			: base(string.Empty)
		{
			base.ThemeClass = StringDecoder.GetString(1409979094);
			base.TabStop = false;
			base.MaxLines = 1;
			base.HasMnemonics = false;
		}

		public void Configure(string? text, BasicColor color, bool isActive)
		{
			base.Text = text;
			_color = color;
			base.StateChecked = isActive;
		}

		public override void OnClick()
		{
			SuperviewOfType<FontSizedListView>().OnItemClicked(base.InternalId);
		}

		/// <summary>
		/// Runs only while the button has a superview, because both fonts live on the enclosing
		/// FontSizedListView.
		/// </summary>
		private void UpdateFont()
		{
			if (base.Superview != null)
			{
				if (base.StateChecked)
				{
					base.Font = SuperviewOfType<FontSizedListView>()._font;
				}
				else
				{
					base.Font = SuperviewOfType<FontSizedListView>()._smallFont;
				}
			}
		}

		/// <summary>
		/// Called again on state changes so that toggling the checked state swaps between the full
		/// and small fonts.
		/// </summary>
		protected override void OnControlStateChanged(ControlState oldState)
		{
			base.OnControlStateChanged(oldState);
			UpdateFont();
		}

		protected override void OnLoadTheme()
		{
			base.OnLoadTheme();
			UpdateFont();
		}

		protected override void OnTouch(Touch touch)
		{
			// Non-primary mouse pointers return before the base button sees them, so they never
			// trigger a click.
			if (touch.PointerKind == PointerKind.Mouse && !touch.IsPrimary)
			{
				return;
			}
			base.OnTouch(touch);
		}

		protected override void OnDraw(DrawingContext dc)
		{
			// A color of 0 draws no background; any other value paints a themed background before
			// the base drawing.
			if (_color != 0)
			{
				SuperviewOfType<FontSizedListView>().DrawItemBackground(this, dc, _color);
			}
			base.OnDraw(dc);
		}
	}

	private class ThemeData
	{
		public Font Font = SystemMetrics.DefaultFont;
	}

	private class ThemeDataItemBackground
	{
		public IDrawable? Background;
	}

	public Action<int>? ItemClicked;

	private Font _font;

	private Font _smallFont;

	private IFontSizeItems? _items;

	private ThemeData? _themeData;

	/// <summary>
	/// Caches one background theme class per color value, indexed by that value; it is replaced on
	/// each theme load so that old drawables are dropped.
	/// </summary>
	private ThemeDataItemBackground?[] _itemBackgrounds = new ThemeDataItemBackground[15];

	private double _fontSize = 18.0;

	public FontSizedListView()
	{
		GetItemList().Provider = this;
	}

	protected virtual void OnItemClicked(int a)
	{
		ItemClicked?.Invoke(a);
	}

	public IFontSizeItems? GetItemSource()
	{
		return _items;
	}

	public void SetItemSource(IFontSizeItems? a)
	{
		_items = a;
		GetItemList().ReloadData();
	}

	public double GetFontSize()
	{
		return _fontSize;
	}

	public void SetFontSize(double a)
	{
		if (_fontSize != a)
		{
			// Focus and the current item are captured before the reload rebuilds the views; if
			// focus was inside, that item is scrolled into view, made current again, and focus is
			// taken back.
			bool containsActiveFocus = base.ContainsActiveFocus;
			int currentItem = GetItemList().CurrentItem;
			_fontSize = a;
			UpdateFonts();
			GetItemList().ReloadData();
			InvalidateMeasure();
			if (containsActiveFocus)
			{
				if (currentItem >= 0)
				{
					ScrollItemIntoView(currentItem, false);
					GetItemList().MoveCurrentItem(currentItem, SelectMode.Default, true, true);
				}
				TakeFocus(true);
			}
		}
	}

	public void InsertItem2(int index)
	{
		GetItemList().InsertItem(index);
		RefreshContent();
	}

	public void RemoveItem(int index)
	{
		GetItemList().DeleteItem(index);
		RefreshContent();
	}

	public void RefreshItem(int index)
	{
		GetItemList().ReloadItem(index);
	}

	protected override void OnPreviewKey(Key key)
	{
		if (key.IsPress && key.Modifiers == KeyModifier.Control)
		{
			if (key.KeyCode == KeyCode.PageUp)
			{
				double fontSize = GetFontSize();
				SetFontSize(fontSize + 1.0);
				return;
			}
			if (key.KeyCode == KeyCode.PageDown)
			{
				// From 9 the size goes to 8, and at 8 nothing changes, but the key is still
				// consumed by the return.
				if (GetFontSize() > 8.0)
				{
					double fontSize = GetFontSize();
					SetFontSize(fontSize - 1.0);
				}
				return;
			}
		}
		base.OnPreviewKey(key);
	}

	protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measure, int width, int height)
	{
		ScaleFactor dpiContent = base.DpiContent;
		// Only the height is measured: one line of the full font plus the list's vertical insets,
		// converted to pixels at content DPI.
		SizeI result = dpiContent.ToPixels(new Size(0.0, _font.MeasureString(StringDecoder.GetString(1410052408)).Height + GetItemList().ContentInsets.Height));
		return result;
	}

	void IVirtualListProvider.SetList(VirtualList virtualList)
	{
	}

	int IVirtualListProvider.GetItemCount()
	{
		return _items?.GetCount() ?? 0;
	}

	View IVirtualListProvider.GetItemView(int index)
	{
		ListItemButton reusableView = GetItemList().CreateReusableView<ListItemButton>();
		reusableView.Configure(_items.GetItemText(index), _items.GetItemColor(index), index == GetSelectedIndex());
		return reusableView;
	}

	Size IVirtualListProvider.GetItemSize(int index)
	{
		Size size = _font.MeasureString(_items.GetItemText(index));
		// The width is the text width plus the text height plus 2, and the height is 0; for
		// example, text 40 wide and 20 high gives 62.
		return new Size(size.Width + size.Height + 2.0, 0.0);
	}

	bool IVirtualListProvider.IsHeaderItem(int a)
	{
		return false;
	}

	string? IVirtualListProvider.GetItemAutomationText(int itemIndex)
	{
		return _items.GetItemText(itemIndex);
	}

	private void DrawItemBackground(ListItemButton sender, DrawingContext dc, BasicColor color)
	{
		ThemeDataItemBackground themeDataItemBackground = _itemBackgrounds[(int)color];
		if (themeDataItemBackground == null)
		{
			// The first use of a color loads its theme class and stores it; a null result is
			// stored as well, tried again on the next draw, and nothing is drawn.
			themeDataItemBackground = (_itemBackgrounds[(int)color] = base.Theme.GetClass<ThemeDataItemBackground>(base.ResolvedThemeClass + StringDecoder.GetString(1409909925), ColorScheme.fadedColors[(int)color]));
		}
		if (themeDataItemBackground != null)
		{
			dc.DrawDrawable(themeDataItemBackground.Background, sender.VisibleBounds);
		}
	}

	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();
		_themeData = GetThemeClass<ThemeData>();
		_itemBackgrounds = new ThemeDataItemBackground[15];
		UpdateFonts();
	}

	private void UpdateFonts()
	{
		if (_themeData != null)
		{
			// Works on clones, so setting Size leaves the theme's font alone; a size of 18 gives
			// 18 and 13.5. Before any theme load, _themeData is null and the fonts stay as they
			// are.
			_font = _themeData.Font.Clone();
			_font.Size = _fontSize;
			_smallFont = _themeData.Font.Clone();
			_smallFont.Size = _fontSize * 0.75;
		}
	}
}
