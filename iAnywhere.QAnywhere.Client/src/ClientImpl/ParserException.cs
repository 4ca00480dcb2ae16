/*
 * Exception for expression parse failures whose Message is the stored text, built from a resource
 * string when given an unexpected token.
 */
using System;

namespace iAnywhere.QAnywhere.ClientImpl
{
    internal class ParserException : System.Exception
    {
        private string _errMsg;

        internal ParserException() : base()
        {

        }

        internal ParserException(string errMsg)
            : base(errMsg)
        {
            this._errMsg = errMsg;
        }

        internal ParserException(Token t) : base()
        {
            this._errMsg = ResMan.GetString(ResID.E_PARSER_UNEXPTOKEN, t.Value);
        }

        public override string Message
        {
            // Null when the parameterless constructor was used.
            get { return this._errMsg; }
        }

    }
}
