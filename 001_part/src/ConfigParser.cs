/*
 * Parses a brace-structured configuration text into a tree of ConfigNode objects, all at
 * construction time. ReadToken splits the text into tokens, keeping one token of lookahead in the
 * token field and the text of the last Value in tokenValue. ParseBody reads entries of the form
 * name = value; into the node's Values, and reads name { ... } into a child node, with ParseBlock
 * recursing for nested braces. Errors throw InvalidDataException instead of returning a partial
 * tree.
 */
using System;

using System.Text;
using System.IO;


internal sealed class ConfigParser {
    private enum TokenKind {
        Value,
        OpenBrace,	// {
        CloseBrace,	// }
        Equals,	// =
        SemiColon,	// ;
        EOF
    }

    private ConfigNode root;
    private TokenKind token;
    private string tokenValue;
    private TextCursor cursor;
    private StringBuilder buffer = new StringBuilder();

    public ConfigParser(string text) {
        this.cursor = new TextCursor(text);
        // The first token must be read before parsing, since every parse method inspects the
        // current token.
        this.NextToken();
        this.ParseRoot();
    }

    public ConfigNode GetRoot() { return this.root; }
    public void SetRoot(ConfigNode node) { this.root = node; }

    private void ParseRoot() {
        this.SetRoot(new ConfigNode(string.Empty));
        this.ParseBody(this.GetRoot());
        // Require rather than Expect, because nothing follows the end; a stray closing brace at
        // top level stops ParseBody and fails here.
        this.Require(TokenKind.EOF);
    }

    private void ParseBlock(ConfigNode node) {
        this.Expect(TokenKind.OpenBrace);
        this.ParseBody(node);
        this.Expect(TokenKind.CloseBrace);
    }

    private void ParseBody(ConfigNode node) {
        // Any Value token can be a name, including a quoted string or a number. A repeated name
        // overwrites the earlier value, while repeated blocks are all kept in order.
        while (this.token == TokenKind.Value) {
            var name = tokenValue;
            this.NextToken();
            if (this.token == TokenKind.Equals) {
                this.NextToken();
                this.Require(TokenKind.Value);
                node.Values[name] = tokenValue;
                this.NextToken();
                this.Expect(TokenKind.SemiColon);
            } else {
                var child = new ConfigNode(name);
                this.ParseBlock(child);
                node.Children.Add(child);
            }
        }
    }

    private void Require(TokenKind kind) {
        if (this.token != kind) {
            throw new InvalidDataException(string.Format(StringTable.Get(-695671934), kind, this.token));
        }
    }

    /// <summary>
    /// Expect checks and then consumes; Require only checks and leaves the token in place.
    /// </summary>
    private void Expect(TokenKind kind) { this.Require(kind); this.NextToken(); }

    private TokenKind NextToken() { this.token = this.ReadToken(); return this.token; }

    private TokenKind ReadToken() {
        this.cursor.SkipWhitespace();
        if (this.cursor.IsAtEnd()) {
            return TokenKind.EOF;
        }
        var c = this.cursor[0];

        switch (c) {
            case '{':
                this.cursor++;
                return TokenKind.OpenBrace;
            case '}':
                this.cursor++;
                return TokenKind.CloseBrace;
            case '=':
                this.cursor++;
                return TokenKind.Equals;
            case ';':
                this.cursor++;
                return TokenKind.SemiColon;
        }

        if (IsIdentifierStart(this.cursor[0])) {
            int start = this.cursor.GetPosition();
            this.cursor++;
            while (IsIdentifierChar(this.cursor[0])) {
                this.cursor++;
            }
            this.tokenValue = this.cursor.Substring(start, this.cursor.GetPosition());
            return TokenKind.Value;
        }

        // A quoted string yields its unescaped content, and the quotes are not part of tokenValue.
        if (this.cursor[0] == '"') {
            this.cursor++;
            this.buffer.Length = 0;

            while (this.cursor[0] != '"') {
                if (this.cursor.IsAtEnd()) {
                    throw new InvalidDataException(StringTable.Get(-695671817));
                }
                // Only the escapes listed below are accepted; any other character after a
                // backslash throws.
                if (this.cursor[0] == '\\') {
                    this.cursor++;
                    switch (this.cursor[0]) {
                        case 'r': this.buffer.Append('\r'); break;
                        case 'n': this.buffer.Append('\n'); break;
                        case 't': this.buffer.Append('\t'); break;
                        case '"': this.buffer.Append('"'); break;
                        case '\'': this.buffer.Append('\''); break;
                        case '\\': this.buffer.Append('\\'); break;
                        case '0': this.buffer.Append('\0'); break;
                        default: throw new InvalidDataException(StringTable.Get(-695671855));
                    }
                    this.cursor++;
                } else {
                    this.buffer.Append(this.cursor[0]);
                    this.cursor++;
                }
            }
            // Consumes the closing quote so the next token starts after it.
            this.cursor++;
            this.tokenValue = this.buffer.ToString();
            return TokenKind.Value;
        }

        // A number is a run of digits and dots after an optional leading '-' or '.', kept as text
        // without conversion. Identifiers are tried first, so a token that starts with a letter is
        // never read as a number.
        if (this.cursor[0] == '-' || IsDigit(this.cursor[0]) || this.cursor[0] == '.') {
            int start = this.cursor.GetPosition();
            this.cursor++;
            while (IsDigit(this.cursor[0]) || this.cursor[0] == '.') {
                this.cursor++;
            }
            this.tokenValue = this.cursor.Substring(start, this.cursor.GetPosition());
            return TokenKind.Value;
        }

        throw new InvalidDataException(string.Format(StringTable.Get(-695672825), this.cursor[0]));
    }

    // identifiers start with a letter or underscore
    private static bool IsIdentifierStart(char c) {
        return c == '_' || c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z';
    }

    // after first letter identifiers can contains letters digits or underscores
    private static bool IsIdentifierChar(char c) {
        return c >= '0' && c <= '9' || IsIdentifierStart(c);
    }

    private static bool IsDigit(char c) { return c >= '0' && c <= '9'; }

}
