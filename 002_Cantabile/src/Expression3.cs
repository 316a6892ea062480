/*
 * Turns expression text into a tree of nodes, folds constant parts, and then either evaluates the
 * tree in managed code or emits it as native nodes through NativeInterop. Parse drives the Lexer
 * through recursive-descent methods, from ternary at the lowest precedence down to atoms. Simplify
 * resolves every call against the ordered `scopes` list and folds literals; Evaluate and Compile
 * both run it first, so the scopes must be filled in before either is called. ParseSignature turns
 * the expression into a named function whose parameters are zero-argument entries reading
 * `_funcArgs`, which Evaluate(double[]) sets only for the length of one call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Topten.JsonKit;

public sealed class Expression3
{
    /// <summary>
    /// Registers a JsonKit parser: a string value is parsed as expression text, and any other value
    /// is converted to double and wrapped as a constant expression.
    /// </summary>
    static Expression3()
    {
        Json.RegisterParser<Expression3>(value =>
        {
            if (value is string)
                return new Expression3((string)value);
            return new Expression3((double)Convert.ChangeType(value, typeof(double)));
        });
    }

    // Constructors
    public Expression3(double val)
    {
        // The root is already a literal, so it is marked optimized and Simplify leaves it alone;
        // the text form is formatted with a format string taken from StringDecoder.
        _rootNode = new ConstantNode(val);
        _optimized = true;
        _expressionString = val.ToString(StringDecoder.GetString(1410028571));
    }

    /// <summary>
    /// Null, empty or whitespace text skips parsing and leaves both the root node and the stored
    /// text unset.
    /// </summary>
    public Expression3(string exp)
    {
        if (!string.IsNullOrWhiteSpace(exp))
            Parse(exp);
    }

    // Get the original expression string
    public string GetText() => _expressionString;

    /// <summary>
    /// The slot is only stored and returned here; it stays -1 until SetSlot is called.
    /// </summary>
    public int GetSlot() => _slot;

    public void SetSlot(int slot)
    {
        _slot = slot;
    }

    // Get/create the local function scope
    public FunctionTable GetOrCreateLocalScope()
    {
        // The table is created once and inserted at index 0 of scopes. Resolution walks the scopes
        // in order, so its entries (such as parameters) win over entries with the same name and
        // arity in tables added later.
        if (_defaultContext == null)
        {
            _defaultContext = new FunctionTable();
            scopes.Insert(0, _defaultContext);
        }

        return _defaultContext;
    }

    // Simplify the expression
    public void Simplify()
    {
        // Runs only once per parse, because Parse clears the flag. The root is reassigned because
        // a node may replace itself, for example with a ConstantNode. Changes to scopes made after
        // this point are not seen until the next Parse.
        if (!_optimized)
        {
            _rootNode = _rootNode.Simplify(this);
            _optimized = true;
        }
    }

    // Compile the expression to native expression nodes
    public nint Compile(IFunctionResolver resolver)
    {
        // Make sure optimized
        Simplify();

        // Get native code
        return _rootNode.Emit(resolver);
    }

    // Dump the expression to a writer
    public void WriteTo(TextWriter w)
    {
        // The tree is written in a parenthesised prefix form, for example a literal appears as
        // "(@lit 2)".
        w.Write(StringDecoder.GetString(1410028579));
        _rootNode.WriteTo(w);
    }

    // Dump the expression to a string
    public override string ToString()
    {
        var w = new StringWriter();
        WriteTo(w);
        return w.ToString();
    }

    // Evalutate the expression
    public double Evaluate()
    {
        if (!_optimized)
            Simplify();

        // This guards against re-entry. An expression registered through AddExpression that ends
        // up calling itself throws here instead of recursing, and _funcArgs is not overwritten in
        // the middle of a call.
        if (_evaluating)
            throw new InvalidOperationException("Recursive expression evaluation");

        try
        {
            _evaluating = true;
            return _rootNode.Evaluate(this);
        }
        finally
        {
            // The flag is cleared in finally, so an evaluation that throws does not block every
            // later call.
            _evaluating = false;
        }
    }

    // Parse an expressionString
    public void Parse(string str)
    {
        // The text is stored before parsing, so GetText returns it even when parsing throws.
        _expressionString = str;

        try
        {
            using (var sr = new StringReader(str))
            {
                // The lexer is held in a field so the Parse* helpers share one token stream; its
                // constructor has already read the first token.
                _tokenizer = new Lexer(sr);
                _rootNode = ParseExpression();
                // Requiring EOF rejects trailing input, such as "1 2", that the grammar stopped
                // before.
                _tokenizer.Expect(Token.EOF);
                // Clearing the flag makes the next Simplify resolve functions and fold literals
                // for the new tree.
                _optimized = false;
            }
        }
        finally
        {
            _tokenizer = null;
        }
    }

    // Parse a function prototype
    public void ParseSignature(string s)
    {
        // Accepts "name", "name()" or "name(a, b, ...)". The new lexer already holds the first
        // token, which must be the identifier.
        var t = new Lexer(new StringReader(s));

        // Function name
        t.Expect(Token.Identifier);
        _funcName = t.TokenText;

        // Arg list
        _funcParams = new List<string>();
        // Expect does not consume the token, so the name is read and then skipped explicitly.
        t.NextToken();
        // The parentheses are optional; "f" and "f()" both produce zero parameters.
        if (t.Accept(Token.OpenRound))
        {
            if (!t.Accept(Token.CloseRound))
            {
                do
                {
                    t.Expect(Token.Identifier);
                    _funcParams.Add(t.TokenText);
                    t.NextToken();
                } while (t.Accept(Token.Comma));

                t.ExpectAndAdvance(Token.CloseRound);
            }
        }

        t.Expect(Token.EOF);

        // Register the parameters as functions in the local scope
        for (int i = 0; i < _funcParams.Count; i++)
        {
            // Copying the loop index gives each lambda its own captured value; capturing i itself
            // would leave every lambda reading the final count.
            var idx = i;
            // Each parameter becomes a zero-argument function in the local scope that reads its
            // argument at call time. For example "f(x, y)" maps x to _funcArgs[0] and y to
            // _funcArgs[1]. A repeated name with arity 0 replaces the earlier entry.
            GetOrCreateLocalScope().AddFunction(_funcParams[i], () => _funcArgs[idx]);
        }
    }

    // Get the function name
    public string GetFunctionName() => _funcName;

    // Get function parameter count
    public int GetParameterCount()
    {
        // Before ParseSignature this returns 0, and that is the arity AddExpression registers.
        if (_funcParams != null)
            return _funcParams.Count;
        return 0;
    }

    // Get function parameter name
    public string GetParameterName(int index) => _funcParams[index];

    // Evalutate the expression (using function parameters)
    public double Evaluate(double[] args)
    {
        // When no signature was parsed, a null or empty argument array falls back to the
        // parameterless Evaluate.
        if (_funcParams == null)
        {
            if (args == null || args.Length == 0)
                return Evaluate();
        }

        // The argument count must match exactly. For example "f(x, y)" called with three values
        // throws ArgumentException.
        if (args.Length != _funcParams.Count)
            throw new ArgumentException(string.Format("Invalid number of arguments for function '{0}' expects {1} but received {2}", _funcName, _funcParams.Count, args.Length));

        // Store function args
        try
        {
            // The arguments are visible to the parameter lambdas only during this call; finally
            // clears them again, even on failure.
            _funcArgs = args;
            return Evaluate();
        }
        finally
        {
            _funcArgs = null;
        }
    }

    private ExpressionNode ParseAtom()
    {
        switch (_tokenizer.CurrentToken)
        {
            // Literal values
            case Token.Literal:
                {
                    // "true" and "false" also arrive here, as literals 1 and 0.
                    var node = new ConstantNode(_tokenizer.GetNumber());
                    _tokenizer.NextToken();
                    return node;
                }

            // Parethenized expressions
            case Token.OpenRound:
                {
                    _tokenizer.NextToken();
                    var node = ParseExpression();
                    // A closing parenthesis is required; a missing one throws from Expect.
                    _tokenizer.ExpectAndAdvance(Token.CloseRound);
                    return node;
                }

            // Function call or variable
            case Token.Identifier:
                {
                    // A bare identifier becomes a zero-argument call, so variables and parameters
                    // are looked up as functions of arity 0; "pi" and "pi()" parse alike.
                    var name = _tokenizer.TokenText;
                    _tokenizer.NextToken();

                    List<ExpressionNode> args = new List<ExpressionNode>();
                    if (_tokenizer.Accept(Token.OpenRound))
                    {
                        if (!_tokenizer.Accept(Token.CloseRound))
                        {
                            do
                            {
                                args.Add(ParseExpression());
                            } while (_tokenizer.Accept(Token.Comma));

                            _tokenizer.ExpectAndAdvance(Token.CloseRound);
                        }
                    }

                    // Only the name and argument count are kept here; the function is looked up
                    // later, in Simplify.
                    return new FunctionCallNode(name, args.ToArray());
                }

            default:
                // Any other token at the start of an operand, such as ")" or EOF, throws
                // InvalidDataException.
                throw new InvalidDataException($"Unexpected input token {_tokenizer.CurrentToken}");
        }
    }

    private ExpressionNode ParseUnary()
    {
        switch (_tokenizer.CurrentToken)
        {
            // Unary minus
            case Token.Subtract:
                // Recursing into ParseUnary lets prefixes stack, as in "--x" or "-!x".
                _tokenizer.NextToken();
                {
                    var node = ParseUnary();
                    var literal = node as ConstantNode;
                    // A literal operand is negated in place, so "-3" becomes the literal -3 rather
                    // than a NegateNode, and "- -3" becomes 3.
                    if (literal != null)
                    {
                        literal.Negate();
                        return node;
                    }

                    return new NegateNode(node, NegateNode.Negate);
                }

            // Logical NOT
            case Token.LogicalNot:
                _tokenizer.NextToken();
                {
                    var node = ParseUnary();
                    // Logical NOT yields 1 for an operand of 0 or NaN and 0 for anything else.
                    return new NegateNode(node, NegateNode.LogicalNot2);
                }
        }

        return ParseAtom();
    }

    private ExpressionNode ParseMultiplyDivide()
    {
        var left = ParseUnary();
        ChainNode result = null;

        while (true)
        {
            // The current token picks the operator; any other token ends the chain.
            Func<double, double, double> op = _tokenizer.CurrentToken switch
            {
                Token.Multiply => Multiply2,
                Token.Divide => Divide2,
                _=> null
            };
            if (op == null)
                break;

            // The chain is created only at the first operator, so a lone operand is returned
            // unwrapped.
            if (result == null)
            {
                // The first term is tagged Multiply2 against identity 1, and ChainNode.Simplify
                // relies on that tag. For example "a*b/c" becomes terms {a:mul, b:mul, c:div},
                // evaluated as (a*b)/c.
                result = new ChainNode(1d);
                result.AddTerm(left, Multiply2);
                left = result;
            }

            _tokenizer.NextToken();
            result.AddTerm(ParseUnary(), op);
        }

        return left;
    }

    private ExpressionNode ParseAddSubtract()
    {
        var left = ParseMultiplyDivide();
        ChainNode result = null;

        while (true)
        {
            Func<double, double, double> op = _tokenizer.CurrentToken switch
            {
                Token.Add => Add2,
                Token.Subtract => Subtract2,
                _ => null
            };

            if (op == null)
                break;

            if (result == null)
            {
                // Same scheme with identity 0. For example "1 - x + 2" becomes {1:add, x:sub,
                // 2:add}.
                result = new ChainNode(0d);
                result.AddTerm(left, Add2);
                left = result;
            }

            _tokenizer.NextToken();
            result.AddTerm(ParseMultiplyDivide(), op);
        }

        return left;
	}

	/// <summary>
	/// At most one comparison is parsed, with no chaining: in "a&lt;b&lt;c" the second "&lt;" is
	/// left over and makes the enclosing Expect throw unless the expression is parenthesised, as in
	/// "(a&lt;b)&lt;c".
	/// </summary>
	private ExpressionNode ParseComparison()
	{
		var lhs = ParseAddSubtract();

		switch (_tokenizer.CurrentToken)
		{
			case Token.CompareEQ:
				_tokenizer.NextToken();
				return new ComparisonNode(lhs, ParseAddSubtract(), CompareEqual);

			case Token.CompareNE:
				_tokenizer.NextToken();
				return new ComparisonNode(lhs, ParseAddSubtract(), CompareNotEqual);

			case Token.CompareGT:
				_tokenizer.NextToken();
				return new ComparisonNode(lhs, ParseAddSubtract(), CompareGreater);

			case Token.CompareGE:
				_tokenizer.NextToken();
				return new ComparisonNode(lhs, ParseAddSubtract(), CompareGreaterOrEqual);

			case Token.CompareLT:
				_tokenizer.NextToken();
				return new ComparisonNode(lhs, ParseAddSubtract(), CompareLess);

			case Token.CompareLE:
				_tokenizer.NextToken();
				return new ComparisonNode(lhs, ParseAddSubtract(), CompareLessOrEqual);
		}

		return lhs;
	}

	/// <summary>
	/// &amp;&amp; and || share one precedence level and associate to the left, so "a || b
	/// &amp;&amp; c" becomes (a || b) &amp;&amp; c.
	/// </summary>
	private ExpressionNode ParseLogical()
	{
		var lhs = ParseComparison();
		while (true)
		{
			switch (_tokenizer.CurrentToken)
			{
				case Token.LogicalAnd:
					_tokenizer.NextToken();
					lhs = new AndNode(lhs, ParseComparison());
					break;

				case Token.LogicalOr:
					_tokenizer.NextToken();
					lhs = new OrNode(lhs, ParseComparison());
					break;

				default:
					return lhs;
			}
		}
	}

	/// <summary>
	/// The condition comes from ParseLogical, so the ternary has the lowest precedence.
	/// </summary>
	private ExpressionNode ParseTernary()
	{
		var node = ParseLogical();
		if (!_tokenizer.Accept(Token.Ternary))
			return node;

		// Both branches are parsed as full ternaries, which makes them right-associative: "a ? b :
		// c ? d : e" becomes a ? b : (c ? d : e).
		var lhs = ParseTernary();
		_tokenizer.ExpectAndAdvance(Token.Colon);
		var rhs = ParseTernary();

		return new ConditionalNode(node, lhs, rhs);
	}

	/// <summary>
	/// This is the entry point for every full sub-expression: the top level, parenthesised groups
	/// and call arguments.
	/// </summary>
	private ExpressionNode ParseExpression()
	{
		return ParseTernary();
	}

	// Helper functions
	private static bool IntToBool(double n) => n != 0 && !double.IsNaN(n);
	/// <summary>
	/// Node code compares operators by delegate equality against these exact methods, for operator
	/// names, native opcodes and the chain folding rules. Comparisons return 1 or 0.
	/// </summary>
	public static double Add2(double lhs, double rhs) => lhs + rhs;
	public static double Subtract2(double lhs, double rhs) => lhs - rhs;
	public static double Multiply2(double lhs, double rhs) => lhs * rhs;
	public static double Divide2(double lhs, double rhs) => lhs / rhs;
	public static double CompareEqual(double lhs, double rhs) => lhs == rhs ? 1 : 0;
	public static double CompareNotEqual(double lhs, double rhs) => lhs != rhs ? 1 : 0;
	public static double CompareGreater(double lhs, double rhs) => lhs > rhs ? 1 : 0;
	public static double CompareGreaterOrEqual(double lhs, double rhs) => lhs >= rhs ? 1 : 0;
	public static double CompareLess(double lhs, double rhs) => lhs < rhs ? 1 : 0;
	public static double CompareLessOrEqual(double lhs, double rhs) => lhs <= rhs ? 1 : 0;

	/// <summary>
	/// The local scope, created on first use by GetOrCreateLocalScope.
	/// </summary>
	private FunctionTable _defaultContext;
	private string _funcName;
	/// <summary>
	/// Stays null until ParseSignature runs, which is how a plain expression is told apart from a
	/// function definition.
	/// </summary>
	private List<string> _funcParams;
	/// <summary>
	/// Non-null only while Evaluate(double[]) is running.
	/// </summary>
	private double[] _funcArgs;
	private string _expressionString;
	private bool _evaluating;
	private ExpressionNode _rootNode;
	private bool _optimized;
	/// <summary>
	/// Set only during Parse.
	/// </summary>
	private Lexer _tokenizer;
	/// <summary>
	/// The static standard-function table, built on the first call to GetStandardFunctions and
	/// shared from then on.
	/// </summary>
	private static FunctionTable _builtinVariableContext;
	private int _slot = -1;
	/// <summary>
	/// FunctionCallNode.Simplify searches these tables in order and the first match wins. In this
	/// class only GetOrCreateLocalScope adds to the list; callers must add any other tables,
	/// including the standard functions.
	/// </summary>
	public List<FunctionTable> scopes = new List<FunctionTable>();

	/// <summary>
	/// Entries are keyed by name and arity together, ignoring case: "Sin" and "sin" are the same
	/// entry, while "log" with one and with two arguments are separate entries.
	/// </summary>
	public sealed class FunctionTable
	{
		public FunctionTable()
		{
		}

		/// <summary>
		/// Only tables flagged as built-in take part in compile-time folding of calls in
		/// FunctionCallNode.Simplify.
		/// </summary>
		public bool IsBuiltIn()
		{
			return _optimizable;
		}

		public void SetBuiltIn(bool canOptimize)
		{
			_optimizable = canOptimize;
		}

		public FunctionEntry AddFunction(string name, int argCount, Func<double[], double> implementation)
		{
			var entry = new FunctionEntry
			{
				Name = name,
				Arity = argCount,
				Invoker = implementation
			};

			// The indexer overwrites, so adding the same name and arity again replaces the earlier
			// entry.
			_functions[$"{name}_{argCount}"] = entry;
			return entry;
		}

		public FunctionEntry AddExpression(Expression3 func)
		{
			// Only an expression that has been through ParseSignature has a name.
			if (string.IsNullOrEmpty(func.GetFunctionName()))
				throw new ArgumentException("RegisterFunction: Resolved function must have a name");

			// The entry's arity is the parameter count, and calls run the expression's
			// Evaluate(double[]). Owner is set so that Emit can produce a call node instead of an
			// opcode.
			var entry = AddFunction(func.GetFunctionName(), func.GetParameterCount(), func.Evaluate);
			entry.Owner = func;
			return entry;
		}

		public FunctionEntry AddFunction(string name, Func<double> func)
		{
			// Each typed overload wraps its delegate into an array-taking invoker with a fixed
			// arity.
			return AddFunction(name, 0, args => func());
		}

		public FunctionEntry AddFunction(string name, Func<double, double> func)
		{
			return AddFunction(name, 1, args => func(args[0]));
		}

		public FunctionEntry AddFunction(string name, Func<double, double, double> func)
		{
			return AddFunction(name, 2, args => func(args[0], args[1]));
		}

		public FunctionEntry AddFunction(string name, Func<double, double, double, double> func)
		{
			return AddFunction(name, 3, args => func(args[0], args[1], args[2]));
		}

		public FunctionEntry AddFunction(string name, Func<double, double, double, double, double> func)
		{
			return AddFunction(name, 4, args => func(args[0], args[1], args[2], args[3]));
		}

		/// <summary>
		/// Returns null when no entry has that name and arity.
		/// </summary>
		public FunctionEntry TryGetFunction(string name, int argCount)
		{
			_functions.TryGetValue($"{name}_{argCount}", out var func);
			return func;
		}

		private bool _optimizable;
		private Dictionary<string, FunctionEntry> _functions = new(StringComparer.OrdinalIgnoreCase);
	}

	// Get the table of standard functions
	public static FunctionTable GetStandardFunctions()
	{
		// Built on the first call; later calls return the same instance. Marking it built-in lets
		// calls to it with literal arguments fold to constants.
		if (_builtinVariableContext == null)
		{
			_builtinVariableContext = new FunctionTable();
			_builtinVariableContext.SetBuiltIn(true);
			
			// Math functions
			_builtinVariableContext.AddFunction("abs", Math.Abs).Operation = ExprNodeType.Abs;
			_builtinVariableContext.AddFunction("acos", Math.Acos).Operation = ExprNodeType.Acos;
			_builtinVariableContext.AddFunction("asin", Math.Asin).Operation = ExprNodeType.Asin;
			_builtinVariableContext.AddFunction("atan", Math.Atan).Operation = ExprNodeType.Atan;
			_builtinVariableContext.AddFunction("atan2", Math.Atan2).Operation = ExprNodeType.Atan2;
			_builtinVariableContext.AddFunction("ceil", Math.Ceiling).Operation = ExprNodeType.Ceil;
			// clamp limits value to [min, max]; for example clamp(5, 0, 3) gives 3.
			_builtinVariableContext.AddFunction("clamp", (value, min, max) => value < min ? min : (value > max ? max : value)).Operation = ExprNodeType.Clamp;
			_builtinVariableContext.AddFunction("cos", Math.Cos).Operation = ExprNodeType.Cos;
			_builtinVariableContext.AddFunction("cosh", Math.Cosh).Operation = ExprNodeType.Cosh;
			// Zero-argument built-ins such as e and pi have no opcode. When this table supplies
			// the match, Simplify folds them to literals, so they do not reach Emit as calls.
			_builtinVariableContext.AddFunction("e", () => Math.E);
			_builtinVariableContext.AddFunction("exp", Math.Exp).Operation = ExprNodeType.Exp;
			_builtinVariableContext.AddFunction("floor", Math.Floor).Operation = ExprNodeType.Floor;
			_builtinVariableContext.AddFunction("log", x => Math.Log(x)).Operation = ExprNodeType.Log;
			// log(x, b) uses b as the base; for example log(8, 2) gives 3.
			_builtinVariableContext.AddFunction("log", (x, newBase) => Math.Log(x, newBase)).Operation = ExprNodeType.Log;
			_builtinVariableContext.AddFunction("log10", Math.Log10).Operation = ExprNodeType.Log10;
			_builtinVariableContext.AddFunction("min", Math.Min).Operation = ExprNodeType.Min;
			_builtinVariableContext.AddFunction("max", Math.Max).Operation = ExprNodeType.Max;
			_builtinVariableContext.AddFunction("pi", () => Math.PI);
			_builtinVariableContext.AddFunction("pow", Math.Pow).Operation = ExprNodeType.Pow;
			// Math.Round(double) rounds halves to even, so round(2.5) gives 2.
			_builtinVariableContext.AddFunction("round", Math.Round).Operation = ExprNodeType.Round;
			_builtinVariableContext.AddFunction("sin", Math.Sin).Operation = ExprNodeType.Sin;
			_builtinVariableContext.AddFunction("sinh", Math.Sinh).Operation = ExprNodeType.Sinh;
			_builtinVariableContext.AddFunction("sqrt", Math.Sqrt).Operation = ExprNodeType.Sqrt;
			_builtinVariableContext.AddFunction("tan", Math.Tan).Operation = ExprNodeType.Tan;
			_builtinVariableContext.AddFunction("tanh", Math.Tanh).Operation = ExprNodeType.Tanh;
			_builtinVariableContext.AddFunction("truncate", Math.Truncate).Operation = ExprNodeType.Truncate;
			_builtinVariableContext.AddFunction("isnan", x => double.IsNaN(x) ? 1 : 0).Operation = ExprNodeType.IsNaN;
			_builtinVariableContext.AddFunction("isinf", x => double.IsInfinity(x) ? 1 : 0).Operation = ExprNodeType.IsInf;
			_builtinVariableContext.AddFunction("inf", () => double.PositiveInfinity);
			_builtinVariableContext.AddFunction("nan", () => double.NaN);
			_builtinVariableContext.AddFunction("epsilon", () => double.Epsilon);
			_builtinVariableContext.AddFunction("max_value", () => double.MaxValue);
			_builtinVariableContext.AddFunction("min_value", () => double.MinValue);
			_builtinVariableContext.AddFunction("min_subnormal", () => float.Epsilon);
			_builtinVariableContext.AddFunction("max_subnormal", () => float.MaxValue);
			_builtinVariableContext.AddFunction("min_normal", () => float.MinValue);
			// Gain-to-decibel conversion: 20·log10(x); for example x = 10 gives 20.
			_builtinVariableContext.AddFunction("to_db", x => 20 * Math.Log10(x)).Operation = ExprNodeType.ToDb;
			// With a limit, any result at or below it becomes negative infinity; for example
			// to_db(0.001, -60) computes -60 and returns -infinity.
			_builtinVariableContext.AddFunction("to_db", (x, limit) =>
			{
				double db = 20 * Math.Log10(x);
				return db <= limit ? double.NegativeInfinity : db;
			}).Operation = ExprNodeType.ToDb;
			// The inverse conversion, 10^(x/20); for example from_db(20) gives 10.
			_builtinVariableContext.AddFunction("from_db", x => Math.Pow(10, x / 20)).Operation = ExprNodeType.FromDb;
			// With a limit, inputs at or below it give 0 instead of a tiny gain.
			_builtinVariableContext.AddFunction("from_db", (x, limit) => x <= limit ? 0 : Math.Pow(10, x / 20)).Operation = ExprNodeType.FromDb;
		}

		return _builtinVariableContext;
	}

	// Literal node
	private sealed class ConstantNode : ExpressionNode
	{
		public ConstantNode(double value)
		{
			_value = value;
		}

		public override double Evaluate(Expression3 p0)
		{
			return _value;
		}

		public override ExpressionNode Simplify(Expression3 p0)
		{
			return this;
		}

		public override void WriteTo(TextWriter p0)
		{
			// The invariant culture keeps the decimal point independent of the current locale.
			p0.Write($"(@lit {_value.ToString(CultureInfo.InvariantCulture)})");
		}

		/// <summary>
		/// ConstantNode is the only node that reports a value here, and every folding rule depends
		/// on it.
		/// </summary>
		public override double? TryGetConstant()
		{
			return _value;
		}

		public override nint Emit(IFunctionResolver p0)
		{
			return NativeInterop.ExprCreateLiteralNode(_value);
		}

		/// <summary>
		/// Mutates in place; ParseUnary calls it before the node is placed anywhere else in the
		/// tree.
		/// </summary>
		public void Negate() => _value = -_value;

		private double _value;
	}

	// Node Or
	private sealed class OrNode : ExpressionNode
	{
		public OrNode(ExpressionNode lhs, ExpressionNode rhs)
		{
			_lhs = lhs;
			_rhs = rhs;
		}


		public override double Evaluate(Expression3 p0)
		{
			// Short-circuits: the right side is not evaluated when the left is true. Non-zero
			// counts as true, NaN as false, and the result is 1 or 0.
			if (IntToBool(_lhs.Evaluate(p0)) || IntToBool(_rhs.Evaluate(p0)))
				return 1;
			return 0;
		}

		public override nint Emit(IFunctionResolver p0)
		{
			return NativeInterop.ExprCreateNode(ExprNodeType.LogicalOr, _lhs.Emit(p0), _rhs.Emit(p0), IntPtr.Zero);
		}

		public override ExpressionNode Simplify(Expression3 p0)
		{
			_lhs = _lhs.Simplify(p0);
			_rhs = _rhs.Simplify(p0);

			var lhsLiteral = _lhs.TryGetConstant();
			var rhsLiteral = _rhs.TryGetConstant();

			// A true literal on either side folds the whole node to 1, even when the other side is
			// not a literal.
			if (lhsLiteral != null && IntToBool(lhsLiteral.Value))
				return new ConstantNode(1);

			if (rhsLiteral != null && IntToBool(rhsLiteral.Value))
				return new ConstantNode(1);

			// The node folds to 0 only when both sides are false literals; a single false literal
			// leaves the node in place.
			if (lhsLiteral != null && rhsLiteral != null && !IntToBool(lhsLiteral.Value) && !IntToBool(rhsLiteral.Value))
				return new ConstantNode(0);

			return this;
		}

		public override void WriteTo(TextWriter p0)
		{
			p0.Write(StringDecoder.GetString(1410028362));
			_lhs.WriteTo(p0);
			p0.Write(StringDecoder.GetString(1410028107));
			_rhs.WriteTo(p0);
			p0.Write(StringDecoder.GetString(1410028381));
		}

		private ExpressionNode _lhs;
		private ExpressionNode _rhs;
	}

	// Node GroupOP
	private sealed class ChainNode : ExpressionNode
	{
		/// <summary>
		/// The identity is 0 for add/subtract chains and 1 for multiply/divide chains; it seeds the
		/// folding of literal terms.
		/// </summary>
		public ChainNode(double identityValue)
		{
			_identityValue = identityValue;
		}

		public void AddTerm(ExpressionNode node, Func<double, double, double> opfn)
		{
			_terms.Add(new ChainTerm { operand = node, operation = opfn });
		}

		/// <summary>
		/// Literal terms are folded into one running value, applying each term's operator from the
		/// identity onward, and removed. For example "2 * x * 3" gives 1·2 = 2, then 2·3 = 6,
		/// leaving {x:mul}; the 6 is then put back in front, giving 6 * x.
		/// </summary>
		public override ExpressionNode Simplify(Expression3 p0)
		{
			// Combine all literal terms
			var calcLiteral = _identityValue;
			for (int i = 0; i < _terms.Count; i++)
			{
				// Optimize the term
				_terms[i].operand = _terms[i].operand.Simplify(p0);

				// Handle literal terms
				var literal =  _terms[i].operand.TryGetConstant();
				if (literal != null)
				{
					calcLiteral = _terms[i].operation(calcLiteral, literal.Value);
					// After RemoveAt the next term moves into slot i, so i is stepped back to
					// revisit it.
					_terms.RemoveAt(i); // Remove the literal
					i--;
				}
			}

			// No non literal terms? just return a literal
			if (_terms.Count == 0)
				return new ConstantNode(calcLiteral);

			// If the non-literal terms multiply to zero
			if (calcLiteral==0 && _terms[0].operation == Multiply2)
			{
				// A zero product in a multiply/divide chain folds everything to 0; for example "x
				// * 0" becomes the literal 0.
				return new ConstantNode(0);
			}

			// If final calculcated literal isn't same as the initial value, or the first remaining term
			// subtracts or divides, insert it first
			if (calcLiteral != _identityValue || (_terms[0].operation != Add2 && _terms[0].operation != Multiply2))
			{
				// Evaluate ignores the first term's operator, so a leading subtract or divide
				// needs an explicit left operand. For example "0 - x" keeps 0 in front so the sign
				// survives, while "x - 0" drops the literal and returns x alone.
				_terms.Insert(0, new ChainTerm
				{
					operand = new ConstantNode(calcLiteral),
				});
			}

			// Single term left?  Just return it instead of the group
			if (_terms.Count == 1)
				return _terms[0].operand;

			// Still got a group
			return this;
		}

		/// <summary>
		/// The first operand is the starting value and its operator is ignored; the remaining terms
		/// are folded left to right.
		/// </summary>
		public override double Evaluate(Expression3 p0)
		{
			double t = _terms[0].operand.Evaluate(p0);
			for (int i = 1; i < _terms.Count; i++)
			{
				t = _terms[i].operation(t, _terms[i].operand.Evaluate(p0));
			}

			return t;
		}

		public override nint Emit(IFunctionResolver p0)
		{
			// The chain is emitted as left-nested binary nodes; for example a + b - c becomes
			// Sub(Add(a, b), c).
			var acc = _terms[0].operand.Emit(p0);
			for (int i = 1; i < _terms.Count; i++)
			{
				acc = NativeInterop.ExprCreateNode(GetNativeOperation(_terms[i].operation), acc, _terms[i].operand.Emit(p0), IntPtr.Zero);
			}
			return acc;
		}

		public override void WriteTo(TextWriter p0)
		{
			p0.Write(StringDecoder.GetString(1410028362));
			for (int i = 0; i < _terms.Count; i++)
			{
				if (i != 0)
					p0.Write(" {0} ", GetOperatorName(_terms[i].operation));
				_terms[i].operand.WriteTo(p0);
			}
			p0.Write(StringDecoder.GetString(1410028381));
		}

		private sealed class ChainTerm
		{
			public ExpressionNode operand;   // Expression term
			public Func<double, double, double> operation;
		}

		public static string GetOperatorName(Func<double, double, double> fn)
		{
			if (fn == Add2)
				return "@add";
			if (fn == Subtract2)
				return StringDecoder.GetString(1410057326);
			if (fn == Multiply2)
				return "@mul";
			if (fn == Divide2)
				return "@div";
			if (fn == CompareEqual)
				return "@ceq";
			if (fn == CompareNotEqual)
				return "@cne";
			if (fn == CompareLess)
				return "@clt";
			if (fn == CompareLessOrEqual)
				return "@cle";
			if (fn == CompareGreater)
				return "@cgt";
			if (fn == CompareGreaterOrEqual)
				return "@cge";
			return "@grp";
		}

		/// <summary>
		/// Also used by ComparisonNode. Any delegate other than the helpers throws
		/// NotSupportedException.
		/// </summary>
		public static ExprNodeType GetNativeOperation(Func<double, double, double> fn)
		{
			if (fn == Add2)
				return ExprNodeType.Add;
			if (fn == Subtract2)
				return ExprNodeType.Sub;
			if (fn == Multiply2)
				return ExprNodeType.Mul;
			if (fn == Divide2)
				return ExprNodeType.Div;
			if (fn == CompareEqual)
				return ExprNodeType.CompareEQ;
			if (fn == CompareNotEqual)
				return ExprNodeType.CompareNE;
			if (fn == CompareLess)
				return ExprNodeType.CompareLT;
			if (fn == CompareLessOrEqual)
				return ExprNodeType.CompareLE;
			if (fn == CompareGreater)
				return ExprNodeType.CompareGT;
			if (fn == CompareGreaterOrEqual)
				return ExprNodeType.CompareGE;
			throw new NotSupportedException();
		}

		private readonly double _identityValue;
		private List<ChainTerm> _terms = new();
	}

	// Function entry
	public sealed class FunctionEntry
	{
		public string Name;
		public int Arity;
		public Func<double[], double> Invoker;
		/// <summary>
		/// Set only by AddExpression; when set, Emit builds a call to another compiled expression.
		/// </summary>
		public Expression3 Owner;
		/// <summary>
		/// The value -1 means there is no native opcode, so Emit falls back to a call node or an
		/// argument reference.
		/// </summary>
		public ExprNodeType Operation = (ExprNodeType)(-1);
	}

	// Conditional node
	private sealed class ConditionalNode : ExpressionNode
	{
		public ConditionalNode(ExpressionNode condition, ExpressionNode trueNode, ExpressionNode falseNode)
		{
			_condition = condition;
			_trueNode = trueNode;
			_falseNode = falseNode;
		}

		public override double Evaluate(Expression3 p0)
		{
			// Only the chosen branch is evaluated.
			if (IntToBool(_condition.Evaluate(p0)))
				return _trueNode.Evaluate(p0);
			return _falseNode.Evaluate(p0);
		}

		public override nint Emit(IFunctionResolver p0)
		{
			return NativeInterop.ExprCreateNode(ExprNodeType.Ternary, _condition.Emit(p0), _trueNode.Emit(p0), _falseNode.Emit(p0));
		}

		public override ExpressionNode Simplify(Expression3 p0)
		{
			_condition = _condition.Simplify(p0);
			_trueNode = _trueNode.Simplify(p0);
			_falseNode = _falseNode.Simplify(p0);

			// Literal condition selects one branch
			var conditionLiteral = _condition.TryGetConstant();
			// A literal condition selects its branch, so "1 ? x : y" becomes x. Both branches were
			// already simplified, so an unknown function in the discarded branch still throws.
			if (conditionLiteral != null)
			{
				if (IntToBool(conditionLiteral.Value))
					return _trueNode;
				return _falseNode;
			}

			return this;
		}

		public override void WriteTo(TextWriter p0)
		{
			p0.Write(StringDecoder.GetString(1410028362));
			_condition.WriteTo(p0);
			p0.Write(StringDecoder.GetString(1410028112));
			_trueNode.WriteTo(p0);
			p0.Write(StringDecoder.GetString(1410028126));
			_falseNode.WriteTo(p0);
			p0.Write(StringDecoder.GetString(1410028381));
		}

		private ExpressionNode _condition;
		private ExpressionNode _trueNode;
		private ExpressionNode _falseNode;
	}

	// Unary operator node
	private sealed class NegateNode : ExpressionNode
	{
		public NegateNode(ExpressionNode node, Func<double, double> opfn)
		{
			_node = node;
			_opfn = opfn;
		}

		public override double Evaluate(Expression3 p0)
		{
			return _opfn(_node.Evaluate(p0));
		}

		public override ExpressionNode Simplify(Expression3 p0)
		{
			// The operand is simplified but the node stays, even when the operand becomes a
			// literal, so "-(1+1)" remains a negation of the literal 2.
			_node = _node.Simplify(p0);
			return this;
		}

		public override void WriteTo(TextWriter p0)
		{
			p0.Write("(@unop {0} ", GetOperatorName(_opfn));
			_node.WriteTo(p0);
			p0.Write(StringDecoder.GetString(1410061852));
		}

		private static string GetOperatorName(Func<double, double> fn)
		{
			if (fn == Negate)
				return StringDecoder.GetString(1410057326);
			if (fn == LogicalNot2)
				return "@not";
			return "@unop";
		}

		public override nint Emit(IFunctionResolver p0)
		{
			ExprNodeType opcode = (ExprNodeType)(-1);
			// Only the two known delegates map to opcodes; any other throws NotSupportedException.
			if (_opfn is Func<double, double> func && func == Negate)
				opcode = ExprNodeType.Negate;
			else if (_opfn is Func<double, double> func2 && func2 == LogicalNot2)
				opcode = ExprNodeType.BoolNot;
			else
				throw new NotSupportedException();
			return NativeInterop.ExprCreateNode(opcode, _node.Emit(p0), IntPtr.Zero, IntPtr.Zero);
		}

		public static double Negate(double p)
		{
			return -p;
		}

		public static double LogicalNot2(double p)
		{
			// 0 and NaN count as false, so they give 1; every other value gives 0.
			return IntToBool(p) ? 0 : 1;
		}

		private ExpressionNode _node;
		private Func<double, double> _opfn;
	}

	// Function node
	private sealed class FunctionCallNode : ExpressionNode
	{
		public FunctionCallNode(string functionName, ExpressionNode[] args)
		{
			// A null argument array is treated as a call with no arguments.
			if (args == null)
				args = new ExpressionNode[0];

			_functionName = functionName;
			_args = args;
			// This buffer is reused by every Evaluate call on this node and by the folding step in
			// Simplify.
			_funcParams = new double[args.Length];
		}

		public override double Evaluate(Expression3 p0)
		{
			// Arguments are evaluated in order into the shared buffer, and then the resolved
			// invoker runs. _resolvedFunction is set only by Simplify, which Expression3.Evaluate
			// always calls first.
			for (int i = 0; i < _args.Length; i++)
			{
				_funcParams[i] = _args[i].Evaluate(p0);
			}

			return _resolvedFunction.Invoker(_funcParams);
		}

		public override nint Emit(IFunctionResolver p0)
		{
			// Built-in operation
			if (_resolvedFunction.Operation != (ExprNodeType)(-1))
			{
				// Built-in opcode: up to three arguments are emitted by position according to the
				// entry's arity, and the unused slots are IntPtr.Zero.
				return NativeInterop.ExprCreateNode(_resolvedFunction.Operation,
						_resolvedFunction.Arity >= 1 ? _args[0].Emit(p0) : IntPtr.Zero,
						_resolvedFunction.Arity >= 2 ? _args[1].Emit(p0) : IntPtr.Zero,
						_resolvedFunction.Arity >= 3 ? _args[2].Emit(p0) : IntPtr.Zero);
			}

			// Call to a function defined by another expression
			if (_resolvedFunction.Owner != null)
			{
				// The resolver maps name and arity to a function index; a negative index falls
				// through to the remaining cases.
				var functionIndex = p0.FindFunctionByArity(_functionName, _args.Length);
				if (functionIndex >= 0)
					return NativeInterop.CreateCallNode(functionIndex, _args.Select(x => x.Emit(p0)).ToArray());
			}

			// Parameter reference
			if (_args.Length == 0)
			{
				// A zero-argument name, such as a ParseSignature parameter, becomes an argument
				// reference when the resolver knows it.
				var v = p0.FindFunction(_functionName);
				if (v >= 0)
					return NativeInterop.ExprCreateArgNode(v);
			}

			throw new InvalidOperationException($"{StringDecoder.GetString(1410028388)}{_functionName}{StringDecoder.GetString(1410057319)}{_args.Length}{StringDecoder.GetString(1410028413)}");
		}

		public override ExpressionNode Simplify(Expression3 p0)
		{
			_resolvedFunction = null;
			// The scopes are searched in list order, so a match in the local scope at index 0 wins
			// over any later table.
			for (int i=0; i<p0.scopes.Count; i++)
			{
				_resolvedFunction = p0.scopes[i].TryGetFunction(_functionName, _args.Length);
				if (_resolvedFunction != null)
					break;
			}

			// Name and arity must match an entry in some scope; otherwise Simplify throws.
			if (_resolvedFunction == null)
				throw new InvalidOperationException($"Function '{_functionName}' not found, or arg count incorrect");

			if (_resolvedFunction.Arity != _args.Length)
				throw new InvalidOperationException($"Builtin function '{_functionName}' resolved, but argument count ({_args.Length}) incorrect, expected {_resolvedFunction.Arity}");

			for (int i = 0; i < _args.Length; i++)
			{
				// Arguments are simplified only after resolution succeeds.
				_args[i] = _args[i].Simplify(p0);
			}

			FunctionEntry replacementFunction = null;
			// The second search looks only at built-in tables. Folding happens only when that
			// match is the same entry the general lookup picked, so a user function shadowing a
			// built-in, such as a local one-argument "sin", is never folded.
			for (int i=0; i< p0.scopes.Count; i++)
			{
				if (!p0.scopes[i].IsBuiltIn())
					continue;

				replacementFunction = p0.scopes[i].TryGetFunction(_functionName, _args.Length);
				if (replacementFunction != null)
					break;
			}

			if (replacementFunction != null && replacementFunction == _resolvedFunction)
			{
				bool argsAreLiterals = true;
				for (int i=0; i<_args.Length; i++)
				{
					// The literal values fill the shared buffer, and the scan stops at the first
					// non-literal argument.
					var argLiteral = _args[i].TryGetConstant();
					if (argLiteral != null)
						_funcParams[i] = argLiteral.Value;
					else
					{
						argsAreLiterals = false;
						break;
					}
				}

				// With every argument literal, the call is replaced by its result; for example
				// "sqrt(16)" becomes 4, and a zero-argument built-in folds trivially.
				if (argsAreLiterals)
					return new ConstantNode(replacementFunction.Invoker(_funcParams));
			}

			return this;
		}

		public override void WriteTo(TextWriter p0)
		{
			p0.Write($"(@call {_functionName}");

			// Args
			if (_args.Length > 0)
			{
				p0.Write(" (");
				for (int i = 0; i < _args.Length; i++)
				{
					if (i > 0)
						p0.Write(" ");
					_args[i].WriteTo(p0);
				}
				p0.Write(StringDecoder.GetString(1410061852));
			}
		}

		private string _functionName;
		private ExpressionNode[] _args;
		private double[] _funcParams;
		private FunctionEntry _resolvedFunction;
	}

	// Token location
	public struct SourceLocation
	{
		/// <summary>
		/// Both values are zero-based.
		/// </summary>
		public int Line, Column;

		public override string ToString()
		{
			// Printed one-based, as "line - column".
			return $"{Line + 1} - {Column + 1}";
		}
	}

	/// <summary>
	/// Used only by Emit: FindFunction resolves a parameter name to an argument index and
	/// FindFunctionByArity resolves a callee to a function index, with a negative result meaning
	/// not found.
	/// </summary>
	public interface IFunctionResolver
	{
        int FindFunction(string name);
        int FindFunctionByArity(string name, int argCount);
    }

	// Expression node
	private abstract class ExpressionNode
	{
		public abstract double Evaluate(Expression3 p0);

		public abstract ExpressionNode Simplify(Expression3 p0);

		public abstract void WriteTo(TextWriter p0);

		public abstract nint Emit(IFunctionResolver p0);

        /// <summary>
        /// Null means the node is not a literal; only ConstantNode overrides this.
        /// </summary>
        public virtual double? TryGetConstant()
		{
			return null;
		}
	}

	// Node And
	private sealed class AndNode : ExpressionNode
	{
		public AndNode(ExpressionNode lhs, ExpressionNode rhs)
		{
			_lhs = lhs;
			_rhs = rhs;
		}

		public override double Evaluate(Expression3 p0)
		{
			// Short-circuits: the right side is not evaluated when the left is false. The result
			// is 1 or 0.
			if (IntToBool(_lhs.Evaluate(p0)) && IntToBool(_rhs.Evaluate(p0)))
				return 1;
			return 0;
		}

		public override ExpressionNode Simplify(Expression3 p0)
		{
			_lhs = _lhs.Simplify(p0);
			_rhs = _rhs.Simplify(p0);

			// If left or right are literal false results
			var lhsLiteral = _lhs.TryGetConstant();
			var rhsLiteral = _rhs.TryGetConstant();

			// A false literal on either side (0 or NaN) folds the node to 0, whatever the other
			// side is.
			if (lhsLiteral != null && !IntToBool(lhsLiteral.Value))
				return new ConstantNode(0);

			if (rhsLiteral != null && !IntToBool(rhsLiteral.Value))
				return new ConstantNode(0);

			// The node folds to 1 only when both sides are true literals.
			if (lhsLiteral!=null && rhsLiteral!=null && IntToBool(lhsLiteral.Value) && IntToBool(rhsLiteral.Value))
				return new ConstantNode(1);

			return this;
		}

		public override nint Emit(IFunctionResolver p0)
		{
			return NativeInterop.ExprCreateNode(ExprNodeType.LogicalAnd, _lhs.Emit(p0), _rhs.Emit(p0), IntPtr.Zero);
		}

		public override void WriteTo(TextWriter p0)
		{
			p0.Write(StringDecoder.GetString(1410028362));
			_lhs.WriteTo(p0);
			p0.Write(StringDecoder.GetString(1410028094));
			_rhs.WriteTo(p0);
			p0.Write(StringDecoder.GetString(1410028381));
		}

		private ExpressionNode _lhs;
		private ExpressionNode _rhs;
	}

	// Tokenizer
	public sealed class Lexer
	{
		/// <summary>
		/// The constructor fills the buffer, loads the first character and reads the first token,
		/// so CurrentToken is valid as soon as construction finishes.
		/// </summary>
		public Lexer(TextReader reader)
		{
			_reader = reader;
			Read();
			Advance();
			NextToken();
		}

		// Check current token matches specific value
		public void Expect(Token tt)
		{
			// Expect only checks the current token; it does not consume it.
			if (tt != CurrentToken)
				throw new InvalidDataException($"Expected {tt} but found {CurrentToken}");
		}

		// Check current token matches a specific value and read the next
		public void ExpectAndAdvance(Token tt)
		{
			Expect(tt);
			NextToken();
		}

		// Return true and read the next token if current token matches a value
		public bool Accept(Token tt)
		{
			// Accept consumes the token only when it matches.
			if (tt == CurrentToken)
			{
				NextToken();
				return true;
			}

			return false;
		}

		// Return the current literal value
		public double GetNumber()
		{
			if (CurrentToken != Token.Literal)
				throw new InvalidOperationException("Parser not positioned on a literal");

			return _literal;
		}

		// Fill the buffer
		private void Read()
		{
			// Reads up to one buffer's worth of characters; a count of 0 means the reader is
			// exhausted.
			_charsRead = _reader.Read(_buf, 0, _buf.Length);
			_pos = 0;
		}

		// Skip the current character
		public char Advance()
		{
			// The buffer is refilled when used up. Once a read returns 0 it is not read again, and
			// '\0' is returned as the end marker, so a literal NUL in the text also ends input.
			if (_pos >= _charsRead)
			{
				if (_charsRead > 0)
					Read();
				if (_charsRead == 0)
					return _currentChar = (char)0;
			}

			// Column counts the characters consumed since the last line break.
			_tokenLocation.Column++;
			return _currentChar = _buf[_pos++];
		}

		// Skip white space and comments, then read the next token
		public void NextToken()
		{
			// Whitespace, line breaks and comments are skipped until a real token starts.
			for (;;)
			{
				// Handle new lines
				if (_currentChar == '\r')
				{
					// "\r\n" and "\n\r" each count as a single line break.
					if (Advance() == '\n')
						Advance();
					_tokenLocation.Line++;
					_tokenLocation.Column = 0;
				} else if (_currentChar == '\n')
				{
					if (Advance() == '\r')
						Advance();
					_tokenLocation.Line++;
					_tokenLocation.Column = 0;
				}

				// Skip tabs and spaces
				else if (_currentChar == ' ')
				{
					Advance();
				} else if (_currentChar == '\t')
				{
					Advance();
				}

				// Handle comments
				else if (_currentChar == '/')
				{
					TokenLocation = _tokenLocation;
					Advance();
					switch (_currentChar)
					{
						case '*':
						{
							bool finish = false;
							while (!finish && _currentChar != '\0')
							{
								if (_currentChar == '*')
								{
									Advance();
									// When this '/' closes the comment, the Advance below steps
									// past it.
									if (_currentChar == '/')
										finish = true;
								}

								Advance();
							}

							break;
						}

						case '/':
						{
							Advance();

							while (_currentChar != '\0' && (_currentChar != '\r' && _currentChar != '\n'))
								Advance();
							break;
						}

						default:
							// The '/' has already been consumed, so the lexer now rests on the
							// next character.
							CurrentToken = Token.Divide;
							return;
					}
				}

				// Otherwise done
				else
					break;
			}

			// The token location is recorded after skipping, so it marks where the token starts.
			TokenLocation = _tokenLocation;

			// Next token...
			switch (_currentChar)
			{
				// '&', '|' and '=' are valid only when doubled; a single one throws.
				case '&':
					Advance();
					if (_currentChar == '&')
					{
						Advance();
						CurrentToken = Token.LogicalAnd;
					} else
						throw new InvalidDataException($"Expected '&' after '&'");
					break;

				case '|':
					Advance();
					if (_currentChar == '|')
					{
						Advance();
						CurrentToken = Token.LogicalOr;
					} else
						throw new InvalidDataException($"Expected '|' after '|'");
					break;

				case '=':
					Advance();
					if (_currentChar == '=')
					{
						Advance();
						CurrentToken = Token.CompareEQ;
					} else
						throw new InvalidDataException($"Expected '=' after '='");
					break;

				case '<':
					Advance();
					if (_currentChar == '=')
					{
						Advance();
						CurrentToken = Token.CompareLE;
					} else
					{
						CurrentToken = Token.CompareLT;
					}
					break;

				case '>':
					Advance();
					if (_currentChar == '=')
					{
						Advance();
						CurrentToken = Token.CompareGE;
					} else
					{
						CurrentToken = Token.CompareGT;
					}
					break;

				// A '!' on its own is logical NOT, while "!=" is the not-equal comparison.
				case '!':
					Advance();
					if (_currentChar == '=')
					{
						Advance();
						CurrentToken = Token.CompareNE;
					} else
					{
						CurrentToken = Token.LogicalNot;
					}
					break;

				case '(':
					CurrentToken = Token.OpenRound;
					Advance();
					break;

				case ')':
					CurrentToken = Token.CloseRound;
					Advance();
					break;

				case '?':
					CurrentToken = Token.Ternary;
					Advance();
					break;

				case '+':
					CurrentToken = Token.Add;
					Advance();
					break;

				case '-':
					CurrentToken = Token.Subtract;
					Advance();
					break;

				case '*':
					CurrentToken = Token.Multiply;
					Advance();
					break;

				case ':':
					CurrentToken = Token.Colon;
					Advance();
					break;

				case ',':
					CurrentToken = Token.Comma;
					Advance();
					break;

				// EOF does not advance, so repeated NextToken calls keep returning EOF.
				case '\0':
					CurrentToken = Token.EOF;
					break;

				default:

					if (char.IsDigit(_currentChar) || _currentChar == '-')
					{
						// Parse number literal
						ParseNumericLiteral();
					} else if (char.IsLetter(_currentChar) || _currentChar == '_' || _currentChar == '$')
					{
						// Parse identifier and keywords
						_sb.Length = 0;
						// An identifier starts with a letter, '_' or '$' and continues with
						// letters, digits, '_' or '$'.
						while (char.IsLetterOrDigit(_currentChar) || _currentChar == '_' || _currentChar == '$')
						{
							_sb.Append(_currentChar);
							Advance();
						}

						TokenText = _sb.ToString();

						// The match is case-sensitive, so only lowercase "true" and "false" become
						// the literals 1 and 0.
						switch (TokenText)
						{
							case "true":
								_literal = 1;
								CurrentToken = Token.Literal;
								break;

							case "false":
								_literal = 0;
								CurrentToken = Token.Literal;
								break;

							default:
								CurrentToken = Token.Identifier;
								break;
						}
					} else
						throw new InvalidDataException($"Unexpected input '{_currentChar}'");

					break;
			}
		}

		private void ParseNumericLiteral()
		{
			// The literal text is built up in _sb and converted once the scan ends.
			_sb.Length = 0;

			bool negative = false;
			// A leading '-' is kept in the text and remembered for the conversion.
			if (_currentChar == '-')
			{
				negative = true;
				_sb.Append(_currentChar);
				Advance();
			}

			// Check for hex prefix
			bool hex = false;
			// "0x" or "0X" switches to hexadecimal.
			if (_currentChar == '0')
			{
				_sb.Append(_currentChar);
				Advance();
				if (_currentChar == 'x' || _currentChar == 'X')
				{
					_sb.Append(_currentChar);
					Advance();
					hex = true;
				}
			}

			// Despite its name, done stays true while scanning continues; every stop case sets it
			// to false.
			bool done = true;
			bool isReal = false;
			while (done)
			{
				switch (_currentChar)
				{
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
					{
						_sb.Append(_currentChar);
						Advance();
						break;
					}

					case 'a':
					case 'A':
					case 'b':
					case 'B':
					case 'c':
					case 'C':
					case 'd':
					case 'D':
					case 'f':
					case 'F':
					{
						// The letters a–d and f are digits only in hex; in a decimal literal they
						// end the scan.
						if (!hex)
						{
							done = false;
							break;
						}

						_sb.Append(_currentChar);
						Advance();
						break;
					}

					case 'e':
					case 'E':
					{
						// In decimal, 'e' starts an exponent with an optional sign, as in "1e-3";
						// in hex it is the digit 14.
						if (!hex)
						{
							// Exponent
							isReal = true;
							_sb.Append(_currentChar);
							Advance();
							if (_currentChar == '+' || _currentChar == '-')
							{
								_sb.Append(_currentChar);
								Advance();
							}
						}
						else
						{
							_sb.Append(_currentChar);
							Advance();
						}
						break;
					}

					case '.':
					{
						// A '.' marks a decimal literal as real and ends a hex one.
						if (hex)
						{
							done = false;
							break;
						}

						isReal = true;
						_sb.Append(_currentChar);
						Advance();
						break;
					}

					default:
					{
						done = false;
						break;
					}
				}
			}

			// Look for error cases
			if (char.IsLetter(_currentChar))
				throw new InvalidDataException($"Unexpected numeric literal '{_sb.ToString()}'");

			// Reaching this point means the scan did not stop on a letter; a letter directly after
			// the digits, as in "1.5f" or "0x1g", has already thrown.
			TokenText = _sb.ToString();
			CurrentToken = Token.Literal;
			if (hex)
			{
				// Skips "0x", and the '-' when present, then parses base 16; for example "0xFF"
				// gives 255.
				_literal = Convert.ToUInt64(TokenText.Substring(negative ? 3 : 2), 16);
				if (negative)
					_literal = -_literal;
			}
			else if (isReal)
			{
				// Real literals are parsed with the invariant culture, so '.' is always the
				// decimal point.
				_literal = double.Parse(TokenText, CultureInfo.InvariantCulture);
			}
			else
			{
				// Integers parse as long when negative and ulong otherwise; values beyond those
				// ranges throw OverflowException.
				if (negative)
					_literal = long.Parse(TokenText, CultureInfo.InvariantCulture);
				else
					_literal = ulong.Parse(TokenText, CultureInfo.InvariantCulture);
			}
		}

		private readonly TextReader _reader;
		private readonly StringBuilder _sb = new StringBuilder();

		private int _charsRead;
		private int _pos;
		private double _literal;
		/// <summary>
		/// The buffer holds at most 4096 characters per Read.
		/// </summary>
		private char[] _buf = new char[4096];
		/// <summary>
		/// The running position of the scan, updated as characters are consumed.
		/// </summary>
		private SourceLocation _tokenLocation;

		/// <summary>
		/// The current character, or '\0' at end of input.
		/// </summary>
		private char _currentChar;

		/// <summary>
		/// The position where the current token starts.
		/// </summary>
		public SourceLocation TokenLocation;
		public Token CurrentToken;
		public string TokenText;
	}

	/// <summary>
	/// Token kinds produced by Lexer.NextToken and consumed by the parse methods.
	/// </summary>
	public enum Token
	{
		EOF,
		Identifier,
		Literal,
		OpenRound,
		CloseRound,
		Ternary,
		Add,
		Subtract,
		Multiply,
		Divide,
		Colon,
		Comma,
		LogicalNot,
		LogicalAnd,
		LogicalOr,
		CompareEQ,
		CompareNE,
		CompareLT,
		CompareLE,
		CompareGT,
		CompareGE,
	}

	private sealed class ComparisonNode : ExpressionNode
	{
		public ComparisonNode(ExpressionNode lhs, ExpressionNode rhs, Func<double, double, double> opfn)
		{
			_lhs = lhs;
			_rhs = rhs;
			_opfn = opfn;
		}

		public override double Evaluate(Expression3 p0)
		{
			// Both sides are always evaluated, and the operator returns 1 or 0.
			return _opfn(_lhs.Evaluate(p0), _rhs.Evaluate(p0));
		}

		public override nint Emit(IFunctionResolver p0)
		{
			// The opcode comes from the shared mapping in ChainNode, which throws for any
			// non-comparison delegate.
			ExprNodeType opcode = ChainNode.GetNativeOperation(_opfn);
			return NativeInterop.ExprCreateNode(opcode, _lhs.Emit(p0), _rhs.Emit(p0), IntPtr.Zero);
		}

		public override ExpressionNode Simplify(Expression3 p0)
		{
			_lhs = _lhs.Simplify(p0);
			_rhs = _rhs.Simplify(p0);

			double? lhsLiteral = _lhs.TryGetConstant();
			double? rhsLiteral = _rhs.TryGetConstant();
			// A comparison with two literal sides folds to its result; for example "2 < 3" becomes
			// 1.
			if (lhsLiteral != null && rhsLiteral != null)
			{
				return new ConstantNode(_opfn(lhsLiteral.Value, rhsLiteral.Value));
			}
			return this;
		}

		public override void WriteTo(TextWriter p0)
		{
			p0.Write(StringDecoder.GetString(1410028362));
			_lhs.WriteTo(p0);
			p0.Write(" {0} ", ChainNode.GetOperatorName(_opfn));
			_rhs.WriteTo(p0);
			p0.Write(StringDecoder.GetString(1410028381));
		}

		private ExpressionNode _lhs;

		private ExpressionNode _rhs;

		private Func<double, double, double> _opfn;
	}
}
