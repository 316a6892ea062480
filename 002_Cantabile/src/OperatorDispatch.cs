/// <summary>
/// Evaluates binary and unary operators on boxed values at run time. It picks a common result type
/// from the TypeCode pair of the two operands, converts both operands to that type and then applies
/// the C# operator. InvokeBinary and InvokeUnary turn an ExpressionOperator number into an index
/// into two delegate arrays. Each delegate calls GetResultType and switches on the chosen TypeCode,
/// and any pair without a matching case ends in an InvalidCastException from ThrowInvalidOperands.
/// The six comparison operators all go through Compare and test the sign of its int result. Three
/// undoable RackDocument actions follow, each storing at construction what Redo applies and Undo
/// reverses, and PlaybackState is a set of fields mapped to JSON keys.
/// </summary>
internal sealed class OperatorDispatch
{
  /// <summary>
  /// Every member of the class is static, so an instance holds no state.
  /// </summary>
  public OperatorDispatch () {}
  /// <summary>
  /// A 19 by 19 lookup whose row is the left operand's TypeCode number and whose column is the
  /// right operand's, giving the type both are converted to; Empty means the pair is not supported.
  /// A String on either side yields String unless the other side is Empty. Boolean pairs only with
  /// Boolean. Char, SByte and Int16 paired with each other or with Int32 give Int32, but an
  /// unsigned partner (Byte, UInt16, UInt32) gives UInt32. For example, Int16 (row 7) with Byte
  /// (column 6) gives UInt32.
  /// </summary>
  private static System.TypeCode[,] _resultTypes = new  System.TypeCode[ , ]{
   
   
   

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Boolean,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Int32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int64,
  System.TypeCode.UInt64,
  System.TypeCode.Single,
  System.TypeCode.Double,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Int32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int64,
  System.TypeCode.UInt64,
  System.TypeCode.Single,
  System.TypeCode.Double,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.Int64,
  System.TypeCode.UInt64,
  System.TypeCode.Single,
  System.TypeCode.Double,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Int32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int64,
  System.TypeCode.UInt64,
  System.TypeCode.Single,
  System.TypeCode.Double,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.Int64,
  System.TypeCode.UInt64,
  System.TypeCode.Single,
  System.TypeCode.Double,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Int32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int32,
  System.TypeCode.UInt32,
  System.TypeCode.Int64,
  System.TypeCode.UInt64,
  System.TypeCode.Single,
  System.TypeCode.Double,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.UInt32,
  System.TypeCode.Int64,
  System.TypeCode.UInt64,
  System.TypeCode.Single,
  System.TypeCode.Double,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Int64,
  System.TypeCode.Int64,
  System.TypeCode.UInt64,
  System.TypeCode.Int64,
  System.TypeCode.UInt64,
  System.TypeCode.Int64,
  System.TypeCode.UInt64,
  System.TypeCode.Int64,
  System.TypeCode.Empty,
  System.TypeCode.Single,
  System.TypeCode.Double,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.UInt64,
  System.TypeCode.UInt64,
  System.TypeCode.UInt64,
  System.TypeCode.UInt64,
  System.TypeCode.UInt64,
  System.TypeCode.UInt64,
  System.TypeCode.UInt64,
  System.TypeCode.Empty,
  System.TypeCode.UInt64,
  System.TypeCode.Single,
  System.TypeCode.Double,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Single,
  System.TypeCode.Single,
  System.TypeCode.Single,
  System.TypeCode.Single,
  System.TypeCode.Single,
  System.TypeCode.Single,
  System.TypeCode.Single,
  System.TypeCode.Single,
  System.TypeCode.Single,
  System.TypeCode.Single,
  System.TypeCode.Double,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Double,
  System.TypeCode.Double,
  System.TypeCode.Double,
  System.TypeCode.Double,
  System.TypeCode.Double,
  System.TypeCode.Double,
  System.TypeCode.Double,
  System.TypeCode.Double,
  System.TypeCode.Double,
  System.TypeCode.Double,
  System.TypeCode.Double,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Decimal,
  System.TypeCode.Decimal,
  System.TypeCode.Decimal,
  System.TypeCode.Decimal,
  System.TypeCode.Decimal,
  System.TypeCode.Decimal,
  System.TypeCode.Decimal,
  System.TypeCode.Decimal,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Decimal,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.Empty,
  System.TypeCode.String },

       { System.TypeCode.Empty,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String,
  System.TypeCode.String },

  };
  /// <summary>
  /// Binary handlers in the order InvokeBinary indexes them: slot 0 is Add, slot 5 is Compare and
  /// slot 18 is ShiftRight. Inserting or reordering an entry shifts every operator after it away
  /// from the ExpressionOperator number that callers pass in.
  /// </summary>
  private static System.Func<object,object,object>[] _binaryOperators = new  System.Func<object, object, object>[]{new  System.Func<object, object, object>(Add), new  System.Func<object, object, object>(Subtract), new  System.Func<object, object, object>(Multiply), new  System.Func<object, object, object>(Divide), new  System.Func<object, object, object>(Modulo), new  System.Func<object, object, object>(Compare), new  System.Func<object, object, object>(LessThan), new  System.Func<object, object, object>(LessThanOrEqual), new  System.Func<object, object, object>(GreaterThan), new  System.Func<object, object, object>(GreaterThanOrEqual), new  System.Func<object, object, object>(Equal), new  System.Func<object, object, object>(NotEqual), new  System.Func<object, object, object>(BitwiseAnd), new  System.Func<object, object, object>(BitwiseOr), new  System.Func<object, object, object>(BitwiseXor), new  System.Func<object, object, object>(LogicalAnd), new  System.Func<object, object, object>(LogicalOr), new  System.Func<object, object, object>(ShiftLeft), new  System.Func<object, object, object>(ShiftRight)};
  /// <summary>
  /// Unary handlers, reached by subtracting 19 from the operator number: 19 is Negate, 20 is
  /// BitwiseNot and 21 is LogicalNot.
  /// </summary>
  private static System.Func<object,object>[] _unaryOperators = new  System.Func<object, object>[]{new  System.Func<object, object>(Negate), new  System.Func<object, object>(BitwiseNot), new  System.Func<object, object>(LogicalNot)};
  /// <summary>
  /// Lets a caller pick out the three logical operators. Their handlers below accept only operands
  /// whose pair maps to Boolean.
  /// </summary>
  public static bool IsLogicalOperator (ExpressionOperator op)
  {
    return  op == ExpressionOperator.logical_and || op == ExpressionOperator.logical_or || op == ExpressionOperator.logical_not;
  }
  /// <summary>
  /// Always throws InvalidCastException, with a message built from the operator text and both
  /// runtime types. If an operand is null, the GetType call throws NullReferenceException first.
  /// </summary>
  private static void ThrowInvalidOperands (object lhs, object rhs, string op)
  {
    throw new  System.InvalidCastException(string.Format(StringDecoder.GetString(1409880842), op, lhs.GetType(), rhs.GetType()));
  }
  /// <summary>
  /// Single-operand form of the throw helper, used by the unary operators, with one runtime type in
  /// the message.
  /// </summary>
  private static void ThrowInvalidOperands (object value, string op)
  {
    throw new  System.InvalidCastException(string.Format(StringDecoder.GetString(1409880886), op, value.GetType()));
  }
  /// <summary>
  /// Reads both operands' TypeCode values and looks the pair up in _resultTypes. A boxed enum
  /// reports the code of its underlying integer type, so it is treated as that integer. The unary
  /// and shift methods pass one value twice, which reads the table's diagonal: Byte with Byte gives
  /// UInt32, Int16 with Int16 gives Int32, and Single with Single gives Single. Other notable
  /// misses: Int64 with UInt64, Single with Decimal and Double with Decimal all give Empty.
  /// </summary>
  private static System.TypeCode GetResultType (object lhs, object rhs)
  {
    System.TypeCode lhsType = System.Type.GetTypeCode(lhs.GetType());
         System.TypeCode rhsType = System.Type.GetTypeCode(rhs.GetType());
         return  _resultTypes[(int)lhsType, (int)rhsType];
  }
  /// <summary>
  /// The only arithmetic operator with a String case: when either side is a string, both sides go
  /// through Convert.ToString and are joined, so 1 plus "a" gives "1a". Numeric pairs are converted
  /// to the table's type first, so an int 5 and a uint 3 give 8u. A negative int paired with a uint
  /// reaches Convert.ToUInt32, which throws OverflowException.
  /// </summary>
  public static object Add (object lhs, object rhs)
  {
    switch (GetResultType(lhs, rhs))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(lhs) + System.Convert.ToInt32(rhs);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(lhs) + System.Convert.ToUInt32(rhs);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(lhs) + System.Convert.ToInt64(rhs);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(lhs) + System.Convert.ToUInt64(rhs);
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(lhs) + System.Convert.ToDouble(rhs);
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(lhs) + System.Convert.ToSingle(rhs);
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(lhs) + System.Convert.ToDecimal(rhs);
      case   System.TypeCode.String   :
    return  System.Convert.ToString(lhs) + System.Convert.ToString(rhs);
    }
   // Reached for Empty, Boolean and any type the switch lacks. The return after the call only
   // satisfies the compiler, since the helper always throws.
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409880923));
            return  null;
  }
  /// <summary>
  /// Same dispatch as Add but with no String case, so string operands reach the throw. Both sides
  /// are converted before subtracting, so a byte 3 minus a byte 5 is computed as UInt32, not as
  /// Int32.
  /// </summary>
  public static object Subtract (object lhs, object rhs)
  {
    switch (GetResultType(lhs, rhs))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(lhs) - System.Convert.ToInt32(rhs);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(lhs) - System.Convert.ToUInt32(rhs);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(lhs) - System.Convert.ToInt64(rhs);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(lhs) - System.Convert.ToUInt64(rhs);
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(lhs) - System.Convert.ToDouble(rhs);
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(lhs) - System.Convert.ToSingle(rhs);
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(lhs) - System.Convert.ToDecimal(rhs);
    }
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409880929));
            return  null;
  }
  /// <summary>
  /// Multiplication happens in the converted type, so two Int16 values multiply as Int32, and two
  /// Int32 values stay Int32 rather than widening to Int64.
  /// </summary>
  public static object Multiply (object lhs, object rhs)
  {
    switch (GetResultType(lhs, rhs))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(lhs) * System.Convert.ToInt32(rhs);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(lhs) * System.Convert.ToUInt32(rhs);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(lhs) * System.Convert.ToInt64(rhs);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(lhs) * System.Convert.ToUInt64(rhs);
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(lhs) * System.Convert.ToDouble(rhs);
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(lhs) * System.Convert.ToSingle(rhs);
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(lhs) * System.Convert.ToDecimal(rhs);
    }
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409880946));
            return  null;
  }
  /// <summary>
  /// Integer cases truncate toward zero, so Int32 7 divided by 2 gives 3. A zero divisor throws
  /// DivideByZeroException for the integer and Decimal cases, while Double and Single follow IEEE
  /// rules and give infinity or NaN.
  /// </summary>
  public static object Divide (object lhs, object rhs)
  {
    switch (GetResultType(lhs, rhs))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(lhs) / System.Convert.ToInt32(rhs);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(lhs) / System.Convert.ToUInt32(rhs);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(lhs) / System.Convert.ToInt64(rhs);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(lhs) / System.Convert.ToUInt64(rhs);
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(lhs) / System.Convert.ToDouble(rhs);
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(lhs) / System.Convert.ToSingle(rhs);
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(lhs) / System.Convert.ToDecimal(rhs);
    }
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409880963));
            return  null;
  }
  /// <summary>
  /// The result takes the sign of the dividend, so Int32 -7 modulo 3 gives -1. Integer and Decimal
  /// zero divisors throw DivideByZeroException, while the Double and Single cases give NaN.
  /// </summary>
  public static object Modulo (object lhs, object rhs)
  {
    switch (GetResultType(lhs, rhs))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(lhs) % System.Convert.ToInt32(rhs);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(lhs) % System.Convert.ToUInt32(rhs);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(lhs) % System.Convert.ToInt64(rhs);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(lhs) % System.Convert.ToUInt64(rhs);
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(lhs) % System.Convert.ToDouble(rhs);
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(lhs) % System.Convert.ToSingle(rhs);
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(lhs) % System.Convert.ToDecimal(rhs);
    }
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1410058875));
            return  null;
  }
  /// <summary>
  /// Pairs the value with itself, so Byte and UInt16 land on UInt32, and Char, SByte and Int16 land
  /// on Int32. Unary minus on a uint promotes to long in C#, so a byte 5 comes back as a boxed
  /// Int64 -5. UInt64 has no case and throws.
  /// </summary>
  public static object Negate (object value)
  {
    switch (GetResultType(value, value))
     {
      case   System.TypeCode.Int32   :
    return - System.Convert.ToInt32(value);
      case   System.TypeCode.UInt32   :
    return - System.Convert.ToUInt32(value);
      case   System.TypeCode.Int64   :
    return - System.Convert.ToInt64(value);
      case   System.TypeCode.Double   :
    return - System.Convert.ToDouble(value);
      case   System.TypeCode.Single   :
    return - System.Convert.ToSingle(value);
      case   System.TypeCode.Decimal   :
    return - System.Convert.ToDecimal(value);
    }
   ThrowInvalidOperands(value, StringDecoder.GetString(1409880974));
            return  null;
  }
  /// <summary>
  /// Returns a boxed int whose sign orders lhs against rhs after both are converted to the common
  /// type, so Int32 2 against Double 2.5 compares as doubles and gives a negative number. It is the
  /// only method with a Boolean case, where false sorts before true; strings have no case here and
  /// throw. Double and Single CompareTo treat NaN as equal to NaN and below every other value.
  /// </summary>
  public static object Compare (object lhs, object rhs)
  {
    switch (GetResultType(lhs, rhs))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(lhs).CompareTo(System.Convert.ToInt32(rhs));
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(lhs).CompareTo(System.Convert.ToUInt32(rhs));
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(lhs).CompareTo(System.Convert.ToInt64(rhs));
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(lhs).CompareTo(System.Convert.ToUInt64(rhs));
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(lhs).CompareTo(System.Convert.ToDouble(rhs));
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(lhs).CompareTo(System.Convert.ToSingle(rhs));
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(lhs).CompareTo(System.Convert.ToDecimal(rhs));
      case   System.TypeCode.Boolean   :
    return  System.Convert.ToBoolean(lhs).CompareTo(System.Convert.ToBoolean(rhs));
    }
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409880985));
            return  null;
  }
  /// <summary>
  /// All six comparison operators unbox Compare's int and test its sign. Compare either returns an
  /// int or throws, so each of them accepts the same pairs as Compare and returns a boxed bool.
  /// </summary>
  public static object LessThan (object lhs, object rhs)
  {
    return (int)Compare(lhs, rhs) < 0;
  }
  public static object LessThanOrEqual (object lhs, object rhs)
  {
    return (int)Compare(lhs, rhs) <= 0;
  }
  public static object GreaterThan (object lhs, object rhs)
  {
    return (int)Compare(lhs, rhs) > 0;
  }
  public static object GreaterThanOrEqual (object lhs, object rhs)
  {
    return (int)Compare(lhs, rhs) >= 0;
  }
  /// <summary>
  /// Equality is numeric after conversion, so Int32 1 and Double 1.0 are equal, and two NaN values
  /// count as equal because CompareTo treats them so.
  /// </summary>
  public static object Equal (object lhs, object rhs)
  {
    return (int)Compare(lhs, rhs) == 0;
  }
  public static object NotEqual (object lhs, object rhs)
  {
    return (int)Compare(lhs, rhs) != 0;
  }
  /// <summary>
  /// Accepts only integer result types; any pair mapping to Single, Double, Decimal, Boolean or
  /// String throws. Small types are converted first, so a byte 240 with an sbyte -1 maps to UInt32,
  /// and Convert.ToUInt32 throws OverflowException for the -1.
  /// </summary>
  public static object BitwiseAnd (object lhs, object rhs)
  {
    switch (GetResultType(lhs, rhs))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(lhs) & System.Convert.ToInt32(rhs);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(lhs) & System.Convert.ToUInt32(rhs);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(lhs) & System.Convert.ToInt64(rhs);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(lhs) & System.Convert.ToUInt64(rhs);
    }
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409881003));
            return  null;
  }
  /// <summary>
  /// Same integer-only dispatch as BitwiseAnd, combining the bits with OR, so Int32 6 with 3 gives
  /// 7.
  /// </summary>
  public static object BitwiseOr (object lhs, object rhs)
  {
    switch (GetResultType(lhs, rhs))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(lhs) | System.Convert.ToInt32(rhs);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(lhs) | System.Convert.ToUInt32(rhs);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(lhs) | System.Convert.ToInt64(rhs);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(lhs) | System.Convert.ToUInt64(rhs);
    }
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409881017));
            return  null;
  }
  /// <summary>
  /// Same integer-only dispatch as BitwiseAnd, combining the bits with exclusive OR, so Int32 6
  /// with 3 gives 5.
  /// </summary>
  public static object BitwiseXor (object lhs, object rhs)
  {
    switch (GetResultType(lhs, rhs))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(lhs) ^ System.Convert.ToInt32(rhs);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(lhs) ^ System.Convert.ToUInt32(rhs);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(lhs) ^ System.Convert.ToInt64(rhs);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(lhs) ^ System.Convert.ToUInt64(rhs);
    }
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409881032));
            return  null;
  }
  /// <summary>
  /// Uses the table's diagonal, so a byte 0 is complemented as a UInt32 and gives 4294967295, not
  /// 255.
  /// </summary>
  public static object BitwiseNot (object value)
  {
    switch (GetResultType(value, value))
     {
      case   System.TypeCode.Int32   :
    return  ~System.Convert.ToInt32(value);
      case   System.TypeCode.UInt32   :
    return  ~System.Convert.ToUInt32(value);
      case   System.TypeCode.Int64   :
    return  ~System.Convert.ToInt64(value);
      case   System.TypeCode.UInt64   :
    return  ~System.Convert.ToUInt64(value);
    }
   ThrowInvalidOperands(value, StringDecoder.GetString(1409881054));
            return  null;
  }
  /// <summary>
  /// Only a Boolean with a Boolean maps to Boolean; a Boolean with a number maps to Empty and
  /// throws. Both operands arrive already evaluated, so the &amp;&amp; here only skips converting
  /// rhs when lhs is false.
  /// </summary>
  public static object LogicalAnd (object lhs, object rhs)
  {
    if (GetResultType(lhs, rhs) == System.TypeCode.Boolean)
         return  System.Convert.ToBoolean(lhs) && System.Convert.ToBoolean(rhs);
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409881068));
            return  null;
  }
  public static object LogicalOr (object lhs, object rhs)
  {
    // Same Boolean-only check as LogicalAnd; the || only skips converting rhs when lhs is true.
    if (GetResultType(lhs, rhs) == System.TypeCode.Boolean)
         return  System.Convert.ToBoolean(lhs) || System.Convert.ToBoolean(rhs);
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409880578));
            return  null;
  }
  public static object LogicalNot (object value)
  {
    // Only a Boolean maps to Boolean on the diagonal, so numbers and strings throw rather than
    // being tested against zero or empty.
    if (GetResultType(value, value) == System.TypeCode.Boolean)
         return !System.Convert.ToBoolean(value);
   ThrowInvalidOperands(value, StringDecoder.GetString(1409880593));
            return  null;
  }
  /// <summary>
  /// The shift count is checked on its own diagonal and must map to Int32. That admits Char, SByte,
  /// Int16 and Int32 counts but rejects Byte, UInt16, UInt32 and Int64 counts. The left operand
  /// keeps its own diagonal type. C# masks the count to its low 5 bits for 32-bit values and 6 bits
  /// for 64-bit values, so Int32 1 shifted left by 33 gives 2.
  /// </summary>
  public static object ShiftLeft (object lhs, object rhs)
  {
    if (GetResultType(rhs, rhs) == System.TypeCode.Int32)
     {
      switch (GetResultType(lhs, lhs))
       {
        case   System.TypeCode.Int32   :
      return  System.Convert.ToInt32(lhs) << System.Convert.ToInt32(rhs);
        case   System.TypeCode.UInt32   :
      return  System.Convert.ToUInt32(lhs) << System.Convert.ToInt32(rhs);
        case   System.TypeCode.Int64   :
      return  System.Convert.ToInt64(lhs) << System.Convert.ToInt32(rhs);
        case   System.TypeCode.UInt64   :
      return  System.Convert.ToUInt64(lhs) << System.Convert.ToInt32(rhs);
      }
    }
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409880615));
            return  null;
  }
  /// <summary>
  /// Same checks as ShiftLeft. Signed types shift in copies of the sign bit and unsigned types
  /// shift in zeros, so Int32 -8 shifted right by 1 gives -4, while the same bits as UInt32 give
  /// 2147483644.
  /// </summary>
  public static object ShiftRight (object lhs, object rhs)
  {
    if (GetResultType(rhs, rhs) == System.TypeCode.Int32)
     {
      switch (GetResultType(lhs, lhs))
       {
        case   System.TypeCode.Int32   :
      return  System.Convert.ToInt32(lhs) >> System.Convert.ToInt32(rhs);
        case   System.TypeCode.UInt32   :
      return  System.Convert.ToUInt32(lhs) >> System.Convert.ToInt32(rhs);
        case   System.TypeCode.Int64   :
      return  System.Convert.ToInt64(lhs) >> System.Convert.ToInt32(rhs);
        case   System.TypeCode.UInt64   :
      return  System.Convert.ToUInt64(lhs) >> System.Convert.ToInt32(rhs);
      }
    }
   ThrowInvalidOperands(lhs, rhs, StringDecoder.GetString(1409880615));
            return  null;
  }
  /// <summary>
  /// Accepts only operator numbers 0 to 18, matching the 19 binary delegates. Anything else,
  /// including the unary numbers 19 to 21, throws an ArgumentException with no message.
  /// </summary>
  public static object InvokeBinary (ExpressionOperator op, object lhs, object rhs)
  {
    if ((int)op >= 0 && (int)op <= 18)
         return  _binaryOperators[(int)op](lhs, rhs);
    throw new  System.ArgumentException();
  }
  /// <summary>
  /// Accepts 19 to 21 and shifts them down by 19 to index the three unary delegates. Binary numbers
  /// throw ArgumentException here.
  /// </summary>
  public static object InvokeUnary (ExpressionOperator op, object value)
  {
    if ((int)op >= 19 && (int)op <= 21)
         return  _unaryOperators[(int)op - 19](value);
    throw new  System.ArgumentException();
  }
}
/// <summary>
/// Moves one entry of the document's object list between two positions stored at construction.
/// </summary>
internal sealed class MoveItemCommand2 : UndoableAction<RackDocument>
{
  private int _from;
  private int _to;
  public MoveItemCommand2 (int from, int to)
  {
    _from = from;
    _to = to;
  }
  public override void Redo (RackDocument document)
  {
    document.GetObjects().Move(_from, _to);
  }
  public  override void Undo (RackDocument document)
  {
    // Passing the indexes in swapped order puts the item back when Move takes the item out at its
    // first index and places it at its second. This holds only if nothing else has reordered the
    // list since Redo ran.
    document.GetObjects().Move(_to, _from);
  }
}
/// <summary>
/// Inserts a note into the list given at construction, rather than one looked up from the document
/// passed to Redo and Undo.
/// </summary>
internal sealed class InsertItemCommand2 : UndoableAction<RackDocument>
{
  private INoteList _list;
  private int _index;
  private ShowNote _note;
  public InsertItemCommand2 (INoteList list, int index, ShowNote note)
  {
    // The action's display name is a translated resource string, set once when the action is
    // built.
    SetName(Localizer.Translate(StringDecoder.GetString(1409923809), null));
    _list = list;
    _index = index;
    _note = note;
  }
  public override void Redo (RackDocument document)
  {
    _list.Insert(_index, _note);
  }
  public  override void Undo (RackDocument document)
  {
    // Undo removes by position, not by note. It relies on the list holding the same items before
    // _index as it did when Redo ran, or it removes a different note.
    _list.RemoveAt(_index);
  }
}
/// <summary>
/// Renames a node and can restore the earlier name.
/// </summary>
internal sealed class SetValueCommand : UndoableAction<RackDocument>
{
  private TrackCollection _tracks;
  private ConfigurableNode _node;
  private string _oldName;
  private string _newName;
  public SetValueCommand (TrackCollection tracks, ConfigurableNode node, string newName)
  {
    SetName(Localizer.Translate(StringDecoder.GetString(1410043924), null));
    _tracks = tracks;
    _node = node;
    // The old name is read here, so the action must be built before the new name is applied;
    // otherwise _oldName already holds the new name and Undo changes nothing.
    _oldName = node.GetName3();
    _newName = newName;
  }
  public override void Redo (RackDocument document)
  {
    // Redo and Undo each set a stored name outright, so running either twice in a row leaves the
    // same result.
    _node.SetName(_newName);
  }
  public  override void Undo (RackDocument document)
  {
    _node.SetName(_oldName);
  }
}
/// <summary>
/// Holds playback values with no logic of its own. Each public field is read and written under the
/// JSON key named in its Topten.JsonKit attribute, so renaming a field does not change the JSON,
/// but changing a key string does.
/// </summary>
internal sealed class PlaybackState
{
  [Topten.JsonKit.JsonAttribute("channels")]
     public int[] Channels;
  /// <summary>
  /// Nullable, so a missing value can be told apart from sample position zero.
  /// </summary>
  [Topten.JsonKit.JsonAttribute("atSample")]
     public long? AtSample;
  [Topten.JsonKit.JsonAttribute("samples")]
     public int Samples;
  [Topten.JsonKit.JsonAttribute("sampleIndex")]
     public long SampleIndex;
  [Topten.JsonKit.JsonAttribute("bufferSize")]
     public int BufferSize;
  [Topten.JsonKit.JsonAttribute("sampleRate")]
     public int SampleRate;
  /// <summary>
  /// Public parameterless constructor, so an empty instance can be created and its fields filled
  /// one by one.
  /// </summary>
  public PlaybackState () {}
}
