/*
 * An attribute holding a name given at construction plus a separate settable boolean flag.
 */
using System;

internal sealed class NameAttribute : Attribute
{
    private string _name;
    private bool _flag;

    public NameAttribute(string name)
    {
        _name = name;
    }

    public string GetName()
    {
        return _name;
    }

    public bool Flag
    {
        get { return _flag; }
        set { _flag = value; }
    }
}
