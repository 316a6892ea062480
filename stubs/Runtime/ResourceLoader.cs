using System.IO;

// Stand-in for the part of the string-hiding runtime that runs hidden code kept in the program's
// resource data (ResourceLoader.Instance().Execute/Evaluate with a data stream and a key). No such
// data is here and this decodes and runs nothing: the data stream is empty, Execute does nothing and
// Evaluate gives null, a neutral placeholder, so that the code that calls it runs.
internal sealed class ResourceLoader
{
    static readonly ResourceLoader instance = new ResourceLoader();

    public static ResourceLoader Instance()
    {
        return instance;
    }

    public static Stream OpenDataStream()
    {
        return Stream.Null;
    }

    public void Execute(Stream data, string key, object[] args)
    {
    }

    public object Evaluate(Stream data, string key, object[] args)
    {
        return null;
    }

    // The same two calls under the other names a caller uses.
    public object anqg(Stream data, string key, object[] args)
    {
        return Evaluate(data, key, args);
    }

    public void anpa(Stream data, string key, object[] args)
    {
        Execute(data, key, args);
    }
}
