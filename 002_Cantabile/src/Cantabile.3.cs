internal sealed class OperatorDispatch
{
  public OperatorDispatch () {}
  /// <summary>
  /// Promotion table indexed [left TypeCode, right TypeCode], 19 by 19, one row and column per
  /// TypeCode value. Empty marks an unsupported pair. Any operand paired with String gives String,
  /// except when the other side is Empty. Example: Int32 with Int64 gives Int64, while Int64 with
  /// UInt64 and Single or Double with Decimal give Empty and so throw.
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
  /// Order must match ExpressionOperator values 0 through 18, because InvokeBinary indexes this
  /// array by the enum value.
  /// </summary>
  private static System.Func<object,object,object>[] _binaryOperators = new  System.Func<object, object, object>[]{new  System.Func<object, object, object>(Add), new  System.Func<object, object, object>(Subtract), new  System.Func<object, object, object>(Multiply), new  System.Func<object, object, object>(Divide), new  System.Func<object, object, object>(Modulo), new  System.Func<object, object, object>(Compare), new  System.Func<object, object, object>(LessThan), new  System.Func<object, object, object>(LessThanOrEqual), new  System.Func<object, object, object>(GreaterThan), new  System.Func<object, object, object>(GreaterThanOrEqual), new  System.Func<object, object, object>(Equal), new  System.Func<object, object, object>(NotEqual), new  System.Func<object, object, object>(BitwiseAnd), new  System.Func<object, object, object>(BitwiseOr), new  System.Func<object, object, object>(BitwiseXor), new  System.Func<object, object, object>(LogicalAnd), new  System.Func<object, object, object>(LogicalOr), new  System.Func<object, object, object>(ShiftLeft), new  System.Func<object, object, object>(ShiftRight)};
  /// <summary>
  /// Order must match ExpressionOperator values 19 through 21, because InvokeUnary subtracts 19 to
  /// index this array.
  /// </summary>
  private static System.Func<object,object>[] _unaryOperators = new  System.Func<object, object>[]{new  System.Func<object, object>(Negate), new  System.Func<object, object>(BitwiseNot), new  System.Func<object, object>(LogicalNot)};
  public static bool IsLogicalOperator (ExpressionOperator a)
  {
    return  a == ExpressionOperator.logical_and || a == ExpressionOperator.logical_or || a == ExpressionOperator.logical_not;
  }
  private static void ThrowInvalidOperands (object a, object b, string o)
  {
    throw new  System.InvalidCastException(string.Format(StringDecoder.GetString(1409880842), o, a.GetType(), b.GetType()));
  }
  private static void ThrowInvalidOperands (object a, string b)
  {
    throw new  System.InvalidCastException(string.Format(StringDecoder.GetString(1409880886), b, a.GetType()));
  }
  /// <summary>
  /// Looks up the promoted result type from the two operands' runtime TypeCodes. A null operand
  /// throws NullReferenceException here, before any InvalidCastException can be raised.
  /// </summary>
  private static System.TypeCode GetResultType (object a, object b)
  {
    System.TypeCode o = System.Type.GetTypeCode(a.GetType());
         System.TypeCode x = System.Type.GetTypeCode(b.GetType());
         return  _resultTypes[(int)o, (int)x];
  }
  /// <summary>
  /// String concatenation happens here only. The other arithmetic methods reject a String result
  /// type.
  /// </summary>
  public static object Add (object a, object b)
  {
    switch (GetResultType(a, b))
     {
      case   System.TypeCode.Int32   :
    // Integer arithmetic runs in the default unchecked context, so an overflow wraps instead of
    // throwing.
    return  System.Convert.ToInt32(a) + System.Convert.ToInt32(b);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(a) + System.Convert.ToUInt32(b);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(a) + System.Convert.ToInt64(b);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(a) + System.Convert.ToUInt64(b);
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(a) + System.Convert.ToDouble(b);
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(a) + System.Convert.ToSingle(b);
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(a) + System.Convert.ToDecimal(b);
      case   System.TypeCode.String   :
    return  System.Convert.ToString(a) + System.Convert.ToString(b);
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409880923));
            return  null;
  }
  public static object Subtract (object a, object b)
  {
    switch (GetResultType(a, b))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(a) - System.Convert.ToInt32(b);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(a) - System.Convert.ToUInt32(b);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(a) - System.Convert.ToInt64(b);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(a) - System.Convert.ToUInt64(b);
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(a) - System.Convert.ToDouble(b);
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(a) - System.Convert.ToSingle(b);
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(a) - System.Convert.ToDecimal(b);
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409880929));
            return  null;
  }
  public static object Multiply (object a, object b)
  {
    switch (GetResultType(a, b))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(a) * System.Convert.ToInt32(b);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(a) * System.Convert.ToUInt32(b);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(a) * System.Convert.ToInt64(b);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(a) * System.Convert.ToUInt64(b);
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(a) * System.Convert.ToDouble(b);
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(a) * System.Convert.ToSingle(b);
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(a) * System.Convert.ToDecimal(b);
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409880946));
            return  null;
  }
  /// <summary>
  /// Integer and decimal division by zero throw DivideByZeroException. Double division by zero
  /// yields an infinity or NaN.
  /// </summary>
  public static object Divide (object a, object b)
  {
    switch (GetResultType(a, b))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(a) / System.Convert.ToInt32(b);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(a) / System.Convert.ToUInt32(b);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(a) / System.Convert.ToInt64(b);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(a) / System.Convert.ToUInt64(b);
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(a) / System.Convert.ToDouble(b);
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(a) / System.Convert.ToSingle(b);
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(a) / System.Convert.ToDecimal(b);
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409880963));
            return  null;
  }
  public static object Modulo (object a, object b)
  {
    switch (GetResultType(a, b))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(a) % System.Convert.ToInt32(b);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(a) % System.Convert.ToUInt32(b);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(a) % System.Convert.ToInt64(b);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(a) % System.Convert.ToUInt64(b);
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(a) % System.Convert.ToDouble(b);
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(a) % System.Convert.ToSingle(b);
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(a) % System.Convert.ToDecimal(b);
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1410058875));
            return  null;
  }
  /// <summary>
  /// Uses the type row for the operand paired with itself, so char and small integer types negate
  /// as Int32.
  /// </summary>
  public static object Negate (object a)
  {
    switch (GetResultType(a, a))
     {
      case   System.TypeCode.Int32   :
    return - System.Convert.ToInt32(a);
      case   System.TypeCode.UInt32   :
    // In C#, negating a uint produces a long, so this returns Int64. For example, a uint 5 becomes
    // -5L.
    return - System.Convert.ToUInt32(a);
      case   System.TypeCode.Int64   :
    return - System.Convert.ToInt64(a);
      case   System.TypeCode.Double   :
    return - System.Convert.ToDouble(a);
      case   System.TypeCode.Single   :
    return - System.Convert.ToSingle(a);
      case   System.TypeCode.Decimal   :
    return - System.Convert.ToDecimal(a);
    }
   ThrowInvalidOperands(a, StringDecoder.GetString(1409880974));
            return  null;
  }
  /// <summary>
  /// Returns an int sign from CompareTo. Only numeric pairs and Boolean with Boolean are handled;
  /// any other result type throws.
  /// </summary>
  public static object Compare (object a, object b)
  {
    switch (GetResultType(a, b))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(a).CompareTo(System.Convert.ToInt32(b));
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(a).CompareTo(System.Convert.ToUInt32(b));
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(a).CompareTo(System.Convert.ToInt64(b));
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(a).CompareTo(System.Convert.ToUInt64(b));
      case   System.TypeCode.Double   :
    return  System.Convert.ToDouble(a).CompareTo(System.Convert.ToDouble(b));
      case   System.TypeCode.Single   :
    return  System.Convert.ToSingle(a).CompareTo(System.Convert.ToSingle(b));
      case   System.TypeCode.Decimal   :
    return  System.Convert.ToDecimal(a).CompareTo(System.Convert.ToDecimal(b));
      case   System.TypeCode.Boolean   :
    return  System.Convert.ToBoolean(a).CompareTo(System.Convert.ToBoolean(b));
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409880985));
            return  null;
  }
  public static object LessThan (object a, object b)
  {
    // All six relational methods unbox the int from Compare, so they accept exactly the operand
    // pairs Compare accepts.
    return (int)Compare(a, b) < 0;
  }
  public static object LessThanOrEqual (object a, object b)
  {
    return (int)Compare(a, b) <= 0;
  }
  public static object GreaterThan (object a, object b)
  {
    return (int)Compare(a, b) > 0;
  }
  public static object GreaterThanOrEqual (object a, object b)
  {
    return (int)Compare(a, b) >= 0;
  }
  public static object Equal (object a, object b)
  {
    return (int)Compare(a, b) == 0;
  }
  public static object NotEqual (object a, object b)
  {
    return (int)Compare(a, b) != 0;
  }
  /// <summary>
  /// Bitwise operators accept only integral result types. Floating, decimal, bool and string
  /// operands throw.
  /// </summary>
  public static object BitwiseAnd (object a, object b)
  {
    switch (GetResultType(a, b))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(a) & System.Convert.ToInt32(b);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(a) & System.Convert.ToUInt32(b);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(a) & System.Convert.ToInt64(b);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(a) & System.Convert.ToUInt64(b);
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409881003));
            return  null;
  }
  public static object BitwiseOr (object a, object b)
  {
    switch (GetResultType(a, b))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(a) | System.Convert.ToInt32(b);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(a) | System.Convert.ToUInt32(b);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(a) | System.Convert.ToInt64(b);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(a) | System.Convert.ToUInt64(b);
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409881017));
            return  null;
  }
  public static object BitwiseXor (object a, object b)
  {
    switch (GetResultType(a, b))
     {
      case   System.TypeCode.Int32   :
    return  System.Convert.ToInt32(a) ^ System.Convert.ToInt32(b);
      case   System.TypeCode.UInt32   :
    return  System.Convert.ToUInt32(a) ^ System.Convert.ToUInt32(b);
      case   System.TypeCode.Int64   :
    return  System.Convert.ToInt64(a) ^ System.Convert.ToInt64(b);
      case   System.TypeCode.UInt64   :
    return  System.Convert.ToUInt64(a) ^ System.Convert.ToUInt64(b);
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409881032));
            return  null;
  }
  public static object BitwiseNot (object a)
  {
    switch (GetResultType(a, a))
     {
      case   System.TypeCode.Int32   :
    return  ~System.Convert.ToInt32(a);
      case   System.TypeCode.UInt32   :
    return  ~System.Convert.ToUInt32(a);
      case   System.TypeCode.Int64   :
    return  ~System.Convert.ToInt64(a);
      case   System.TypeCode.UInt64   :
    return  ~System.Convert.ToUInt64(a);
    }
   ThrowInvalidOperands(a, StringDecoder.GetString(1409881054));
            return  null;
  }
  /// <summary>
  /// Both operands have already been evaluated by the caller, so nothing is short-circuited here.
  /// Both must be bool.
  /// </summary>
  public static object LogicalAnd (object a, object b)
  {
    if (GetResultType(a, b) == System.TypeCode.Boolean)
         return  System.Convert.ToBoolean(a) && System.Convert.ToBoolean(b);
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409881068));
            return  null;
  }
  public static object LogicalOr (object a, object b)
  {
    if (GetResultType(a, b) == System.TypeCode.Boolean)
         return  System.Convert.ToBoolean(a) || System.Convert.ToBoolean(b);
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409880578));
            return  null;
  }
  public static object LogicalNot (object a)
  {
    if (GetResultType(a, a) == System.TypeCode.Boolean)
         return !System.Convert.ToBoolean(a);
   ThrowInvalidOperands(a, StringDecoder.GetString(1409880593));
            return  null;
  }
  /// <summary>
  /// The shift count must promote to Int32 with itself, which holds for Char, SByte, Int16, UInt16
  /// and Int32. The left operand sets the result type.
  /// </summary>
  public static object ShiftLeft (object a, object b)
  {
    if (GetResultType(b, b) == System.TypeCode.Int32)
     {
      switch (GetResultType(a, a))
       {
        case   System.TypeCode.Int32   :
      // C# masks the shift count, to 5 bits for 32-bit values and 6 bits for 64-bit values. For
      // example, an int shifted by 33 moves by 1.
      return  System.Convert.ToInt32(a) << System.Convert.ToInt32(b);
        case   System.TypeCode.UInt32   :
      return  System.Convert.ToUInt32(a) << System.Convert.ToInt32(b);
        case   System.TypeCode.Int64   :
      return  System.Convert.ToInt64(a) << System.Convert.ToInt32(b);
        case   System.TypeCode.UInt64   :
      return  System.Convert.ToUInt64(a) << System.Convert.ToInt32(b);
      }
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409880615));
            return  null;
  }
  public static object ShiftRight (object a, object b)
  {
    if (GetResultType(b, b) == System.TypeCode.Int32)
     {
      switch (GetResultType(a, a))
       {
        case   System.TypeCode.Int32   :
      return  System.Convert.ToInt32(a) >> System.Convert.ToInt32(b);
        case   System.TypeCode.UInt32   :
      return  System.Convert.ToUInt32(a) >> System.Convert.ToInt32(b);
        case   System.TypeCode.Int64   :
      return  System.Convert.ToInt64(a) >> System.Convert.ToInt32(b);
        case   System.TypeCode.UInt64   :
      return  System.Convert.ToUInt64(a) >> System.Convert.ToInt32(b);
      }
    }
   ThrowInvalidOperands(a, b, StringDecoder.GetString(1409880615));
            return  null;
  }
  /// <summary>
  /// Accepts only binary operator values 0 to 18. Anything else throws ArgumentException rather
  /// than IndexOutOfRangeException.
  /// </summary>
  public static object InvokeBinary (ExpressionOperator a, object b, object o)
  {
    if ((int)a >= 0 && (int)a <= 18)
         return  _binaryOperators[(int)a](b, o);
    throw new  System.ArgumentException();
  }
  /// <summary>
  /// Accepts only unary operator values 19 to 21. For example, operator 20 maps to index 1.
  /// </summary>
  public static object InvokeUnary (ExpressionOperator a, object b)
  {
    if ((int)a >= 19 && (int)a <= 21)
         return  _unaryOperators[(int)a - 19](b);
    throw new  System.ArgumentException();
  }
}
/// <summary>
/// Undo reverses the move by swapping the indices. This restores the original order only if the
/// list is in the state Redo left it in.
/// </summary>
internal sealed class MoveItemCommand2 : UndoableAction<RackDocument>
{
  private int _from;
  private int _to;
  public MoveItemCommand2 (int a, int b)
  {
    _from = a;
    _to = b;
  }
  public override void Redo (RackDocument a)
  {
    a.GetObjects().Move(_from, _to);
  }
  public  override void Undo (RackDocument a)
  {
    a.GetObjects().Move(_to, _from);
  }
}
/// <summary>
/// Undo removes by index, not by reference. Any other insertion or removal at or before that index
/// between Redo and Undo would remove the wrong item.
/// </summary>
internal sealed class InsertItemCommand2 : UndoableAction<RackDocument>
{
  private INoteList _list;
  private int _index;
  private ShowNote _note;
  public InsertItemCommand2 (INoteList a, int b, ShowNote o)
  {
    SetName(Localizer.Translate(StringDecoder.GetString(1409923809), null));
    _list = a;
    _index = b;
    _note = o;
  }
  public override void Redo (RackDocument a)
  {
    _list.Insert(_index, _note);
  }
  public  override void Undo (RackDocument a)
  {
    _list.RemoveAt(_index);
  }
}
internal sealed class SetValueCommand : UndoableAction<RackDocument>
{
  private TrackCollection _tracks;
  private ConfigurableNode _node;
  private string _oldName;
  private string _newName;
  /// <summary>
  /// The old name is captured when the command is built, not when it runs. A rename made between
  /// construction and Redo is overwritten by Undo.
  /// </summary>
  public SetValueCommand (TrackCollection a, ConfigurableNode b, string o)
  {
    SetName(Localizer.Translate(StringDecoder.GetString(1410043924), null));
    _tracks = a;
    _node = b;
    _oldName = b.GetName3();
    _newName = o;
  }
  public override void Redo (RackDocument a)
  {
    _node.SetName(_newName);
  }
  public  override void Undo (RackDocument a)
  {
    _node.SetName(_oldName);
  }
}
/// <summary>
/// The JSON key names are the serialized contract. Changing a key breaks reading data written with
/// the old key.
/// </summary>
internal sealed class PlaybackState
{
  [Topten.JsonKit.JsonAttribute("channels")]
     public int[] Channels;
  /// <summary>
  /// Nullable, so an absent sample position stays distinct from position zero.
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
  public PlaybackState () {}
}
