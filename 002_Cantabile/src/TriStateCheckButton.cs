using Topten.GuiKit;

/// <summary>
/// A button that shows an unchecked, checked or indeterminate state
/// </summary>
internal sealed class TriStateCheckButton : Button
{
    /// <summary>
    /// Button that shows one of four filterState values; Unset can optionally hide the button
    /// instead of showing it without a mark.
    /// </summary>
    private bool m_hideWhenUnset;
    private filterState m_state = filterState.Unchecked;
    public TriStateCheckButton()
        : base(string.Empty)
    {
        ThemeClass = StringDecoder.GetString(1409921091);
        Width = 22;
        Height = 22;

        TabStop = true;
        // Stays reachable by Tab but does not take focus when clicked.
        TakesFocusOnClick = false;
    }

    public filterState GetState()
    {
        return m_state;
    }

    public void SetState(filterState value)
    {
        m_state = value;
        switch (m_state)
        {
            case filterState.Unset:
                // Unset shows no mark while the button stays visible.
                Visibility = GetHideWhenUnset() ? Visibility.Invisible : Visibility.Visible;
                StateChecked = false;
                StateIndeterminate = false;
                break;

            case filterState.Unchecked:
                Visible = true;
                StateChecked = false;
                StateIndeterminate = false;
                break;

            case filterState.Checked:
                Visible = true;
                StateChecked = true;
                StateIndeterminate = false;
                break;

            case filterState.Indeterminate:
                // Checked and indeterminate are mutually exclusive, so each visible case writes
                // both flags.
                Visible = true;
                StateIndeterminate = true;
                StateChecked = false;
                break;
        }
    }

    public bool GetHideWhenUnset()
    {
        return m_hideWhenUnset;
    }

    public void SetHideWhenUnset(bool value)
    {
        m_hideWhenUnset = value;
    }
}

public enum filterState
{
    Unset = 0,
    Unchecked = 1,
    Checked = 2,
    Indeterminate = 3
}
