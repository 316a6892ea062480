/*
 * Recursive-descent parser that turns the lexer's token stream into an ExpressionNode tree, with
 * one method per precedence level. ParseExpression is the entry point and handles an optional
 * leading var declaration. ParseExpression102 starts the chain, which runs from the ternary level
 * through logical or and and, the bitwise operators, equality, relational, shift, additive,
 * multiplicative and unary levels, down to member access and primary terms. Each level parses its
 * tighter neighbour first and loops while its own operators follow, so binary operators group to
 * the left. All methods share the _lexer field, which is set only while Parse or TryParse runs,
 * and each leaves the lexer on the first token after the construct it returns.
 */
using System.Collections.Generic;
using System.IO;

partial class ExpressionEvaluator
{
	// Parse an expression, optionally a variable declaration
	ExpressionNode ParseExpression()
	{
		// A var statement is recognised only when declarations are allowed; otherwise var stays
		// the current token and the primary parser rejects it as unexpected.
		if (!GetAllowVariables() || !_lexer.TryConsume(Token.Var))
		{
			return ParseExpression102();
		}

		// Check for var statement
		_lexer.ExpectToken(Token.Identifier);
		string declName = _lexer.TokenText;
		_lexer.NextToken();

		// The initializer is optional: "var x" yields a declaration whose value node is null,
		// while "var x = 1 + 2" yields one whose value node is the sum.
		ExpressionNode expression = null;
		if (_lexer.TryConsume(Token.Assign))
		{
			expression = ParseExpression102();
		}

		return new VariableDeclarationNode(declName, expression);
	}

	/// <summary>
	/// Primary terms are literals, parenthesised expressions, list literals and bare names or
	/// calls; any other token, including EOF, throws InvalidDataException.
	/// </summary>
	ExpressionNode ParseExpression0()
	{
		switch (_lexer.CurrentToken)
		{
			// Constant
			case Token.Literal:
				{
					var c = new ConstantNode(_lexer.GetLiteralValue());
					_lexer.NextToken();
					return c;
				}

			// Bracket Expression
			case Token.OpenRound:
				{
					_lexer.NextToken();
					// Parentheses only steer grouping and create no node, so "(a + b) * c" gives a
					// Multiply node whose left child is the Add node.
					var r = ParseExpression102();
					_lexer.ConsumeToken(Token.CloseRound);
					return r;
				}

			// List
			case Token.OpenSquare:
				{
					_lexer.NextToken();

					var ev = new List<ExpressionNode>();

					// Items are comma separated and a trailing comma is accepted: after "[1, 2,"
					// the loop sees the closing bracket and stops. The EOF test ends an unclosed
					// list so that ConsumeToken can report the missing bracket.
					while (_lexer.CurrentToken != Token.CloseSquare && _lexer.CurrentToken != Token.EOF)
					{
						ev.Add(ParseExpression102());
						if (!_lexer.TryConsume(Token.Comma))
						{
							break;
						}
					}
					_lexer.ConsumeToken(Token.CloseSquare);

					return new ArrayNode(ev);
				}


			// Variable or function call
			case Token.Identifier:
				{
					string name = _lexer.TokenText;
					_lexer.NextToken();

					// bracketed separates a plain name, which is looked up as a value, from a call
					// with an empty argument list: "f" and "f()" both have no arguments but differ
					// in this flag.
					bool bracketed = false;
					var commaExpr = new List<ExpressionNode>();
					if (_lexer.TryConsume(Token.OpenRound))
					{
						bracketed = true;
						if (!_lexer.TryConsume(Token.CloseRound))
						{
							do
							{
								commaExpr.Add(ParseExpression102());
							} while (_lexer.TryConsume(Token.Comma));

							_lexer.ConsumeToken(Token.CloseRound);
						}
					}

					// A null callee makes CallNode resolve the name against the evaluation context
					// rather than against an object.
					return new CallNode(null, name, commaExpr.ToArray(), bracketed);
				}

			default:
				throw new InvalidDataException(string.Format("Unexpected token '{0}'", _lexer.CurrentToken.ToString()));
		}
	}

	/// <summary>
	/// In a member access chain, each ".name" or ".name(args)" wraps the node built so far as the
	/// callee of a new CallNode, so "a.b.c()" nests three CallNodes with a as the innermost.
	/// </summary>
	ExpressionNode ParseExpression1()
	{
		var lhs = ParseExpression0();
		while (_lexer.CurrentToken == Token.Period)
		{
			_lexer.NextToken();
			_lexer.ExpectToken(Token.Identifier);
			string propName = _lexer.TokenText;
			_lexer.NextToken();

			bool bracketed = false;
			var commaExpr = new List<ExpressionNode>();

			if (_lexer.TryConsume(Token.OpenRound))
			{
				bracketed = true;
				if (!_lexer.TryConsume(Token.CloseRound))
				{
					do
					{
						commaExpr.Add(ParseExpression102());
					} while (_lexer.TryConsume(Token.Comma));

					_lexer.ConsumeToken(Token.CloseRound);
				}
			}

			lhs = new CallNode(lhs, propName, commaExpr.ToArray(), bracketed);
		}

		return lhs;
	}


	// Parse unary expressions
	ExpressionNode ParseExpression2()
	{
		// Unary minus and logical not recurse into this method so they can stack. They bind looser
		// than member access, so "-a.b" negates the value of a.b.
		switch (_lexer.CurrentToken)
		{
			case Token.Subtract:
				_lexer.NextToken();
				var ec = ParseExpression2();
				// A negated literal is folded at parse time by negating the constant in place, so
				// "-5" becomes a single ConstantNode and "--5" negates it twice.
				if (ec is ConstantNode)
				{
					((ConstantNode)ec).Negate();
					return ec;
				}
				else
				{
					return new UnaryNode(ec, UnaryNode.NegateValue);
				}

			case Token.LogicalNot:
				_lexer.NextToken();
				var n = ParseExpression2();
				return new UnaryNode(n, UnaryNode.LogicalNotValue);

			default:
				return ParseExpression1();
		}
	}


	// Parse multiplication & *, /, %
	ExpressionNode ParseExpression3()
	{
		// Each pass of the loop makes the previous result the left child, giving left-to-right
		// grouping: "8 / 4 / 2" is (8 / 4) / 2.
		var lhs = ParseExpression2();

		while (true)
		{
			switch (_lexer.CurrentToken)
			{
				case Token.Multiply:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression2(), DynamicOperators.Multiply);
					break;

				case Token.Divide:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression2(), DynamicOperators.Divide);
					break;

				case Token.Modulus:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression2(), DynamicOperators.Modulo);
					break;

				default:
					return lhs;
			}
		}
	}

	// Parse addition & subtraction
	ExpressionNode ParseExpression4()
	{
		var lhs = ParseExpression3();

		while (true)
		{
			switch (_lexer.CurrentToken)
			{
				case Token.Add:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression3(), DynamicOperators.Add);
					break;

				case Token.Subtract:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression3(), DynamicOperators.Subtract);
					break;

				default:
					return lhs;
			}
		}
	}

	// Parse shift
	ExpressionNode ParseExpression5()
	{
		// Shifts bind looser than addition, so "1 << 2 + 1" shifts by 3.
		var lhs = ParseExpression4();

		while (true)
		{
			switch (_lexer.CurrentToken)
			{
				case Token.ShiftLeft:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression4(), DynamicOperators.ShiftLeft);
					break;

				case Token.ShiftRight:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression4(), DynamicOperators.ShiftRight);
					break;

				default:
					return lhs;
			}
		}
	}

	// Parse relational comparison
	ExpressionNode ParseExpression51()
	{
		// Relational operators bind tighter than equality, so "a < b == c < d" compares the
		// results of two comparisons.
		var lhs = ParseExpression5();

		while (true)
		{
			switch (_lexer.CurrentToken)
			{
				case Token.CompareLT:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression5(), DynamicOperators.LessThan);
					break;

				case Token.CompareLE:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression5(), DynamicOperators.LessThanOrEqual);
					break;

				case Token.CompareGT:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression5(), DynamicOperators.GreaterThan);
					break;

				case Token.CompareGE:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression5(), DynamicOperators.GreaterThanOrEqual);
					break;

				default:
					return lhs;
			}
		}
	}

	// Parse equality comparison
	ExpressionNode ParseExpression6()
	{
		var lhs = ParseExpression51();

		while (true)
		{
			switch (_lexer.CurrentToken)
			{
				case Token.CompareEQ:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression51(), DynamicOperators.Equal);
					break;

				case Token.CompareNE:
					_lexer.NextToken();
					lhs = new BinaryNode(lhs, ParseExpression51(), DynamicOperators.NotEqual);
					break;

				default:
					return lhs;
			}
		}
	}

	// Parse bitwise and
	ExpressionNode ParseExpression7()
	{
		// The bitwise levels nest & inside ^ inside |, and all of them bind tighter than && and
		// ||.
		var lhs = ParseExpression6();
		while (_lexer.CurrentToken == Token.BitwiseAnd)
		{
			_lexer.NextToken();
			var rhs = ParseExpression6();
			lhs = new BinaryNode(lhs, rhs, DynamicOperators.BitwiseAnd);
		}

		return lhs;
	}

	// Parse bitwise exclusive OR
	ExpressionNode ParseExpression8()
	{
		var lhs = ParseExpression7();
		while (_lexer.CurrentToken == Token.BitwiseXor)
		{
			_lexer.NextToken();
			var rhs = ParseExpression7();
			lhs = new BinaryNode(lhs, rhs, DynamicOperators.BitwiseXor);
		}

		return lhs;
	}

	// Parse bitwise or
	ExpressionNode ParseExpression9()
	{
		var lhs = ParseExpression8();
		while (_lexer.CurrentToken == Token.BitwiseOr)
		{
			_lexer.NextToken();
			var rhs = ParseExpression8();
			lhs = new BinaryNode(lhs, rhs, DynamicOperators.BitwiseOr);
		}

		return lhs;
	}

	// Parse logical and
	ExpressionNode ParseExpression10()
	{
		// && and || build dedicated nodes instead of BinaryNode so that the right operand is
		// evaluated only when it is needed.
		var lhs = ParseExpression9();
		while (_lexer.CurrentToken == Token.LogicalAnd)
		{
			_lexer.NextToken();
			lhs = new AndNode(lhs, ParseExpression9());
		}

		return lhs;
	}

	// Parse logical or
	ExpressionNode ParseExpression11()
	{
		var lhs = ParseExpression10();
		while (_lexer.CurrentToken == Token.LogicalOr)
		{
			_lexer.NextToken();
			lhs = new OrNode(lhs, ParseExpression10());
		}

		return lhs;
	}


	/// <summary>
	/// The condition is parsed at the logical-or level and both branches recurse here, so "a ? b :
	/// c ? d : e" groups as a ? b : (c ? d : e). A missing colon throws from ConsumeToken.
	/// </summary>
	ExpressionNode ParseExpression101()
	{
		var lhs = ParseExpression11();
		if (!_lexer.TryConsume(Token.Ternary))
		{
			return lhs;
		}

		// It's a ternary expression
		var ifTrue = ParseExpression101();
		_lexer.ConsumeToken(Token.Colon);
		var ifFalse = ParseExpression101();

		return new ConditionalNode(lhs, ifTrue, ifFalse);
	}


	/// <summary>
	/// This is the top of the precedence ladder; brackets, list items, call arguments and
	/// initializers all re-enter here.
	/// </summary>
	ExpressionNode ParseExpression102()
	{
		return ParseExpression101();
	}
}
