/*
 * Turns the tokens of an FIParser into a chain of path segments, one FIPathBase per dotted level,
 * linked through Child. Build reads each segment in a fixed order: an optional ' for literal, an
 * optional % for indirect, the name, an optional #count, bracketed qualifiers joined by | or &,
 * and then either a (attrname) ending or a dot and the next segment. Errors are reported by
 * filling the error attribute with a message plus the parser text and then returning; callers
 * check it with IsNull. Names and counts can be looked up in an iterator's variables when the path
 * is used.
 */
using System;
using System.Collections.Generic;

namespace Belnelia.ZALDETIA.FastIterator.Base
{
    /**
    *  Implementation of FIPath interface
    *  
    *  Provides parsed path functionality, including paths like:
    *  
    *    Block#2.Variable[Name=='ROCSP'].ROCSP.Value
    *    
    *  I used the term parse, because interface is too similar to ZALDETIA
    *
    **/
    internal class FIPathBase : FIPath
    {
        /// <summary>
        /// NOT has its own bit so that it can be combined with OR or AND: OR with NOT is 5, and AND
        /// with NOT is 6.
        /// </summary>
        protected internal enum OP
        {
            NOTHING = 0,
            OR,
            AND,
            NOT = 4
        }

        // Qualifications are in brackets after the block name
        // and are joined by a '|' for 'or' or a '&' for 'and'
        // A qual is of the form:
        //      [path=value]
        protected internal struct Qual
        {
            public OP _op;
            public FIPathBase _path;
            public FIAttribute _val;
        }

        protected string _name;
        protected string _str;

        // Literal paths are signified by tick mark appended at the start
        protected bool _literal;

        // Indirect paths are signified by a precent sign appended at the start
        protected bool _indirect;

        // Count is signified by a pound sign followed by an integer
        protected internal FIAttribute _countattr;

        // Attribute name given as (attrname) at end of path
        protected internal string _attrname;

        private FIPathBase _child;

        /// <summary>
        /// Qualifiers in the order they appear. Each one holds its connector, the path inside the
        /// brackets, and the compared value if = was given.
        /// </summary>
        protected internal List<Qual> _quals;

        public FIPathBase()
        {
            _literal = false;
            _indirect = false;
            _quals = new List<Qual>();
            _str = "";
        }

        public override FIPath Child
        {
            get { return _child; }
        }

        public override string Name()
        {
            return _name;
        }

        /// <summary>
        /// For an indirect path, the name is treated as a variable name and its value is fetched
        /// from environment; otherwise the name itself is returned as an attribute.
        /// </summary>
        public override FIAttribute Name(FIIterator environment, ref FIAttribute value)
        {
            if (_indirect)
                environment.GetVar(_name, ref value);
            else
                value = (FIAttribute)_name;
            return value;
        }

        public override string String
        {
            get { return _str; }
            set { _str = value; }
        }

        public override bool isLiteral
        {
            get { return _literal; }
        }

        // Build the path from any point
        protected internal void Build(FIParser pathspec, FIAttribute error)
        {
            // Each step peeks before consuming and returns quietly once tokens run out, so a path
            // that simply ends early is not an error. The error is cleared first, so IsNull
            // afterwards means success for this segment and every segment below it.
            _name = "";
            Token t;
            error.SetNull();

            if ((t = pathspec.Peek(0)) == null)
                return;

            // Check for literalness
            if (t.type == TokenType.Delimeter && t.delim == '\'')
            {
                _literal = true;
                t = pathspec.NextToken();
                if ((t = pathspec.Peek(0)) == null)
                    return;
            }

            // Check for indirection
            if (t.type == TokenType.Delimeter && t.delim == '%')
            {
                _indirect = true;
                t = pathspec.NextToken();
                if ((t = pathspec.Peek(0)) == null)
                    return;
            }

            // Get the name if not just a wildcard
            if (t.type == TokenType.StringToken)
            {
                // A segment may start directly with a delimiter, as in #2 or [..], and then the
                // name stays empty.
                _name = t.text;
                t = pathspec.NextToken();
                if ((t = pathspec.Peek(0)) == null)
                    return;
            }
            else
                _name = "";

            // Check for count
            if (t.type == TokenType.Delimeter && t.delim == '#')
            {
                // #2 stores the integer 2, and #%n stores the text n, which GetCount later looks
                // up as a variable. Anything else after # is a parse error.
                t = pathspec.NextToken();        // eat "#"
                if ((t = pathspec.Peek(0)) == null)
                {
                    error.String = "Parse error, count expected following # in: ";
                    error.Append((string)pathspec);
                    return;
                }

                // Check for indirect count
                if (t.type == TokenType.Delimeter && t.delim == '%')
                {
                    t = pathspec.NextToken();    // eat "%"
                    if ((t = pathspec.Peek(0)) == null)
                    {
                        error.String = "Parse error, count expected following # in: ";
                        error.Append((string)pathspec);
                        return;
                    }

                    _countattr = new FIAttribute(t.text);
                }
                else if (!int.TryParse(t.text, out int count))
                {
                    error.String = "Parse error, count expected following # in: ";
                    error.Append((string)pathspec);
                    return;
                }
                else
                    _countattr = new FIAttribute(count);

                t = pathspec.NextToken();        // eat count var
                if ((t = pathspec.Peek(0)) == null)
                    return;
            }

            //  Build qualifiers if any
            BuildQuals(pathspec, error);
            if (!error.IsNull)
                return;

            // Check for trailing variable
            t = pathspec.NextToken();
            // The token after the name, count and qualifiers is consumed here even when it is
            // neither ( nor a dot. As a result, a qualifier's closing ] or its = has already been
            // taken when Build returns into BuildQuals.
            if (t == null)
                return;

            if (t.type == TokenType.Delimeter && t.delim == '(')
            {
                t = pathspec.NextToken();
                if (t == null || t.type != TokenType.StringToken)
                {
                    error.String = "Parse error, string expected in: ";
                    error.Append((string)pathspec);
                    return;
                }

                _attrname = t.text;

                t = pathspec.NextToken();
                if (t == null || t.type != TokenType.Delimeter || t.delim != ')')
                {
                    error.String = "Parse error, ) expected in: ";
                    error.Append((string)pathspec);
                    return;
                }

                // Consumes the token after the ), so an attribute ending also ends the path and no
                // child segment follows it.
                t = pathspec.NextToken();
                return;
            }

            // Check for child path
            if (t.type == TokenType.Delimeter && t.delim == '.')
            {
                _child = new FIPathBase();
                _child.Build(pathspec, error);
            }

            return;
        }

        // Build qualifiers at this level if any and return the newly current parse token
        protected void BuildQuals(FIParser pathspec, FIAttribute error)
        {
            // Parses bracketed qualifiers until the next token is not [, |, ! or &. String tokens
            // carry the null character as delim, so they never continue the loop.
            Token t;
            OP op = OP.NOTHING;

            // Build only calls this after a successful Peek, so t is not null here.
            t = pathspec.Peek(0);

            // Check for negation on first term
            if (t.type == TokenType.Delimeter && t.delim == '!')
            {
                // A leading ! must be followed by [. The loop consumes the ! again itself, so the
                // first qualifier's op ends up as AND with NOT rather than bare NOT.
                op = OP.NOT;
                t = pathspec.Peek(1);
                if (t == null || !(t.type == TokenType.Delimeter && t.delim == '['))
                {
                    error.String = "Parse error, [ expected in: ";
                    error.Append((string)pathspec);
                    return;
                }
            }

            while (pathspec.Peek(0) != null && (pathspec.Peek(0)).delim.ToString().IndexOfAny("[|!&".ToCharArray()) != -1)
            {
                t = pathspec.NextToken();

                // Get the next connector (if we have one)
                if (t.type == TokenType.Delimeter && t.delim == '|')
                {
                    op = OP.OR;
                    t = pathspec.NextToken();
                }
                else if (t.type == TokenType.Delimeter && t.delim == '&')
                {
                    op = OP.AND;
                    t = pathspec.NextToken();
                }
                else
                {
                    // A qualifier with no | or & before it, such as the first one, is joined with
                    // AND.
                    op = OP.AND;
                }

                // Check for not
                if (t != null && t.type == TokenType.Delimeter && t.delim == '!')
                {
                    op |= OP.NOT;
                    t = pathspec.NextToken();
                }

                if (t == null || t.type != TokenType.Delimeter || t.delim != '[')
                {
                    error.String = "Parse error, [ expected in: ";
                    error.Append((string)pathspec);
                    return;
                }

                // t should be the bracket here
                Qual q = new Qual();
                q._op = op;
                q._path = new FIPathBase();
                // The bracket path is built by a nested Build. For [Name=ROCSP], it reads Name and
                // then consumes the =.
                q._path.Build(pathspec, error);
                if (!error.IsNull)
                {
                    return;
                }

                // Looks back at the token the nested Build consumed last. An = means a value
                // follows and then a ]; anything else must itself be the ]. In [Name=ROCSP], the
                // value is ROCSP and the next token is the ].
                t = pathspec.Peek(-1);
                if (t != null && t.type == TokenType.Delimeter && t.delim == '=')
                {
                    t = pathspec.NextToken();
                    if (t == null || t.type != TokenType.StringToken)
                    {
                        error.String = "Parse error, string expected in: ";
                        error.Append((string)pathspec);
                        return;
                    }
                    q._val = new FIAttribute(t.text);
                    t = pathspec.NextToken();
                }
                if (t == null || t.delim != ']')
                {
                    error.String = "Parse error, ] expected in: ";
                    error.Append((string)pathspec);
                    return;
                }
                _quals.Add(q);
            }
        }

        /// <summary>
        /// Returns the count given after #, or -1 when there is none. An integer count is returned
        /// as it is. A variable count is fetched from environment by name, and -1 is returned if it
        /// cannot be found.
        /// </summary>
        public int GetCount(FIIterator environment)
        {
            if (_countattr == null)
                return -1;

            if (_countattr.attrType == AttributeType.Integer)
                return _countattr.Int;

            if (_countattr.IsNull)
                return -1;

            FIAttribute value = new FIAttribute();
            if (environment.GetVar(_countattr, ref value))
                return value.Int;

            return -1;
        }
    }
}
