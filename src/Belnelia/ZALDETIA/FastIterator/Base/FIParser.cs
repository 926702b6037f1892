/*
 * Splits an attribute's value into tokens for path parsing. FIParser is itself an FIAttribute, and
 * Parse reads its type and value to fill a token list that NextToken and Peek then walk with a
 * shared cursor. FIPathBase.Build consumes the tokens in order through those two calls, and
 * CreatePath starts that build from the current cursor. Integers and reals become a single string
 * token, an empty string becomes a single Empty token, and other strings are cut at the delimiter
 * characters.
 */
using System;
using System.Collections.Generic;

namespace Belnelia.ZALDETIA.FastIterator.Base
{
    public class FIParser : FIAttribute
    {
        /// <summary>
        /// Each of these characters becomes its own Delimeter token; the text between them becomes
        /// a StringToken.
        /// </summary>
        static string delims = "%#\'&!|()[].=\"";

        protected int _curToken;
        private List<Token> _tokens;

        public FIParser()
        {
            _tokens = new List<Token>();
            _curToken = 0;
        }

        public FIParser(FIAttribute path)
            : base(path)
        {
            _tokens = new List<Token>();
            _curToken = 0;

            Parse();
        }

        /// <summary>
        /// Rebuilds the tokens from scratch and resets the cursor. For example, Block#2.Value gives
        /// the string Block, the delimiter #, the string 2, the delimiter . and the string Value. A
        /// Null attribute leaves the list empty, so Peek(0) returns null at once.
        /// </summary>
        public void Parse()
        {
            Clear();

            switch (attrType)
            {
                case AttributeType.Null:       // nothing to do
                    return;

                case AttributeType.Integer:         // translate to a string token
                    Token token = new Token();
                    token.type = TokenType.StringToken;
                    token.text = integerValue.ToString();
                    _tokens.Add(token);
                    return;

                case AttributeType.Real:      // translate to a string token
                    token = new Token();
                    token.type = TokenType.StringToken;
                    token.text = realValue.ToString();
                    _tokens.Add(token);
                    return;

                case AttributeType.String:      //  String token to be parsed
                default:
                    int index = 0;
                    int len = stringValue.Length;

                    if (len == 0)                       // nothing to parse
                    {
                        token = new Token();
                        token.type = TokenType.Empty;
                        _tokens.Add(token);
                        return;
                    }

                    while (index < len)
                    {
                        char curChar = stringValue[index];

                        // Check for quote delimeter
                        if (curChar == '"')
                        {
                            // A quoted run becomes one string token with the quotes dropped, so
                            // delimiters inside it are kept as text: a quoted a.b gives the single
                            // token a.b.
                            int endQuoteIndex = stringValue.IndexOf('"', index + 1);
                            if (endQuoteIndex == -1)        // quote without an end quote
                            {
                                // With no closing quote, a quote delimiter is emitted and the rest
                                // of the string becomes one token, which ends the parse.
                                token = new Token();
                                token.type = TokenType.Delimeter;
                                token.delim = '"';
                                _tokens.Add(token);
                                
                                token = new Token();
                                token.type = TokenType.StringToken;
                                token.text = stringValue.Substring(index + 1);
                                _tokens.Add(token);
                                return;
                            }
                            // Quote with end quote
                            token = new Token();
                            token.type = TokenType.StringToken;
                            token.text = stringValue.Substring(index + 1, endQuoteIndex - index - 1);
                            _tokens.Add(token);
                            index = endQuoteIndex + 1;                // skip past closing delimeter
                        }
                        else if (delims.IndexOf(curChar) != -1)
                        {
                            token = new Token();
                            token.type = TokenType.Delimeter;
                            token.delim = curChar;
                            _tokens.Add(token);
                            index++;
                        }
                        else // check if we are at an end delimeter
                        {
                            // Finds the distance from here to the next delimiter, and that
                            // distance is the length of the string token, e.g. 5 for Block at the
                            // start of Block#2.
                            int delimIndex = stringValue.Substring(index).IndexOfAny(delims.ToCharArray());
                            if (delimIndex == -1)           // no delimeters
                            {
                                token = new Token();
                                token.type = TokenType.StringToken;
                                token.text = stringValue.Substring(index);
                                _tokens.Add(token);
                                return;
                            }
                            else
                            {
                                token = new Token();
                                token.type = TokenType.StringToken;
                                token.text = stringValue.Substring(index, delimIndex);
                                _tokens.Add(token);
                                index += delimIndex;
                            }

                        }
                    }
                    return;
            }
        }

        public FIPath CreatePath(FIAttribute error)
        {
            FIPathBase path = new FIPathBase();

            path.Build(this, error);

            return path;
        }

        /// <summary>
        /// Returns the token at the cursor and advances the cursor; returns null once all tokens
        /// are used.
        /// </summary>
        internal Token NextToken()
        {
            if (_curToken < _tokens.Count)
            {
                return _tokens[_curToken++];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Looks location tokens ahead of the cursor without moving it. A negative location looks
        /// back at tokens already taken, as FIPathBase does with -1 after building a qualifier
        /// path. Null is returned past the end.
        /// </summary>
        internal Token Peek(int location)
        {
            if ((location + _curToken) < _tokens.Count)
            {
                return _tokens[location + _curToken];
            }
            else
            {
                return null;
            }
        }

        protected internal void Clear()
        {
            _tokens.Clear();
            _curToken = 0;
        }

        // Implicit type conversions
        public static implicit operator FIParser(int Int)
        {
            // These conversions let callers pass an int, double or string wherever a parser is
            // wanted, and each one parses at once.
            return new FIParser(new FIAttribute(Int));
        }

        public static implicit operator FIParser(double Double)
        {
            return new FIParser(new FIAttribute(Double));
        }

        public static implicit operator FIParser(string strval)
        {
            return new FIParser(new FIAttribute(strval));
        }

    }
}
