/// <summary>
/// A plugin's native mode value (PluginInstance.GetProcessPrecision), numbered as the properties
/// dialog's radio buttons are (their index is cast to it): 0 none, 1 fixed, 2 variable. Its callers
/// name the same three values in three ways (None/Fixed/Variable, Default/Fixed/Custom,
/// Default/Single/Double), so each name stands for the value of the same position.
/// </summary>
public enum MetronomeMode
{
    None = 0,
    Default = None,
    Fixed = 1,
    Single = Fixed,
    Variable = 2,
    Custom = Variable,
    Double = Variable,
}
