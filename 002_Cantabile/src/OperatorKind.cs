/// <summary>
/// The operators DynamicOperators applies: the binary ones first, in the order of its table of
/// binary functions (BinaryFirst is 0), then the unary ones in the order of its unary table.
/// </summary>
enum OperatorKind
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

    Negate,
    OnesComplement,
    LogicalNot,

    BinaryFirst = Add,
    BinaryLast = ShiftRight,
    UnaryFirst = Negate,
    UnaryLast = LogicalNot,
}
