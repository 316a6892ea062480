/// <summary>
/// Carries no message or inner exception, because only the parameterless constructor exists.
/// </summary>
internal sealed class ConfigurationException2 : System.Exception
{
    public ConfigurationException2()
    {
    }
}
