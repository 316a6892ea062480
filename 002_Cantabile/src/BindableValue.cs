/// <summary>
/// Holds one typed value on a native-handle control; SetValue stores it first, then calls
/// Initialize.
/// </summary>
abstract class BindableValue<T> : NativeValueControl
{
    protected T _value;

    public BindableValue(nint handle) : base(handle)
    {
    }

    public T GetValue()
    {
        return _value;
    }

    public void SetValue(T value)
    {
        _value = value;
        Initialize();
    }
}
