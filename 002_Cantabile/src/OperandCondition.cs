/*
 * Holds two optional comparisons, each an operator with a numeric operand, and tests a double
 * against them. Matches combines the two. When both are set, a greater-type first operator acts as
 * a lower bound that must hold, and the second comparison then decides. Any other first operator
 * returns true as soon as it holds, otherwise the second decides. A single set operator decides
 * alone, and none set matches everything. Compare evaluates one operator, and the two text helpers
 * map operators to display strings.
 */
using System;
using Cantabile;
using Cantabile.Core;
using Topten.JsonKit;

public struct OperandCondition
{
    /// <summary>
    /// ExcludeIfEquals leaves default values, None operators and zero operands, out of the JSON.
    /// </summary>
    [Json("op1", ExcludeIfEquals = ComparisonOperator.None)] public ComparisonOperator FirstOperator;
    [Json("operand1", ExcludeIfEquals = 0)] public double FirstOperand;
    [Json("op2", ExcludeIfEquals = ComparisonOperator.None)] public ComparisonOperator SecondOperator;
    [Json("operand2", ExcludeIfEquals = 0)] public double SecondOperand;

    public bool IsActive()
    {
        // Active when at least one of the two operators is set.
        return FirstOperator != ComparisonOperator.None || SecondOperator != ComparisonOperator.None;
    }

    public bool FirstIsGreater()
    {
        return FirstOperator == ComparisonOperator.GreaterThan || FirstOperator == ComparisonOperator.GreaterThanOrEqual;
    }

    /// <summary>
    /// Verifies that a value is within the ranges of this clause range
    /// </summary>
    public bool Matches(double value)
    {
        // Worked example: first >= 10 with second <= 20 gives 5 → false (fails the bound), 15 →
        // true, 25 → false. First < 10 with second > 20 gives 5 → true at once, 25 → true via the
        // second comparison, 15 → false.
        if (FirstOperator != ComparisonOperator.None && SecondOperator != ComparisonOperator.None)
        {
            bool ret = Compare(value, FirstOperand, FirstOperator);
            if (FirstIsGreater())
            {
                // If it is not greater than the lower limit, then the whole 
                // clause is invalid, regardless of second clause
                if (!ret)
                    return false;
            }
            else
            {
                // If it is within the upper clause, clause is always valid, regardless of
                // second clause
                if (ret)
                    return true;
            }
            return Compare(value, SecondOperand, SecondOperator);
        }
        else if (FirstOperator != ComparisonOperator.None)
        {
            return Compare(value, FirstOperand, FirstOperator);
        }
        // Reached only when both-set and first-only cases have already returned, so only the
        // second operator can be set here.
        if (SecondOperator != ComparisonOperator.None)
        {
            return Compare(value, SecondOperand, SecondOperator);
        }
        else
        {
            // No clauses, always within range
            return true;
        }
    }

    /// <summary>
    /// Uses exact double equality, so Equal fails for values that differ only by rounding. None or
    /// an unknown operator throws InvalidOperationException, which is why Matches calls it only for
    /// set operators.
    /// </summary>
    public static bool Compare(double value, double operand, ComparisonOperator op)
    {
        switch (op)
        {
            case ComparisonOperator.Equal:
                {
                    return value == operand;
                }

            case ComparisonOperator.NotEqual:
                {
                    return value != operand;
                }

            case ComparisonOperator.GreaterThan:
                {
                    return value > operand;
                }

            case ComparisonOperator.GreaterThanOrEqual:
                {
                    return value >= operand;
                }

            case ComparisonOperator.LessThan:
                {
                    return value < operand;
                }

            case ComparisonOperator.LessThanOrEqual:
                {
                    return value <= operand;
                }
        }
        throw new InvalidOperationException("Invalid operand");
    }

    /// <summary>
    /// Only None looks at useFullText. Values outside the listed cases fall back to the same
    /// NoValue text as None.
    /// </summary>
    public static string ToLocalizedText(ComparisonOperator o, bool useFullText)
    {
        switch (o)
        {
            case ComparisonOperator.None:
                return useFullText ? Strings.NoValueFull : Strings.NoValue;

            case ComparisonOperator.LessThan:
                return Strings.mnemmicRangeLT;

            case ComparisonOperator.LessThanOrEqual:
                return Strings.mnemmicRangeLTE;

            case ComparisonOperator.GreaterThan:
                return Strings.mnemmicRangeGT;

            case ComparisonOperator.GreaterThanOrEqual:
                return Strings.mnemmicRangeGTE;

            case ComparisonOperator.Equal:
                return Strings.mnemmicRangeEQ;

            case ComparisonOperator.NotEqual:
                return Strings.mnemmicRangeNE;

            default:
                return Strings.NoValue;
        }
    }

    /// <summary>
    /// Like ToLocalizedText, except unknown values get a dedicated unknown symbol instead of the
    /// None text.
    /// </summary>
    public static string ToSymbolText(ComparisonOperator o, bool useFullText)
    {
        switch (o)
        {
            case ComparisonOperator.None:
                return useFullText ? Strings.NoValueFull : Strings.NoValue;

            case ComparisonOperator.LessThan:
                return Strings.symbolRangeLT;

            case ComparisonOperator.LessThanOrEqual:
                return Strings.symbolRangeLTE;

            case ComparisonOperator.GreaterThan:
                return Strings.symbolRangeGT;

            case ComparisonOperator.GreaterThanOrEqual:
                return Strings.symbolRangeGTE;

            case ComparisonOperator.Equal:
                return Strings.symbolRangeEQ;

            case ComparisonOperator.NotEqual:
                return Strings.symbolRangeNE;

            default:
                return Strings.symbolRangeUnknown;
        }
    }
}
