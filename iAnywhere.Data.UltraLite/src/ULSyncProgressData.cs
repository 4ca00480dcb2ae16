/*
 * Holds one snapshot of synchronization progress: the current state, the table being processed,
 * and upload and download counters. Code inside the assembly fills it through SetValues, which
 * overwrites every field at once. The copy constructor duplicates every field into a new object,
 * so later SetValues calls on the source leave the copy unchanged. All public members are
 * read-only.
 */
using System;


namespace iAnywhere.Data.UltraLite
{
    public class ULSyncProgressData 
    {
        /// <summary>
        /// A single-bit mask value to test against Flags, for example (Flags &amp;
        /// FLAG_IS_BLOCKING) != 0.
        /// </summary>
        public const int FLAG_IS_BLOCKING = 0x01;

        public ULSyncProgressState State {
            get { return _state; }
        }

        public String TableName {
	        get { return _tableName; }
        }

        public int TableID {
	        get { return _tableID; }
        }

        /// <summary>
        /// SyncTableCount and SyncTableIndex are stored as given; no range relation between them is
        /// checked here.
        /// </summary>
        public int SyncTableCount {
	        get { return _syncTableCount; }
        }

        public int SyncTableIndex {
	        get { return _syncTableIndex; }
        }

        /// <summary>
        /// Byte counters are long, while row counters are int.
        /// </summary>
        public long SentBytes {
	        get { return _sentBytes; }
        }

        public int SentInserts {
	        get { return _sentInserts; }
        }

        public int SentUpdates {
	        get { return _sentUpdates; }
        }

        public int SentDeletes {
	        get { return _sentDeletes; }
        }

        public long ReceivedBytes {
	        get { return _receivedBytes; }
        }

        public int ReceivedInserts {
	        get { return _receivedInserts; }
        }

        public int ReceivedUpdates {
	        get { return _receivedUpdates; }
        }

        public int IgnoredUpdates {
	        get { return _ignoredUpdates; }
        }

        public int ReceivedDeletes {
	        get { return _receivedDeletes; }
        }

        public int IgnoredDeletes {
	        get { return _ignoredDeletes; }
        }

        public int TruncateDeletes {
	        get { return _truncateDeletes; }
        }

        /// <summary>
        /// Returned exactly as passed to SetValues; this class interprets no bit of it.
        /// </summary>
        public int Flags {
            get { return _flags; }
        }

        public int CurrentDownloadRowCount {
            get { return _currentDownloadRowCount; }
        }

        public int TotalDownloadRowCount {
            get { return _totalDownloadRowCount; }
        }

        /// <summary>
        /// True for the three states DONE, ERROR and CANCELLED, and false for every other state.
        /// </summary>
        public bool IsFinalSyncProgress {
            get {
                return _state == ULSyncProgressState.STATE_DONE
                  || _state == ULSyncProgressState.STATE_ERROR
                  || _state == ULSyncProgressState.STATE_CANCELLED;
                
              }
        }

        /// <summary>
        /// Leaves every counter at zero, the table name null, and the state at its enum's default
        /// value.
        /// </summary>
        internal ULSyncProgressData() {
        }

        /// <summary>
        /// Field-by-field copy. The table name reference is shared, and strings cannot change. A
        /// null data throws NullReferenceException.
        /// </summary>
        internal ULSyncProgressData(ULSyncProgressData data) {
            _state                      = data._state;
            _syncTableCount             = data._syncTableCount;
            _syncTableIndex             = data._syncTableIndex;
            _tableID                    = data._tableID;
            _sentBytes                  = data._sentBytes;
            _sentInserts                = data._sentInserts;
            _sentUpdates                = data._sentUpdates;
            _sentDeletes                = data._sentDeletes;
            _receivedBytes              = data._receivedBytes;
            _receivedInserts            = data._receivedInserts;
            _receivedUpdates            = data._receivedUpdates;
            _ignoredUpdates             = data._ignoredUpdates;
            _receivedDeletes            = data._receivedDeletes;
            _ignoredDeletes             = data._ignoredDeletes;
            _truncateDeletes            = data._truncateDeletes;
            _flags                      = data._flags;
            _tableName                  = data._tableName;
            _currentDownloadRowCount    = data._currentDownloadRowCount;
            _totalDownloadRowCount      = data._totalDownloadRowCount;
        }

        /// <summary>
        /// The parameters come in a different order from the fields: table_id precedes table_count
        /// and table_index, so callers must follow this signature. No value is validated.
        /// </summary>
        internal void SetValues(ULSyncProgressState sync_state,
                int table_id,
                int table_count,
                int table_index,
                long sent_bytes,
                int sent_inserts,
                int sent_updates,
                int sent_deletes,
                long recv_bytes,
                int recv_inserts,
                int recv_updates,
                int ignored_updates,
                int recv_deletes,
                int ignored_deletes,
                int truncate_deletes,
                int flag_s,
                string tableName_s,
                int currentDownloadRowCount,
                int totalDownloadRowCount) {
            
            _state                      = sync_state;
            _tableID                    = table_id;
            _syncTableCount             = table_count;
            _syncTableIndex             = table_index;
            _sentBytes                  = sent_bytes;
            _sentInserts                = sent_inserts;
            _sentUpdates                = sent_updates;
            _sentDeletes                = sent_deletes;
            _receivedBytes              = recv_bytes;
            _receivedInserts            = recv_inserts;
            _receivedUpdates            = recv_updates;
            _ignoredUpdates             = ignored_updates;
            _receivedDeletes            = recv_deletes;
            _ignoredDeletes             = ignored_deletes;
            _truncateDeletes            = truncate_deletes;
            _flags                      = flag_s;
            _tableName                  = tableName_s;
            _currentDownloadRowCount    = currentDownloadRowCount;
            _totalDownloadRowCount      = totalDownloadRowCount;
		}

        /// <summary>
        /// _state and _flags are internal, so assembly code can read or set them directly without
        /// SetValues.
        /// </summary>
        internal ULSyncProgressState _state;
        private int _syncTableCount;
        private int _syncTableIndex;
        private int _tableID;
        private long _sentBytes;
        private int _sentInserts;
        private int _sentUpdates;
        private int _sentDeletes;
        private long _receivedBytes;
        private int _receivedInserts;
        private int _receivedUpdates;
        private int _ignoredUpdates;
        private int _receivedDeletes;
        private int _ignoredDeletes;
        private int _truncateDeletes;
        internal int _flags;
        private string _tableName;
        private int _currentDownloadRowCount;
        private int _totalDownloadRowCount;
    }
}
