namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Base class for a token scanner.
    /// </summary>
    internal abstract class Scanner
    {
        protected string _in;
        protected int _index;

        /// <summary>
        /// Returns the next token from the input buffer. All scanner 
        /// classes must implement this method.
        /// </summary>
        internal abstract Token NextToken();

        /// <summary>
        /// Returns the reserved token type for the given string. Returns
        /// TokenTypeEnum.ID if not a reserved word.
        /// </summary>
        protected abstract Token GetReserved(string str);

        /// <summary>
        /// Constructor.
        /// </summary>
        public Scanner()
        {
            _in = null;
        }

        /// <summary>
        /// Re-initializes a scanner with an input string.
        /// </summary>
        internal virtual void SetInput(string str)
        {
            _in = str;
            // The position is reset with the input, so a scanner can be reused for several
            // strings.
            _index = 0;
        }

        /// <summary>
        /// Skip over all contiguous whitespace characters, including
        /// [ \t\n\r\f]. If the end of the string is reached, the index
        /// is left out of bounds.
        /// </summary>

        protected virtual void SkipWhiteSpace()
        {
            // Only these five ASCII whitespace characters are skipped. Other Unicode spaces stop
            // the loop. Callers must check _index against _in.Length before they read.
            while (_index < _in.Length) {
                switch (_in[_index]) {
                    case ' ':
                    case '\t':
                    case '\n':
                    case '\r':
                    case '\f':
                        _index++;
                        break;

                    default: // Fall out of the loop.
                        return;
                }
            }
        }

    }
}
