using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Recursive-descent parser that turns template text into a tree of content, directive and
/// expression nodes. MetaBlocks is only non-null after ParseTemplate has started.
/// </summary>
sealed class TemplateParser
{
    public List<PropertyBag2> MetaBlocks;
    ActionTokenizer _t;

    public TemplateParser( TemplateSource source )
    {
        _t = new ActionTokenizer( source );
    }

    /// <summary>
    /// Parses nodes until a token no case handles, such as else, a close directive or EOF, and
    /// leaves that token current so the caller can consume it. An empty block gives an empty
    /// CompositeNode.
    /// </summary>
    internal CompositeNode ParseBlock()
    {
        var res = new CompositeNode( _t.TokenStart );
        while ( true )
        {
            var t = _t.Current;
            switch ( t )
            {
                case ActionToken.content:
                    res.AddChild( new PathEscapeError( _t.TokenStart, _t.RawText ) );
                    _t.Read();
                    break;

                case ActionToken.openIf:
                    {
                        var cmd = new IfCommand( _t.TokenStart );
                        _t.Read();
                        cmd.Condition = ParseExpression();
                        _t.SkipDirectiveEnd();
                        cmd.IfTrue = ParseBlock();
                        // Else is optional; the same ParseBlock stops at it, so nested ifs each
                        // take the nearest else before their own close.
                        if ( _t.Accept( ActionToken.Else ) )
                        {
                            cmd.IfFalse = ParseBlock();
                        }
                        _t.Skip( ActionToken.closeIf );
                        res.AddChild( cmd );
                        break;
                    }

                case ActionToken.openForEach:
                    {
                        var cmd = new IfNode( _t.TokenStart );
                        _t.Read();
                        cmd.condition = ParseExpression();
                        // An identifier "item" after the expression is consumed here and sets
                        // isNegated; any other identifier is left for SkipDirectiveEnd.
                        if ( _t.Current == ActionToken.identifier && _t.TokenText == "item" )
                        {
                            cmd.isNegated = true;
                            _t.Read();
                        }
                        _t.SkipDirectiveEnd();
                        cmd.Content = ParseBlock();
                        if ( _t.Accept( ActionToken.Else ) )
                        {
                            // Unlike the if branch, the else of a foreach needs its own directive
                            // end skipped before the empty-branch block.
                            _t.SkipDirectiveEnd();
                            cmd.IfEmpty = ParseBlock();
                        }
                        _t.Skip( ActionToken.closeForEach );
                        res.AddChild( cmd );
                        break;
                    }

                case ActionToken.openUsing:
                    {
                        var cmd = new SequenceNode( _t.TokenStart );
                        _t.Read();
                        cmd.first = ParseExpression();
                        _t.SkipDirectiveEnd();
                        cmd.second = ParseBlock();
                        _t.Skip( ActionToken.closeUsing );
                        res.AddChild( cmd );
                        break;
                    }

                // Meta blocks add no node to the tree; they are collected in MetaBlocks. Each
                // entry must be identifier = literal, and a repeated key throws from Add if values
                // is a dictionary.
                case ActionToken.openMeta:
                    {
                        var metaInfo = new PropertyBag2();
                        _t.Read();
                        while ( _t.Current != ActionToken.closeBrace )
                        {
                            _t.Expect( ActionToken.identifier );
                            var key = _t.TokenText;
                            _t.Read();
                            _t.Skip( ActionToken.equals );
                            _t.Expect( ActionToken.literal );
                            object value = _t.TokenValue;
                            _t.Read();
                            metaInfo.values.Add( key, value );
                        }
                        _t.SkipDirectiveEnd();
                        // Throws if ParseBlock is called directly, because MetaBlocks is only
                        // created by ParseTemplate.
                        MetaBlocks.Add( metaInfo );
                        break;
                    }

                case ActionToken.openBrace:
                    {
                        _t.Read();
                        var r = ParseExpression();
                        res.AddChild( new ViewPrinter( r.node, r ) );
                        _t.Skip( ActionToken.closeBrace );
                        break;
                    }

                default:
                    return res;

            }
        }
    }


    /// <summary>
    /// Entry point. The top-level block must use up all input; a stray else or close directive at
    /// top level ends ParseBlock early and is reported here as an unexpected token.
    /// </summary>
    public FormatContext ParseTemplate()
    {
        MetaBlocks = new List<PropertyBag2>();
        var act = ParseBlock();
        if (_t.Current != ActionToken.EOF)
            throw new LoadException(string.Format("Unexpected token: {0}", _t.TokenDescription), _t);

        return new FormatContext(act, MetaBlocks);
    }

    /// <summary>
    /// Parses a left-associative chain: "a - b - c" becomes ((a - b) - c). Operators at this level
    /// bind more tightly inside each operand, taken from the lower-level parser.
    /// </summary>
    MatchRuleBase ParseBinary(ParseStep operand, Func<ActionToken, bool> isOperator)
    {
        MatchRuleBase left = operand();

        while (isOperator(_t.Current))
        {
            var op = OperatorFromToken(_t.Current);
            var opPos = _t.TokenStart;
            _t.Read();
            MatchRuleBase right = operand();
            left = new BinaryExpression(opPos, op, left, right);
        }
        return left;
    }

    /// <summary>
    /// With x null this is a free identifier or call; otherwise it is a member or method on x. An
    /// empty argument list is allowed, but a trailing comma is not.
    /// </summary>
    internal MatchRuleBase ParseIdentifierOrCall(MatchRuleBase x)
    {
        // Get the identifier
        _t.Expect(ActionToken.identifier);
        var name = _t.TokenText;
        _t.Read();

        // Is it a method call?
        if (_t.Accept(ActionToken.openRound))
        {
            var mc = new MethodCallExpression(_t.TokenStart, x, name);
            if (_t.Current != ActionToken.closeRound)
            {
                do
                {
                    mc.Arguments.Add(ParseExpression());
                } while (_t.Accept(ActionToken.comma));
            }
            _t.Skip(ActionToken.closeRound);
            return mc;
        }

        // No, simple member access
        return new MemberAccess(_t.TokenStart, x, name);
    }

    internal MatchRuleBase ParsePrimary()
    {
        switch (_t.Current)
        {
            case ActionToken.identifier:
                return ParseIdentifierOrCall(null);

            case ActionToken.literal:
                {
                    var c = new ConstantBinding(_t.TokenStart, _t.TokenValue);
                    _t.Read();
                    return c;
                }

            case ActionToken.openRound:
                _t.Read();
                var i = ParseExpression();
                _t.Skip(ActionToken.closeRound);
                return i;

            // A run of leading colons is counted, so "::name" gives an IndexedExpression with
            // count 2 that the following identifier or call is then applied to.
            case ActionToken.colon:
                {
                    var opPos = _t.TokenStart;
                    var vl = 0;
                    while (_t.Current == ActionToken.colon)
                    {
                        vl++;
                        _t.Read();
                    }
                    var ace = new IndexedExpression(opPos, vl);
                    return ParseIdentifierOrCall(ace);
                }

            default:
                throw new LoadException(string.Format("Syntax error: {0}", _t.TokenDescription), _t);
        }
    }

    internal MatchRuleBase ParsePostfix()
    {
        var value = ParsePrimary();

        while (_t.Accept(ActionToken.period))
        {
            value = ParseIdentifierOrCall(value);
        }
        return value;
    }

    MatchRuleBase ParseUnary()
    {
        // Unary plus is dropped: "++-x" parses the same as "-x". Prefix operators recurse, so
        // "!-x" nests two conversion nodes.
        while (_t.Current == ActionToken.add)
            _t.Read();
        if (_t.Current == ActionToken.bitwiseNot || _t.Current == ActionToken.logicalNot || _t.Current == ActionToken.subtract)
        {
            var op = UnaryOperatorFromToken(_t.Current);
            var opPos = _t.TokenStart;
            _t.Read();
            return new ConversionNode(opPos, op, ParseUnary());
        }
        else
        {
            return ParsePostfix();
        }
    }

    MatchRuleBase ParseMultiplicative()
    {
        return ParseBinary(ParseUnary, t => t == ActionToken.multiply || t == ActionToken.divide || t == ActionToken.modulus);
    }

    MatchRuleBase ParseAdditive()
    {
        return ParseBinary(ParseMultiplicative, t => t == ActionToken.add || t == ActionToken.subtract);
    }

    MatchRuleBase ParseShift()
    {
        return ParseBinary(ParseAdditive, t => t == ActionToken.shl || t == ActionToken.shr);
    }

    /// <summary>
    /// Relational operators bind more tightly than == and != here, so "a &lt; b == c" groups as (a
    /// &lt; b) == c.
    /// </summary>
    MatchRuleBase ParseEquality()
    {
        return ParseBinary(() =>
        {
            return ParseBinary(ParseShift, t => t == ActionToken.compareLT || t == ActionToken.compareLE || t == ActionToken.compareGT || t == ActionToken.compareGE);
        }, t => t == ActionToken.compareEQ || t == ActionToken.compareNE);
    }

    MatchRuleBase ParseBitwiseAnd()
    {
        return ParseBinary(ParseEquality, t => t == ActionToken.bitwiseAnd);
    }

    MatchRuleBase ParseBitwiseXor()
    {
        return ParseBinary(ParseBitwiseAnd, t => t == ActionToken.bitwiseXor);
    }

    /// <summary>
    /// Bitwise OR is folded into the logical-and level instead of having its own method, so | binds
    /// more tightly than &amp;&amp; and more loosely than ^.
    /// </summary>
    MatchRuleBase ParseLogicalAnd()
    {
        return ParseBinary(() =>
        {
            return ParseBinary(ParseBitwiseXor, t => t == ActionToken.bitwiseOr);
        }, t => t == ActionToken.logicalAnd);
    }

    MatchRuleBase ParseLogicalOr()
    {
        return ParseBinary(ParseLogicalAnd, t => t == ActionToken.logicalOr);
    }

    /// <summary>
    /// Right-associative: "a ? b : c ? d : e" groups the second conditional as the false branch.
    /// The colon is also the prefix for indexed expressions, so the true branch ends at the first
    /// colon it cannot use as a prefix.
    /// </summary>
    MatchRuleBase ParseConditional()
    {
        var cond = ParseLogicalOr();
        if (_t.Accept(ActionToken.question))
        {
            var opPos = _t.TokenStart;
            var ifTrue = ParseConditional();
            _t.Skip(ActionToken.colon);
            var ifFalse = ParseConditional();
            return new ConditionalNode(opPos, cond, ifTrue, ifFalse);
        }
        return cond;
    }

    internal MatchRuleBase ParseExpression()
    {
        return ParseConditional();
    }

    public static FormatContext ParseTemplate(TemplateSource source)
    {
        return new TemplateParser(source).ParseTemplate();
    }

    public static FormatContext ParseTemplate(string name, string text)
    {
        var source = new TemplateSource(text);
        source.SetFileName(name);
        return ParseTemplate(source);
    }

    public static FormatContext ParseFile(string fileName)
    {
        var source = new TemplateSource(File.ReadAllText(fileName));
        source.SetFileName(fileName);
        return ParseTemplate(source);
    }

    /// <summary>
    /// Tokens that are not binary operators give NotApplicable; ParseBinary only calls this for
    /// tokens its predicate accepted.
    /// </summary>
    static ExpressionOperator OperatorFromToken(ActionToken value)
    {
        switch (value)
        {
            case ActionToken.add: return ExpressionOperator.add;
            case ActionToken.subtract: return ExpressionOperator.subtract;
            case ActionToken.multiply: return ExpressionOperator.multiply;
            case ActionToken.divide: return ExpressionOperator.divide;
            case ActionToken.modulus: return ExpressionOperator.modulus;
            case ActionToken.bitwiseAnd: return ExpressionOperator.bitwise_and;
            case ActionToken.bitwiseOr: return ExpressionOperator.bitwise_or;
            case ActionToken.bitwiseXor: return ExpressionOperator.bitwise_xor;
            case ActionToken.bitwiseNot: return ExpressionOperator.bitwise_not;
            case ActionToken.shl: return ExpressionOperator.shl;
            case ActionToken.shr: return ExpressionOperator.shr;
            case ActionToken.compareEQ: return ExpressionOperator.compare_eq;
            case ActionToken.compareNE: return ExpressionOperator.compare_ne;
            case ActionToken.compareLT: return ExpressionOperator.compare_lt;
            case ActionToken.compareLE: return ExpressionOperator.compare_le;
            case ActionToken.compareGT: return ExpressionOperator.compare_gt;
            case ActionToken.compareGE: return ExpressionOperator.compare_ge;
            case ActionToken.logicalAnd: return ExpressionOperator.logical_and;
            case ActionToken.logicalOr: return ExpressionOperator.logical_or;
            default:
                return ExpressionOperator.NotApplicable;
        }
    }

    static ExpressionOperator UnaryOperatorFromToken(ActionToken value)
    {
        switch (value)
        {
            case ActionToken.subtract: return ExpressionOperator.negate;
            case ActionToken.logicalNot: return ExpressionOperator.logical_not;
            case ActionToken.bitwiseNot: return ExpressionOperator.bitwise_not;
            default: return ExpressionOperator.NotApplicable;
        }
    }

    internal delegate MatchRuleBase ParseStep();
}
