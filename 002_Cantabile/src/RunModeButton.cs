/*
 * A small toggle button that shows a plugin's run mode. When clicked, it asks for the next mode
 * through RunModeRequested rather than changing itself, so the displayed mode changes only when
 * SetRunMode is called. SetRunMode maps each mode to theme flags, and SetStateError mirrors an
 * error flag into the theme state.
 */
using System;
using Cantabile;
using Topten.GuiKit;

internal sealed class RunModeButton : Button
{
	/// <summary>
	/// Windows virtual-key code for the Alt key.
	/// </summary>
	const int VK_MENU = 18;

	public RunModeButton()
		: base(string.Empty)
	{
		ThemeClass = "runModeButton";
		Width = 22;
		Height = 22;
		TabStop = true;
		TakesFocusOnClick = false;
	}

	public Action<RunMode> RunModeRequested;

	RunMode _mode;
	bool _errorState;

	public bool IsStateError()
	{
		return _errorState;
	}

	public void SetStateError(bool value)
	{
		_errorState = value;
		StateError = _errorState;
	}

	public RunMode GetRunMode()
	{
		return _mode;
	}

	public void SetRunMode(RunMode value)
	{
		_mode = value;
		// Running shows checked, Suspended shows checked and indeterminate, and Unloaded shows
		// neither.
		switch (_mode)
		{
			case RunMode.Running:
				StateChecked = true;
				StateIndeterminate = false;
				break;

			case RunMode.Suspended:
				StateIndeterminate = true;
				StateChecked = true;
				break;

			case RunMode.Unloaded:
				StateIndeterminate = false;
				StateChecked = false;
				break;
		}
	}

	public override void OnClick()
	{
		// An error state requests Running whatever the current mode is.
		if (_errorState)
		{
			RunModeRequested?.Invoke(RunMode.Running);
		}
		else
		{
			switch (_mode)
			{
				case RunMode.Running:
					{
						// Holding Alt while running or suspended requests Unloaded. A plain click
						// toggles between Running and Suspended, and an unloaded button always
						// requests Running.
						if (Keyboard.IsKeyPressed(VK_MENU))
							RunModeRequested?.Invoke(RunMode.Unloaded);
						else
							RunModeRequested?.Invoke(RunMode.Suspended);
						break;
					}

				case RunMode.Suspended:
					{
						if (Keyboard.IsKeyPressed(VK_MENU))
							RunModeRequested?.Invoke(RunMode.Unloaded);
						else
							RunModeRequested?.Invoke(RunMode.Running);
						break;
					}

				case RunMode.Unloaded:
					RunModeRequested?.Invoke(RunMode.Running);
					break;
			}
		}

		base.OnClick();
	}

	protected override void OnFocusPresenceChanged()
	{
		base.OnFocusPresenceChanged();
	}
}
