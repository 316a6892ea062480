/// <summary>
/// How an object in a rack takes part while a state is shown: normally, selected or not by a
/// toggle, or not at all.
/// </summary>
public enum ObjectActivity
{
    Normal,
    Selected,
    Unselected,
    Inactive,
}
