/// <summary>
/// The native handle of the value-condition-to-value binding point (ValueConditionToValue), made
/// like the handles in HandleBase.cs: the native object first, then its settings.
/// </summary>
internal sealed class SessionHandle : HandleBase<SessionHandle.ConditionArgs>
{
    public SessionHandle(SessionHandle.ConditionArgs args) : base(NativeObjects.Create(NativeObjectType.Session, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// The condition (two operators and operands), the values sent when it is false and true, and
    /// when a value is sent.
    /// </summary>
    internal struct ConditionArgs
    {
        public Cantabile.Core.ComparisonOperator Param1;
        public double Param2;
        public Cantabile.Core.ComparisonOperator Param3;
        public double Param4;
        public double OffValue;
        public double OnValue;
        public EdgeSensitiveMode EdgeSensitive;
    }
}
