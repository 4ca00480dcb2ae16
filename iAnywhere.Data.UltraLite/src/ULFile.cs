using System;

namespace iAnywhere.Data.UltraLite {
    /// <summary>
    /// The return value decides whether the transfer goes on. Returning false stops it.
    /// </summary>
    public interface ULFileTransferProgressListener {
        /// <summary>
   	    /// Perform some work during an upload or download process.
   	    /// </summary>
   	    /// <param name="data">data about the ongoing upload or download</param>
   	    /// <returns>If and only if true is returned, the process is permitted to continue</returns>
        bool FileTransferProgressed(ULFileTransferProgressData data);
    }

    /// <summary>
    /// Byte counts are unsigned 64-bit. bytesReceived can exceed fileSize, so a progress ratio
    /// built from them can pass 1.
    /// </summary>
    internal struct ULFileTransferStatus {
        /// <summary>
        /// Size of transferred file, in bytes.
        /// </summary>
        public ulong fileSize;
        /// <summary>
        /// Number of bytes received at the time this structure was initialized. This number
        /// can be larger than the file size.
        /// </summary>
        public ulong bytesReceived;
        /// <summary>
        /// Size of file on device before the transfer. A non-zero value may indicate that
        /// a prior file transfer was resumed.
        /// </summary>
        public ulong resumedAtSize;
        /// <summary>
        /// Flags to the file transfer.  Only suppressed value currently
        /// is 1 - that the print at the end of a transfer should be suppressed.
        /// </summary>
        public int    flags;
    }

    /// <summary>
    /// authCode is 0 on success and otherwise names the first failing label. authValue is read only
    /// when authStatus is VALID_BUT_EXPIRES_SOON.
    /// </summary>
    internal struct ULFileTransferResult {
        public ushort authCode; /* 0 if ok, the 1st failed auth label id if not */
        public ULAuthStatusCode authStatus;
        public long authValue; /* if ok, the number of days left in the auth valid_but_expires_soon status */
        public ushort transferredFile; /* the label id of the last transferred file */
        public ULStreamErrorCode streamErrorCode; /* stream error code */
        public int streamErrorSystem; /* Coms subsystem error code, if any */
    }
}
