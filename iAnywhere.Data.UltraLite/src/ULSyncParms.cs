/*
 * Collects synchronization options as properties and renders them as one semicolon-separated
 * parameter string. Each setter stores its value and raises a matching IsSet flag; the getters
 * return the stored value whether or not it was set. ToString walks the options in a fixed order
 * and emits only those whose flag is raised, so a default is never written unless it was assigned.
 * CopyFrom duplicates both values and flags, so the target then renders the same string as the
 * source.
 */
using System;
using System.Text;


namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// Sealed, with an internal constructor, so only this assembly creates instances; callers fill
    /// in the properties of one they are given.
    /// </summary>
    public sealed class ULSyncParms {

        /// <summary>Text originally specified as additional synchronization parameters.</summary>
        public string AdditionalParms {
            get {
                return _additionalParms;
            }
            set {
                _additionalParms = value;
                // Assigning any value, null included, marks the option as set. Nothing here clears
                // a flag again, except CopyFrom from an instance where it is clear.
                _additionalParmsIsSet = true;
            }
        }

        /// <summary>
        /// User defined authentication parameters.
        /// </summary>
        public string[] AuthenticationParms {
            get {
                return _authenticationParms;
            }
            set {
                // The array is kept by reference, so changing its elements after assignment
                // changes what ToString emits.
                _authenticationParms = value;
                _authenticationParmsIsSet = true;
            }
        }

        /// <summary>Specifies whether an UltraLite application wants to download data only.</summary>
        public bool DownloadOnly {
            get {
                return _downloadOnly;
            }
            set {
                _downloadOnly = value;
                _downloadOnlyIsSet = true;
            }
        }

        /// <summary>Specifies whether partially downloaded data should be retained if a communications error occurs.</summary>
        public bool KeepPartialDownload {
            get {
                return _keepPartialDownload;
            }
            set {
                _keepPartialDownload = value;
                _keepPartialDownloadIsSet = true;
            }
        }

        /// <summary>New password to be set for the user.</summary>
        public string NewPassword {
            get {
                return _newPassword;
            }
            set {
                _newPassword = value;
                _newPasswordIsSet = true;
            }
        }

        /// <summary>Password for the user ID.</summary>
        public string Password {
            get {
                return _password;
            }
            set {
                _password = value;
                _passwordIsSet = true;
            }
        }

        /// <summary>If true, will just ping the server and not actually do a synchronization.</summary>
        public bool PingOnly {
            get {
                return _pingOnly;
            }
            set {
                _pingOnly = value;
                _pingOnlyIsSet = true;
            }
        }

        /// <summary>Comma separated list of publications to synchronize.</summary>
        public string Publications {
            get {
                return _publications;
            }
            set {
                _publications = value;
                _publicationsIsSet = true;
            }
        }

        /// <summary>If true, UltraLite will attempt to continue to retrieve a partial download from a previously interrupted download attempt.</summary>
        public bool ResumePartialDownload {
            get {
                return _resumePartialDownload;
            }
            set {
                _resumePartialDownload = value;
                _resumePartialDownloadIsSet = true;
            }
        }

        /// <summary>If true, sends table and column names during upload.</summary>
        public bool SendColumnNames {
            get {
                return _sendColumnNames;
            }
            set {
                _sendColumnNames = value;
                _sendColumnNamesIsSet = true;
            }
        }

        /// <summary>If true, MobiLink download acknowledgment is on.</summary>
        public bool SendDownloadAck {
            get {
                return _sendDownloadAck;
            }
            set {
                _sendDownloadAck = value;
                _sendDownloadAckIsSet = true;
            }
        }

        /// <summary>Specifies the MobiLink protocol.</summary>
        public ULStreamType Stream {
            get {
                return _stream;
            }
            set {
                // Setting Stream alone emits only the protocol name; StreamParms, if also set,
                // follows it in parentheses.
                _stream = value;
                _streamIsSet = true;
            }
        }

        /// <summary>Parameters for the MobiLink protocol.</summary>
        public string StreamParms {
            get {
                return _streamParms;
            }
            set {
                // StreamParms set without Stream still produces a stream entry, with tcpip as the
                // protocol name.
                _streamParms = value;
                _streamParmsIsSet = true;
            }
        }

        /// <summary>If true, will only upload data to the server and not download any new data.</summary>
        public bool UploadOnly {
            get {
                return _uploadOnly;
            }
            set {
                _uploadOnly = value;
                _uploadOnlyIsSet = true;
            }
        }

        /// <summary>User name from which all further synchronization will be performed.</summary>
        public string UserName {
            get {
                return _userName;
            }
            set {
                _userName = value;
                _userNameIsSet = true;
            }
        }

        /// <summary>Version of MobiLink synchronization scripts to use.</summary>
        public string Version {
            get {
                return _version;
            }
            set {
                _version = value;
                _versionIsSet = true;
            }
        }

        /// <summary>
        /// All fields start at their defaults and every IsSet flag is false, so a new instance's
        /// ToString returns an empty string.
        /// </summary>
        internal ULSyncParms() {}

        /// <summary>
        /// Copies field by field. The AuthenticationParms array reference is shared with src, not
        /// cloned. A null src throws NullReferenceException at the first assignment.
        /// </summary>
        public void CopyFrom(ULSyncParms src) {
            _additionalParms           = src._additionalParms;
            _authenticationParms       = src._authenticationParms;
            _downloadOnly              = src._downloadOnly;
            _keepPartialDownload       = src._keepPartialDownload;
            _newPassword               = src._newPassword;
            _password                  = src._password;
            _pingOnly                  = src._pingOnly;
            _publications              = src._publications;
            _resumePartialDownload     = src._resumePartialDownload;
            _sendColumnNames           = src._sendColumnNames;
            _sendDownloadAck           = src._sendDownloadAck;
            _stream                    = src._stream;
            _streamParms               = src._streamParms;
            _uploadOnly                = src._uploadOnly;
            _userName                  = src._userName;
            _version                   = src._version;
			
            _additionalParmsIsSet       = src._additionalParmsIsSet;
            _authenticationParmsIsSet   = src._authenticationParmsIsSet;
            _downloadOnlyIsSet          = src._downloadOnlyIsSet;
            _keepPartialDownloadIsSet   = src._keepPartialDownloadIsSet;
            _newPasswordIsSet           = src._newPasswordIsSet;
            _passwordIsSet              = src._passwordIsSet;
            _pingOnlyIsSet              = src._pingOnlyIsSet;
            _publicationsIsSet          = src._publicationsIsSet;
            _resumePartialDownloadIsSet = src._resumePartialDownloadIsSet;
            _sendColumnNamesIsSet       = src._sendColumnNamesIsSet;
            _sendDownloadAckIsSet       = src._sendDownloadAckIsSet;
            _streamIsSet                = src._streamIsSet;
            _streamParmsIsSet           = src._streamParmsIsSet;
            _uploadOnlyIsSet            = src._uploadOnlyIsSet;
            _userNameIsSet              = src._userNameIsSet;
            _versionIsSet               = src._versionIsSet;
		}

        public override String ToString() {
            // 1024 is only the starting capacity; the builder grows as needed.
            StringBuilder parms = new StringBuilder(1024);

            // Every emitted option begins with ';', so a non-empty result always starts with a
            // separator. Elements are joined by commas: {"a","b"} gives ;AuthParms=a,b, and an
            // empty array gives just ;AuthParms=.
            if(_authenticationParmsIsSet && _authenticationParms != null) {
                parms.Append(";AuthParms=");
                // An AuthenticationParms setting of null still marks the option as set, but emits
                // nothing here.
                for(int i = 0; i < _authenticationParms.Length; i++) {
                    if(i > 0) {
                        parms.Append(",");
                    }
                    // A null element appends nothing, so {"a",null,"b"} gives a,,b.
                    parms.Append(_authenticationParms[i]);
                }
            }

            if(_downloadOnlyIsSet) {
                // Booleans are written in lowercase as true or false.
                parms.Append(";DownloadOnly=" + (_downloadOnly ? "true" : "false"));
            }
            if(_keepPartialDownloadIsSet) {
                parms.Append(";KeepPartialDownload=" + (_keepPartialDownload ? "true" : "false"));
            }
            if(_newPasswordIsSet) {
                // String values are appended as given, with no quoting or escaping. A value that
                // was set to null yields only the key and '='.
                parms.Append(";NewMobiLinkPwd=" + _newPassword);
            }
            if(_passwordIsSet) {
                parms.Append(";MobiLinkPwd=" + _password);
            }
            if(_pingOnlyIsSet) {
                parms.Append(";Ping=" + (_pingOnly ? "true" : "false"));
            }
            if(_publicationsIsSet) {
                parms.Append(";Publications=" + _publications);
            }
            if(_resumePartialDownloadIsSet) {
                // ResumePartialDownload is written under the key ContinueDownload. Several options
                // use keys that differ from their property names, such as Ping, MobiLinkPwd,
                // MobiLinkUid and ScriptVersion.
                parms.Append(";ContinueDownload=" + (_resumePartialDownload ? "true" : "false"));
            }
            if(_sendColumnNamesIsSet) {
                parms.Append(";SendColumnNames=" + (_sendColumnNames ? "true" : "false"));
            }
            if(_sendDownloadAckIsSet) {
                parms.Append(";SendDownloadACK=" + (_sendDownloadAck ? "true" : "false"));
            }
            if(_streamIsSet) {
                // Example: Stream = HTTPS with StreamParms = "host=h" gives ;stream=https(host=h).
                switch(_stream) {
                    case ULStreamType.TCPIP:
                        parms.Append(";stream=tcpip");
                        break;
                    case ULStreamType.HTTP:
                        parms.Append(";stream=http");
                        break;
                    case ULStreamType.HTTPS:
                        parms.Append(";stream=https");
                        break;
                    case ULStreamType.TLS:
                        parms.Append(";stream=tls");
                        break;
                }
                if(_streamParmsIsSet) {
                    parms.Append("(" + _streamParms + ")");
                }
            } else if(_streamParmsIsSet) {
                parms.Append(";stream=tcpip(" + _streamParms + ")");
            }
            if(_uploadOnlyIsSet) {
                parms.Append(";UploadOnly=" + (_uploadOnly ? "true" : "false"));
            }
            if(_userNameIsSet) {
                parms.Append(";MobiLinkUid=" + _userName);
            }
            if(_versionIsSet) {
                parms.Append(";ScriptVersion=" + _version);
            }
            if(_additionalParmsIsSet) {
                // AdditionalParms comes last and is appended raw after a separator, so its text
                // can hold keys not modeled above. If it was set to null, only ';' is added.
                parms.Append(";" + _additionalParms);
            }

            // Example: UserName = "u1" and Version = "v1" give ;MobiLinkUid=u1;ScriptVersion=v1.
            return parms.ToString();
        }

        private string _additionalParms;
        private string[] _authenticationParms;
        private bool _downloadOnly;
        private bool _keepPartialDownload;
        private string _newPassword;
        private string _password;
        private bool _pingOnly;
        private string _publications;
        private bool _resumePartialDownload;
        /// <summary>
        /// Defaults to true, but ToString writes SendColumnNames only after its setter has run, so
        /// this default itself never appears in the string.
        /// </summary>
        private bool _sendColumnNames = true;
        private bool _sendDownloadAck;
        private ULStreamType _stream;
        private string _streamParms;
        private bool _uploadOnly;
        private string _userName;
        private string _version;

        /// <summary>
        /// One flag per option, raised by its setter and tested by ToString to decide whether to
        /// emit that option.
        /// </summary>
        private bool _additionalParmsIsSet;
        private bool _authenticationParmsIsSet;
        private bool _downloadOnlyIsSet;
        private bool _keepPartialDownloadIsSet;
        private bool _newPasswordIsSet;
        private bool _passwordIsSet;
        private bool _pingOnlyIsSet;
        private bool _publicationsIsSet;
        private bool _resumePartialDownloadIsSet;
        private bool _sendColumnNamesIsSet;
        private bool _sendDownloadAckIsSet;
        private bool _streamIsSet;
        private bool _streamParmsIsSet;
        private bool _uploadOnlyIsSet;
        private bool _userNameIsSet;
        private bool _versionIsSet;

    }
}
