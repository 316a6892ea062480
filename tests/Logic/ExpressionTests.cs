/*
 * Checks the expression evaluator and the template renderer. Expressions are evaluated against
 * variables or a tracker object, and templates are rendered against an anonymous model. The checks
 * cover operator precedence, calls to library functions, keyword branches, and how syntax errors
 * and unknown names are reported. Keyword tests change the lexer's static keyword map only for the
 * length of one render.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Logic
{
    public class ExpressionTests
    {
        [Fact]
        public void AnExpressionEvaluatesAgainstItsVariables()
        {
            var variables = new DebugLog();
            variables.SetVariable("x", 5);
            // x * 2 is 10 and (7 - 1) % 4 is 2, so the comparison 12 == 12 holds and the true
            // branch gives 0x10 | 1, which is 17.
            var expression = new ExpressionEvaluator("x * 2 + (7 - 1) % 4 == 12 ? 0x10 | 1 : -1");
            Assert.Equal(17, expression.Evaluate(variables));
        }

        [Fact]
        public void AReportTemplateAddsToAFloatValue()
        {
            var report = new ScopeStack(TemplateParser.ParseTemplate("t", "{x + 1}"), new { x = 0.5f });
            // The expected text comes from the same float's ToString, so the assertion holds
            // whatever the current culture's decimal separator is.
            Assert.Equal((1.5f).ToString(), report.RenderToString());
        }

        // The lexer's keyword prefix is a hidden string, so the keywords a template uses are added
        // the way its static constructor adds them (the enum name less "kw_") while it renders.
        static string RenderWithKeywords(string template, object model, params TokenKind[] words)
        {
            foreach (var kind in words)
                TemplateLexer.KeywordMap[kind.ToString().Substring(3)] = kind;
            // The finally block takes the added keywords back out of the static map, so no other
            // test parses them as keywords.
            try
            {
                return new ScopeStack(TemplateParser.ParseTemplate("t", template), model).RenderToString();
            }
            finally
            {
                foreach (var kind in words)
                    TemplateLexer.KeywordMap.Remove(kind.ToString().Substring(3));
            }
        }

        [Fact]
        public void AForEachElseBranchParses()
        {
            // A false value gives the foreach its else branch: "a" + "no" + "b".
            Assert.Equal("anob", RenderWithKeywords("a{foreach x}yes{else}no{/foreach}b", new { x = false }, TokenKind.kw_foreach, TokenKind.kw_else));
        }

        [Fact]
        public void AnIfOnAGeneratedSequenceTestsForElements()
        {
            // A lazily built sequence holding one element counts as true.
            Assert.Equal("ayesb", RenderWithKeywords("a{if x}yes{else}no{/if}b", new { x = new[] { 1 }.Select(i => i) }, TokenKind.kw_if, TokenKind.kw_else));
        }

        [Fact]
        public void TheFunctionLibraryIsCalledFromAnExpression()
        {
            var expression = new ExpressionEvaluator("hi7(1000) * 1000 + lo7(1000)");
            // 7104 is 7 * 1000 + 104, and 7 * 128 + 104 is 1000.
            Assert.Equal(7104, expression.Evaluate(new BusyTracker()));
        }

        [Fact]
        public void RenderEvaluatesTheEmbeddedExpressions()
        {
            // The marker that opens an embedded expression is a hidden string; ')' closes it.
            var marker = StringDecoder.GetString(1410051610);
            Assert.Equal("a 3 b", new Expression2(new BusyTracker()).Render("a " + marker + "1 + 2) b"));
        }

        [Fact]
        public void MidivarlenOfANegativeValueEnds()
        {
            var expression = new ExpressionEvaluator("midivarlen(-1)");
            // The evaluation runs on a task so that the test fails after ten seconds instead of
            // hanging.
            var run = System.Threading.Tasks.Task.Run(() => expression.Evaluate(new BusyTracker()));
            Assert.True(run.Wait(10000));
            Assert.Equal(10, ((byte[])run.Result).Length);
        }

        [Fact]
        public void ASyntaxErrorIsReportedWithTheTokenFound()
        {
            // The parse fails in the constructor, and the message names the token kind it found.
            var ex = Assert.Throws<InvalidDataException>(() => new ExpressionEvaluator("1 + * 2"));
            Assert.Equal("Unexpected token 'Multiply'", ex.Message);

            ex = Assert.Throws<InvalidDataException>(() => new ExpressionEvaluator("(1 + 2"));
            Assert.Equal("A token of type 'CloseRound' was expected, but found 'EOF'", ex.Message);
        }

        [Fact]
        public void AnUnknownNameFailsWhenEvaluated()
        {
            var expression = new ExpressionEvaluator("y + 1");
            // Construction succeeds; the unknown name fails only at evaluation, where it is looked
            // up as a function.
            var ex = Assert.Throws<InvalidOperationException>(() => expression.Evaluate(new DebugLog()));
            Assert.Equal("Unknown function y()", ex.Message);
        }
    }
}
