/*
 * Holds one JSON-serialized behaviour value, defaulting to 4095 when absent.
 */
using Topten.JsonKit;

public class BehaviourSettings
{
    [Json("savedBehaviour")]
    public long SavedBehaviour = 4095;

    public BehaviourSettings()
    {
    }
}
