/*
 * Evaluates the script's binary and unary operators on boxed runtime values. Each operator method
 * asks GetOperandTypeSignature for the type the operation is carried out in. That type is looked
 * up in _operandTypeSignatures from the TypeCodes of the two operands. The method then converts
 * both operands to that type with Convert, applies the C# operator and returns the boxed result.
 * Any signature a method has no case for ends in InvalidOperation, which throws
 * InvalidCastException. Unary operators reuse the table by passing their single operand as both
 * sides, and ApplyBinary and ApplyUnary route an OperatorKind to these methods through the
 * _binaryOps and _unaryOps delegate arrays.
 */
using System;
using TC = System.TypeCode;

// A helper class that implements the runtime evaluation logic of binary and unary operators
sealed class DynamicOperators
{
    // Result type of an operation, indexed by the type codes of the left and right operands
    static TypeCode[,] _operandTypeSignatures = new TypeCode[,]
    {
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty },        // Empty
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.String },       // Object
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.String },       // DBNull
        { TC.Empty, TC.Empty, TC.Empty, TC.Boolean, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.String },     // Boolean
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Int32, TC.Int32, TC.UInt32, TC.Int32, TC.UInt32, TC.Int32, TC.UInt32, TC.Int64, TC.UInt64, TC.Single, TC.Double, TC.Decimal, TC.Empty, TC.Empty, TC.String },        // Char
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Int32, TC.Int32, TC.UInt32, TC.Int32, TC.UInt32, TC.Int32, TC.UInt32, TC.Int64, TC.UInt64, TC.Single, TC.Double, TC.Decimal, TC.Empty, TC.Empty, TC.String },        // SByte
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.Int64, TC.UInt64, TC.Single, TC.Double, TC.Decimal, TC.Empty, TC.Empty, TC.String }, // Byte
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Int32, TC.Int32, TC.UInt32, TC.Int32, TC.UInt32, TC.Int32, TC.UInt32, TC.Int64, TC.UInt64, TC.Single, TC.Double, TC.Decimal, TC.Empty, TC.Empty, TC.String },        // Int16
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.Int64, TC.UInt64, TC.Single, TC.Double, TC.Decimal, TC.Empty, TC.Empty, TC.String }, // UInt16
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Int32, TC.Int32, TC.UInt32, TC.Int32, TC.UInt32, TC.Int32, TC.UInt32, TC.Int64, TC.UInt64, TC.Single, TC.Double, TC.Decimal, TC.Empty, TC.Empty, TC.String },        // Int32
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.UInt32, TC.Int64, TC.UInt64, TC.Single, TC.Double, TC.Decimal, TC.Empty, TC.Empty, TC.String }, // UInt32
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Int64, TC.Int64, TC.UInt64, TC.Int64, TC.UInt64, TC.Int64, TC.UInt64, TC.Int64, TC.Empty, TC.Single, TC.Double, TC.Decimal, TC.Empty, TC.Empty, TC.String },        // Int64
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.UInt64, TC.UInt64, TC.UInt64, TC.UInt64, TC.UInt64, TC.UInt64, TC.UInt64, TC.Empty, TC.UInt64, TC.Single, TC.Double, TC.Decimal, TC.Empty, TC.Empty, TC.String },  // UInt64
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Single, TC.Single, TC.Single, TC.Single, TC.Single, TC.Single, TC.Single, TC.Single, TC.Single, TC.Single, TC.Double, TC.Empty, TC.Empty, TC.Empty, TC.String },  // Single
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Double, TC.Double, TC.Double, TC.Double, TC.Double, TC.Double, TC.Double, TC.Double, TC.Double, TC.Double, TC.Double, TC.Empty, TC.Empty, TC.Empty, TC.String },  // Double
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Decimal, TC.Decimal, TC.Decimal, TC.Decimal, TC.Decimal, TC.Decimal, TC.Decimal, TC.Decimal, TC.Decimal, TC.Empty, TC.Empty, TC.Decimal, TC.Empty, TC.Empty, TC.String }, // Decimal
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.String },       // DateTime
        { TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.Empty, TC.String },       // (unused)
        { TC.Empty, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String, TC.String }, // String
    };

    /// <summary>
    /// ApplyBinary indexes this array with the raw integer value of the OperatorKind and subtracts
    /// nothing, so entry N runs for the operator whose value is N. The order here must therefore
    /// match the order of OperatorKind's binary members.
    /// </summary>
    static Func<object, object, object>[] _binaryOps = new Func<object, object, object>[]
    {
        Add,
        Subtract,
        Multiply,
        Divide,
        Modulo,
        Compare,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        Equal,
        NotEqual,
        BitwiseAnd,
        BitwiseOr,
        BitwiseXor,
        LogicalAnd,
        LogicalOr,
        ShiftLeft,
        ShiftRight,
    };

    /// <summary>
    /// ApplyUnary subtracts UnaryFirst from the operator's value, so entry 0 belongs to UnaryFirst
    /// and the order must match OperatorKind's unary members.
    /// </summary>
    static Func<object, object>[] _unaryOps = new Func<object, object>[]
    {
        Negate,
        OnesComplement,
        LogicalNot,
    };

    /// <summary>
    /// Lets callers pick out the operators that accept only Boolean operands, which are handled by
    /// LogicalAnd, LogicalOr and LogicalNot below.
    /// </summary>
    public static bool IsBooleanOperator(OperatorKind op)
    {
        return op == OperatorKind.LogicalAnd || op == OperatorKind.LogicalOr || op == OperatorKind.LogicalNot;
    }

    /// <summary>
    /// Always throws InvalidCastException, with a message built from the operator label and the
    /// runtime type names of both operands; a null operand is shown as a fixed placeholder string.
    /// Callers still write return null after the call because the compiler cannot see that it never
    /// returns.
    /// </summary>
    static void InvalidOperation(object lhs, object rhs, string op)
    {
        throw new InvalidCastException(string.Format(StringDecoder.GetString(1409880842),
            op,
            lhs == null ? StringDecoder.GetString(1409958926) : lhs.GetType().Name,
            rhs == null ? StringDecoder.GetString(1409958926) : rhs.GetType().Name));
    }

    /// <summary>
    /// Single-operand form of the same error, used by the unary operators.
    /// </summary>
    static void InvalidOperation(object value, string op)
    {
        throw new InvalidCastException(string.Format(StringDecoder.GetString(1409880886),
            op,
            value == null ? StringDecoder.GetString(1409958926) : value.GetType().Name));
    }

    /// <summary>
    /// A null on either side short-circuits to DBNull, which no operator method has a case for, so
    /// null operands end in InvalidOperation; Compare handles two nulls before calling this.
    /// Otherwise the row is the left operand's TypeCode and the column is the right one's. For
    /// example, Int32 with Int64 reads row 9, column 11, which holds Int64, and Char with Char
    /// gives Int32.
    /// </summary>
    static TypeCode GetOperandTypeSignature(object lhs, object rhs)
    {
        if (lhs == null || rhs == null)
            return TypeCode.DBNull;

        var lhsType = Type.GetTypeCode(lhs.GetType());
        var rhsType = Type.GetTypeCode(rhs.GetType());
        // Any pair that includes a String gives String, so Add concatenates a string with any
        // non-null value. Empty marks pairs that are not allowed, such as Int64 with UInt64,
        // Single or Double with Decimal, and Boolean with anything but Boolean or String. The
        // table is not symmetric: Byte on the left with SByte on the right gives UInt32, while the
        // reverse gives Int32.
        return _operandTypeSignatures[(int)lhsType, (int)rhsType];
    }

    public static object Add(object lhs, object rhs)
    {
        switch (GetOperandTypeSignature(lhs, rhs))
        {
            // Both operands are converted to the signature type first; for example, (short)3 + 4L
            // arrives as Int64 and returns 7L boxed as a long.
            case TypeCode.Int32: return Convert.ToInt32(lhs) + Convert.ToInt32(rhs);
            case TypeCode.UInt32: return Convert.ToUInt32(lhs) + Convert.ToUInt32(rhs);
            case TypeCode.Int64: return Convert.ToInt64(lhs) + Convert.ToInt64(rhs);
            case TypeCode.UInt64: return Convert.ToUInt64(lhs) + Convert.ToUInt64(rhs);
            case TypeCode.Double: return Convert.ToDouble(lhs) + Convert.ToDouble(rhs);
            case TypeCode.Single: return Convert.ToSingle(lhs) + Convert.ToSingle(rhs);
            case TypeCode.Decimal: return Convert.ToDecimal(lhs) + Convert.ToDecimal(rhs);
            // Concatenates the Convert.ToString forms of both sides, so 1 + "a" yields "1a". Only
            // Add has a String case, so the other arithmetic operators throw on strings.
            case TypeCode.String: return Convert.ToString(lhs) + Convert.ToString(rhs);
            // Reached for Boolean, for DBNull (a null operand), for Object and for every Empty
            // combination in the table.
            default: InvalidOperation(lhs, rhs, "Add"); return null;
        }
    }

    /// <summary>
    /// Uses the same dispatch as Add but has no String case.
    /// </summary>
    public static object Subtract(object lhs, object rhs)
    {
        switch (GetOperandTypeSignature(lhs, rhs))
        {
            case TypeCode.Int32: return Convert.ToInt32(lhs) - Convert.ToInt32(rhs);
            case TypeCode.UInt32: return Convert.ToUInt32(lhs) - Convert.ToUInt32(rhs);
            case TypeCode.Int64: return Convert.ToInt64(lhs) - Convert.ToInt64(rhs);
            case TypeCode.UInt64: return Convert.ToUInt64(lhs) - Convert.ToUInt64(rhs);
            case TypeCode.Double: return Convert.ToDouble(lhs) - Convert.ToDouble(rhs);
            case TypeCode.Single: return Convert.ToSingle(lhs) - Convert.ToSingle(rhs);
            case TypeCode.Decimal: return Convert.ToDecimal(lhs) - Convert.ToDecimal(rhs);
            default: InvalidOperation(lhs, rhs, "Subtract"); return null;
        }
    }

    public static object Multiply(object lhs, object rhs)
    {
        switch (GetOperandTypeSignature(lhs, rhs))
        {
            case TypeCode.Int32: return Convert.ToInt32(lhs) * Convert.ToInt32(rhs);
            case TypeCode.UInt32: return Convert.ToUInt32(lhs) * Convert.ToUInt32(rhs);
            case TypeCode.Int64: return Convert.ToInt64(lhs) * Convert.ToInt64(rhs);
            case TypeCode.UInt64: return Convert.ToUInt64(lhs) * Convert.ToUInt64(rhs);
            case TypeCode.Double: return Convert.ToDouble(lhs) * Convert.ToDouble(rhs);
            case TypeCode.Single: return Convert.ToSingle(lhs) * Convert.ToSingle(rhs);
            case TypeCode.Decimal: return Convert.ToDecimal(lhs) * Convert.ToDecimal(rhs);
            default: InvalidOperation(lhs, rhs, "Multiple"); return null;
        }
    }

    public static object Divide(object lhs, object rhs)
    {
        switch (GetOperandTypeSignature(lhs, rhs))
        {
            // Integer cases use C# integer division, which truncates toward zero (7 / 2 gives 3)
            // and throws DivideByZeroException when the divisor is zero.
            case TypeCode.Int32: return Convert.ToInt32(lhs) / Convert.ToInt32(rhs);
            case TypeCode.UInt32: return Convert.ToUInt32(lhs) / Convert.ToUInt32(rhs);
            case TypeCode.Int64: return Convert.ToInt64(lhs) / Convert.ToInt64(rhs);
            case TypeCode.UInt64: return Convert.ToUInt64(lhs) / Convert.ToUInt64(rhs);
            // Float and double division follow IEEE rules, so dividing by zero gives infinity or
            // NaN instead of throwing.
            case TypeCode.Double: return Convert.ToDouble(lhs) / Convert.ToDouble(rhs);
            case TypeCode.Single: return Convert.ToSingle(lhs) / Convert.ToSingle(rhs);
            case TypeCode.Decimal: return Convert.ToDecimal(lhs) / Convert.ToDecimal(rhs);
            default: InvalidOperation(lhs, rhs, "Divide"); return null;
        }
    }

    public static object Modulo(object lhs, object rhs)
    {
        switch (GetOperandTypeSignature(lhs, rhs))
        {
            // The integer remainder takes the sign of the left operand; for example, -7 % 3 gives
            // -1.
            case TypeCode.Int32: return Convert.ToInt32(lhs) % Convert.ToInt32(rhs);
            case TypeCode.UInt32: return Convert.ToUInt32(lhs) % Convert.ToUInt32(rhs);
            case TypeCode.Int64: return Convert.ToInt64(lhs) % Convert.ToInt64(rhs);
            case TypeCode.UInt64: return Convert.ToUInt64(lhs) % Convert.ToUInt64(rhs);
            case TypeCode.Double: return Convert.ToDouble(lhs) % Convert.ToDouble(rhs);
            case TypeCode.Single: return Convert.ToSingle(lhs) % Convert.ToSingle(rhs);
            case TypeCode.Decimal: return Convert.ToDecimal(lhs) % Convert.ToDecimal(rhs);
            default: InvalidOperation(lhs, rhs, "Divide"); return null;
        }
    }

    public static object Negate(object value)
    {
        // Passing the operand as both sides reads the table's diagonal, so a Byte is handled as
        // UInt32 and a Char as Int32.
        switch (GetOperandTypeSignature(value, value))
        {
            case TypeCode.Int32: return -Convert.ToInt32(value);
            // Unary minus on a uint widens the value to long in C#, so this case returns a boxed
            // Int64; for example, 5u gives -5L. UInt64 has no case, so ulong operands throw.
            case TypeCode.UInt32: return -Convert.ToUInt32(value);
            case TypeCode.Int64: return -Convert.ToInt64(value);
            case TypeCode.Double: return -Convert.ToDouble(value);
            case TypeCode.Single: return -Convert.ToSingle(value);
            case TypeCode.Decimal: return -Convert.ToDecimal(value);
            default: InvalidOperation(value, "Unary"); return null;
        }
    }

    /// <summary>
    /// Returns a boxed int that is below, at or above zero, and the relational and equality
    /// operators below unbox it. Two nulls compare equal. Exactly one null, or a signature with no
    /// case such as Object or Empty, throws InvalidCastException.
    /// </summary>
    public static object Compare(object lhs, object rhs)
    {
        if (lhs == null && rhs == null)
            return 0;

        if (lhs != null && rhs != null)
        {
            switch (GetOperandTypeSignature(lhs, rhs))
            {
                case TypeCode.Int32: return Convert.ToInt32(lhs).CompareTo(Convert.ToInt32(rhs));
                case TypeCode.UInt32: return Convert.ToUInt32(lhs).CompareTo(Convert.ToUInt32(rhs));
                case TypeCode.Int64: return Convert.ToInt64(lhs).CompareTo(Convert.ToInt64(rhs));
                case TypeCode.UInt64: return Convert.ToUInt64(lhs).CompareTo(Convert.ToUInt64(rhs));
                case TypeCode.Double: return Convert.ToDouble(lhs).CompareTo(Convert.ToDouble(rhs));
                case TypeCode.Single: return Convert.ToSingle(lhs).CompareTo(Convert.ToSingle(rhs));
                case TypeCode.Decimal: return Convert.ToDecimal(lhs).CompareTo(Convert.ToDecimal(rhs));
                // Boolean.CompareTo orders false before true.
                case TypeCode.Boolean: return Convert.ToBoolean(lhs).CompareTo(Convert.ToBoolean(rhs));
                // String.CompareTo uses the current culture's ordering. A number paired with a
                // string is compared as text, so 10 against "9" compares "10" with "9".
                case TypeCode.String: return Convert.ToString(lhs).CompareTo(Convert.ToString(rhs));
            }
        }
        // Reached when exactly one side is null or no case matched; the return below is never
        // reached because InvalidOperation throws.
        InvalidOperation(lhs, rhs, "Compare");
        return null;

    }

    /// <summary>
    /// Each relational operator unboxes the int from Compare, so every error Compare throws
    /// surfaces here as well.
    /// </summary>
    public static object LessThan(object lhs, object rhs)
    {
        return (int)Compare(lhs, rhs) < 0;
    }

    public static object LessThanOrEqual(object lhs, object rhs)
    {
        return (int)Compare(lhs, rhs) <= 0;
    }

    public static object GreaterThan(object lhs, object rhs)
    {
        return (int)Compare(lhs, rhs) > 0;
    }

    public static object GreaterThanOrEqual(object lhs, object rhs)
    {
        return (int)Compare(lhs, rhs) >= 0;
    }

    /// <summary>
    /// Because Compare throws when only one side is null, Equal and NotEqual throw in that case
    /// instead of returning false or true.
    /// </summary>
    public static object Equal(object lhs, object rhs)
    {
        return (int)Compare(lhs, rhs) == 0;
    }

    public static object NotEqual(object lhs, object rhs)
    {
        return (int)Compare(lhs, rhs) != 0;
    }

    /// <summary>
    /// Only integer signatures are accepted, so Boolean operands throw here; Boolean logic goes
    /// through LogicalAnd and LogicalOr instead.
    /// </summary>
    public static object BitwiseAnd(object lhs, object rhs)
    {
        switch (GetOperandTypeSignature(lhs, rhs))
        {
            case TypeCode.Int32: return Convert.ToInt32(lhs) & Convert.ToInt32(rhs);
            case TypeCode.UInt32: return Convert.ToUInt32(lhs) & Convert.ToUInt32(rhs);
            case TypeCode.Int64: return Convert.ToInt64(lhs) & Convert.ToInt64(rhs);
            case TypeCode.UInt64: return Convert.ToUInt64(lhs) & Convert.ToUInt64(rhs);
            default: InvalidOperation(lhs, rhs, "And"); return null;
        }
    }

    public static object BitwiseOr(object lhs, object rhs)
    {
        switch (GetOperandTypeSignature(lhs, rhs))
        {
            case TypeCode.Int32: return Convert.ToInt32(lhs) | Convert.ToInt32(rhs);
            case TypeCode.UInt32: return Convert.ToUInt32(lhs) | Convert.ToUInt32(rhs);
            case TypeCode.Int64: return Convert.ToInt64(lhs) | Convert.ToInt64(rhs);
            case TypeCode.UInt64: return Convert.ToUInt64(lhs) | Convert.ToUInt64(rhs);
            default: InvalidOperation(lhs, rhs, "Or"); return null;
        }
    }

    public static object BitwiseXor(object lhs, object rhs)
    {
        switch (GetOperandTypeSignature(lhs, rhs))
        {
            case TypeCode.Int32: return Convert.ToInt32(lhs) ^ Convert.ToInt32(rhs);
            case TypeCode.UInt32: return Convert.ToUInt32(lhs) ^ Convert.ToUInt32(rhs);
            case TypeCode.Int64: return Convert.ToInt64(lhs) ^ Convert.ToInt64(rhs);
            case TypeCode.UInt64: return Convert.ToUInt64(lhs) ^ Convert.ToUInt64(rhs);
            default: InvalidOperation(lhs, rhs, "XOr"); return null;
        }
    }

    public static object OnesComplement(object rhs)
    {
        // Reads the diagonal as Negate does, so small types widen first; for example, ~(byte)0 is
        // computed as ~0u and gives 4294967295u.
        switch (GetOperandTypeSignature(rhs, rhs))
        {
            case TypeCode.Int32: return ~Convert.ToInt32(rhs);
            case TypeCode.UInt32: return ~Convert.ToUInt32(rhs);
            case TypeCode.Int64: return ~Convert.ToInt64(rhs);
            case TypeCode.UInt64: return ~Convert.ToUInt64(rhs);
            default: InvalidOperation(rhs, "Not"); return null;
        }
    }

    public static object LogicalAnd(object lhs, object rhs)
    {
        switch (GetOperandTypeSignature(lhs, rhs))
        {
            // Both operands arrive already evaluated, so this && does not skip evaluating the
            // right-hand expression; it only combines two values.
            case TypeCode.Boolean: return Convert.ToBoolean(lhs) && Convert.ToBoolean(rhs);
            default: InvalidOperation(lhs, rhs, "AndAlso"); return null;
        }
    }

    public static object LogicalOr(object lhs, object rhs)
    {
        switch (GetOperandTypeSignature(lhs, rhs))
        {
            case TypeCode.Boolean: return Convert.ToBoolean(lhs) || Convert.ToBoolean(rhs);
            default: InvalidOperation(lhs, rhs, "OrElse"); return null;
        }
    }

    public static object LogicalNot(object rhs)
    {
        switch (GetOperandTypeSignature(rhs, rhs))
        {
            case TypeCode.Boolean: return !Convert.ToBoolean(rhs);
            default: InvalidOperation(rhs, "Not"); return null;
        }
    }

    public static object ShiftLeft(object lhs, object rhs)
    {
        // The shift count must map to Int32 on the diagonal, which holds only for Char, SByte,
        // Int16 and Int32; Byte, UInt16 and every wider count fall through to the error.
        if (GetOperandTypeSignature(rhs, rhs) == TypeCode.Int32)
        {
            // The left operand keeps its own diagonal type instead of a joint signature with the
            // count, so (long)1 << 40 is shifted as Int64. C# masks the count to its low 5 bits
            // for 32-bit values and its low 6 bits for 64-bit values, so 1 << 33 gives 2.
            switch (GetOperandTypeSignature(lhs, lhs))
            {
                case TypeCode.Int32: return Convert.ToInt32(lhs) << Convert.ToInt32(rhs);
                case TypeCode.UInt32: return Convert.ToUInt32(lhs) << Convert.ToInt32(rhs);
                case TypeCode.Int64: return Convert.ToInt64(lhs) << Convert.ToInt32(rhs);
                case TypeCode.UInt64: return Convert.ToUInt64(lhs) << Convert.ToInt32(rhs);
            }
        }

        InvalidOperation(lhs, rhs, "LeftShift");
        return null;
    }

    public static object ShiftRight(object lhs, object rhs)
    {
        if (GetOperandTypeSignature(rhs, rhs) == TypeCode.Int32)
        {
            switch (GetOperandTypeSignature(lhs, lhs))
            {
                // Right shift is arithmetic for Int32 and Int64, with sign bits filling in (-8 >>
                // 1 gives -4), and logical for the unsigned types.
                case TypeCode.Int32: return Convert.ToInt32(lhs) >> Convert.ToInt32(rhs);
                case TypeCode.UInt32: return Convert.ToUInt32(lhs) >> Convert.ToInt32(rhs);
                case TypeCode.Int64: return Convert.ToInt64(lhs) >> Convert.ToInt32(rhs);
                case TypeCode.UInt64: return Convert.ToUInt64(lhs) >> Convert.ToInt32(rhs);
            }
        }

        InvalidOperation(lhs, rhs, "RightShift");
        return null;
    }

    public static object ApplyBinary(OperatorKind op, object lhs, object rhs)
    {
        // An operator outside the binary range throws ArgumentException. Inside the range, the
        // delegate is chosen by the operator's raw value, which ties the order of _binaryOps to
        // OperatorKind.
        if ((int)op >= (int)OperatorKind.BinaryFirst && (int)op <= (int)OperatorKind.BinaryLast)
            return _binaryOps[(int)op](lhs, rhs);
        throw new ArgumentException();
    }

    public static object ApplyUnary(OperatorKind op, object value)
    {
        // Subtracting UnaryFirst turns the operator's value into a zero-based index into
        // _unaryOps.
        if ((int)op >= (int)OperatorKind.UnaryFirst && (int)op <= (int)OperatorKind.UnaryLast)
            return _unaryOps[(int)op - (int)OperatorKind.UnaryFirst](value);
        throw new ArgumentException();
    }
}
