/*
 * A horizontal bar of Zero, All and 16 numbered buttons that edits a 16-bit channel mask, where
 * bit i belongs to the button labelled i+1. In multi-select mode, clicks set or toggle bits and
 * Zero or All give 0 or 0xFFFF. In single-select mode, one 0-based index or -1 is chosen. Button
 * clicks reach OnButtonClicked through ChannelButton.OnClick, which finds the enclosing picker.
 * ChangedCallback fires only when a click changes the value; the Set methods never raise it.
 */
using System;
using Cantabile;
using Topten.GuiKit;


sealed class ChannelMaskPicker : LinearLayout
{
	public Action ChangedCallback;

	Button _buttonZero;
	Button _buttonAll;
	bool _allowMultiple;
	bool _allOrZeroVisible;

	public ChannelMaskPicker()
		: base(Orientation.Horizontal)
	{
		Width = AutoSize.WrapContent;
		Height = AutoSize.WrapContent;
		Padding = new EdgeInsets(2);
		Spacing = 1;

		ThemeClass = "RadioButtonBar";

		TabStop = true;
		TakesFocus = true;

		IsLocalFocusContainer=true;

		var font = new Font("StdText", 9, false);

		// Zero and All buttons
		_buttonZero = new ChannelButton(Locale.Zero)
		{
			Width = 40,
			Height = 23,
			Font = font,
		};
		_buttonAll = new ChannelButton(Localizer.Translate(StringDecoder.GetString(1410044615), null))
		{
			Width = 40,
			Height = 23,
			Font = font,
			Visible = false,
		};
		SubViews.Add(_buttonZero);
		SubViews.Add(_buttonAll);

		// Create 16 channel buttons
		for (int i = 0; i < 16; i++)
		{
			// The id i+1000 links the button to bit i, and every getter and setter finds the
			// button through that id.
			SubViews.Add(new ChannelButton((i + 1).ToString())
			{
				Width = 22,
				Height = AutoSize.FillParent,
				Font = font,
				DrawPadding = EdgeInsets.Zero,
				Padding = new EdgeInsets(-3, -3, -3, -3),
				InternalId = i + 1000,
			});
		}

		// Starts in multi-select mode, which clears the mask and sets which of Zero and All are
		// shown.
		SetMultiSelect(true);
	}

	public uint GetChannelMask()
	{
		// All takes priority because SetChannelMask(0xFFFF) unchecks the 16 buttons, so the All
		// button alone holds that value.
		if (_buttonAll.StateChecked)
			return 0xFFFF;

		if (_buttonZero.StateChecked)
			return 0;

		uint value = 0;
		for (int i=0; i<16; i++)
		{
			if (FindViewByInternalId(1000 + i).StateChecked)
				value |= 1U << i;
		}

		return value;
	}

	public void SetChannelMask(uint value)
	{
		_buttonZero.StateChecked = value == 0;
		_buttonAll.StateChecked = value == 0xFFFF;

		// Only bits 0 to 15 are read, so any higher bits in the value are dropped.
		if (value == 0xFFFF)
			value = 0;

		for (int i = 0; i < 16; i++)
		{
			FindViewByInternalId(1000 + i).StateChecked = (value & (1U << i)) != 0;
		}
	}

	public int GetSelectedIndex()
	{
		// Returns the 0-based index of the first checked button, or -1 when Zero or no button is
		// checked.
		if (_allowMultiple)
			throw new InvalidOperationException("Not valid in multiple select mode");

		if (_buttonZero.StateChecked)
			return -1;

		for (short i = 0; i < 16; i++)
		{
			if (FindViewByInternalId(1000 + i).StateChecked)
			{
				return i;
			}
		}

		return -1;
	}

	public void SetSelectedIndex(int index)
	{
		if (_allowMultiple)
			throw new InvalidOperationException("Not valid in multiple select mode");

		// An index of -1 checks Zero when All is hidden, or All when All is allowed, so exactly
		// one of the two is marked.
		_buttonZero.StateChecked = index == -1 && !_allOrZeroVisible;
		_buttonAll.StateChecked = index == -1 && _allOrZeroVisible;

		for (short i = 0; i < 16; i++)
		{
			FindViewByInternalId(1000 + i).StateChecked = i == index;
		}
	}

	public void RaiseChanged()
	{
		if (ChangedCallback != null)
			ChangedCallback();
	}


	public bool IsMultiSelect()
	{
		return _allowMultiple;
	}

	public void SetMultiSelect(bool allow)
	{
		// Changing the mode resets the value to 0 or -1, so callers must set the mode before the
		// value.
		_allowMultiple=allow;
		if (_allowMultiple)
		{
			SetChannelMask(0);
		}
		else
		{
			SetSelectedIndex(-1);
		}
		UpdateAllOrZeroVisibility();
	}

	public bool AllowsAll()
	{
		return _allOrZeroVisible;
	}

	public void SetAllowsAll(bool value)
	{
		_allOrZeroVisible=value;
		if (_allowMultiple)
		{
			SetChannelMask(0);
		}
		else
		{
			SetSelectedIndex(-1);
		}
		UpdateAllOrZeroVisibility();
	}

	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();

		var theme = GetThemeClass<ThemeData>();

		Background = theme.Background;
	}

	protected override View FindViewToTakeFocus()
	{
		var v = base.FindViewToTakeFocus();
		// When the base finds no focus target, focus goes to the first visible subview.
		if (v == null || v == this)
			v = FindNextView(this, 1, (x) => x.Visible, true);
		return v;
	}

	protected override void OnKey(Key e)
	{
		if (e.IsPress)
		{
			if (e.KeyCode == KeyCode.Left || e.KeyCode == KeyCode.Right)
			{
				var dir = e.KeyCode == KeyCode.Left ? -1 : 1;
				// Left and Right move focus between visible buttons and skip the picker itself.
				var next = FindNextView(ActiveFocusedView, dir, (x) => IsNotIgnored(x), true);
				next.TakeFocus();
				return;
			}
		}

		base.OnKey(e);
	}

	void UpdateAllOrZeroVisibility()
	{
		_buttonZero.Visible = _allowMultiple || !_allOrZeroVisible;
		_buttonAll.Visible = _allowMultiple ||  _allOrZeroVisible;
		_buttonAll.Text = _allowMultiple ? Locale.All : Localizer.Translate(StringDecoder.GetString(1410044615), null);
	}

	/// <summary>
	/// Called when any radio button is clicked (not when programatically change)
	/// </summary>
	void OnButtonClicked(ChannelButton clicked)
	{
		// Update check state
		if (_allowMultiple)
		{
			// The old value is captured so RaiseChanged fires only on a real change; a repeat
			// click on a checked button raises nothing.
			var oldValue = GetChannelMask();
			if (clicked == _buttonZero)
			{
				SetChannelMask(0);
			}
			else if(clicked == _buttonAll)
			{
				SetChannelMask(0xFFFF);
			}
			else
			{
				// Toggle if ctrl kpressed
				if (Keyboard.IsKeyPressed(KeyCode.Control))
				{
					// Subtraction binds tighter than the shift, so this is 1U << (id - 1000). For
					// example, mask 0b101 with the button labelled 2 (id 1001) gives 0b111. From
					// All, the result is 0xFFFE, which leaves 15 individual buttons checked.
					SetChannelMask(GetChannelMask() ^ (1U << clicked.InternalId - 1000));
				}
				else
				{
					SetChannelMask(1U << clicked.InternalId - 1000);
				}
			}

			if (GetChannelMask() != oldValue)
				RaiseChanged();
		}
		else
		{
			var oldValue = GetSelectedIndex();
			if (clicked == _buttonZero)
			{
				SetSelectedIndex(-1);
			}
			else if (clicked == _buttonAll)
			{
				// In single-select mode, All and Zero both mean -1.
				SetSelectedIndex(-1);
			}
			else
			{
				SetSelectedIndex(clicked.InternalId - 1000);
			}

			if (GetSelectedIndex() != oldValue)
				RaiseChanged();
		}
	}

	bool IsNotIgnored(View v)
	{
		return v.Visible && !(v == this);
	}

	class ChannelButton : Button
	{
		public ChannelButton(string text)
			: base(text)
		{
			TabStop = false;
		}

		public override void OnClick()
		{
			// A button outside any picker does nothing when clicked.
			SuperviewOfType<ChannelMaskPicker>()?.OnButtonClicked(this);
		}
	}

	class ThemeData
	{
		public IDrawable Background = Color.Black;
	}
}
