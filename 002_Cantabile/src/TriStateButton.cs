/*
 * A 22-pixel button that holds one of three integer states. It shows the state through
 * StateChecked and StateAlternate, and a click reports the next state.
 */
using System;
using Topten.GuiKit;

internal sealed class TriStateButton : Button
{
    public TriStateButton() : base("")
    {
        ThemeClass = StringDecoder.GetString(1409912379);
        Width = 22;
        Height = 22;
        TabStop = true;
        TakesFocusOnClick = false;
        _state = 0;
    }

    public int GetState() => _state;

    public void SetState(int state)
    {
        _state = state;
        StateChecked = _state >= 0;
        StateAlternate = _state == 1;
    }

    int _state;

    public Action<int> StateChanged;

    public override void OnClick()
    {
        // The state cycles -1 → 0 → 1 → -1; for example (1+2)%3-1 = -1. The value is only reported
        // here, so the handler must call SetState.
        StateChanged(((_state + 2) % 3) - 1);
    }

    protected override void OnFocusPresenceChanged()
    {
        base.OnFocusPresenceChanged();
    }
}
