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
            var e = new Expression3("x * 2 + max(x, 10) / y - (x > 3 && y < 1 ? from_db(-20) : clamp(x, 0, 1))");
            e.scopes.Add(Expression3.GetStandardFunctions());
            e.ParseSignature("f(x, y)");
            double managed = e.Evaluate(new[] { x, y });

            IntPtr node = e.Compile(new Parameters());
            IntPtr context = NativeInterop.ExprCreateContext();
            try
            {
                NativeInterop.PushExprArgs(context, new[] { x, y });
                Assert.Equal(managed, NativeInterop.ExprEvaluate(node, context), 12);
            }
            finally
            {
                NativeInterop.ExprDelete(context);
            }
        }

        [Fact]
        public void UnknownParameterCannotBeCompiled()
        {
            var e = new Expression3("x + z");
            e.scopes.Add(Expression3.GetStandardFunctions());
            e.ParseSignature("f(x, z)");
            Assert.Throws<InvalidOperationException>(() => e.Compile(new Parameters()));
        }
    }
}
