/*
 * Turns a filter-expression string into tokens for a parser, one per NextToken call, reading from
 * the shared _index position in _in and returning EOI at the end. The first character chooses the
 * path: a quote scans a string literal, a digit a number, a letter a word, '<' or '>' a one- or
 * two-character operator, and anything else a single-character lookup. Words and symbols are
 * matched case-insensitively against the _reserved table built once in the constructor, so
 * keywords and operators get their own token types and other words become ID.
 */
using System;
using System.Collections;
using System.Text;

namespace iAnywhere.QAnywhere.ClientImpl
{
    internal class ExpressionScanner : Scanner
    {
        /// <summary>
        /// Maps upper-case keyword and operator text to token types; GetReserved uppercases before
        /// the lookup, so keys must stay upper-case to be found.
        /// </summary>
        private Hashtable _reserved;

        public ExpressionScanner() : base()
        {
            _reserved = new Hashtable();

            // manually insert each mapping
            _reserved.Add("=", TokenTypeEnum.EQ);
            _reserved.Add("<", TokenTypeEnum.LT);
            _reserved.Add("<=", TokenTypeEnum.LE);
            _reserved.Add(">", TokenTypeEnum.GT);
            _reserved.Add(">=", TokenTypeEnum.GE);
            _reserved.Add("<>", TokenTypeEnum.NE);
            _reserved.Add("(", TokenTypeEnum.LBRAC);
            _reserved.Add(")", TokenTypeEnum.RBRAC);
            _reserved.Add(",", TokenTypeEnum.COMMA);
            _reserved.Add("+", TokenTypeEnum.CROSS);
            _reserved.Add("-", TokenTypeEnum.DASH);
            _reserved.Add("*", TokenTypeEnum.STAR);
            _reserved.Add("/", TokenTypeEnum.SLASH);
            _reserved.Add(".", TokenTypeEnum.DOT);
            _reserved.Add("DATEADD", TokenTypeEnum.DATEADD);
            _reserved.Add("DATEDIFF", TokenTypeEnum.DATEDIFF);
            _reserved.Add("DATEPART", TokenTypeEnum.DATEPART);
            _reserved.Add("DATETIME", TokenTypeEnum.DATETIME_FUNCTION);
            _reserved.Add("SUBSTRING", TokenTypeEnum.SUBSTRING);
            _reserved.Add("LENGTH", TokenTypeEnum.LENGTH);
            _reserved.Add("CAST", TokenTypeEnum.CAST);
            _reserved.Add("AS", TokenTypeEnum.AS);
            _reserved.Add("NOT", TokenTypeEnum.NOT);
            _reserved.Add("OR", TokenTypeEnum.OR);
            _reserved.Add("AND", TokenTypeEnum.AND);
            _reserved.Add("BETWEEN", TokenTypeEnum.BETWEEN);
            _reserved.Add("IN", TokenTypeEnum.IN_TOKEN);
            _reserved.Add("IS", TokenTypeEnum.IS);
            _reserved.Add("NULL", TokenTypeEnum.NUL);
            _reserved.Add("LIKE", TokenTypeEnum.LIKE);
            _reserved.Add("TRUE", TokenTypeEnum.TRUE_LITERAL);
            _reserved.Add("YES", TokenTypeEnum.YES_LITERAL);
            // The single letters Y, T, N and F are reserved, so a bare identifier such as t or n
            // scans as a boolean literal token rather than ID.
            _reserved.Add("Y", TokenTypeEnum.Y_LITERAL);
            _reserved.Add("T", TokenTypeEnum.T_LITERAL);
            _reserved.Add("ON", TokenTypeEnum.ON_LITERAL);
            _reserved.Add("FALSE", TokenTypeEnum.FALSE_LITERAL);
            _reserved.Add("NO", TokenTypeEnum.NO_LITERAL);
            _reserved.Add("N", TokenTypeEnum.N_LITERAL);
            _reserved.Add("F", TokenTypeEnum.F_LITERAL);
            _reserved.Add("OFF", TokenTypeEnum.OFF_LITERAL);
        }

        internal override Token NextToken()
        {
            // skip up to first token
            SkipWhiteSpace();

            // if reached end, return END OF INPUT marker
            if (_index >= _in.Length)
                return new Token(TokenTypeEnum.EOI, "");

            int side = _index;
            //read first character
            char ch = _in[_index++];
            StringBuilder s = new StringBuilder();

            // if char is single quote... scan to closing quote
            if (ch == '\'')
            {
                s.Append(ch);    // first single quote
                // Each pass reads one character after the opening quote; a doubled quote stays
                // inside the string, so 'it''s' becomes one STR token whose value keeps the outer
                // quotes and both inner quotes. Running out of input before a lone closing quote
                // returns UNTERMINATED_STR instead.
                while (true)
                {
                    if(_index < _in.Length)
                        ch = _in[_index++];
                    else
                        return new Token(TokenTypeEnum.UNTERMINATED_STR, _in + side);
                    
                    s.Append(ch);   // inside chars / closing quote

                    if (ch == '\'')
                    {
                        if (!(_index < _in.Length && _in[_index] == '\''))
                            break;
                        else
                        {
                            s.Append(ch);
                            _index++;
                        }
                    }
                }
                return new Token(TokenTypeEnum.STR, s.ToString());
            }
            // scan NUMERIC or FLOAT 
            // (No need to store this in a DOUBLE since it will be stuffed into a VARCHAR
            // parameter for a query anyway.)
            else if (Char.IsDigit(ch))
            {
                s.Append(ch);
                // Each flag lets its symbol appear once per number; taking an exponent also sets
                // sawDot, so no dot is accepted after it.
                bool sawDot = false, sawE = false;
                // Alternates runs of digits with one dot or exponent marker until neither fits.
                // Example: 12.5e-3 reads 12, the dot, 5, then E and the minus sign, then 3, giving
                // FLT 12.5E-3; in 1.2.3 the number stops at 1.2 and the second dot is left for the
                // next call.
                while (true)
                {
                    while (_index < _in.Length)
                    {
                        ch = _in[_index];
                        if (! Char.IsDigit(ch))
                            break;

                        _index++;
                        s.Append(ch);
                    }

                    if (_index < _in.Length && ! sawDot && _in[_index] == '.')
                    {
                        s.Append('.');
                        _index++;
                        sawDot = true;
                    }
                    else if (_index < _in.Length && ! sawE
                        && Char.ToUpper(_in[_index]) == 'E')
                    {
                        // The marker is stored as upper-case E whatever its case, and only a minus
                        // sign may follow it directly.
                        s.Append('E');
                        _index++;
                        sawE = true;
                        sawDot = true;
                        if (_index < _in.Length && _in[_index] == '-')
                        {
                            s.Append('-');
                            _index++;
                        }
                    }
                    else
                        break;
                }
                // An exponent makes FLT, otherwise a dot makes NUMERIC and plain digits make
                // INTEGER; the text is returned as scanned, not converted.
                if (sawE)
                    return new Token(TokenTypeEnum.FLT, s.ToString());
                if (sawDot)
                    return new Token(TokenTypeEnum.NUMERIC, s.ToString());
                else
                    return new Token(TokenTypeEnum.INTEGER, s.ToString());
            }
            // scan ID or RESERVED
            else if (Char.IsLetter(ch))
            {  
                s.Append(ch);
                while (_index < _in.Length)
                {
                    ch = _in[_index];
                    // Words continue through letters, digits, underscores and dollar signs; a
                    // leading underscore or dollar is not taken here because the first character
                    // must be a letter.
                    if (! (Char.IsLetterOrDigit(ch) || ch == '_') && ch != '$')
                        break;
                    _index++;
                    s.Append(ch);
                }
                // Reserved words come back with upper-cased text, so and yields AND; other words
                // keep their case as ID tokens.
                Token tok = GetReserved(s.ToString());
                if (tok == null)
                    tok = new Token(TokenTypeEnum.ID, s.ToString());
                return tok;
            }
            // > >= <> < << <= reserved
            else if (ch == '>')
            {
                // Both lookups on this path are in the table, so the result is never null.
                if (_index >= _in.Length)
                    return GetReserved(">");

                char la = _in[_index];
                if (la == '=')
                {
                    _index++;
                    return GetReserved(">=");
                }
                else 
                    return GetReserved(">");

            }
            else if (ch == '<')
            {
                if(_index >= _in.Length)
                    return GetReserved("<");

                char la = _in[_index];
                // One character of lookahead: '<=' gives LE, '<>' gives NE, and anything else
                // leaves that character unread and gives LT.
                if (la == '=')
                {
                    _index++;
                    return GetReserved("<=");
                }
                else if (la == '>')
                {
                    _index++;
                    return GetReserved("<>");
                }
                else 
                    return GetReserved("<");     

            }
            // unknown token char
            else
            {
                // Characters such as =, (, ), comma and the arithmetic signs are found in the
                // table; any other becomes a one-character UNK token so scanning still advances.
                s.Append(ch);
                Token unk = GetReserved(s.ToString());
                if (unk == null)
                    return new Token(TokenTypeEnum.UNK, s.ToString());
                else 
                    return unk;
            }
        }

        /// <summary>
        /// Returns null when the text is not reserved, which the word and single-character paths
        /// use to fall back to ID or UNK.
        /// </summary>
        protected override Token GetReserved(String str)
        {
            // SQL keywords are case insensitive
            str = str.ToUpper();

            if (_reserved.Contains(str))
                return new Token((TokenTypeEnum) _reserved[str], str);
            else
                return null;
        }
    }
}
