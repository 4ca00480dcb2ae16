/*
 * Adapts a connection transaction to ADO.NET's DbTransaction. The constructor maps the requested
 * isolation level to the connection's isolation_level option, setting it only when it differs, and
 * keeps the prior value in _previous. Commit and Rollback restore that value and set _conn to
 * null, after which CheckValid throws. Disposing with disposing true rolls back if the transaction
 * is still attached.
 */
namespace iAnywhere.Data.UltraLite
{
    using System;
    using System.Data.Common;
    using System.Data;

    public sealed class ULTransaction : DbTransaction
    {
        ULConnection _conn;
        IsolationLevel _il;
        string _previous;
        string _current;

        internal ULTransaction(ULConnection conn, IsolationLevel il)
            : base()
        {
            _conn = conn;
            _il = il;

            // Only ReadUncommitted selects read_uncommitted; every other level, for example
            // Serializable, maps to read_committed.
            if (il == IsolationLevel.ReadUncommitted)
            {
                _current = "read_uncommitted";
            }
            else
            {
                _current = "read_committed";
            }

            _previous = _conn.GetDatabaseProperty("isolation_level");
            if (!_current.Equals(_previous))
            {
                _conn.SetDatabaseOption("isolation_level", _current);
            }
        }

        /// <summary>
        /// Runs Dispose(false), which clears _conn without rolling back.
        /// </summary>
        ~ULTransaction()
        {
            Dispose(false);
        }

        internal void Fini()
        {
            Dispose(false);
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {
            // A rollback happens only on explicit disposal of a transaction that is still
            // attached.
            if (disposing && _conn != null)
            {
                this.Rollback();
            }
            _conn = null;
            base.Dispose(disposing);
        }

        protected override DbConnection DbConnection
        {
            get
            {
                return _conn;
            }
        }

        public ULConnection Connection
        {
            get
            {
                return _conn;
            }
        }

        public override IsolationLevel IsolationLevel
        {
            get
            {
                return _il;
            }
        }

        internal void CheckValid()
        {
            if (_conn == null)
            {
                throw new InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_TRAN_COMPLETED)); // throw
            }
        }

        /// <summary>
        /// Commit restores the previous isolation level before it commits.
        /// </summary>
        public override void Commit()
        {
            this.CheckValid();
            try
            {
                _conn.SetDatabaseOption("isolation_level", _previous);
                _conn.Commit();
            }
            catch (ULException) // rethrow
            {
                throw;
            }
            finally
            {
                _conn._transaction = null;
                _conn = null;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Rolls back first and detaches next; the isolation level is restored only if the
        /// constructor changed it. A ULException from that restore is swallowed, so the rollback
        /// still counts as done.
        /// </summary>
        public override void Rollback()
        {
            this.CheckValid();
            _conn.Rollback();
            ULConnection conn = _conn;
            _conn = null;
            GC.SuppressFinalize(this);
            if (!_current.Equals(_previous))
            {
                try
                {
                    conn.SetDatabaseOption("isolation_level", _previous);
                }
                catch (ULException)
                {
                }
            }
        }
    }
}
