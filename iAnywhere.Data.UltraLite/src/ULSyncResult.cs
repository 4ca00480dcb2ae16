/*
 * Exposes synchronization result values tied to one connection. Every public getter first calls
 * RefreshSyncResult on that connection and only then returns its field. SetValues overwrites all
 * fields at once and converts the timestamp to a DateTime.
 */
using System;


namespace iAnywhere.Data.UltraLite
{
    public class ULSyncResult 
    {
        /// <summary>
        /// Timestamp starts at 1970-01-01 00:00:00, with an unspecified DateTimeKind, until
        /// SetValues supplies a value.
        /// </summary>
        internal ULSyncResult(ULConnection conn) {
            _conn = conn;
            _timestamp = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        }

        public ULAuthStatusCode AuthStatus {
            get {
                // The refresh runs on every property read, so values read one after another may
                // come from different refreshes.
                _conn.RefreshSyncResult();
                return _authStatus;
            }
        }

        public long AuthValue {
            get {
                _conn.RefreshSyncResult();
                return _authValue;
            }
        }

        public bool IgnoredRows {
            get {
                _conn.RefreshSyncResult();
                return _ignoredRows;
            }
        }

        public bool PartialDownloadRetained {
            get {
                _conn.RefreshSyncResult();
                return _partialDownloadRetained;
            }
        }

        /// <summary>
        /// Marks this property as not CLS-compliant for the assembly's CLS checks.
        /// </summary>
        [CLSCompliant(false)]
        public ULStreamErrorCode StreamErrorCode {
            get {
                _conn.RefreshSyncResult();
                return _streamErrorCode;
            }
        }

        public string StreamErrorParameters {
            get {
                _conn.RefreshSyncResult();
                return _streamErrorParameters;
            }
        }

        public int StreamErrorSystem {
            get {
                _conn.RefreshSyncResult();
                return _streamErrorSystem;
            }
        }

        public DateTime Timestamp {
            get {
                _conn.RefreshSyncResult();
                return _timestamp;
            }
        }

        public bool UploadOK {
            get {
                _conn.RefreshSyncResult();
                return _uploadOK;
            }
        }

        internal void SetValues(ULAuthStatusCode authStatus,
                long authValue,
                bool ignoredRows,
                bool partialDownloadRetained,
                ULStreamErrorCode streamErrorCode,
                string streamErrorParameters,
                int streamErrorSystem,
                ULDateTime timestamp,
                bool uploadOK) {
            _authStatus                 = authStatus;
            _authValue                  = authValue;
            _ignoredRows                = ignoredRows;
            _partialDownloadRetained    = partialDownloadRetained;
            _streamErrorCode            = streamErrorCode;
            _streamErrorParameters      = streamErrorParameters;
            _streamErrorSystem          = streamErrorSystem;
            // The ULDateTime is converted once here, so Timestamp returns a plain DateTime.
            _timestamp                  = timestamp.ToDateTime();
            _uploadOK                   = uploadOK;
		}
		
        private ULConnection _conn;
        private ULAuthStatusCode _authStatus;
        private long _authValue;
        private bool _ignoredRows;
        private bool _partialDownloadRetained;
        private ULStreamErrorCode _streamErrorCode;
        private string _streamErrorParameters;
        private int _streamErrorSystem;
        private DateTime _timestamp;
        private bool _uploadOK;
	}
}
