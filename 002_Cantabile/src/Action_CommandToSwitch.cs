using System;
using System.Collections.Generic;
using Topten.JsonKit;
using Cantabile;
using Cantabile.Core;

[DualName("commandToSwitch", "Command to Switch")]
internal sealed partial class Action_CommandToSwitch : BindingPointBase, IValueLookup
{
	ViewHandle.ViewArgs _parameters;
	ViewHandle ParameterList;

	public Action_CommandToSwitch()
	{
		this.ParameterList = new ViewHandle(_parameters);
	}

	protected override void ResetCore()
	{
		// Toggle is refused when the sink's target cannot be read. The check runs before
		// base.ResetCore, so a rejected configuration throws ValidationException and the base
		// reset does not run.
		if (this.LatchMode == LatchMode.Toggle && !GetSink().GetTarget().CanRead())
			throw new ValidationException(Localizer.Translate(StringDecoder.GetString(1410068202), null));

		base.ResetCore();
	}

	protected override void OnConnected()
	{
		// ParameterList is given the current parameters before the base connection logic runs.
		this.ParameterList.SetValue(_parameters);
		base.OnConnected();
	}

	/// <summary>
	/// Provide access to the action parameters.
	/// </summary>
	protected override NativeValueControl CreateHandle()
	{
		return this.ParameterList;
	}

	object IValueLookup.LookupValue(string parameterName)
	{
		// Only this one parameter name has a value source. Any other name throws
		// ArgumentOutOfRangeException.
		if (parameterName == StringDecoder.GetString(1410071091))
			return new LatchModeValueSource(this);

		throw new ArgumentOutOfRangeException(nameof(parameterName));
	}

	[Json("mode")]
	[SourceLine("Action", 59, Scope = ParameterEditorKind.Popup)]
	public LatchMode LatchMode
	{
		get
		{
			return this._parameters.Mode;
		}
		set
		{
			this._parameters.Mode = value;
			// Complete runs after the mode is stored, so it sees the new mode.
			Complete();
		}
	}

	public override string GetName()
	{
		return Action_CommandToSwitch.GetFriendlyName(this.LatchMode);
	}

	/// <summary>
	/// A switch cannot be turned back into a command, so there is no reverse mapping.
	/// </summary>
	public override IPluginSlot GetParent()
	{
		return null;
	}

	/// <summary>
	/// The current value is the target's.
	/// </summary>
	public override double GetVolume()
	{
		// Falls back to 0 when GetPreset returns null.
		return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
	}

	/// <summary>
	/// A value outside Off, On and Toggle gets the default text instead of throwing.
	/// </summary>
	private static string GetFriendlyName(LatchMode value)
	{
		switch (value)
		{
			case LatchMode.Off:
			{
				return Localizer.Translate(StringDecoder.GetString(1410064683), null);
			}
			case LatchMode.On:
			{
				return Localizer.Translate(StringDecoder.GetString(1410064692), null);
			}
			case LatchMode.Toggle:
			{
				return Localizer.Translate(StringDecoder.GetString(1410064710), null);
			}
			default:
			{
				return Localizer.Translate(StringDecoder.GetString(1410071859), null);
			}
		}
	}

	/// <summary>
	/// Offers the three modes in the order Off, On, Toggle, each keyed by its display name.
	/// </summary>
	private sealed class LatchModeValueSource : IKeyedItems
	{
		private Action_CommandToSwitch macroParentAction;

		public LatchModeValueSource(Action_CommandToSwitch inner)
		{
			this.macroParentAction = inner;
		}

		IEnumerable<object> IKeyedItems.GetItems()
		{
			yield return LatchMode.Off;
			yield return LatchMode.On;
			yield return LatchMode.Toggle;
		}

		string IKeyedItems.GetItemKey(object value)
		{
			return Action_CommandToSwitch.GetFriendlyName((LatchMode)value);
		}
	}
}
