using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Turns template text into tokens in one of two modes. In content mode, raw text up to a
/// tag-opening '{' is one content token. In tag mode, operators, names, numbers and strings are
/// scanned one at a time. A '}' or {else} switches back to content mode.
/// </summary>
internal sealed class TemplateLexer
{
    /// <summary>
    /// Filled once by the static constructor from TokenKind names. It is public and writable, so a
    /// change affects every lexer.
    /// </summary>
    public static Dictionary<string, TokenKind> KeywordMap;
    /// <summary>
    /// Shared by every ReadString call on this instance, which clears it before use.
    /// </summary>
    private System.Text.StringBuilder _sb = new System.Text.StringBuilder();

    private TextCursor _cursor;
    /// <summary>
    /// Starts true. An opening tag clears it, and '}' or {else} sets it again. Closing tags leave
    /// it true.
    /// </summary>
    private bool _contentMode;

    /// <summary>
    /// The last token that was read
    /// </summary>
    private TokenKind _currentToken;

    /// <summary>
    /// Text of identifiers
    /// </summary>
    private string _identifier;

    /// <summary>
    /// Position in the input stream of the current token
    /// </summary>
    private int _tokenStart;
    /// <summary>
    /// Advance sets this to -1 first. A value of -1 afterwards means no scanner set an end, so the
    /// token ends at the cursor.
    /// </summary>
    private int _tokenEnd;


    /// <summary>
    /// The literal of literal or constant value tokens
    /// </summary>
    private object _literal;

    static TemplateLexer()
    {
        InitKeywords();
    }

    public TemplateLexer(TextCursor cursor)
    {
        _cursor = cursor;
        // A template begins as content, so text before the first tag becomes a content token.
        _contentMode = true;
        // Reads the first token, so CurrentToken and Expect work without a prior Advance.
        Advance();
    }

    /// <summary>
    /// Create a checkpoint and return it.
    /// </summary>
    /// <returns>Lexer checkpoint object</returns>

    public LocationLabel SaveState()
    {
        // Records where the current token starts, and RestoreState rescans from there. The token
        // is rebuilt, not stored.
        return new LocationLabel
        {
            Cursor = _cursor,
            Position = _tokenStart,
            Owner = CurrentToken()
        };
    }

    /// <summary>
    /// Roll back to a previously saved checkpoint
    /// </summary>
    /// <param name="checkpoint"></param>

    public void RestoreState(LocationLabel checkpoint)
    {
        // Content mode is not part of the checkpoint. The rescan uses whatever mode is current, so
        // restore in the mode the checkpoint was taken in.
        _cursor.SetPosition(checkpoint.Position);
        Advance();
    }

    /// <summary>
    /// Convert an elvis token to a string
    /// </summary>
    /// <param name="token">The token</param>
    /// <returns>String representation of the token</returns>
    public static string TokenName(TokenKind token)
    {
        switch (token)
        {
            case TokenKind.eof:
                return StringDecoder.GetString(1409889533);
            case TokenKind.add:
                return StringDecoder.GetString(1410048805);
            case TokenKind.subtract:
                return StringDecoder.GetString(1410057326);
            case TokenKind.multiply:
                return StringDecoder.GetString(1410059537);
            case TokenKind.divide:
                return StringDecoder.GetString(1410052225);
            case TokenKind.modulus:
                return StringDecoder.GetString(1410011700);
            case TokenKind.compareEQ:
                return StringDecoder.GetString(1410028997);
            case TokenKind.compareNE:
                return StringDecoder.GetString(1410029004);
            case TokenKind.compareLT:
                return StringDecoder.GetString(1410029019);
            case TokenKind.compareLE:
                return StringDecoder.GetString(1410029027);
            case TokenKind.compareGT:
                return StringDecoder.GetString(1410029034);
            case TokenKind.compareGE:
                return StringDecoder.GetString(1410029042);
            case TokenKind.logicalNot:
                return StringDecoder.GetString(1410028982);
            case TokenKind.logicalOr:
                return StringDecoder.GetString(1409890067);
            case TokenKind.logicalAnd:
                return StringDecoder.GetString(1409890074);
            case TokenKind.question:
                return StringDecoder.GetString(1410056866);
            case TokenKind.colon:
                return StringDecoder.GetString(1410027615);
            case TokenKind.comma:
                return StringDecoder.GetString(1410030788);
            case TokenKind.openRound:
                return StringDecoder.GetString(1410061844);
            case TokenKind.closeRound:
                return StringDecoder.GetString(1410061852);
            case TokenKind.openBrace:
                return StringDecoder.GetString(1409964431);
            case TokenKind.closeBrace:
                return StringDecoder.GetString(1409964439);
            case TokenKind.period:
                return StringDecoder.GetString(1410061836);
            case TokenKind.equals:
                return StringDecoder.GetString(1410014117);
            case TokenKind.bitwiseNot:
                return StringDecoder.GetString(1409890081);
            case TokenKind.bitwiseAnd:
                return StringDecoder.GetString(1410059529);
            case TokenKind.bitwiseOr:
                return StringDecoder.GetString(1409970651);
            case TokenKind.bitwiseXor:
                return StringDecoder.GetString(1409890089);
            case TokenKind.shl:
                return StringDecoder.GetString(1409890097);
            case TokenKind.shr:
                return StringDecoder.GetString(1409890104);
            default:
                string name = token.ToString();
                // Kinds with no fixed spelling use their enum name. Keyword kinds drop their
                // three-character prefix.
                if (name.StartsWith(StringDecoder.GetString(1409890119)))
                {
                    return name.Substring(3);
                }
                return name;
        }
    }

    /// <summary>
    /// Get the last token as a string
    /// </summary>
    /// <returns>The string of the last token.</returns>

    public string DescribeCurrent()
    {
        TokenKind token = CurrentToken();
        if (token == TokenKind.identifier || token == TokenKind.literal)
        {
            // Identifiers and literals also show their source text, because the kind alone doesn't
            // say which one was found.
            return string.Format(StringDecoder.GetString(1409890125), TokenName(CurrentToken()), CurrentText());
        }
        return string.Format(StringDecoder.GetString(1409890147), TokenName(CurrentToken()));
    }

    /// <summary>
    /// Get the last token
    /// </summary>
    /// <value>The last token returned by NextToken</value>

    public TokenKind CurrentToken()
    {
        return _currentToken;
    }

    /// <summary>
    /// Is the last token a real token (as opposed to eof)?
    /// </summary>
    /// <returns>True if the last token is a real token</returns>

    public bool HasCurrentToken()
    {
        return _currentToken != TokenKind.eof;
    }

    /// <summary>
    /// Returns the stream offset of the current token
    /// </summary>
    /// <value>The starting offset of the current token</value>

    public int TokenStart()
    {
        return _tokenStart;
    }

    /// <summary>
    /// Return the line number of the current token
    /// </summary>
    /// <returns>Line number</returns>

    public int TokenLine()
    {
        int col;
        // LocateLine gives the column through col. Only the line is wanted here.
        return _cursor.LocateLine(_tokenStart, out col);
    }

    /// <summary>
    /// Return the column number of the current token
    /// </summary>
    /// <returns>The column number</returns>

    public int TokenColumn()
    {
        int col;

        _cursor.LocateLine(_tokenStart, out col);
        return col;
    }

    /// <summary>
    /// Return the line and column number for a given offset
    /// </summary>
    /// <param name="offset">The stream offset</param>
    /// <param name="col">Returns the column number</param>
    /// <returns>The line number</returns>

    public int LineColumnOf(int offset, out int col)
    {
        return _cursor.LocateLine(offset, out col);
    }

    /// <summary>
    /// Convert the current token to its string value
    /// </summary>
    /// <returns>The string value</returns>

    public string CurrentText()
    {
        // This is the raw source of the token, so a string literal keeps its quotes and escapes.
        // TokenValue holds the decoded value.
        return _cursor.Slice(_tokenStart, _tokenEnd - _tokenStart);
    }

    /// <summary>
    /// Get the literal value from the last literal token
    /// </summary>
    /// <returns>The value of the last token</returns>

    public object TokenValue()
    {
        return _literal;
    }

    /// <summary>
    /// Get the last identifier string
    /// </summary>
    /// <returns>The last identifier string</returns>

    public string TokenTextValue()
    {
        return _identifier;
    }

    /// <summary>
    /// Move past the current token if it matches.
    /// </summary>
    /// <returns>True if the token matched</returns>

    public bool Accept(TokenKind token)
    {
        // Ignore if doesn't match
        if (CurrentToken() != token)
        {
            return false;
        }

        // Move to next and return
        Advance();
        return true;
    }

    /// <summary>
    /// Skip trailing blanks and the line break following a tag
    /// </summary>

    public void SkipSpaces()
    {
        // Saved so the blanks can be given back when no line break follows. A tag alone on its
        // line swallows its line ending, while a tag followed by more text keeps the spacing.
        int pos = _cursor.GetPosition();

        // Skip blanks
        _cursor.TrySkipBlanks();

        // Restore if not followed by a line break
        if (!_cursor.TryReadNewline())
        {
            _cursor.SetPosition(pos);
        }
    }

    /// <summary>
    /// SkipSpaces must run before Advance. Advance scans the next content token from the cursor, so
    /// an unconsumed line break would begin that content.
    /// </summary>
    public void ExpectCloseBrace()
    {
        // Skip trailing line break
        Expect(TokenKind.closeBrace);
        SkipSpaces();

        // Move next
        Advance();
    }

    public void ExpectAndAdvance(TokenKind token)
    {
        // Validate
        Expect(token);

        // Move to next
        Advance();
    }

    /// <summary>
    /// Validate the current token
    /// </summary>
    /// <param name="token">The expected token</param>

    public void Expect(TokenKind token)
    {
        // Validate
        if (CurrentToken() != token)
        {
            throw new LoadException(string.Format(StringDecoder.GetString(1409890159), TokenName(token), DescribeCurrent()), this);
        }
    }

    /// <summary>
    /// Move to the next token and return it
    /// </summary>
    /// <returns>The new token</returns>

    public TokenKind Advance()
    {
        // Skip comments
        _tokenEnd = -1;
        // Comments are scanned like tokens but never surface. Scanning repeats until a kind other
        // than comment.
        do
        {
            _currentToken = NextToken();
        } while (_currentToken == TokenKind.comment);

        // Only some scanners set an end short of the cursor, such as content trimmed before a
        // tag's blanks.
        if (_tokenEnd == -1)
        {
            _tokenEnd = _cursor.GetPosition();
        }

        return _currentToken;
    }

    /// <summary>
    /// Decides whether a '{' in content opens a tag. The cursor is left where it was on every path.
    /// </summary>
    public bool LooksLikeTag()
    {
        // Single curly not followed by slash must be an unescape
        if (_cursor.PeekChar() != '{')
        {
            return false;
        }

        // Can't be an escape following by a slash because that's also what closing scopes start with
        if (_cursor.PeekAhead(1) == '/')
        {
            return true;
        }

        // Remember position
        int pos = _cursor.GetPosition();

        // Try to get the identifier
        _cursor.Advance(1);
        _cursor.TrySkipWhitespace();
        string name = null;
        if (!_cursor.TryReadName(ref name))
        {
            // Put the cursor back so the caller's scan is undisturbed.
            _cursor.SetPosition(pos);
            return false;
        }
        // Restore position
        _cursor.SetPosition(pos);

        // Must be an if, foreach, using or else keyword
        TokenKind kind = FindKeyword(name);
        // Only these kinds trim the blanks before the brace in NextToken. Any other '{' still ends
        // the content, but its blanks stay in it.
        if (kind == TokenKind.kw_if || kind == TokenKind.kw_foreach || kind == TokenKind.kw_using || kind == TokenKind.kw_else)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Move to the next token and return it
    /// </summary>
    /// <returns>The new token</returns>

    public TokenKind NextToken()
    {
        // End of stream?
        if (_cursor.IsAtEnd())
        {
            // End of input ends the scan in either mode. In content mode, everything up to the
            // next '{' is one token. Comments are returned here and filtered out by Advance.
            return TokenKind.eof;
        }

        // Content till next token?
        if (_contentMode && _cursor.PeekChar() != '{')
        {
            // Remember where we are
            MarkTokenStart();

            // Scan to the next open curly
            if (!_cursor.SeekChar('{'))
            {
                // No more directives, take the rest
                _cursor.SkipToEnd();
                // Text with no further '{' runs to the end of input as one content token.
                _tokenEnd = _cursor.GetPosition();

                // Ok
                return TokenKind.content;
            }

            // Is this a {{ escape?
            if (_cursor.SeekChar('{'))
            {
                if (_cursor.PeekAhead(1) == '\\' || char.IsWhiteSpace(_cursor.PeekAhead(1)))
                {
                    // The token ends just after the first brace. A backslash after it is dropped.
                    // A whitespace character is kept and starts the next content token.
                    _tokenEnd = _cursor.GetPosition() + 1;
                    _cursor.Advance(_cursor.PeekAhead(1) == '\\' ? 2 : 1);
                    return TokenKind.content;
                }
            }

            // Is this an unescape?
            if (LooksLikeTag())
            {
                // Scan backwards to find any whitespace before the open curly
                int pos = _cursor.GetPosition();
                // Blanks just before a tag brace are left out of the content, so an indented tag
                // line doesn't emit its indentation. The cursor then goes back to the brace.
                while (TextCursor.IsBlank(_cursor.PeekAhead(-1)))
                {
                    _cursor.Advance(-1);
                }

                // Return token before the whitespace
                _tokenEnd = _cursor.GetPosition();

                // Restore position
                _cursor.SetPosition(pos);

                return TokenKind.content;
            }

            // Content ends at the open curly
            _tokenEnd = _cursor.GetPosition();

            // Return raw
            return TokenKind.content;
        }

        // Skip whitespace
        _cursor.TrySkipWhitespace();
        // Whitespace may run to the end of input, so the end is tested again after the skip.
        if (_cursor.IsAtEnd())
        {
            return TokenKind.eof;
        }

        // Remember where we are
        _tokenStart = _cursor.GetPosition();

        // Get the character
        char first = _cursor.PeekChar();

        // Number?
        if (first >= '0' && first <= '9')
        {
            return ReadNumber();
        }

        // Identifier or keyword?
        if (IsIdentifierStart(first))
        {
            ReadIdentifier();
            return FindKeyword(_identifier);
        }

        switch (first)
        {
            // A '.' followed by a digit starts a number such as .5. The cursor steps back so
            // ReadNumber sees the period.
            case '.':

                // Number?
                _cursor.Advance(1);
                if (_cursor.PeekChar() >= '0' && _cursor.PeekChar() <= '9')
                {
                    _cursor.Advance(-1);
                    return ReadNumber();
                }
                return TokenKind.period;

            case '/':

                // Skip '/'
                _cursor.Advance(1);

                switch (_cursor.PeekChar())
                {
                    case '*':
                        {
                            // Skip '*'
                            _cursor.Advance(1);

                            // Scan for end comment
                            _cursor.MarkStart();

                            // Move past '*/'
                            if (!_cursor.SeekString(StringDecoder.GetString(1409890207)))
                            {
                                // Error
                                _cursor.SetPosition(_tokenStart);
                                // The cursor is reset to the comment start, so the error reports
                                // where the comment began.
                                throw new LoadException(StringDecoder.GetString(1409890214), this);
                            }

                            // Save the comment string
                            _identifier = _cursor.TakeMarked();

                            // Skip trailing '/'
                            _cursor.Advance(2);
                            // The comment text is kept in _identifier. Advance never returns this
                            // token.
                            return TokenKind.comment;
                        }
                    case '/':

                        // Skip '/'
                        _cursor.Advance(1);

                        // Find end of line
                        _cursor.MarkStart();
                        _cursor.SkipToLineEnd();

                        // Save the comment string
                        _identifier = _cursor.TakeMarked();
                        return TokenKind.comment;
                }
                // A lone '/' that starts no comment is division. The cursor is already past it.
                return TokenKind.divide;

            case '+':
                _cursor.Advance(1);
                return TokenKind.add;

            case '-':
                _cursor.Advance(1);
                return TokenKind.subtract;

            case '*':
                _cursor.Advance(1);
                return TokenKind.multiply;

            case '%':
                _cursor.Advance(1);
                return TokenKind.modulus;

            case '<':
                {
                    _cursor.Advance(1);
                    char ch = _cursor.PeekChar();
                    // Longest match first: '<<' and '<=' are tried before a plain '<'. The same
                    // order applies to '>'.
                    if (ch == '<')
                    {
                        _cursor.Advance(1);
                        return TokenKind.shl;
                    }
                    if (ch == '=')
                    {
                        _cursor.Advance(1);
                        return TokenKind.compareLE;
                    }
                    return TokenKind.compareLT;
                }
            case '>':
                {
                    _cursor.Advance(1);
                    char ch = _cursor.PeekChar();
                    if (ch == '>')
                    {
                        _cursor.Advance(1);
                        return TokenKind.shr;
                    }
                    if (ch == '=')
                    {
                        _cursor.Advance(1);
                        return TokenKind.compareGE;
                    }
                    return TokenKind.compareGT;
                }
            case '{':

                // Should never encounter '{' here
                if (!_contentMode)
                {
                    throw new LoadException(StringDecoder.GetString(1409890260), this);
                }
                _cursor.Advance(1);

                // Closing tag?
                if (_cursor.PeekChar() == '/')
                {
                    // Move past '/'
                    _cursor.Advance(1);

                    _cursor.TrySkipWhitespace();
                    if (!ReadIdentifier())
                    {
                        throw new LoadException(StringDecoder.GetString(1409889796), this);
                    }

                    TokenKind closeToken;
                    // Only foreach, if and using can be closed. {/else}, {/meta} or any other name
                    // is an error.
                    switch (FindKeyword(_identifier))
                    {
                        case TokenKind.kw_foreach:
                            closeToken = TokenKind.closeForEach;
                            break;
                        case TokenKind.kw_if:
                            closeToken = TokenKind.closeIf;
                            break;
                        case TokenKind.kw_using:
                            closeToken = TokenKind.closeUsing;
                            break;
                        default:
                            throw new LoadException(StringDecoder.GetString(1409889838), this);
                    }

                    _cursor.TrySkipWhitespace();
                    // The closing tag is consumed whole, including its '}'. Content mode stays on
                    // and no closeBrace token follows.
                    if (!_cursor.TryMatchChar('}'))
                    {
                        throw new LoadException(StringDecoder.GetString(1409889873), this);
                    }

                    // Skip trailing line break
                    SkipSpaces();

                    // Close
                    return closeToken;
                }

                // Toggle content mode
                _contentMode = false;

                // Get the following keyword
                _cursor.TrySkipWhitespace();
                // If the word is not a tag keyword, the cursor returns here so the word is scanned
                // again as an ordinary token after openBrace.
                int restorePoint = _cursor.GetPosition();
                if (ReadIdentifier())
                {
                    switch (FindKeyword(_identifier))
                    {
                        // The keyword is consumed with the brace. The rest of the tag, up to '}',
                        // is scanned as ordinary tokens.
                        case TokenKind.kw_foreach:
                            return TokenKind.openForEach;

                        case TokenKind.kw_if:
                            return TokenKind.openIf;

                        case TokenKind.kw_using:
                            return TokenKind.openUsing;

                        // {else}, must be a keyword
                        case TokenKind.kw_else:
                            // {else} is complete in one token. Its '}' is consumed here and
                            // content mode is restored, so no closeBrace follows.
                            _cursor.TrySkipWhitespace();
                            if (!_cursor.TryMatchChar('}'))
                            {
                                throw new LoadException(StringDecoder.GetString(1409889904), this);
                            }
                            SkipSpaces();
                            _contentMode = true;
                            return TokenKind.Else;

                        case TokenKind.kw_meta:
                            return TokenKind.openMeta;
                    }

                    _cursor.SetPosition(restorePoint);
                }

                // Any other '{' opens an expression tag. The parser sees openBrace now and
                // closeBrace at its '}'.
                return TokenKind.openBrace;

            case '}':

                // Scan next token from text
                _cursor.Advance(1);
                // The next scan treats the text after '}' as content.
                _contentMode = true;
                return TokenKind.closeBrace;

            case '(':
                _cursor.Advance(1);
                return TokenKind.openRound;

            case ')':
                _cursor.Advance(1);
                return TokenKind.closeRound;

            case '&':
                if (_cursor.PeekAhead(1) == '&')
                {
                    _cursor.Advance(2);
                    return TokenKind.logicalAnd;
                }
                _cursor.Advance(1);
                return TokenKind.bitwiseAnd;

            case '^':
                _cursor.Advance(1);
                return TokenKind.bitwiseXor;

            case '|':
                if (_cursor.PeekAhead(1) == '|')
                {
                    _cursor.Advance(2);
                    return TokenKind.logicalOr;
                }

                _cursor.Advance(1);
                return TokenKind.bitwiseOr;

            case '!':
                _cursor.Advance(1);
                if (_cursor.PeekChar() == '=')
                {
                    _cursor.Advance(1);
                    return TokenKind.compareNE;
                }
                return TokenKind.logicalNot;

            case '=':
                _cursor.Advance(1);
                if (_cursor.PeekChar() == '=')
                {
                    _cursor.Advance(1);
                    return TokenKind.compareEQ;
                }
                return TokenKind.equals;

            case '~':
                _cursor.Advance(1);
                return TokenKind.bitwiseNot;

            case '?':
                _cursor.Advance(1);
                return TokenKind.question;

            case ':':
                _cursor.Advance(1);
                return TokenKind.colon;

            case ',':
                _cursor.Advance(1);
                return TokenKind.comma;

            // String literal?
            case '"':
            case '\'':
                return ReadString();

            default:
                // Any character not handled above is an error in tag mode.
                throw new LoadException(string.Format(StringDecoder.GetString(1409889953), _cursor.PeekChar()), this);
        }
    }

    private void MarkTokenStart()
    {
        _tokenStart = _cursor.GetPosition();
    }

    /// <summary>
    /// Reads a literal in single or double quotes, closed by the same quote it opened with. A
    /// string can't span lines: reaching a line end before the closing quote is an error. The
    /// decoded text goes to _literal.
    /// </summary>
    private TokenKind ReadString()
    {
        // Remember the delimiter
        char delimiter = _cursor.PeekChar();

        // Skip string delimiter
        _cursor.Advance(1);

        // Create string
        _sb.Length = 0;
        while (!_cursor.AtLineEnd())
        {
            // Get the next character
            char current = _cursor.PeekChar();

            // End of the string?
            if (current == delimiter)
            {
                // Finished
                break;
            }

            // Escape sequences
            if (current == '\\')
            {
                // Get the escaped character
                _cursor.Advance(1);

                // Octal sequence?
                if (OctalDigit(_cursor.PeekChar()) >= 0)
                {
                    // Parse octal sequence
                    int octal = 0;
                    // Reads up to three octal digits and stops early at a non-octal character. For
                    // example, \101 gives 65 and \0 gives 0. Three digits reach up to \777, which
                    // is 511.
                    for (int i = 0; i < 3; i++)
                    {
                        int digit = OctalDigit(_cursor.PeekChar());
                        if (digit < 0)
                        {
                            break;
                        }

                        octal = octal * 8 + digit;
                        _cursor.Advance(1);
                    }

                    // Save it
                    _sb.Append((char)octal);
                    continue;
                }

                // The next character
                char escaped = _cursor.PeekChar();

                // The backslashed character
                switch (escaped)
                {
                    case 'b':
                        _sb.Append('\b');
                        break;

                    case 'f':
                        _sb.Append('\f');
                        break;

                    case 'n':
                        _sb.Append('\n');
                        break;

                    case 'r':
                        _sb.Append('\r');
                        break;

                    case 't':
                        _sb.Append('\t');
                        break;

                    case 'x':
                        {
                            // Skip the x
                            _cursor.Advance(1);

                            // Parse 2 hex digits
                            int value = 0;
                            // Exactly two hex digits are required. For example, \x41 gives 65. A
                            // non-hex character before the second digit is an error.
                            for (int i = 0; i < 2; i++)
                            {
                                int digit = HexDigit(_cursor.PeekChar());
                                if (digit < 0)
                                {
                                    throw new LoadException(string.Format(StringDecoder.GetString(1409890006), _cursor.PeekChar()), this);
                                }

                                value = value * 16 + digit;

                                _cursor.Advance(1);
                            }

                            _sb.Append((char)value);
                            // Skips the shared Advance below, because the digits were already
                            // consumed.
                            continue;
                        }

                    case 'u':
                        {
                            // Skip the u
                            _cursor.Advance(1);

                            // Parse 4 hex digits
                            int value = 0;
                            for (int i = 0; i < 4; i++)
                            {
                                int digit = HexDigit(_cursor.PeekChar());
                                if (digit < 0)
                                {
                                    throw new LoadException(string.Format(StringDecoder.GetString(1409890006), _cursor.PeekChar()), this);
                                }

                                value = value * 16 + digit;

                                _cursor.Advance(1);
                            }

                            _sb.Append((char)value);
                            continue;
                        }

                    default:
                        // Any other escaped character stands for itself, so \\ gives a backslash
                        // and \" gives a quote.
                        _sb.Append(_cursor.PeekChar());
                        break;
                }

                // Move past escape
                _cursor.Advance(1);
            }
            else
            {
                // Normal data character
                _sb.Append(current);
                _cursor.Advance(1);
            }
        }

        // Closing quote?
        if (_cursor.PeekChar() != delimiter)
        {
            // Failed
            _cursor.SetPosition(_tokenStart);
            // The cursor goes back to the opening quote, so the error points at the start of the
            // string.
            throw new LoadException(StringDecoder.GetString(1409886487), this);
        }

        // Skip closing quote
        _cursor.Advance(1);

        // Convert to a string
        _literal = _sb.ToString();
        return TokenKind.literal;
    }

    /// <summary>
    /// Check if a string is a valid identifier
    /// </summary>
    /// <param name="value">The value to check</param>
    /// <returns>True if valid</returns>
    public static bool IsIdentifier(string value)
    {
        // Check not empty
        if (string.IsNullOrEmpty(value))
            return false;

        // First char
        if (!IsIdentifierStart(value[0]))
            return false;

        // Rest
        for (int i = 1; i < value.Length; i++)
        {
            if (!IsIdentifierPart(value[i]))
                return false;
        }

        // Ok
        return true;
    }

    /// <summary>
    /// Check if a character is a valid initial identifier character
    /// </summary>
    /// <param name="value">The character to check</param>
    /// <returns>True if it is valid</returns>

    public static bool IsIdentifierStart(char value)
    {
        // Only ASCII letters, '_' and '$' are accepted. Digits may follow but never start a name,
        // so a leading digit always means a number.
        return (value >= 'a' && value <= 'z') || (value >= 'A' && value <= 'Z') || (value == '_') || (value == '$');
    }

    /// <summary>
    /// Check if a character is a valid following identifier character
    /// </summary>
    /// <param name="value">The character to check</param>
    /// <returns>True if it is valid</returns>

    public static bool IsIdentifierPart(char value)
    {
        if (IsIdentifierStart(value))
        {
            return true;
        }

        if (value >= '0' && value <= '9')
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Read an identifier
    /// </summary>

    public bool ReadIdentifier()
    {
        // Mark the start
        _cursor.MarkStart();

        // First char must be alpha
        if (!IsIdentifierStart(_cursor.PeekChar()))
        {
            // Nothing is consumed when the first character can't start a name, so callers can try
            // other readings.
            return false;
        }

        // Come and get it
        _cursor.Advance(1);

        // That's as far as we go
        while (IsIdentifierPart(_cursor.PeekChar()))
        {
            _cursor.Advance(1);
        }

        // Got it
        _identifier = _cursor.TakeMarked();
        return true;
    }

    /// <summary>
    /// Initialize the keywords table
    /// </summary>

    private static void InitKeywords()
    {
        // Keywords come from TokenKind names with the prefix. Adding such an enum member adds a
        // keyword with no other change.
        KeywordMap = new Dictionary<string, TokenKind>();

        // Add all keywords
        string[] names = System.Enum.GetNames(typeof(TokenKind));
        // GetNames and GetValues return entries in the same order, so index i pairs a name with
        // its value.
        var values = System.Enum.GetValues(typeof(TokenKind));
        for (int i = 0; i < names.Length; i++)
        {
            // Keywords start with 'kw_' prefix
            if (names[i].StartsWith(StringDecoder.GetString(1409890119)))
            {
                KeywordMap.Add(names[i].Substring(3), (TokenKind)values.GetValue(i));
            }
        }
    }


    /// <summary>
    /// Three words become literal tokens and set _literal to true, false or null as a side effect.
    /// Anything else is a keyword or an identifier, matched case-sensitively.
    /// </summary>
    private TokenKind FindKeyword(string word)
    {
        if (word == StringDecoder.GetString(1410028287))
        {
            _literal = true;
            return TokenKind.literal;
        }
        if (word == StringDecoder.GetString(1410028804))
        {
            _literal = false;
            return TokenKind.literal;
        }
        if (word == StringDecoder.GetString(1409958926))
        {
            _literal = null;
            return TokenKind.literal;
        }

        // Is it a keyword?
        TokenKind kind;
        if (KeywordMap.TryGetValue(word, out kind))
        {
            return kind;
        }

        // Nope, must be an identifier
        return TokenKind.identifier;
    }

    /// <summary>
    /// Check if a string is a keyword
    /// </summary>
    /// <param name="value">The string to check</param>
    /// <returns>True if the string is a keyword</returns>

    public static bool IsKeyword(string value)
    {
        return value == StringDecoder.GetString(1410028287) || value == StringDecoder.GetString(1410028804) || KeywordMap.ContainsKey(value);
    }

    /// <summary>
    /// Scans hex (0x), octal (leading 0), decimal and floating numbers. Integers take the narrowest
    /// of int, uint, long and ulong, and a u or l suffix forces the type. Floating values are
    /// always double.
    /// </summary>
    public TokenKind ReadNumber()
    {
        // Record where it began
        int start = _cursor.GetPosition();

        int numberBase = 10;

        // Hex number?
        if (_cursor.PeekChar() == '0' && (_cursor.PeekAhead(1) == 'x' || _cursor.PeekAhead(1) == 'X'))
        {
            // Skip the 0[x|X]
            _cursor.Advance(2);
            // start moves past the 0x, so the conversion sees only the digits.
            numberBase = 16;

            // Record start of actual number
            start = _cursor.GetPosition();

            // Scan hex digits
            while (HexDigit(_cursor.PeekChar()) >= 0)
            {
                _cursor.Advance(1);
            }
        }
        else if (_cursor.PeekChar() == '0')
        {
            // Skip leading zero's
            while (_cursor.PeekChar() == '0')
            {
                _cursor.Advance(1);
            }

            // Octal?
            if (_cursor.PeekChar() != '.' && _cursor.PeekChar() != 'e' && _cursor.PeekChar() != 'E')
            {
                // After skipping leading zeros, the rest is octal unless '.', 'e' or 'E' follows.
                // For example, 017 is 15, and a lone 0 is octal 0.
                numberBase = 8;
                while (OctalDigit(_cursor.PeekChar()) >= 0)
                {
                    _cursor.Advance(1);
                }
            }
        }

        // Also reached for 0.5 or 0e3, whose zeros were skipped above.
        if (numberBase == 10)
        {
            // Skip leading digits
            while (DecimalDigit(_cursor.PeekChar()) >= 0)
            {
                _cursor.Advance(1);
            }

            // Decimal point or exponent means it's a floating point number
            if (_cursor.PeekChar() == '.' && DecimalDigit(_cursor.PeekAhead(1)) >= 0)
            {
                // A point counts only when a digit follows, so 1.x is the integer 1 followed by a
                // period. numberBase 0 marks a floating value.
                numberBase = 0;

                _cursor.Advance(2);

                // Skip trailing digits
                while (DecimalDigit(_cursor.PeekChar()) >= 0)
                {
                    _cursor.Advance(1);
                }
            }

            // Exponent?
            if (_cursor.PeekChar() == 'E' || _cursor.PeekChar() == 'e')
            {
                // An exponent alone makes the number floating, so 1e3 is the double 1000.
                numberBase = 0;

                _cursor.Advance(1);

                // Optional exponent sign
                if (_cursor.PeekChar() == '+' || _cursor.PeekChar() == '-')
                {
                    _cursor.Advance(1);
                }

                // Skip exponent digits
                while (DecimalDigit(_cursor.PeekChar()) >= 0)
                {
                    _cursor.Advance(1);
                }
            }
        }

        // Convert the matched text
        string text = _cursor.Slice(start, _cursor.GetPosition() - start);

        // Floating point
        if (numberBase == 0)
        {
            // Parse as double, since assigning doubles to single variables is a common mistake
            double d;
            // Convert it
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                // The invariant culture makes '.' the decimal separator whatever the machine's
                // locale.
                _literal = d;
            }
            else
            {
                _cursor.SetPosition(_tokenStart);
                throw new LoadException(string.Format(StringDecoder.GetString(1409886534), text), this);
            }
        }
        else
        {
            // Try convert
            try
            {
                // How about some unsigned suffix?
                ulong value = System.Convert.ToUInt64(text, numberBase);

                // Suffixes are read as u, then l. 5ul and 5l parse fully, but in 5lu the u is left
                // for the next token.
                bool isUnsigned = _cursor.TryMatchChar('u') || _cursor.TryMatchChar('U');
                bool isLong = _cursor.TryMatchChar('l') || _cursor.TryMatchChar('L');

                // Check if we need to upgrade type
                if (!isLong && ((value & 0xffffffff) != value))
                    isLong = true;

                // A value beyond 32 bits becomes long. Without a u suffix, a set top bit makes it
                // unsigned. For example, 100 is int, 0x80000000 is uint, 0x100000000 is long and
                // 0x8000000000000000 is ulong.
                if (!isUnsigned)
                {
                    // Might have to promote to unsigned anyway
                    if (isLong)
                    {
                        if ((value & 0x8000000000000000) != 0)
                            isUnsigned = true;
                    }
                    else
                    {
                        if ((value & 0x80000000) != 0)
                            isUnsigned = true;
                    }
                }

                // Save narrowest integer type
                if (isLong)
                {
                    if (isUnsigned)
                        _literal = value;
                    else
                        _literal = (long)value;
                }
                else
                {
                    if (isUnsigned)
                        _literal = (uint)value;
                    else
                        _literal = (int)value;
                }
            }
            catch (System.Exception)
            {
                // Any exception from the conversion, such as overflow past 64 bits, is reported at
                // the number's start.
                _cursor.SetPosition(_tokenStart);
                throw new LoadException(string.Format(StringDecoder.GetString(1409886597), text), this);
            }
        }

        // Ok
        return TokenKind.literal;
    }

    /// <summary>
    /// Convert a hex digit to a number
    /// </summary>
    /// <param name="value">The character to convert</param>
    /// <returns>Number 0->15, or -1 if it's not a hex digit</returns>

    private static int HexDigit(char value)
    {
        if (value >= '0' && value <= '9')
        {
            return value - '0';
        }

        // Both cases are accepted, so 'F' and 'f' both give 15.
        if (value >= 'A' && value <= 'F')
        {
            return 10 + (value - 'A');
        }

        if (value >= 'a' && value <= 'f')
        {
            return 10 + (value - 'a');
        }

        return -1;
    }

    /// <summary>
    /// Convert an octal digit to a number
    /// </summary>
    /// <param name="value">The character to convert</param>
    /// <returns>Number 0->7, or -1 if it's not a octal digit</returns>

    private static int OctalDigit(char value)
    {
        if (value >= '0' && value <= '7')
        {
            return value - '0';
        }

        return -1;
    }

    /// <summary>
    /// Convert a number digit to a number
    /// </summary>
    /// <param name="value">The character to convert</param>
    /// <returns>Number 0->9, or -1 if it's not a decimal digit</returns>

    private static int DecimalDigit(char value)
    {
        if (value >= '0' && value <= '9')
        {
            return value - '0';
        }

        return -1;
    }
}
