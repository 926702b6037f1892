using System;

namespace Belnelia.ZALDETIA.FastIterator.Base
{
    internal enum TokenType
    {
        Empty = 0,
        Delimeter,
        StringToken
    }

    /// <summary>
    /// Type used by the FIParser class to determine which type of token we parsed.
    /// </summary>
    internal class Token
    {

        public TokenType type;

        // type == Delimeter
        public char delim;

        // type == StringToken
        public string text;

        /// <summary>
        /// A new token is Empty; delim and text only matter for the matching type.
        /// </summary>
        public Token()
        {
            type = TokenType.Empty;
            delim = '\0';
            text = "";
        }
    }
}
