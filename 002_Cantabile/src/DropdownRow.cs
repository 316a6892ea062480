using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class DropdownRow : LinearLayout
{
	readonly Button _TitleBarText;
	readonly Button _ButtonShowWindow;

	public DropdownRow() : base(Orientation.Horizontal)
	{
		ThemeClass = "cantabile-webview-titlebar";
		Height = AutoSize.WrapContent;
		// Matches the 22 height of the expand button, so the row is never shorter than the button.
		MinHeight = 22;

		// The title is added first and fills its parent, and the expand button follows at a fixed
		// 22 by 22. Neither child takes focus.
		InitSubViews = new View[]
		{
			_TitleBarText = new Button(string.Empty)
			{
				ThemeClass = "cantabile-webview-title",
				Width = AutoSize.FillParent,
				Height = AutoSize.FillParent,
				MaxLines = 1,
				TakesFocus = false
			},
			_ButtonShowWindow = new Button(string.Empty)
			{
				ThemeClass = "cantabile-webview-expand-button",
				Width = 22,
				Height = 22,
				TakesFocus = false,
			},
		};
	}

	/// <summary>
	/// These accessors forward to the two child buttons and keep no state of their own.
	/// </summary>
	public Action GetDropdownAction() { return _ButtonShowWindow.TrackPopup; }
	public void SetDropdownAction(Action value) { _ButtonShowWindow.TrackPopup = value; }
	public TooltipInfo GetDropdownTooltip() { return _ButtonShowWindow.TooltipInfo; }
	public void SetDropdownTooltip(TooltipInfo value) { _ButtonShowWindow.TooltipInfo = value; }
	public string GetLabelText() { return _TitleBarText.Text; }
	public void SetLabelText(string value) { _TitleBarText.Text = value; }
	public Action GetLabelAction() { return _TitleBarText.TrackPopup; }
	public void SetLabelAction(Action value) { _TitleBarText.TrackPopup = value; }
	/// <summary>
	/// Visibility is the inverse of Gone, so a hidden button takes no layout space.
	/// </summary>
	public bool GetDropdownVisible() { return !_ButtonShowWindow.Gone; }
	public void SetDropdownVisible(bool value) { _ButtonShowWindow.Gone = !value; }
	public Button GetDropdownButton() { return _ButtonShowWindow; }
}
