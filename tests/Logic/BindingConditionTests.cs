using Cantabile.Core;
using Topten.JsonKit;
using Xunit;

namespace Tests.Logic
{
    public class BindingConditionTests
    {
        [Fact]
        public void ABindingsConditionLoadsFromJsonAndPassesOnlyValuesItAllows()
        {
            // Both tests must hold: 10 <= v <= 20.
            var within = Json.Parse<OperandCondition>("{ \"op1\": \"GreaterThanOrEqual\", \"operand1\": 10, \"op2\": \"LessThanOrEqual\", \"operand2\": 20 }");
            Assert.True(within.IsActive());
            Assert.True(within.Matches(15));
            Assert.False(within.Matches(5));
            Assert.False(within.Matches(25));

            // op1 below operand1 and op2 above operand2: a value meeting either test passes, so 5
            // and 25 pass and 15 doesn't.
            var outside = Json.Parse<OperandCondition>("{ \"op1\": \"LessThan\", \"operand1\": 10, \"op2\": \"GreaterThan\", \"operand2\": 20 }");
            Assert.True(outside.Matches(5));
            Assert.True(outside.Matches(25));
            Assert.False(outside.Matches(15));

            // An empty condition is inactive and passes everything. It formats back to {}, so
            // unset members are not written.
            var none = Json.Parse<OperandCondition>("{}");
            Assert.False(none.IsActive());
            Assert.True(none.Matches(1234));
            Assert.Equal("{}", Json.Format(none).Replace(" ", "").Replace("\n", "").Replace("\r", ""));
        }

        [Fact]
        public void AComparisonWithoutAnOperatorIsRefused()
        {
            // None has no comparison to make, so it throws instead of returning a result.
            Assert.Throws<System.InvalidOperationException>(() => OperandCondition.Compare(1, 1, ComparisonOperator.None));
        }
    }
}
