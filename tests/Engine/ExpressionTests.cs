using System;
using Xunit;

namespace Tests.Engine
{
    public class ExpressionTests
    {
        // Resolves the parameters of "f(x, y)" to argument slots, as the curve builder does.
        sealed class Parameters : Expression3.IFunctionResolver
        {
            public int FindFunction(string name) => name == "x" ? 0 : name == "y" ? 1 : -1;
            public int FindFunctionByArity(string name, int argCount) => -1;
        }

        [Theory]
        [InlineData(4.0, 0.5)]
        [InlineData(-2.0, 3.0)]
        public void CompiledExpressionEvaluatesAsTheManagedOne(double x, double y)
        {
            // Mixes arithmetic, standard functions, comparison, && and ?: so both evaluators cover
            // each kind. For x = -2, y = 3: -4 + 10/3 - clamp(-2, 0, 1) ≈ -0.667.
            var e = new Expression3("x * 2 + max(x, 10) / y - (x > 3 && y < 1 ? from_db(-20) : clamp(x, 0, 1))");
            e.scopes.Add(Expression3.GetStandardFunctions());
            e.ParseSignature("f(x, y)");
            double managed = e.Evaluate(new[] { x, y });
            Assert.False(double.IsNaN(managed));

            IntPtr node = e.Compile(new Parameters());
            IntPtr context = NativeInterop.ExprCreateContext();
            // The context is deleted in finally so a failed assertion does not leak it.
            try
            {
                // Arguments are pushed in signature order, matching the slots Parameters gives.
                NativeInterop.PushExprArgs(context, new[] { x, y });
                // Equal to 12 decimal places rather than bit for bit.
                Assert.Equal(managed, NativeInterop.ExprEvaluate(node, context), 12);
            }
            finally
            {
                NativeInterop.ExprDelete(context);
            }
        }

        // Resolves the curve's own functions to the slots they are registered under, and a
        // function's parameter to argument 0, as UiScaleConfig does while it builds a curve.
        sealed class Slots : Expression3.IFunctionResolver
        {
            /// <summary>
            /// Every parameter resolves to argument 0, and "twice" with one argument to slot 2.
            /// </summary>
            public int FindFunction(string name) => 0;
            public int FindFunctionByArity(string name, int argCount) => name == "twice" && argCount == 1 ? 2 : -1;
        }

        [Fact]
        public void CallToAnotherDefinitionEvaluatesThroughTheContext()
        {
            var table = new Expression3.FunctionTable();
            var twice = new Expression3("v * 2");
            twice.scopes.Add(Expression3.GetStandardFunctions());
            twice.ParseSignature("twice(v)");
            table.AddExpression(twice);

            var e = new Expression3("twice(x) + 1");
            e.scopes.Add(Expression3.GetStandardFunctions());
            e.scopes.Add(table);
            e.ParseSignature("f(x)");

            IntPtr context = NativeInterop.ExprCreateContext();
            try
            {
                // Registered at slot 2, the slot Slots gives "twice", so the call compiled into e
                // finds it in the context.
                NativeInterop.ExprRegisterFunction(context, 2, twice.Compile(new Slots()));
                IntPtr node = e.Compile(new Slots());
                NativeInterop.PushExprArgs(context, new[] { 5.0 });
                // twice(5) + 1 = 5 * 2 + 1 = 11, on both evaluators.
                Assert.Equal(11.0, e.Evaluate(new[] { 5.0 }));
                Assert.Equal(11.0, NativeInterop.ExprEvaluate(node, context));
            }
            finally
            {
                NativeInterop.ExprDelete(context);
            }
        }

        [Fact]
        public void ALeadingLiteralKeepsTheDivideOfTheTermAfterIt()
        {
            var e = new Expression3("1 / x");
            e.scopes.Add(Expression3.GetStandardFunctions());
            e.ParseSignature("f(x)");
            // 1 / 4 = 0.25 only if the divide after the leading literal is kept.
            Assert.Equal(0.25, e.Evaluate(new[] { 4.0 }));
        }

        [Fact]
        public void UnknownParameterCannotBeCompiled()
        {
            var e = new Expression3("x + z");
            e.scopes.Add(Expression3.GetStandardFunctions());
            e.ParseSignature("f(x, z)");
            // The signature declares z, but Parameters resolves only x and y, so compiling fails.
            Assert.Throws<InvalidOperationException>(() => e.Compile(new Parameters()));
        }
    }
}
