using System;
using System.Security.Cryptography;

namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// Additional information like the file size, how much has been transferred, whether transfer is being resumed are passed to the File Transfer Progress Listener using this class.
    /// </summary>
    public class ULFileTransferProgressData
    {
        /// <summary>
        /// A flag value set within <see cref="Flags"/>when file transfer is being blocked by <see cref="ULFileTransferProgressListener"/>.
        /// </summary>
        public const int FLAG_IS_BLOCKING = 0x0001;

        private ulong _fileSize;
        private ulong _bytesReceived;
        private ulong _resumedAtSize;
        private int _flags;

        /// <summary>
        /// Holds the total file size. 
        /// Due to limited protocol capabilities if the file is being transferred from remote server to the device FileSize may be 0 until the headers are being received from the server. At this point it will be set to the size of the remote file.
        /// Important: this value will include resumed bytes <see cref="ResumedAtSize"/>
        /// </summary>
        [CLSCompliant(false)]
        public ulong FileSize
        {
            get { return _fileSize; }
        }

        ///<summary>
        /// Holds the number of bytes received by the client from the sync server. If the file transfer needs to be restarted from the beginning the counter is automatically setback to 0.
        /// Important: this value will include resumed bytes <see cref="ResumedAtSize"/>
        /// </summary>
        [CLSCompliant(false)]
        public ulong BytesReceived
        {
            get { return _bytesReceived; }
        }

        /// <summary>
        /// Holds the offset within the file on the remote server file is being transferred from. NOTE: resumed bytes are included in <see cref="FileSize"/> and <see cref="BytesReceived"/> properties.
        /// </summary>
        [CLSCompliant(false)]
        public ulong ResumedAtSize
        {
            get { return _resumedAtSize; }
        }

        /// <summary>
        /// Various transfer state flags e.g. <see cref="ULFileTransferProgressData.FLAG_IS_BLOCKING"/>
        /// </summary>
        public int Flags
        {
            get { return _flags; }
        }

        /// <summary>
        /// Only the library creates these objects. One instance is reused for every progress
        /// callback in a transfer, so listeners must copy any values they want to keep.
        /// </summary>
        internal ULFileTransferProgressData()
        {
        }

        /// <summary>
        /// Replaces all four fields from the native status snapshot, so nothing carries over from
        /// an earlier callback.
        /// </summary>
        internal void SetValues(ULFileTransferStatus status)
        {
            _fileSize = status.fileSize;
            _bytesReceived = status.bytesReceived;
            _resumedAtSize = status.resumedAtSize;
            _flags = status.flags;
        }
    }
}
