/*
 * Builds a node for an automation tree from a GuiKit view. The type chain, title, control states
 * and clipped frame are captured once in the constructor, while the id, name and visibility and
 * enabled flags are read live from the view on each call. The tooltip and the child wrappers are
 * built on first request and then cached. Hashing uses the wrapped view's reference identity, and
 * equality compares the wrapped views. CommandButton is a fixed-size button that runs its command
 * on the main window's command target when clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

// Wraps a view so it can be presented as a node in the automation tree
internal sealed class ViewWrapper : Declaration
{
	readonly View _view;
	readonly IReadOnlyList<string> _typeChain;
	readonly string _title;
	TooltipData _tooltip;
	bool _tooltipBuilt;
	readonly IReadOnlyList<string> _controlStates;
	readonly FrameRect _frame;
	IReadOnlyList<Declaration> _subViews;

	public ViewWrapper(View view)
	{
		_view = view ?? throw new ArgumentNullException(StringDecoder.GetString(1409905420));
		_typeChain = BuildTypeChain(view.GetType(), typeof(View));

		// We need to find the actual text
		if (view is TextView textView)
		{
			_title = textView.Text;
		}
		else if (view is TextEditor textEditor)
		{
			_title = textEditor.Text;
		}
		else
		{
			// Views that are neither text views nor text editors take their title from an attached
			// menu, or null when there is none.
			_title = GetAttachedMenu(view)?.Title;
		}

		_controlStates = ConvertControlStates(view.ControlState);
		_frame = ToClipBounds(view.ClippedFrameInHostPixels);
	}

	public View GetView() => _view;

	// Get the node ID
	public override string GetId() => GetView().Id;

	// Get the name of this node
	public override string GetName() => GetView().OnGetName();

	public override IReadOnlyList<string> GetTypeChain() => _typeChain;

	public override string GetTitle() => _title;

	// Get the tooltip information
	public override TooltipData GetTooltip()
	{
		// The lookup runs only once, and _tooltipBuilt tells "not looked up yet" apart from a
		// cached null result.
		if (!_tooltipBuilt)
			return BuildTooltip();
		return _tooltip;
	}

	TooltipData BuildTooltip()
	{
		var tip = GetView().FindTooltipInfo(null);
		if (tip != null)
		{
			_tooltip = new TooltipData()
			{
				Title = tip.Title,
				Description = tip.Description,
			};
		}
		else
		{
			_tooltip = null;
		}
		_tooltipBuilt = true;
		return _tooltip;
	}

	public override bool IsGone() => GetView().Gone;

	public override bool IsHidden() => GetView().Hidden;

	public override bool IsEnabled() => GetView().Enabled;

	public override bool IsStateDisabled() => GetView().StateDisabled;

	public override bool IsStateChecked() => GetView().StateChecked;

	// Get the control state
	public override IReadOnlyList<string> GetControlStates() => _controlStates;

	// Get the frame
	public override FrameRect GetFrame() => _frame;

	// Get the child nodes
	public override IReadOnlyList<Declaration> GetSubViews()
	{
		// Children are wrapped on first call and the list is kept, so children added or removed
		// later do not appear in it.
		return _subViews ?? (_subViews = GetView().SubViews.Select<View, Declaration>(x => new ViewWrapper(x)).ToList());
	}

	// Compare equality
	public override bool Equals(object obj)
	{
		ViewWrapper other = obj as ViewWrapper;
		return other != null && GetView() == other.GetView();
	}

	// Get hash code
	public override int GetHashCode()
	{
		// This matches Equals, which compares the wrapped views, so equal wrappers share a hash.
		return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(GetView());
	}

	// Get the attached menu, if any
	static MenuBase GetAttachedMenu(View view)
	{
		// To determine this we have to use reflection...
		if (view.GetType().Name != StringDecoder.GetString(1409907619))
		{
			return null;
		}
		// Yields null if the type has no such property or its value is not a MenuBase.
		return view.GetType().GetProperty(StringDecoder.GetString(1409905433))?.GetValue(view) as MenuBase;
	}

	public static IReadOnlyList<string> BuildTypeChain(Type type, Type stopAt)
	{
		var list = new List<string>();
		// Names are added most-derived first, and stopAt is included. For example, B deriving from
		// A deriving from View gives B, A, View. If stopAt is not an ancestor, the walk runs to
		// the root type.
		for (Type t = type; t != null; t = t.BaseType)
		{
			list.Add(t.Name);
			if (t == stopAt)
				break;
		}
		return list;
	}

	public static IReadOnlyList<string> ConvertControlStates(ControlState state)
	{
		return EnumFlags.GetFlagNames<ControlState>(state);
	}

	public static FrameRect ToClipBounds(RectangleI rect)
	{
		return new FrameRect()
		{
			X = rect.Left,
			Y = rect.Top,
			Width = rect.Width,
			Height = rect.Height,
		};
	}
}

// Toolbar button that executes a command when clicked
internal class CommandButton : Topten.GuiKit.Button
{
	string command;

	public CommandButton(string themeClass, string command) : base(null)
	{
		Width = 40;
		Height = 48;
		TakesFocus = false;
		ThemeClass = themeClass;

		this.command = command;
	}

	public override void OnClick()
	{
		if (command != null)
		{
			// With a null command, a click does only the base handling.
			MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(this.command, null);
		}
		base.OnClick();
	}

	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();
	}
}
