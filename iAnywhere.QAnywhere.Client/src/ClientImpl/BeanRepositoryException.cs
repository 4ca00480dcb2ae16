using System;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// A store error; ErrorCode is the database's native error, or 0.
    /// </summary>
    internal class BeanRepositoryException : Exception
    {
        private int errorCode;

        public BeanRepositoryException(string message) : base(message)
        {
        }

        public BeanRepositoryException(string message, int errorCode) : base(message)
        {
            this.errorCode = errorCode;
        }

        public int ErrorCode
        {
            get { return errorCode; }
        }
    }

    /// <summary>
    /// No row matched.
    /// </summary>
    internal class NotFoundException : BeanRepositoryException
    {
        public NotFoundException(string message) : base(message)
        {
        }
    }
}
