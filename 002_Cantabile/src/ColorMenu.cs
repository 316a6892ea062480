/*
 * Builds a menu of color items that reads and writes the Color of one IColored target. The
 * constructor creates one item per ColorScheme.names entry, plus an Auto item first when hasAuto
 * is set. Before the menu shows, OnMenuOpening enables the items and checks the one matching the
 * target's color. A click assigns the item's color to the target and then raises SelectionChanged.
 */
using System;
using System.Linq;
using Topten.JsonKit;
using Topten.GuiKit;
using Cantabile;

public sealed class ColorMenu : Menu
{
	IColored _target;

	public Action SelectionChanged;

	/// <summary>
	/// With hasAuto the items start at Auto (-1), which alone takes autoTitle.
	/// </summary>
	public ColorMenu(IColored target, string title, bool hasAuto, string autoTitle) : base(title ?? Localizer.Translate("Set C&olor", null))
	{
		SetTarget(target);
		// The range starts at -1 with Auto, so with four names it yields -1,0,1,2,3, and 0..3
		// without Auto. The Auto item always receives a caption, because indexing names at -1
		// would throw.
		InitItems = Enumerable.Range(hasAuto ? -1 : 0, ColorScheme.names.Length + (hasAuto ? 1 : 0)).Select(x => (BasicColor)x).Select(x => new ColorMenuItem(x, x == BasicColor.Auto ? (autoTitle ?? Localizer.Translate("Auto", null)) : null));
	}

	public IColored GetTarget()
	{
		return _target;
	}

	public void SetTarget(IColored target)
	{
		_target = target;
	}

	protected internal override void OnContainedItemClicked(MenuItem item)
	{
		_target.Color = ((ColorMenuItem)item).GetColor();
		// Raised only after the target's color is assigned, so handlers see the new value.
		SelectionChanged?.Invoke();
	}

	protected internal override void OnMenuOpening()
	{
		base.OnMenuOpening();
		foreach (var i in Items.OfType<ColorMenuItem>())
		{
			// A null target disables and unchecks every item, so no click reaches the handler's
			// dereference.
			if (_target == null)
			{
				i.Enabled = false;
				i.Checked = false;
				continue;
			}

			i.Enabled = true;
			i.Checked = i.GetColor() == _target.Color;
		}
	}

	public sealed class ColorMenuItem : MenuItem
	{
		BasicColor _color;

		public ColorMenuItem(BasicColor color, string optionalCaption) : base(optionalCaption ?? ColorScheme.names[(int)color], null)
		{
			SetColor(color);
		}

		public BasicColor GetColor()
		{
			return _color;
		}

		void SetColor(BasicColor color)
		{
			_color = color;
		}
	}
}
