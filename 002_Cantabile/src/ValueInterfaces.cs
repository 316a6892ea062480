// The script and observable-value interfaces of Interfaces.cs, kept apart so that the expression
// evaluator builds before the rest of that file.

internal interface IScriptHost
{
    bool TryInvoke(string name, object[] args, out object result);
    bool TryGetValue(string name, out object value);
}

internal interface IObservableValue
{
    object Value { get; }
    void Attach(IValueVisitor visitor);
    void Detach(IValueVisitor visitor);
}

public interface IScriptRunner
{
    bool TryInvoke(string name, object[] args, out object result);
    bool TryGetValue(string name, out object value);
}

internal interface IValueVisitor
{
    void Visit(IObservableValue value);
}
