using System;
using System.Runtime.InteropServices;
using System.Security;

namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// This exposes UltraLite file transfer operations like download of an UltraLite database
    /// or an application specific table containing foreign key values for the current user.
    /// </summary>
    /// <remarks>
    /// Error reporting:
    /// HTTP protocol errors will be reported via ULSQLCODE.SQLE_ULTRALITE_FILE_TRANSFER_FAIL.
    /// File transfer API error will be reported also via ULSQLCODE.SQLE_ULTRALITE_FILE_TRANSFER_FAIL.
    /// Authentication erros <see cref="ULAuthStatusCode.INVALID"/> will be reported via ULSQLCODE.SQLE_AUTH_FAILED.
    /// </remarks>
    public sealed class ULFileTransfer
    {
        private string _fileName;
        private string _localPath;
        private string _localFileName;

        private ULStreamType _streamType;
        private string _streamParms;

        private string _userName;
        private string _remoteKey;
        private string _password;

        private string _version;

        private bool _enableResume;

        /// <summary>
        /// Holds at most 255 entries. The setter cuts off anything longer.
        /// </summary>
        private string[] _authParms;

        /// <summary>
        /// Outcome of the last transfer. Until one runs, it holds the defaults set in the
        /// constructor.
        /// </summary>
        private ULFileTransferResult _result;

        /// <summary>
        /// Constructors
        /// </summary>
        public ULFileTransfer()
        {
            _result = new ULFileTransferResult();
            _result.authStatus = ULAuthStatusCode.UNKNOWN;
            _result.streamErrorCode = ULStreamErrorCode.NONE;
            _result.transferredFile = 0;
        }

        /// <summary>
        /// Remote source file name to be transfered. It can be the name of the database from the remote server fo example.
        /// </summary>
        /// <remarks>Please note that the value of this property is used to identify the file on the local file system. This means that only file name should be specified and no paths as with the remote file - use <see cref="LocalPath"/> instead. You can change local file name by <see cref="LocalFileName"/>.</remarks>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Local path to directory where file will be copied to.
        /// </summary>
        public string LocalPath
        {
            get { return _localPath; }
            set { _localPath = value; }
        }

        /// <summary>
        /// Name the file will be copied to in the local directory. If not specified <see cref="FileName"/> will be used.
        /// </summary>
        public string LocalFileName
        {
            get { return _localFileName; }
            set { _localFileName = value; }
        }

        /// <summary>
        /// The type of transfer <see cref="ULStreamType"/>.
        /// </summary>
        /// <remarks>File:// stream operates on the local file system. It copies file from one location to another within the same mechine.</remarks>
        public ULStreamType Stream
        {
            get { return _streamType; }
            set { _streamType = value; }
        }

        /// <summary>
        /// Stream parameters.
        /// </summary>
        /// <remarks>
        /// <para>
        /// To open a TCP/IP connection, the stream parameters string takes the following form:
        /// host:port:connection_params
        /// <list type="table">
        /// <listheader>
        /// <term>Field</term><description>Meaning</description>
        /// </listheader>
        /// <item>
        /// <term>Host</term>
        /// <description>Name of or IP address of host</description>
        /// </item>
        /// <item>
        /// <term>Port</term>
        /// <description>UltraLite MobiLink or QAnywhere listener port number.</description>
        /// </item>
        /// <item>
        /// <term>connection_params</term>
        /// <description>Contains UltraLite database initialization parameters.</description>
        /// </item>
        /// </list>
        /// E.g. host:2439:dbf="E:\ASA9.0\uldemopdb_sub1.udb";dbkey="Sub1";log="file.log";logl=100;logdetail;xxx;yyy;sso
        /// </para>
        /// </remarks>
        public string StreamParms
        {
            get { return _streamParms; }
            set { _streamParms = value; }
        }

        /// <summary>
        /// Synchronization username.
        /// </summary>
        /// <remarks>Optional value.</remarks>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /// <summary>
        /// Synchronization user key used to make connection with the stream.
        /// </summary>
        /// <remarks>
        /// Since UltraLite.NET Compact never supported <see cref="ULConnectionParms.SyncParms">ULSyncParms</see> the downloaded database uses default, built into the database.
        /// </remarks>
        public string RemoteKey
        {
            get { return _remoteKey; }
            set { _remoteKey = value; }
        }

        /// <summary>
        /// Password used to connect the stream.
        /// </summary>        
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// A version applied to the remote database as a part of the generation name. All tables in the downloaded UltraLite database are created with version as a suffix.
        /// </summary>
        /// <example>
        /// for version=n0; pc_part1 remote tbale is created as pc_part1_n0 table in the download UltraLite database.
        /// </example>
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Flag which determines whether transfer should be resumed. Valid only for TCP/IP streams.
        /// </summary>
        public bool ResumePartialDownload
        {
            get { return _enableResume; }
            set { _enableResume = value; }
        }

        /// <summary>
        /// Authentication parameters that will be sent to the remote server.
        /// </summary>
        /// <remarks>This value can be omitted if no authentication parameters are expected by the remote server.</remarks>
        /// <seealso cref="ULSyncParms.Stream_Params">Authentication Parameters</seealso>
        public string[] AuthenticationParms
        {
            get
            {
                // Returns a copy of the array, so changing it does not change the parameters that
                // will be sent.
                return _authParms == null ? null : (string[])_authParms.Clone();
            }
            set
            {
                // The array is copied here, so later changes to the caller's array do not affect
                // the transfer. Null clears the parameters, and the transfer then passes a count
                // of 0.
                if (null != value)
                {
                    int authCount = value.Length;
                    // Entries past 255 are dropped without any error. For example, 300 values keep
                    // the first 255.
                    if (255 < authCount)
                    {
                        authCount = 255; // MAX_AUTH_PARMS
                    }
                    _authParms = new string[authCount];
                    for (int i = 0; i < authCount; ++i)
                    {
                        _authParms[i] = value[i];
                    }
                }
                else
                {
                    _authParms = null;
                }
            }
        }

        /// <summary>
        /// Value returned by remote server transfer was successful. All valid authentication scripts should set it to 0. This is returned by the server. Server side authentication scripts should set this value.
        /// </summary>
        /// <remarks>
        /// To use this, you must have a server authentication event associated with this particular connection. For example, if your authentication event contains "CALL sp_tte_auth(50)", then <see cref="FileAuthCode"/> will return the value 50.
        /// </remarks>
        [CLSCompliant(false)]
        public ushort FileAuthCode
        {
            get { return _result.authCode; }
        }

        /// <summary>
        /// Authentication status code. If the status code is not <see cref="ULAuthStatusCode.VALID"/> file transfer erorr is signaled via ULSQLCODE.SQLE_AUTH_FAILED exception.
        /// </summary>
        public ULAuthStatusCode AuthStatus
        {
            get { return _result.authStatus; }
        }

        /// <summary>
        /// Implementation defined value sent by the remote server for some authentication conditions, such as a expired conditions.
        /// </summary>
        /// <seealso cref="AuthStatus"/>
        public long AuthValue
        {
            get { return _result.authValue; }
        }

        /// <summary>        
        /// This value is only set when file transfer API signals an error via <see cref="ULSQLCode.SQLE_ULTRALITE_FILE_TRANSFER_FAIL"/>, otherwise the value read is undefined.
        /// To get more details consult <see cref="ULStreamErrorCode"/> for TCP stream or <see cref="StreamErrorSystem"/>.
        /// </summary>
        [CLSCompliant(false)]
        public ULStreamErrorCode StreamErrorCode
        {
            get { return _result.streamErrorCode; }
        }

        /// <summary>
        /// The value of a system API call that caused stream error (for example GetLastError on Windows platforms). Set only if <see cref="StreamErrorCode"/> is <see cref="ULStreamErrorCode.TCP_GENERAL"/>. Available on desktop platforms.
        /// </summary>
        public int StreamErrorSystem
        {
            get { return _result.streamErrorSystem; }
        }

        /// <summary>
        /// Flag indicating whether <see cref="ULFileTransfer"/> stream completed transfer of a file. If <see cref="ULSQLCode.SQLE_ULTRALITE_FILE_TRANSFER_FAIL"/> signaled the transfer may partially complete thus this flag will be set to false.
        /// </summary>
        public bool TransferedFile
        {
            // The native result reports completion as the integer 1. Any other value, including a
            // partial transfer, reads as false.
            get { return _result.transferredFile == 1; }
        }

        /// <seealso cref="TransferedFile"/>
        /// <remarks><b>OBSOLETE</b>. This method will be removed in future releases of the product.</remarks>
        public bool TransferredFile
        {
            get { return _result.transferredFile == 1; }
        }

        /// <summary>
        /// Downloads file from the remote server. Like an UltraLite database via TCP/IP connection and save it localy to the device's file system.
        /// </summary>
        /// <seealso cref="LocalPath"/>
        /// <seealso cref="LocalFileName"/>
        /// <seealso cref="FileName"/>
        public bool DownloadFile()
        {
            return DoTransfer(true, IntPtr.Zero);
        }

        /// <summary>
        /// Downloads file from the remote server providing the file transfer listener <see cref="ULFileTransferProgressListener"/>.
        /// </summary>
        public bool DownloadFile(ULFileTransferProgressListener listener)
        {
            return DoTransfer(true, listener);
        }

        /// <summary>
        /// Uploads file onto the remote server. Like an UltraLite database via TCP/IP connection and oversread the current one.
        /// </summary>
        public bool UploadFile()
        {
            return DoTransfer(false, IntPtr.Zero);
        }

        /// <summary>
        /// Uploads file onto the remote server providing the file transfer listener <see cref="ULFileTransferProgressListener"/>.
        /// </summary>
        public bool UploadFile(ULFileTransferProgressListener listener)
        {
            return DoTransfer(false, listener);
        }

        /// <summary>
        /// Does the native transfer. IntPtr.Zero means there is no progress listener. _result is
        /// replaced only after the native call returns, so the properties show the most recent
        /// attempt even when it fails.
        /// </summary>
        unsafe private bool DoTransfer(bool isDownload, IntPtr callback)
        {
            // Sets the manager's _locked flag before the transfer starts. This code never clears
            // it.
            ULDatabaseManager._locked = true;
            // A fresh local struct is used so that its address stays fixed for the native call. A
            // field of this object could be moved by the garbage collector.
            ULFileTransferResult result = new ULFileTransferResult();

            bool ret = ULDatabaseManager._native.FileTransfer(isDownload,
                _fileName, _localPath, _localFileName,
                _streamType, _streamParms,
                _userName, _remoteKey, _password,
                _version, _enableResume,
                _authParms, _authParms == null ? 0 : _authParms.Length,
                &result, callback);

            _result = result;
            return ret;
        }

        /// <summary>
        /// The listener overload creates a native callback handle, starts the relay thread, runs
        /// the transfer on this thread, then joins the relay thread and only then destroys the
        /// handle. Destroying the handle before Join would leave the relay thread using a freed
        /// handle.
        /// </summary>
        private bool DoTransfer(bool isDownload, ULFileTransferProgressListener listener)
        {
            IntPtr callback = ULDatabaseManager._native.CallbackCreate();
            if(callback == IntPtr.Zero)
            {
                // A failure to create the handle is reported as out of memory, before any thread
                // is started.
                throw new ULException(ULSQLCode.SQLE_DYNAMIC_MEMORY_EXHAUSTED);
            }

            ULFileTransferProgressListenerServer server = new ULFileTransferProgressListenerServer(callback, listener);
            System.Threading.Thread thread = new System.Threading.Thread(server.Run);
            // As a background thread, it does not keep the process alive if the process exits
            // during a transfer.
            thread.IsBackground = true;
            thread.Start();

            bool ret = DoTransfer(isDownload, callback);
            // Waits for the relay thread to see the end of the transfer. This depends on the
            // native callback returning false once FileTransfer is done. If the transfer call
            // throws, Join, and the handle cleanup after it, are skipped.
            thread.Join();
            ULDatabaseManager._native.CallbackDestroy(callback);
            return ret;
        }
    }
}
