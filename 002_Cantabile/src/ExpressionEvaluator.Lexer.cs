/*
 * Converts expression source text into tokens, one at a time, for the parser. The constructor
 * primes the lookahead character and the first token. After that, CurrentToken, TokenText,
 * TokenPosition and, for literals, GetLiteralValue describe the current token until NextToken
 * moves on. Characters are read through Advance into _cval, with (char)0 standing for end of
 * input, and number scanning can push back one character. Whitespace and both comment forms are
 * skipped; operators, numbers, quoted strings, identifiers and the keywords var, true, false and
 * null become tokens, and any other character becomes UnknownChar.
 */
using System;
using System.IO;
using System.Text;

partial class ExpressionEvaluator
{
	public sealed class Lexer
	{
		/// <summary>
		/// This buffer is shared for the text of identifiers, numbers and strings, and each scanner
		/// clears it before use.
		/// </summary>
		StringBuilder _tokenString = new StringBuilder();
		string _code;
		int _cursor;			// index of the next char in _code
		int _tokenStart;		// index of _cval in _code
		char _cval;
		/// <summary>
		/// Holds the value of the last Literal token: a bool, null, a string, a boxed number or a
		/// NamedValue. It is meaningful only while CurrentToken is Literal.
		/// </summary>
		object _literal;

		/// <summary>
		/// This is the index in _code of the current token's first character, set after whitespace
		/// is skipped; TryParse reports it as the place where unparsed text starts.
		/// </summary>
		public int TokenPosition;
		public Token CurrentToken;
		public string TokenText;
		/// <summary>
		/// A pushed-back character, which the next Advance returns instead of reading from _code.
		/// </summary>
		private char? _ungetVal;

		/// <summary>
		/// start lets scanning begin part way into a string, as TryParse does. The two calls load
		/// the first character and then the first token, so the parser can inspect CurrentToken
		/// straight away.
		/// </summary>
		public Lexer(string code, int start = 0)
		{
			_code = code;
			_cursor = start;
			Advance();
			NextToken();
		}

		public object GetLiteralValue()
		{
			if (CurrentToken != Token.Literal)
				throw new InvalidOperationException("Only literal tokens can be retrieved as literals");
			return _literal;
		}

		/// <summary>
		/// Makes c the current character again and keeps the character it replaces, so the
		/// following Advance yields that character instead of reading on. Only one character can be
		/// held.
		/// </summary>
		private void Unget(char c)
		{
			_ungetVal = _cval;
			_cval = c;
		}

		/// <summary>
		/// Returns the new current character, which is also stored in _cval. Past the end it keeps
		/// returning (char)0, which every scanning loop treats as end of input.
		/// </summary>
		public char Advance()
		{
			if (_ungetVal.HasValue)
			{
				var r = _ungetVal.Value;
				_ungetVal = null;
				_tokenStart = _cursor - 1;
				return _cval = r;
			}

			_tokenStart = _cursor;
			if (_cursor < _code.Length)
				return _cval = _code[_cursor++];
			else
				return _cval = (char)0;
		}

		public void NextToken()
		{
			while (true)
			{
				// Skip whitespace
				while (char.IsWhiteSpace(_cval))
					Advance();

				// _cursor already points past _cval, so the current character sits at _cursor - 1.
				TokenPosition = _cursor - 1;

				// Handle next chars
				switch (_cval)
				{
					case (char)0:
						CurrentToken = Token.EOF;
						return;

					case '/':
						Advance();
						switch (_cval)
						{
							// A block comment is scanned until a '*' directly followed by '/', and
							// the lexer then moves past the '/'; end of input also ends it. The
							// continue restarts the outer loop so that whitespace is skipped and
							// the next real token is read.
							case '*':
								{
									// Comment block
									bool done = false;
									while (!done && _cval != 0)
									{
										if (_cval == '*')
										{
											Advance();
											if (_cval == '/')
												done = true;

										}
										Advance();
									}
									continue;
								}
							// A line comment runs to the next carriage return or line feed, which
							// is left for the whitespace skip.
							case '/':
								{
									// Single line comment
									Advance();
									while (_cval != 0 && _cval != '\r' && _cval != '\n')
										Advance();
									continue;
								}
						}

						// A lone '/' is division; the Advance above has already moved past it.
						CurrentToken = Token.Divide;
						return;

					case '%': 
						Advance(); 
						CurrentToken = Token.Modulus; 
						return;

					// Two-character operators are decided by looking at the next character: "&&"
					// gives LogicalAnd and a single '&' gives BitwiseAnd. The same pattern covers
					// |, =, <, > and !.
					case '&':
						Advance();
						if (_cval == '&')
						{
							Advance();
							CurrentToken = Token.LogicalAnd;
						}
						else
						{
							CurrentToken = Token.BitwiseAnd;
						}
						return;

					case '|':
						Advance();
						if (_cval == '|')
						{
							Advance();
							CurrentToken = Token.LogicalOr;
						}
						else
						{
							CurrentToken = Token.BitwiseOr;
						}
						return;

					case '^':
						Advance();
						CurrentToken = Token.BitwiseXor;
						return;

					case '~':
						Advance();
						CurrentToken = Token.BitwiseNot;
						return;

					case '=':
						Advance();
						if (_cval == '=')
						{
							Advance();
							CurrentToken = Token.CompareEQ;
						}
						else
						{
							CurrentToken = Token.Assign;
						}
						return;

					// '<' has three outcomes: "<=", "<<", or plain less-than, in which case the
					// following character is left for the next token.
					case '<':
						Advance();
						if (_cval == '=')
						{
							Advance();
							CurrentToken = Token.CompareLE;
						}
						else if (_cval == '<')
						{
							Advance();
							CurrentToken = Token.ShiftLeft;
						}
						else
						{
							CurrentToken = Token.CompareLT;
						}
						return;

					case '>':
						Advance();
						if (_cval == '=')
						{
							Advance();
							CurrentToken = Token.CompareGE;
						}
						else if (_cval == '>')
						{
							Advance();
							CurrentToken = Token.ShiftRight;
						}
						else
						{
							CurrentToken = Token.CompareGT;
						}
						return;

					case '!':
						Advance();
						if (_cval == '=')
						{
							Advance();
							CurrentToken = Token.CompareNE;
						}
						else
						{
							CurrentToken = Token.LogicalNot;
						}
						return;

					case '(':
						CurrentToken = Token.OpenRound;
						Advance();
						return;

					case ')':
						CurrentToken = Token.CloseRound;
						Advance();
						return;

					case '[':
						CurrentToken = Token.OpenSquare;
						Advance();
						return;

					case ']':
						CurrentToken = Token.CloseSquare;
						Advance();
						return;

					case '?':
						CurrentToken = Token.Ternary;
						Advance();
						return;

					case '+':
						CurrentToken = Token.Add;
						Advance();
						return;

					case '-':
						CurrentToken = Token.Subtract;
						Advance();
						return;

					case '*':
						CurrentToken = Token.Multiply;
						Advance();
						return;

					case ':':
						CurrentToken = Token.Colon;
						Advance();
						return;

					case ',':
						CurrentToken = Token.Comma;
						Advance();
						return;

					case '.':
						CurrentToken = Token.Period;
						Advance();
						return;
				}

				// Number?
				if (char.IsDigit(_cval) || _cval == '-')
				{
					// Numbers start with a digit; a leading minus is lexed as Subtract, and the
					// parser folds it into the literal.
					ParseNumber();
					return;
				}

				// String?
				if (_cval == '\"')
				{
					ParseString();
					return;
				}

				// Identifier?
				if (char.IsLetter(_cval) || _cval == '_' || _cval == '$' || _cval == '#')
				{
					// Identifiers may contain letters, digits, '_', '$' and '#'. They cannot start
					// with a digit, because digits are routed to ParseNumber first.
					_tokenString.Length = 0;
					while (char.IsLetterOrDigit(_cval) || _cval == '_' || _cval == '$' || _cval == '#')
					{
						_tokenString.Append(_cval);
						Advance();
					}

					this.TokenText = _tokenString.ToString();
					switch (this.TokenText)
					{
						case "string":
							// When string is directly followed by a quote, as in string"abc", the
							// result is a Literal whose value wraps the quoted text in a
							// NamedValue. A space before the quote leaves string as an ordinary
							// identifier.
							if (_cval == '\"')
							{
								ParseString();
								this._literal = new NamedValue((string)_literal);
								return;
							}
							break;

						case "var":
							CurrentToken = Token.Var;
							return;

						case "true":
							_literal = true;
							CurrentToken = Token.Literal;
							return;

						case "false":
							_literal = false;
							CurrentToken = Token.Literal;
							return;

						case "null":
							_literal = null;
							CurrentToken = Token.Literal;
							return;
					}
					// Names that are not keywords become Identifier tokens, with their spelling in
					// TokenText.
					CurrentToken = Token.Identifier;
					return;
				}

				// Any other character becomes UnknownChar without being consumed. No grammar rule
				// accepts this token, so parsing either raises an error or, in TryParse, stops
				// there.
				CurrentToken = Token.UnknownChar;
				return;
			}
		}

		/// <summary>
		/// Reads a quoted string starting on the opening quote and leaves the lexer on the
		/// character after the closing quote. A backslash may be followed by a quote, a backslash,
		/// /, b, f, n, r or t, or by u and exactly four hex digits. Any other escape, or reaching
		/// end of input first, throws InvalidDataException.
		/// </summary>
		private void ParseString()
		{
			_tokenString.Length = 0;
			char quoteChar = _cval;
			Advance();
			while (_cval != 0)
			{
				if (_cval == '\\')
				{
					Advance();
					switch (_cval)
					{
						case '"': _tokenString.Append('"'); break;
						case '\\': _tokenString.Append('\\'); break;
						case '/': _tokenString.Append('/'); break;
						case 'b': _tokenString.Append('\b'); break;
						case 'f': _tokenString.Append('\f'); break;
						case 'n': _tokenString.Append('\n'); break;
						case 'r': _tokenString.Append('\r'); break;
						case 't': _tokenString.Append('\t'); break;
						case 'u':
							{
								StringBuilder unicodeString = new StringBuilder();
								for (int i = 0; i < 4; i++)
								{
									Advance();
									unicodeString.Append(_cval);
								}
								// The four characters are parsed as one hexadecimal number, so a
								// non-hex character makes Convert throw.
								_tokenString.Append((char)Convert.ToUInt16(unicodeString.ToString(), 16));
							}
							break;
						default:
							throw new InvalidDataException(string.Format("Unknown escape character '{0}'", _cval));
					}
				}
				else if (_cval == quoteChar)
				{
					TokenText = _tokenString.ToString();
					_literal = TokenText;
					CurrentToken = Token.Literal;
					Advance();
					return;
				}
				else
				{
					_tokenString.Append(_cval);
				}
				Advance();				// Read next char
			}
			throw new InvalidDataException("Unterminated string");
		}

		/// <summary>
		/// Scans a numeric literal and boxes it as int, uint, long, ulong, float or double. A
		/// leading 0x or 0b selects base 16 or 2, underscores are skipped among the digits, and a
		/// fractional part or exponent makes the value floating point. For example, "0x1Fu" buffers
		/// "01F", takes the u suffix, and yields the uint 31.
		/// </summary>
		private void ParseNumber()
		{
			_tokenString.Length = 0;

			// Hex?
			bool isHex = false;
			bool isBin = false;
			// The leading zero stays in the buffer even when a base prefix follows, which leaves
			// the value unchanged: "0b101" is buffered as "0101" and read in base 2 as 5.
			if (_cval == '0')
			{
				_tokenString.Append(_cval);
				Advance();
				if (_cval == 'x' || _cval == 'X')
				{
					Advance();
					isHex = true;
				}
				else if (_cval == 'b' || _cval == 'B')
				{
					Advance();
					isBin = true;
				}
			}

			// Read number token
			bool readingNumbers = true;
			bool hasFloat = false;
			while (readingNumbers)
			{
				switch (_cval)
				{
					case '_':
						// allow underscores as they're nicer for debugging big values
						Advance();
						break;

					case '0':
					case '1':
						_tokenString.Append(_cval);
						Advance();
						break;

					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						if (isBin)
						{
							readingNumbers = false;
						}
						else
						{
							_tokenString.Append(_cval);
							Advance();
						}
						break;

					// Hex letters other than E continue a hex number and end any other number. E
					// and e have their own case because in decimal they start an exponent.
					case 'A':
					case 'B':
					case 'C':
					case 'D':
					case 'F':
					case 'a':
					case 'b':
					case 'c':
					case 'd':
					case 'f':
						if (!isHex)
						{
							readingNumbers = false;
						}
						else
						{
							_tokenString.Append(_cval);
							Advance();
						}
						break;

					case '.':
						if (isHex || isBin)
						{
							// Can't have float hex or bin numbers
							readingNumbers = false;
						}
						else
						{
							// A '.' counts as a decimal point only if a digit follows. Otherwise
							// the '.' is pushed back and the number ends, so "2.x" lexes as the
							// integer 2, a Period and an identifier.
							Advance();
							if (char.IsDigit(_cval))
							{
								hasFloat = true;
								_tokenString.Append('.');
							}
							else
							{
								Unget('.');
								readingNumbers = false;
							}
						}
						break;

					// In decimal, e or E starts an exponent with an optional sign, so "1e3"
					// becomes the double 1000. In hex, e is a digit, and in binary it ends the
					// number.
					case 'E':
					case 'e':
						if (isBin)
						{
							readingNumbers = false;
						}
						else if (isHex)
						{
							_tokenString.Append(_cval);
							Advance();
						}
						else
						{
							// An 'e' followed by sign is the exponent
							hasFloat = true;
							_tokenString.Append(_cval);
							Advance();
							if (_cval == '+' || _cval == '-')
							{
								_tokenString.Append(_cval);
								Advance();
							}
						}
						break;

					default:
						readingNumbers = false;
						break;
				}
			}

			// Read suffixes
			bool isUnsigned = false;
			bool isLong = false;
			bool isFloat = false;
			// Suffix letters are taken only in the order u then l: "5ul" gives a ulong, while
			// "5lu" takes the l and then fails the letter check below on the u.
			if (!hasFloat)
			{
				if (_cval == 'U' || _cval == 'u')
				{
					isUnsigned = true;
					Advance();
				}
				if (_cval == 'L' || _cval == 'l')
				{
					isLong = true;
					Advance();
				}
			}
			else
			{
				if (_cval == 'f')
				{
					isFloat = true;
					Advance();
				}
			}

			// Check not identifier
			if (char.IsLetter(_cval))
			{
				// A letter right after the number, such as the d in "12d", is rejected rather than
				// read as a separate identifier. The message shows only the digits buffered so
				// far.
				throw new System.IO.InvalidDataException(string.Format("Badly formatted digit: {0}", _tokenString.ToString()));
			}

			// Tokenize
			TokenText = _tokenString.ToString();
			CurrentToken = Token.Literal;
			// Floating text is parsed with the invariant culture, so '.' is always the decimal
			// separator; only a lowercase f suffix selects float.
			if (hasFloat)
			{
				if (isFloat)
					_literal = float.Parse(TokenText, System.Globalization.CultureInfo.InvariantCulture);
				else
					_literal = double.Parse(TokenText, System.Globalization.CultureInfo.InvariantCulture);
			}
			else if (isHex || isBin)
			{
				// Base-prefixed text goes through Convert with radix 16 or 2, with the suffixes
				// choosing the target type.
				if (isUnsigned)
				{
					if (isLong)
						_literal = Convert.ToUInt64(TokenText, isHex ? 16 : 2);
					else
						_literal = Convert.ToUInt32(TokenText, isHex ? 16 : 2);
				}
				else
				{
					if (isLong)
						_literal = Convert.ToInt64(TokenText, isHex ? 16 : 2);
					else
						_literal = Convert.ToInt32(TokenText, isHex ? 16 : 2);
				}
			}
			else
			{
				// A decimal value too large for the selected type, such as 3000000000 without a
				// suffix, throws OverflowException rather than widening.
				if (isUnsigned)
				{
					if (isLong)
						_literal = UInt64.Parse(TokenText, System.Globalization.CultureInfo.InvariantCulture);
					else
						_literal = UInt32.Parse(TokenText, System.Globalization.CultureInfo.InvariantCulture);
				}
				else
				{
					if (isLong)
						_literal = Int64.Parse(TokenText, System.Globalization.CultureInfo.InvariantCulture);
					else
						_literal = Int32.Parse(TokenText, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}

		// Check the current token is of the given type, give error if not
		public void ExpectToken(Token tok)
		{
			if (tok != this.CurrentToken)
				throw new InvalidDataException(string.Format("A token of type '{0}' was expected, but found '{1}'", tok, this.CurrentToken));
		}

		// Check the current token is of the given type and advance
		public void ConsumeToken(Token tok)
		{
			// Requires the current token and then moves past it. TryConsume instead returns false
			// and leaves the lexer unchanged when the token differs.
			ExpectToken(tok);
			NextToken();
		}

		public bool TryConsume(Token tok)
		{
			if (tok == this.CurrentToken)
			{
				NextToken();
				return true;
			}
			return false;
		}
	}
}
