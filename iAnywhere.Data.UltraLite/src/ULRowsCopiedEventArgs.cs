/*
 * Holds a row count fixed at construction and an Abort flag, false until set, that whoever
 * receives the object can set.
 */
namespace iAnywhere.Data.UltraLite
{
    public sealed class ULRowsCopiedEventArgs
    {
        long _rowsCopied;
        bool _shouldAbort;

        public ULRowsCopiedEventArgs(long rowsCopied)
        {
            _rowsCopied = rowsCopied;
        }

        public bool Abort
        {
            get
            {
                return _shouldAbort;
            }
            set
            {
                _shouldAbort = value;
            }
        }

        public long RowsCopied
        {
            get
            {
                return _rowsCopied;
            }
        }
    }
}
