using System;

/// <summary>
/// The command-to-value mapping's native control (CommandToValueMapping). Its settings are the list
/// of values the command steps through; a plain struct copy cannot carry the array, so the values
/// are passed as raw doubles.
/// </summary>
internal sealed class ParameterHandle : NativeValueControl
{
    ParameterArgs _value;

    public ParameterHandle(ParameterArgs a) : base(NativeObjects.Create(NativeObjectType.Parameter, IntPtr.Zero))
    {
        SetValue(a);
    }

    public void SetValue(ParameterArgs value)
    {
        _value = value;
        Initialize();
    }

    protected override void Initialize()
    {
        var values = _value.Values ?? new double[0];
        var bytes = new byte[values.Length * sizeof(double)];
        Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
        SetByteArray(0, bytes);
    }

    internal struct ParameterArgs
    {
        public double[] Values;
    }
}
