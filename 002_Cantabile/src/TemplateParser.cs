/*
 * Recursive-descent parser that turns template text into a node tree plus a list of metadata
 * blocks. ParseTemplate resets MetaBlocks, parses the top-level block and then requires end of
 * input. ParseBlock consumes content, if, foreach, using, meta and output-expression tags until it
 * meets a token it cannot start, and leaves the caller to check for the matching close or else
 * tag. Expressions descend a precedence ladder from conditional down to unary and postfix, and
 * each binary level is built on ParseBinary. The lexer _t is the only state the methods share.
 */
using System;
using System.Collections.Generic;
using System.IO;

sealed class TemplateParser
{
    /// <summary>
    /// Filled by meta tags and created only by ParseTemplate, so ParseBlock must be reached through
    /// ParseTemplate before a meta tag appears.
    /// </summary>
    public List<PropertyBag2> MetaBlocks;
    TemplateLexer _t;

    /// <summary>
    /// Only builds the lexer; ParseTemplate does the parsing.
    /// </summary>
    public TemplateParser( TextCursor source )
    {
        _t = new TemplateLexer( source );
    }

    internal CompositeNode ParseBlock()
    {
        var res = new CompositeNode( _t.SaveState() );
        // Loops until a token that cannot begin a block element appears; that token is left
        // unconsumed for the caller.
        while ( true )
        {
            var t = _t.CurrentToken();
            switch ( t )
            {
                case TokenKind.content:
                    // Literal text becomes a PathEscapeError node that holds the token's text.
                    res.AddChild( new PathEscapeError( _t.SaveState(), _t.CurrentText() ) );
                    _t.Advance();
                    break;

                case TokenKind.openIf:
                    {
                        var cmd = new IfNode( _t.SaveState() );
                        _t.Advance();
                        // The order is condition, closing brace, true body, optional else body,
                        // then the close-if tag.
                        cmd.condition = ParseExpression();
                        _t.ExpectCloseBrace();
                        cmd.trueBody = ParseBlock();
                        if ( _t.Accept( TokenKind.Else ) )
                        {
                            cmd.falseBody = ParseBlock();
                        }
                        _t.ExpectAndAdvance( TokenKind.closeIf );
                        res.AddChild( cmd );
                        break;
                    }

                case TokenKind.openForEach:
                    {
                        // foreach is parsed into the same IfNode shape as if; an identifier "item"
                        // right after the expression sets isNegated and is consumed.
                        var cmd = new IfNode( _t.SaveState() );
                        _t.Advance();
                        cmd.condition = ParseExpression();
                        if ( _t.CurrentToken() == TokenKind.identifier && _t.TokenTextValue() == "item" )
                        {
                            cmd.isNegated = true;
                            _t.Advance();
                        }
                        _t.ExpectCloseBrace();
                        cmd.trueBody = ParseBlock();
                        if ( _t.Accept( TokenKind.Else ) )
                        {
                            // As with if, {else} is one whole token, so the empty-branch block
                            // follows it directly.
                            cmd.falseBody = ParseBlock();
                        }
                        _t.ExpectAndAdvance( TokenKind.closeForEach );
                        res.AddChild( cmd );
                        break;
                    }

                case TokenKind.openUsing:
                    {
                        // using stores the expression as first and the body block as second, and
                        // ends at the close-using tag.
                        var cmd = new SequenceNode( _t.SaveState() );
                        _t.Advance();
                        cmd.first = ParseExpression();
                        _t.ExpectCloseBrace();
                        cmd.second = ParseBlock();
                        _t.ExpectAndAdvance( TokenKind.closeUsing );
                        res.AddChild( cmd );
                        break;
                    }

                // Meta tags add no node: they read identifier = literal pairs until the closing
                // brace and append one property bag to MetaBlocks.
                case TokenKind.openMeta:
                    {
                        var metaInfo = new PropertyBag2();
                        _t.Advance();
                        while ( _t.CurrentToken() != TokenKind.closeBrace )
                        {
                            _t.Expect( TokenKind.identifier );
                            var key = _t.TokenTextValue();
                            _t.Advance();
                            _t.ExpectAndAdvance( TokenKind.equals );
                            _t.Expect( TokenKind.literal );
                            object value = _t.TokenValue();
                            _t.Advance();
                            metaInfo.values.Add( key, value );
                        }
                        _t.ExpectCloseBrace();
                        MetaBlocks.Add( metaInfo );
                        break;
                    }

                case TokenKind.openBrace:
                    {
                        _t.Advance();
                        var r = ParseExpression();
                        // A bare braced expression becomes a ViewPrinter built from the
                        // expression's node and the expression itself.
                        res.AddChild( new ViewPrinter( r.node, r ) );
                        _t.ExpectAndAdvance( TokenKind.closeBrace );
                        break;
                    }

                default:
                    // Any other token, such as else, a close tag or end of input, ends the block.
                    return res;

            }
        }
    }


    public FormatContext ParseTemplate()
    {
        // Reset on each parse so metadata from an earlier run is not kept.
        MetaBlocks = new List<PropertyBag2>();
        var act = ParseBlock();
        // Top-level parsing stops at the first token ParseBlock cannot handle, so a stray else or
        // close tag surfaces here as an error.
        if (_t.CurrentToken() != TokenKind.eof)
            throw new LoadException(string.Format("Unexpected token: {0}", _t.DescribeCurrent()), _t);

        return new FormatContext(act, MetaBlocks);
    }

    MatchRuleBase ParseBinary(ParseStep operand, Func<TokenKind, bool> isOperator)
    {
        // Folds left-associatively: "a - b - c" becomes ((a - b) - c), and each node keeps its
        // operator's position.
        MatchRuleBase left = operand();

        while (isOperator(_t.CurrentToken()))
        {
            var op = OperatorFromToken(_t.CurrentToken());
            var opPos = _t.SaveState();
            _t.Advance();
            MatchRuleBase right = operand();
            left = new BinaryExpression(opPos, op, left, right);
        }
        return left;
    }

    internal MatchRuleBase ParseIdentifierOrCall(MatchRuleBase x)
    {
        // Get the identifier
        _t.Expect(TokenKind.identifier);
        var name = _t.TokenTextValue();
        _t.Advance();

        // Is it a method call?
        if (_t.Accept(TokenKind.openRound))
        {
            // The receiver x is null for a bare name, the colon-prefix expression, or the value
            // before a period; arguments are comma-separated and may be absent, as in "f()".
            var mc = new MethodCallExpression(_t.SaveState(), x, name);
            if (_t.CurrentToken() != TokenKind.closeRound)
            {
                do
                {
                    mc.Arguments.Add(ParseExpression());
                } while (_t.Accept(TokenKind.comma));
            }
            _t.ExpectAndAdvance(TokenKind.closeRound);
            return mc;
        }

        // No, simple member access
        return new MemberAccess(_t.SaveState(), x, name);
    }

    internal MatchRuleBase ParsePrimary()
    {
        switch (_t.CurrentToken())
        {
            case TokenKind.identifier:
                return ParseIdentifierOrCall(null);

            case TokenKind.literal:
                {
                    var c = new ConstantBinding(_t.SaveState(), _t.TokenValue());
                    _t.Advance();
                    return c;
                }

            case TokenKind.openRound:
                // Parentheses restart at the top of the ladder, so any expression is allowed
                // inside them.
                _t.Advance();
                var i = ParseExpression();
                _t.ExpectAndAdvance(TokenKind.closeRound);
                return i;

            case TokenKind.colon:
                {
                    var opPos = _t.SaveState();
                    // Counts consecutive colons, e.g. "::x" gives 2, then applies the following
                    // identifier or call to that indexed expression.
                    var vl = 0;
                    while (_t.CurrentToken() == TokenKind.colon)
                    {
                        vl++;
                        _t.Advance();
                    }
                    var ace = new IndexedExpression(opPos, vl);
                    return ParseIdentifierOrCall(ace);
                }

            default:
                // Any other token cannot start an expression and raises a LoadException that
                // describes it.
                throw new LoadException(string.Format("Syntax error: {0}", _t.DescribeCurrent()), _t);
        }
    }

    internal MatchRuleBase ParsePostfix()
    {
        var value = ParsePrimary();

        // Chains member access and calls from the left, so "a.b.c()" calls c on (a.b).
        while (_t.Accept(TokenKind.period))
        {
            value = ParseIdentifierOrCall(value);
        }
        return value;
    }

    MatchRuleBase ParseUnary()
    {
        // Leading plus signs are skipped, so "+x" parses as x.
        while (_t.CurrentToken() == TokenKind.add)
            _t.Advance();
        if (_t.CurrentToken() == TokenKind.bitwiseNot || _t.CurrentToken() == TokenKind.logicalNot || _t.CurrentToken() == TokenKind.subtract)
        {
            var op = UnaryOperatorFromToken(_t.CurrentToken());
            var opPos = _t.SaveState();
            _t.Advance();
            // Recurses so that stacked prefixes nest, e.g. "!-x" becomes logical_not(negate(x)).
            return new ConversionNode(opPos, op, ParseUnary());
        }
        else
        {
            return ParsePostfix();
        }
    }

    MatchRuleBase ParseMultiplicative()
    {
        // Tightest binary level: *, / and %.
        return ParseBinary(ParseUnary, t => t == TokenKind.multiply || t == TokenKind.divide || t == TokenKind.modulus);
    }

    MatchRuleBase ParseAdditive()
    {
        return ParseBinary(ParseMultiplicative, t => t == TokenKind.add || t == TokenKind.subtract);
    }

    MatchRuleBase ParseShift()
    {
        return ParseBinary(ParseAdditive, t => t == TokenKind.shl || t == TokenKind.shr);
    }

    MatchRuleBase ParseEquality()
    {
        // The inner ParseBinary handles <, <=, > and >=, so they bind tighter than == and !=.
        return ParseBinary(() =>
        {
            return ParseBinary(ParseShift, t => t == TokenKind.compareLT || t == TokenKind.compareLE || t == TokenKind.compareGT || t == TokenKind.compareGE);
        }, t => t == TokenKind.compareEQ || t == TokenKind.compareNE);
    }

    MatchRuleBase ParseBitwiseAnd()
    {
        return ParseBinary(ParseEquality, t => t == TokenKind.bitwiseAnd);
    }

    MatchRuleBase ParseBitwiseXor()
    {
        return ParseBinary(ParseBitwiseAnd, t => t == TokenKind.bitwiseXor);
    }

    MatchRuleBase ParseLogicalAnd()
    {
        // The inner level handles |, so "a | b && c" parses as (a | b) && c.
        return ParseBinary(() =>
        {
            return ParseBinary(ParseBitwiseXor, t => t == TokenKind.bitwiseOr);
        }, t => t == TokenKind.logicalAnd);
    }

    MatchRuleBase ParseLogicalOr()
    {
        return ParseBinary(ParseLogicalAnd, t => t == TokenKind.logicalOr);
    }

    MatchRuleBase ParseConditional()
    {
        // Right-associative: "a ? b : c ? d : e" parses as a ? b : (c ? d : e).
        var cond = ParseLogicalOr();
        if (_t.Accept(TokenKind.question))
        {
            var opPos = _t.SaveState();
            var ifTrue = ParseConditional();
            _t.ExpectAndAdvance(TokenKind.colon);
            var ifFalse = ParseConditional();
            return new ConditionalNode(opPos, cond, ifTrue, ifFalse);
        }
        return cond;
    }

    internal MatchRuleBase ParseExpression()
    {
        return ParseConditional();
    }

    public static FormatContext ParseTemplate(TextCursor source)
    {
        return new TemplateParser(source).ParseTemplate();
    }

    public static FormatContext ParseTemplate(string name, string text)
    {
        var source = new TextCursor(text);
        source.SetLabel(name);
        return ParseTemplate(source);
    }

    public static FormatContext ParseFile(string fileName)
    {
        // Reads the whole file and labels the cursor with the file name before parsing.
        var source = new TextCursor(File.ReadAllText(fileName));
        source.SetLabel(fileName);
        return ParseTemplate(source);
    }

    static ExpressionOperator OperatorFromToken(TokenKind value)
    {
        switch (value)
        {
            case TokenKind.add: return ExpressionOperator.add;
            case TokenKind.subtract: return ExpressionOperator.subtract;
            case TokenKind.multiply: return ExpressionOperator.multiply;
            case TokenKind.divide: return ExpressionOperator.divide;
            case TokenKind.modulus: return ExpressionOperator.modulus;
            case TokenKind.bitwiseAnd: return ExpressionOperator.bitwise_and;
            case TokenKind.bitwiseOr: return ExpressionOperator.bitwise_or;
            case TokenKind.bitwiseXor: return ExpressionOperator.bitwise_xor;
            case TokenKind.bitwiseNot: return ExpressionOperator.bitwise_not;
            case TokenKind.shl: return ExpressionOperator.shl;
            case TokenKind.shr: return ExpressionOperator.shr;
            case TokenKind.compareEQ: return ExpressionOperator.compare_eq;
            case TokenKind.compareNE: return ExpressionOperator.compare_ne;
            case TokenKind.compareLT: return ExpressionOperator.compare_lt;
            case TokenKind.compareLE: return ExpressionOperator.compare_le;
            case TokenKind.compareGT: return ExpressionOperator.compare_gt;
            case TokenKind.compareGE: return ExpressionOperator.compare_ge;
            case TokenKind.logicalAnd: return ExpressionOperator.logical_and;
            case TokenKind.logicalOr: return ExpressionOperator.logical_or;
            default:
                // Tokens that are not binary operators map to NotApplicable; ParseBinary calls
                // this only after isOperator has accepted the token.
                return ExpressionOperator.NotApplicable;
        }
    }

    static ExpressionOperator UnaryOperatorFromToken(TokenKind value)
    {
        switch (value)
        {
            case TokenKind.subtract: return ExpressionOperator.negate;
            case TokenKind.logicalNot: return ExpressionOperator.logical_not;
            case TokenKind.bitwiseNot: return ExpressionOperator.bitwise_not;
            // Only -, ! and ~ have unary meanings here; ParseUnary calls this only for those three
            // tokens.
            default: return ExpressionOperator.NotApplicable;
        }
    }

    /// <summary>
    /// Signature of an operand parser passed to ParseBinary.
    /// </summary>
    internal delegate MatchRuleBase ParseStep();
}
