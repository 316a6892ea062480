using System;
using System.Linq;
using Topten.JsonKit;
using Topten.GuiKit;
using Cantabile;

/// <summary>
/// Popup menu that reads and writes the Color of one IColored target; the target is set before the
/// menu is shown.
/// </summary>
public sealed class ColorMenu : Menu
{
	IColored _target;

	public Action SelectionChanged;

	public IColored GetTarget()
	{
		return _target;
	}

	public void SetTarget(IColored target)
	{
		_target = target;
	}

	protected override void OnContainedItemClicked(MenuItem item)
	{
		// Assumes a target is set and the clicked item is a ColorMenuItem; items are disabled when
		// there is no target, so a click should not reach here without one.
		_target.Color = ((ColorMenuItem)item).GetColor();
		SelectionChanged?.Invoke();
	}

	protected override void OnMenuOpening()
	{
		base.OnMenuOpening();
		foreach (var i in Items.OfType<ColorMenuItem>())
		{
			if (_target == null)
			{
				i.Enabled = false;
				i.Checked = false;
				continue;
			}

			i.Enabled = true;
			// Checks only the item whose colour matches the target's current colour.
			i.Checked = i.GetColor() == _target.Color;
		}
	}

	public sealed class ColorMenuItem : MenuItem
	{
		BasicColor _color;

		public ColorMenuItem(BasicColor color, string optionalCaption) : base(optionalCaption ?? ColorScheme.ColorNames[(int)color], null)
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
