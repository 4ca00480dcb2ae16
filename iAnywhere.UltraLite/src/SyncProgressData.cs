/*
 * Holds one immutable snapshot of a synchronization's progress, which the synchronization code
 * passes to a SyncProgressListener such as SyncProgressDialog. Every value is set once by the
 * internal constructor and exposed only through read-only properties, so a listener cannot change
 * what it receives. The dialog reads State to choose which counters or message to show, and reads
 * SQLCode, ErrorMessage and SyncResult.UploadOK when State is STATE_ERROR.
 */
using System.Resources;
using System.Windows.Forms;


namespace iAnywhere.UltraLite
{
    public class SyncProgressData
    {
        private SyncProgressState state;
        private int tableTotal;
        private int tableCount;
        /// <summary>
        /// SyncProgressDialog.GetMessage reads _tableNames[TableIndex - 1], so it treats this index
        /// as 1-based; a value of 0 there would throw IndexOutOfRangeException.
        /// </summary>
        private int tableIndex;
        /// <summary>
        /// The byte totals are long, while the row counts below are int.
        /// </summary>
        private long sentBytes;
        private int sentInserts;
        private int sentUpdates;
        private int sentDeletes;
        private long receivedBytes;
        private int receivedInserts;
        private int receivedUpdates;
        private int receivedDeletes;
        private SyncParms syncParms;
        private SyncResult syncResult;
        private SQLCode sqlCode;
        private string errorMessage;

        public SyncProgressState State { get { return state; } }
        public int TableTotal { get { return tableTotal; } }
        public int TableCount { get { return tableCount; } }
        public int TableIndex { get { return tableIndex; } }
        public long SentBytes { get { return sentBytes; } }
        public int SentInserts { get { return sentInserts; } }
        public int SentUpdates { get { return sentUpdates; } }
        public int SentDeletes { get { return sentDeletes; } }
        public long ReceivedBytes { get { return receivedBytes; } }
        public int ReceivedInserts { get { return receivedInserts; } }
        public int ReceivedUpdates { get { return receivedUpdates; } }
        public int ReceivedDeletes { get { return receivedDeletes; } }
        public SyncResult SyncResult { get { return syncResult; } }
        public SyncParms SyncParms { get { return syncParms; } }
        public SQLCode SQLCode { get { return sqlCode; } }
        public string ErrorMessage { get { return errorMessage; } }

        /// <summary>
        /// Arguments are copied in order, and many neighboring parameters are int, so swapping two
        /// of them still compiles but puts counts under the wrong properties.
        /// </summary>
        internal SyncProgressData(SyncProgressState sync_state, int table_total, int table_count, int table_index,
            long sent_bytes, int sent_inserts, int sent_updates, int sent_deletes, long recv_bytes, int recv_inserts,
            int recv_updates, int recv_deletes, SyncParms sync_parms, SyncResult sync_result, SQLCode sql_code,
            string error_msg)
        {
            this.state = sync_state;
            this.tableTotal = table_total;
            this.tableCount = table_count;
            this.tableIndex = table_index;
            this.sentBytes = sent_bytes;
            this.sentInserts = sent_inserts;
            this.sentUpdates = sent_updates;
            this.sentDeletes = sent_deletes;
            this.receivedBytes = recv_bytes;
            this.receivedInserts = recv_inserts;
            this.receivedUpdates = recv_updates;
            this.receivedDeletes = recv_deletes;
            this.syncParms = sync_parms;
            this.syncResult = sync_result;
            this.sqlCode = sql_code;
            this.errorMessage = error_msg;
        }
    }
}
