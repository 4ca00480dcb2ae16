/*
 * Declares the types that describe synchronization progress: a status record of upload and
 * download counters, the states a sync can be in, a listener interface that receives
 * ULSyncProgressData and returns a bool, and a delegate that pairs an IAsyncResult with that data.
 */
using System;

using System.Data.Common;
using System.Resources;

namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// This type is an internal struct, so assignment copies it by value, and its public fields can
    /// be changed on any copy.
    /// </summary>
    internal struct ULSyncStatus
    {
        public ULSyncProgressState state;
        public short tableCount;
        public short tableIndex;
        public short tableID;
        public int sentBytes;
        public int sentInserts;
        public int sentUpdates;
        public int sentDeletes;
        public int recvBytes;
        public int recvInserts;
        public int recvUpdates;
        public int ignoredUpdates;
        public int recvDeletes;
        public int ignoredDeletes;
        public int truncateDeletes;
        public UInt16 flags;
        public int currentDownloadRowCount;
        public int totalDownloadRowCount;
    };
    /// <summary>
    /// Each state has an explicit short value, so adding members cannot renumber the existing
    /// states.
    /// </summary>
    public enum ULSyncProgressState : short
    {
        STATE_STARTING = 0,
        STATE_CONNECTING = 1,
        STATE_SENDING_HEADER = 2,
        STATE_SENDING_TABLE = 3,
        STATE_SENDING_DATA = 4,
        STATE_FINISHING_UPLOAD = 5,
        STATE_RECEIVING_UPLOAD_ACK = 6,
        STATE_RECEIVING_TABLE = 7,
        STATE_RECEIVING_DATA = 8,
        STATE_COMMITTING_DOWNLOAD = 9,
        STATE_ROLLING_BACK_DOWNLOAD = 10,
        STATE_SENDING_DOWNLOAD_ACK = 11,
        STATE_DISCONNECTING = 12,
        STATE_DONE = 13,
        STATE_ERROR = 14,
        STATE_CANCELLED = 15
    };
    public interface ULSyncProgressListener
    {
        bool SyncProgressed(ULSyncProgressData data);
    }
    public delegate void ULSyncProgressedDlg(IAsyncResult result, ULSyncProgressData data);
}
