/*
 * Holds one name, serialized under the JSON key "name".
 */
using Topten.JsonKit;

public class NamedItem2
{
    string _name;

    [Json("name")]
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }
}
