/*
 * Adds a tri-state wrap setting to a MIDI load behavior that serves as a command binding point.
 * SetValue ignores its number and raises Triggered with the load mode, the current wrap value and
 * a factory for the completion action. LookupValue exposes the setting through WrapAccessor as a
 * choice among null, false and true.
 */
using System;
using System.Collections.Generic;
using Cantabile;
using Cantabile.Bindings;
using Topten.JsonKit;

internal sealed class WrapOption : MidiLoadBehavior
{
  /// <summary>
  /// Receives the load mode, the wrap value and a delegate that produces the completion action only
  /// when it is invoked.
  /// </summary>
  public Action<LoadMode, bool?, Func<Action>> Triggered;
  private bool? _wrap;

  public WrapOption()
  {
    SetPointKind(BindingPointKind.Command);
  }

  public override void SetValue(double value)
  {
    Triggered?.Invoke(Mode, _wrap, new Func<Action>(GetCompletionAction));
  }

  [Json("wrap")]
  [SourceLine("Wrap", 22, Scope = ParameterEditorKind.Popup)]
  public bool? Wrap
  {
    get
    {
      return _wrap;
    }
    set
    {
      _wrap = value;
      NotifyChanged();
    }
  }

  /// <summary>
  /// One specific name returns a new accessor over this instance; every other name goes to the base
  /// lookup.
  /// </summary>
  public override object LookupValue(string name)
  {
    if (name == StringDecoder.GetString(1410046243))
    {
      return new WrapAccessor(this);
    }

    return base.LookupValue(name);
  }

  private Action GetCompletionAction()
  {
    return GetCompletionAction2();
  }

  private sealed class WrapAccessor : IKeyedItems
  {
    private readonly WrapOption _owner;

    public WrapAccessor(WrapOption owner)
    {
      _owner = owner;
    }

    public object GetValue()
    {
      return _owner.Wrap;
    }

    public void SetValue(object value)
    {
      // The cast accepts null, so this setter can also restore the default state.
      _owner.Wrap = (bool?)value;
    }

    /// <summary>
    /// Three choices in order: unset, off and on.
    /// </summary>
    public IEnumerable<object> GetItems()
    {
      yield return null;
      yield return false;
      yield return true;
    }

    /// <summary>
    /// The item must be null or a boxed bool, as the unboxing cast requires.
    /// </summary>
    public string GetItemKey(object item)
    {
      var wrap = (bool?)item;
      if (wrap.HasValue)
      {
        if (!wrap.Value)
        {
          return Localizer.Translate(StringDecoder.GetString(1410066144), null);
        }

        return Localizer.Translate(StringDecoder.GetString(1410066166), null);
      }

      return Localizer.Translate(StringDecoder.GetString(1410046212), null);
    }
  }
}
