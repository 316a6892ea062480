/*
 * Defines the token kinds shared by the lexer and parser, and the expression tree that the parser
 * builds. Every node implements Evaluate, which recursively evaluates its children against the
 * ExpressionEvaluator passed in; that evaluator supplies the script context and registers
 * observable results. TryEvaluate is an attempt to evaluate without any context: the base returns
 * false, constants always succeed, and lists and variable declarations succeed only when all their
 * parts do. Logical and conditional nodes require bool values through AsBool and evaluate only the
 * operands they need. Arithmetic, comparison and bitwise work is delegated to DynamicOperators
 * functions chosen by the parser.
 */
using System;
using System.Collections.Generic;

partial class ExpressionEvaluator
{
	public enum Token
	{
		EOF,
		UnknownChar,
		Identifier,
		Period,
		Var,
		Assign,
		Literal,			// the value

		OpenRound,			// (
		CloseRound,		// )
		OpenSquare,		// [
		CloseSquare,	// ]
		Ternary,			// ?

		Add,				// +
		Subtract,			// -
		Multiply,		// *
		Divide,			// /
		Modulus,			// %

		Colon,			// :
		Comma,			// ,

		LogicalNot,		// !
		LogicalAnd,		// &&
		LogicalOr,		// ||
		BitwiseNot,		// ~
		BitwiseAnd,		// &
		BitwiseOr,		// |
		BitwiseXor,		// ^

		CompareEQ,		// ==
		CompareNE, 		// !=
		CompareLT,		// <
		CompareLE,		// <=
		CompareGT,		// >
		CompareGE,		// >=
		ShiftLeft,
		ShiftRight,
	}


	abstract class ExpressionNode
	{
		public ExpressionNode()
		{
		}

		/// <summary>
		/// ctx supplies the context for name lookups and tracks the observable values met during
		/// evaluation.
		/// </summary>
		public abstract object Evaluate(ExpressionEvaluator ctx);

		/// <summary>
		/// Returns true with a value only when the node's result is known without a context; nodes
		/// that do not override this report false.
		/// </summary>
		public virtual bool TryEvaluate(out object value)
		{
			value = null;
			return false;
		}
	}

	sealed class ConstantNode : ExpressionNode
	{
		public ConstantNode(object o)
		{
			Obj = o;
		}

		public override object Evaluate(ExpressionEvaluator ctx)
		{
			return Obj;
		}

		public override bool TryEvaluate(out object value)
		{
			value = Obj;
			return true;
		}

		/// <summary>
		/// The parser calls this to fold a leading minus into a literal, replacing the stored value
		/// with its negation through DynamicOperators.
		/// </summary>
		public void Negate()
		{
			Obj = DynamicOperators.Negate(Obj);
		}

		object Obj;
	}

	sealed class OrNode : ExpressionNode
	{
		ExpressionNode A;
		ExpressionNode B;

		public OrNode(ExpressionNode a, ExpressionNode b)
		{
			A = a;
			B = b;
		}

		public override object Evaluate(ExpressionEvaluator ctx)
		{
			// C# || skips B when A is true. Each operand that is evaluated must be a bool, or
			// AsBool throws.
			return AsBool(A.Evaluate(ctx)) || AsBool(B.Evaluate(ctx));
		}
	}

	sealed class VariableDeclarationNode : ExpressionNode
	{
		string Name;
		ExpressionNode _value;

		public VariableDeclarationNode(string name, ExpressionNode value)
		{
			Name = name;
			_value = value;
		}

		public override object Evaluate(ExpressionEvaluator context)
		{
			// Evaluates to a KeyValue that pairs the declared name with the initializer's result,
			// or with null when there is no initializer.
			return new KeyValue(Name, _value == null ? null : _value.Evaluate(context));
		}

		public override bool TryEvaluate(out object value)
		{
			// If the declaration has no value statement then there's no
			// possibility of re-evaluation and we can return it
			if (_value == null)
			{
				value = new KeyValue(Name, null);
				return true;
			}

			// Try to evaluate the value, if not then we can't return a declaration
			// because the value might change on the next evaluation
			if (!_value.TryEvaluate(out var v))
			{
				value = null;
				return false;
			}

			// Otherwise return it
			value = new KeyValue(Name, v);
			return true;
		}
	}

	sealed class ConditionalNode : ExpressionNode
	{
		ExpressionNode _condition;
		ExpressionNode _ifTrue;
		ExpressionNode _ifFalse;

		public ConditionalNode(ExpressionNode cond, ExpressionNode ifTrue, ExpressionNode ifFalse)
		{
			_condition = cond;
			_ifTrue = ifTrue;
			_ifFalse = ifFalse;
		}

		public override object Evaluate(ExpressionEvaluator ctx)
		{
			// Only the selected branch is evaluated, so calls in the other branch never run.
			if (AsBool(_condition.Evaluate(ctx)))
				return _ifTrue.Evaluate(ctx);
			else
				return _ifFalse.Evaluate(ctx);
		}
	}

	sealed class UnaryNode : ExpressionNode
	{
		ExpressionNode _inner;
		Func<object, object> _operation;

		public UnaryNode(ExpressionNode inner, Func<object, object> operation)
		{
			_inner = inner;
			_operation = operation;
		}

		public override object Evaluate(ExpressionEvaluator ctx)
		{
			return _operation(_inner.Evaluate(ctx));
		}

		public static object NegateValue(object value)
		{
			return DynamicOperators.Negate(value);
		}

		public static object LogicalNotValue(object value)
		{
			// This is strict: a non-bool operand throws instead of being treated as truthy.
			return !AsBool(value);
		}
	}

	sealed class CallNode : ExpressionNode
	{
		ExpressionNode _inner;			// The callee.  When _inner is null, the callee is the evaluation context
		string _functionName;					// The function name
		ExpressionNode[] _args;			// The arguments
		object[] _argValues;					// Used to hold the argument values when calling the function (preallocated to avoid GC overhead)
		bool _hasBrackets;

		public CallNode(ExpressionNode ev, string functionName, ExpressionNode[] args, bool hasBrackets)
		{
			if (args == null)
			{
				args = new ExpressionNode[0];
			}
			_inner = ev;
			_functionName = functionName;
			_args = args;
			_argValues = new object[args.Length];
			_hasBrackets = hasBrackets;
		}

		/// <summary>
		/// Evaluates the callee, then every argument in order, then looks up the name. With
		/// brackets the name must be invocable through TryInvoke; without brackets it must be
		/// readable through TryGetValue. Results pass through RegisterObservable, so an observable
		/// result is recorded and replaced by its current value.
		/// </summary>
		public override object Evaluate(ExpressionEvaluator ctx)
		{
			// Evaluate the callee
			object evaluatedObject = null;
			if (_inner != null)
			{
				evaluatedObject = _inner.Evaluate(ctx);
			}

			// Evaluate the args
			for (int i=0; i<_args.Length; i++)
			{
				// The argument array is refilled in place on each evaluation, so the array passed
				// to TryInvoke holds this evaluation's values.
				_argValues[i] = _args[i].Evaluate(ctx);
			}

			// Find the target
			IScriptRunner target;
			if (_inner != null)
			{
				// A callee that is not an IScriptRunner, including null, is wrapped in ArrayCast
				// so the lookup still goes through the IScriptRunner interface.
				target = evaluatedObject as IScriptRunner;
				if (target == null)
				{
					target = new ArrayCast(evaluatedObject);
				}
			}
			else
			{
				// A bare name resolves against the context passed to ExpressionEvaluator.Evaluate,
				// which is set only during that call.
				target = ctx._context;
			}

			// Hit it
			if (target != null)
			{
				// A failed lookup falls through to the exception below, which uses the call form
				// of the message even for a plain value name.
				object ret;
				if (_hasBrackets)
				{
					if (target.TryInvoke(_functionName, _argValues, out ret))
					{
						return ctx.RegisterObservable(ret);
					}
				}
				else if (target.TryGetValue(_functionName, out ret))
				{
					return ctx.RegisterObservable(ret);
				}
			}

			// Fail
			throw new InvalidOperationException(string.Format("Unknown function {0}()", _functionName));
		}
	}


	sealed class ArrayNode : ExpressionNode
	{
		List<ExpressionNode> _items = null;

		public ArrayNode(List<ExpressionNode> items)
		{
			_items = items;
		}

		public override object Evaluate(ExpressionEvaluator context)
		{
			object[] ret = new object[_items.Count];

			for (int i=0; i<_items.Count; i++)
			{
				ret[i] = _items[i].Evaluate(context);
			}

			return ret;
		}

		/// <summary>
		/// Succeeds only if every item can be evaluated without a context. "[1, 2]" yields an
		/// object[] holding both constants, while "[1, x]" fails because the name lookup needs a
		/// context.
		/// </summary>
		public override bool TryEvaluate(out object value)
		{
			object[] ret = new object[_items.Count];
			for (int i = 0; i < _items.Count; i++)
			{
				if (!_items[i].TryEvaluate(out object itemValue))
				{
					value = null;
					return false;
				}
				ret[i] = itemValue;
			}
			value = ret;
			return true;
		}
	}

	sealed class AndNode : ExpressionNode
	{
		ExpressionNode A;
		ExpressionNode B;

		public AndNode(ExpressionNode a, ExpressionNode b)
		{
			A = a;
			B = b;
		}

		public override object Evaluate(ExpressionEvaluator ctx)
		{
			return AsBool(A.Evaluate(ctx)) && AsBool(B.Evaluate(ctx));
		}
	}

	sealed class BinaryNode : ExpressionNode
	{
		// Stores the left and right sides and the operation to apply

		public BinaryNode(ExpressionNode a, ExpressionNode b, Func<object, object, object> evalFn)
		{
			A = a;
			B = b;
			EvalFn = evalFn;
		}

		public override object Evaluate(ExpressionEvaluator ctx)
		{
			// Both operands are always evaluated, left first, before the operator function runs;
			// there is no short-circuiting here.
			return EvalFn(A.Evaluate(ctx), B.Evaluate(ctx));
		}

		ExpressionNode A;
		ExpressionNode B;
		Func<object, object, object> EvalFn;
	}
}
