/*
 * Attribute that records a name and the source line where it is applied, with settable Scope and
 * Hint properties.
 */
using System;

public sealed class SourceLineAttribute : Attribute
{
    string _name;
    int _line;
    ParameterEditorKind _scope;
    string _hint;

    /// <summary>
    /// When the line argument is omitted the compiler fills in the line number of the attribute's
    /// use; passing a value overrides it.
    /// </summary>
    public SourceLineAttribute(string name, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
    {
        SetName(name);
        SetLine(line);
    }

    public string GetName()
    {
        return _name;
    }

    void SetName(string name)
    {
        _name = name;
    }

    public int GetLine()
    {
        return _line;
    }

    void SetLine(int line)
    {
        _line = line;
    }

    public ParameterEditorKind Scope
    {
        get { return _scope; }
        set { _scope = value; }
    }

    public string Hint
    {
        get { return _hint; }
        set { _hint = value; }
    }

}
