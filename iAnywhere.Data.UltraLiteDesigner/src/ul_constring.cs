/*
 * Holds UltraLite connection settings as validated strings on a designer component and turns them
 * into a semicolon-separated key=value connection string in ToString. Most setters trim the value,
 * pass it through Check, and store empty text as null; AdditionalParms is instead matched against
 * a whole-string regular expression. The constructor finds the EnvDTE automation object registered
 * by the current process in the COM running object table, then the project that owns the active
 * document, and sets a default database path from that project's output name. ULRes loads a
 * localized "Messages" resource set with culture fallbacks and returns or formats messages keyed
 * by ULResID member names or integer ids, falling back to the key text itself.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

using EnvDTE;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using VSLangProj;
    

namespace iAnywhere.Data.UltraLite
{
    [System.Drawing.ToolboxBitmap(typeof(iAnywhere.Data.UltraLite.ULConnectionParms))]
    [System.ComponentModel.ToolboxItemFilter("NETCF", System.ComponentModel.ToolboxItemFilterType.Require)]
    [System.ComponentModel.ToolboxItemFilter("System.CF.Windows.Forms", System.ComponentModel.ToolboxItemFilterType.Custom)]
    public class ULConnectionParms : System.ComponentModel.Component
    {
        #region fields
        
        /// <summary>
        /// Built lazily from conStrExpr the first time AdditionalParms is set to a non-null value,
        /// then shared by every instance.
        /// </summary>
        private static Regex conRegEx = null;
        /// <summary>
        /// One name=value pair: the name starts with a word character and may go on with word
        /// characters or spaces. The value is single-quoted, double-quoted, or unquoted text that
        /// does not start with a quote, semicolon or whitespace and runs up to the next semicolon.
        /// The value may also be empty.
        /// </summary>
        private const string keyvalExpr = @"\w[\w\s]*=\s*('[^']*'|""[^""]*""|([^'"";\s][^;]*)?)[\s]*";
        /// <summary>
        /// Anchored to the whole string: optional leading whitespace or semicolons, then an
        /// optional first pair, then any number of semicolon-led optional pairs. For example
        /// "a=1;;b='x;y';" matches, while "a" (no '=') and "a='x" (unterminated quote) do not.
        /// </summary>
        private const string conStrExpr = @"\A[\s;]*(\w[\w\s]*=\s*('[^']*'|""[^""]*""|([^'"";\s][^;]*)?)"
                                         + @"[\s]*(;\s*(\w[\w\s]*=\s*('[^']*'|""[^""]*""|([^'"";\s][^;]*)?)[\s]*)?)*)?\z";

        const string _d_databaseOnCE = null;
        const string _d_databaseOnDesktop = null;
        const string _d_additionalParms = null;
        const string _d_connectionName = null;
        const string _d_userID = null;
        const string _d_password = null;
        const string _d_encryptionKey = null;
        const string _d_cacheSize = null;

        /// <summary>
        /// Backing fields hold null rather than empty text when unset, which is what ToString tests
        /// to leave a key out.
        /// </summary>
        string _databaseOnCE;
        string _databaseOnDesktop;
        string _additionalParms;
        string _connectionName;
        string _userID;
        string _password;
        string _encryptionKey;
        string _cacheSize;
        string _schemaOnCE;
        string _schemaOnDesktop;

        #endregion

        #region constructor

            /// <summary>
            /// Fields start as null, then GetDesignerDefaults may overwrite DatabaseOnCE through
            /// its setter.
            /// </summary>
            public ULConnectionParms()
        {
            _databaseOnCE = null;
            _databaseOnDesktop = null;
            _cacheSize = null;
            _encryptionKey = null;
            _connectionName = null;
            _password = null;
            _userID = null;
            _additionalParms = null;
            // GetDesignerDefaults swallows every exception, so construction still succeeds when no
            // automation object or project is found.
            GetDesignerDefaults(this);
        }
        #endregion

        #region parms

        [System.ComponentModel.Category("Identifying the database")]
        [System.ComponentModel.Description( "Specifies the path and filename of the UltraLite database on Windows CE."
                                           + "" )]
        [System.ComponentModel.DefaultValue(null)]
            public string DatabaseOnCE
        {
            get { return _databaseOnCE; }
            set {
                // Trimming comes before Check, so surrounding whitespace never reaches
                // NeedsQuoting; "  db.udb " is stored as "db.udb".
                if( value != null ) {
                    value = Check( value.Trim(), "DatabaseOnCE" );
                }
                // Empty or whitespace-only input is stored as null, so ToString omits ce_file
                // entirely.
                if( value == null || value.Length == 0 ) {
                    _databaseOnCE = null;
                } else {
                    _databaseOnCE = value;
                }
            }
        }

        [System.ComponentModel.Category("Identifying the database")]
        [System.ComponentModel.Description( "Specifies the path and filename of the UltraLite database on Windows desktop platforms."
                                           + "" )]
        [System.ComponentModel.DefaultValue(null)]
            public string DatabaseOnDesktop
        {
            get { return _databaseOnDesktop; }
            set {
                if( value != null ) {
                    value = Check( value.Trim(), "DatabaseOnDesktop" );
                }
                if( value == null || value.Length == 0 ) {
                    _databaseOnDesktop = null;
                } else {
                    _databaseOnDesktop = value;
                }
            }
        }

        [System.ComponentModel.Category("Identifying the schema")]
        [System.ComponentModel.Description( "Specifies the path and filename of the UltraLite schema on Windows CE." )]
        [System.ComponentModel.DefaultValue(null)]
            public string SchemaOnCE
        {
            get { return _schemaOnCE; }
            set {
                if( value != null ) {
                    value = Check( value.Trim(), "SchemaOnCE" );
                }
                // Same empty-to-null rule as the database paths, written as a conditional
                // expression.
                _schemaOnCE = ( value == null || value.Length == 0 ) ? null : value;
            }
        }

        [System.ComponentModel.Category("Identifying the schema")]
        [System.ComponentModel.Description( "Specifies the path and filename of the UltraLite schema on Windows desktop platforms." )]
        [System.ComponentModel.DefaultValue(null)]
            public string SchemaOnDesktop
        {
            get { return _schemaOnDesktop; }
            set {
                if( value != null ) {
                    value = Check( value.Trim(), "SchemaOnDesktop" );
                }
                _schemaOnDesktop = ( value == null || value.Length == 0 ) ? null : value;
            }
        }

        [System.ComponentModel.Description( "Specifies a name for the connection."
                                            + ""
                                            + ""
                                            + ""
                                            + ""
                                            + "" )]
        [System.ComponentModel.DefaultValue(null)]
            public string ConnectionName
        {
            get { return _connectionName; }
            set {
                // Unlike the path properties this value is not trimmed, and Check passes null
                // straight through. A leading or trailing space is kept and makes ToString quote
                // it, so " a" becomes con=' a'.
                value = Check( value, "ConnectionName" );
                if( value == null || value.Length == 0 ) {
                    _connectionName = null;
                } else {
                    _connectionName = value;
                }
            }
        }

        [System.ComponentModel.Description( "Specifies an authenticated user for the database."
                                            + ""
                                            + ""
                                            + ""
                                            + ""
                                            + "" )]
        [System.ComponentModel.DefaultValue(null)]
            public string UserID
        {
            get { return _userID; }
            set {
                if( value != null ) {
                    // Trimmed before the quoting check, like the path properties.
                    value = Check( value.Trim(), "UserID" );
                }
                if( value == null || value.Length == 0 ) {
                    _userID = null;
                } else {
                    _userID = value;
                }
            }
        }

        [System.ComponentModel.Description( "Specifies the password for the authenticated user."
                                            + ""
                                            + ""
                                            + ""
                                            + ""
                                            + "" )]
        [System.ComponentModel.DefaultValue(null)]
            public string Password
        {
            get { return _password; }
            set {
                if( value != null ) {
                    // Trimmed, so a password cannot start or end with whitespace.
                    value = Check( value.Trim(), "Password" );
                }
                if( value == null || value.Length == 0 ) {
                    _password = null;
                } else {
                    _password = value;
                }
            }
        }

        [System.ComponentModel.Description( "Specifies a key for encrypting the database."
                                            + ""
                                            + ""
                                            + ""
                                            + ""
                                            + "" )]
        [System.ComponentModel.DefaultValue(null)]
            public string EncryptionKey
        {
            get { return _encryptionKey; }
            set {
                // Not trimmed, so surrounding whitespace is kept and later forces quoting in
                // ToString.
                value = Check( value, "EncryptionKey" );
                if( value == null || value.Length == 0 ) {
                    _encryptionKey = null;
                } else {
                    _encryptionKey = value;
                }
            }
        }

        [System.ComponentModel.Description( "Specifies the size of the cache."
                                            + ""
                                            + ""
                                            + ""
                                            + ""
                                            + "" )]
        [System.ComponentModel.DefaultValue(null)]
            public string CacheSize
        {
            get { return _cacheSize; }
            set {
                // Kept as text with no numeric check here; the value is written to cache_size as
                // given.
                value = Check( value, "CacheSize" );
                if( value == null || value.Length == 0 ) {
                    _cacheSize = null;
                } else {
                    _cacheSize = value;
                }
            }
        }

        [System.ComponentModel.Description( "Specifies Specifies additional parameters as a semicolon-separated list of name=value pairs."
                                            + ""
                                            + ""
                                            + ""
                                            + ""
                                            + "" )]
        [System.ComponentModel.DefaultValue(null)]
            public string AdditionalParms
        {
            get { return _additionalParms; }
            set {
                if( value != null ) {
                    // This property skips Check and instead requires the trimmed text to be a
                    // complete pair list, e.g. "a=1;b=2" is accepted and "foo" throws
                    // ArgumentException.
                    value = value.Trim();
                    if( conRegEx == null ) {
                        conRegEx = new Regex( conStrExpr );
                    }
                    if( !conRegEx.IsMatch( value ) ) {
                        throw new ArgumentException( ULRes.GetString( ULResID.IDS_UL_INVALID_CONN_VAL, value, "AdditionalParms" ), "AdditionalParms" );
                    }
                }
                // Whitespace-only input trims to "", which the pattern accepts, and is then stored
                // as null.
                if( value == null || value.Length == 0 ) {
                    _additionalParms = null;
                } else {
                    _additionalParms = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Appends ";key=value" for each non-null field in a fixed order, so the result is empty
        /// when nothing is set and otherwise starts with ';'. For example UserID "dba" and Password
        /// "x;y" give ";uid=dba;pwd='x;y'".
        /// </summary>
        public override string ToString()
        {
            // 128 is only the initial capacity; the builder grows as needed.
            StringBuilder sb = new StringBuilder( 128 );

            if( _databaseOnCE != null ) {
                sb.Append( ";ce_file=" ).Append( QuoteIfNeeded( _databaseOnCE ) );
            }
            if( _databaseOnDesktop != null ) {
                sb.Append( ";nt_file=" ).Append( QuoteIfNeeded( _databaseOnDesktop ) );
            }
            if( _schemaOnCE != null ) {
                sb.Append( ";ce_schema=" ).Append( QuoteIfNeeded( _schemaOnCE ) );
            }
            if( _schemaOnDesktop != null ) {
                sb.Append( ";nt_schema=" ).Append( QuoteIfNeeded( _schemaOnDesktop ) );
            }
            if( _connectionName != null ) {
                sb.Append( ";con=" ).Append( QuoteIfNeeded( _connectionName ) );
            }
            if( _userID != null ) {
                sb.Append( ";uid=" ).Append( QuoteIfNeeded( _userID ) );
            }
            if( _password != null ) {
                sb.Append( ";pwd=" ).Append( QuoteIfNeeded( _password ) );
            }
            if( _encryptionKey != null ) {
                sb.Append( ";dbkey=" ).Append( QuoteIfNeeded( _encryptionKey ) );
            }
            if( _cacheSize != null ) {
                sb.Append( ";cache_size=" ).Append( QuoteIfNeeded( _cacheSize ) );
            }
            // Appended without QuoteIfNeeded because the setter already required a valid pair
            // list; it comes last, after all the named keys.
            if( _additionalParms != null ) {
                sb.Append( ";" ).Append( _additionalParms );
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns v unchanged unless it both needs quoting and contains both quote characters,
        /// since QuoteIfNeeded can wrap in only one kind. "'a;\"" throws; "'x'" passes and is later
        /// double-quoted. The exception message formats IDS_UL_INVALID_CONN_VAL with the value and
        /// parameter name, and parmName becomes the exception's parameter name.
        /// </summary>
        internal static string Check( string v, string parmName )
        {
            // it's not enough to turn a string v into 'v' or "v" since the
            // connection string parser will still unquote "'v'"

            if( v != null && NeedsQuoting( v ) && v.IndexOf( '\'' ) >= 0 && v.IndexOf( '"' ) >= 0 ) {
                // Setters call Check before storing, so a rejected value leaves the field
                // unchanged.
                throw new ArgumentException( ULRes.GetString( ULResID.IDS_UL_INVALID_CONN_VAL, v, parmName ), parmName );
            }
            return v;
        }

        /// <summary>
        /// True when the value contains ';', starts or ends with whitespace, or starts with a quote
        /// character. A quote elsewhere in the value does not count. Null and empty return false.
        /// </summary>
        static private bool NeedsQuoting( string v )
        {
            if( v != null ) {
                int len = v.Length;
                if( len > 0 ) {
                    if( v.IndexOf(';') >= 0
                    || Char.IsWhiteSpace(v[0]) || Char.IsWhiteSpace(v[len-1])
                    || v[0] == '\'' || v[0] == '\"' ) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Prefers single quotes and switches to double quotes when the value holds a single quote:
        /// "a;b" becomes "'a;b'" and "o'k;" becomes "\"o'k;\"". Null needs no quoting and is
        /// returned as null.
        /// </summary>
        static private string QuoteIfNeeded( string v )
        {
            if( !NeedsQuoting( v ) ) {
                return v;
            } else if( v.IndexOf( '\'' ) < 0 ) {
                return "'" + v + "'";
            } else {
                return "\"" + v + "\"";
            }
        }


        //---------------------------------------
        // event stuff
        //---------------------------------------

        public delegate void UnusedEventHandler(object sender, EventArgs args);
        private UnusedEventHandler _unusedEvent;
        
        /// <summary>
        /// Custom accessors combine or remove handlers on _unusedEvent; Synchronized makes each
        /// accessor lock for the duration of the call.
        /// </summary>
        public event UnusedEventHandler UnusedEvent
        {        
            [System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add 
            { 
                _unusedEvent = (UnusedEventHandler)System.Delegate.Combine(_unusedEvent, value); 
            }            
            
            [System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            remove 
            { 
                _unusedEvent = (UnusedEventHandler)System.Delegate.Remove(_unusedEvent, value); 
            }        
        }
        
        /// <summary>
        /// Invokes the handlers stored in _unusedEvent with this component as sender.
        /// </summary>
        private void myMethod()
        {
            _unusedEvent( this, new System.EventArgs() );
        }

        //---------------------------------------
        // helper dll import statements and methods
        //---------------------------------------

        [DllImport("ole32.dll")]
        [CLSCompliant(false)]
        internal static extern uint GetRunningObjectTable(uint res, out UCOMIRunningObjectTable ROT);

        /// <summary>
        /// Supplies the bind context that GetDisplayName needs in GetCurrentDTE.
        /// </summary>
        [DllImport("ole32.dll")]
        [CLSCompliant(false)]
        internal static extern uint CreateBindCtx(uint res, out UCOMIBindCtx ctx);

        /// <summary>
        /// Asks the running object table for its monikers in a single Next call of up to 100
        /// entries and reads each display name. It returns the first object whose name contains the
        /// prefix joined with this process id, cast to EnvDTE.DTE. Returns null when the table
        /// cannot be obtained or nothing matches.
        /// </summary>
        internal static EnvDTE.DTE GetCurrentDTE()
        {
            EnvDTE.DTE dte = null;
            UCOMIRunningObjectTable ROT;
            uint rtn = GetRunningObjectTable( 0, out ROT );
            // Zero is the success HRESULT; any other code skips the search and returns null.
            if( rtn == 0 ) {
                UCOMIEnumMoniker EMoniker;
                ROT.EnumRunning( out EMoniker );
                if( EMoniker != null ) {
                    UCOMIMoniker[] M = new UCOMIMoniker[100];
                    int N;
                    EMoniker.Next( 100, M, out N );
                    string pDisplayName;

                    UCOMIBindCtx ctx;
                    rtn = CreateBindCtx( 0, out ctx );
                    System.Diagnostics.Process myProcess = System.Diagnostics.Process.GetCurrentProcess();
                    // The process id in the prefix picks the automation object registered by this
                    // process when several instances are running.
                    String prefixName = "VisualStudio.DTE.7.1:" + myProcess.Id.ToString();
                    for( int i = 0; i < N; i++ ) {
                        M[i].GetDisplayName(ctx, null, out pDisplayName);
                        if( pDisplayName.IndexOf( prefixName ) != -1 ) {
                            Object ROTObj;
                            ROT.GetObject( M[i], out ROTObj );
                            dte = (EnvDTE.DTE)ROTObj;
                            return dte;
                        }
                    }
                }
            }
            return dte;
        }

        /// <summary>
        /// Searches every project's top-level items for one whose first file name equals the active
        /// document's full path and returns that project. Returns null when there is no solution,
        /// no project, no active document or no match; nested items are not searched.
        /// </summary>
        internal static EnvDTE.Project GetCurrentProject(EnvDTE.DTE dte) 
        {
            Project proj = null;
            if( dte != null && dte.Solution.Count > 0 && dte.Solution.Projects.Count > 0 )
            {
                Document doc = dte.ActiveDocument;
                if( doc != null )
                {
                    Project p = null;
                    ProjectItem pi = null;
                    // EnvDTE collections are 1-based, so indexes run from 1 through Count
                    // inclusive.
                    for( int i = 1; i <= dte.Solution.Projects.Count; i++ )
                    {
                        p = dte.Solution.Projects.Item( i );
                        for( int j = 1; j <= p.ProjectItems.Count; j++ )
                        {
                            pi = p.ProjectItems.Item( j );
                            String fn = pi.get_FileNames( 1 );
                            // String.Equals here is an ordinal, case-sensitive comparison, so
                            // paths that differ only in letter case do not match.
                            if( fn.Equals( doc.FullName ) )
                            {
                                proj = p;
                                return proj;
                            }
                        }
                    }
                }
            }
            return proj;
        }


        /// <summary>
        /// Sets properties on dbnp, which the constructor passes as this. The CE path is the output
        /// folder joined with the output file name up to its first dot, plus ".udb". For example
        /// folder "C:\\p\\bin" and name "App.exe" give "C:\\p\\bin\\App.udb"; "My.App.exe" would
        /// give "...\\My.udb".
        /// </summary>
        internal void GetDesignerDefaults( ULConnectionParms dbnp )
        {
            try
            {
                EnvDTE.DTE dte = GetCurrentDTE();
                if( dte != null )
                {
                    EnvDTE.Project proj = GetCurrentProject(dte);
                    if( proj != null )
                    {
                        String folderPath = proj.Properties.Item("OutputFileFolder").Value.ToString();
                        String outputFileName = proj.Properties.Item("OutputFileName").Value.ToString();
                        String outputFileNameMinusExtension = outputFileName.Split('.')[0];
                        folderPath = System.IO.Path.Combine( folderPath, outputFileNameMinusExtension );
                        // Goes through the setter, so trimming and Check also apply to the
                        // generated path.
                        dbnp.DatabaseOnCE = folderPath + ".udb";
                        // The setter turns "" into null, which clears any desktop path.
                        dbnp.DatabaseOnDesktop = "";

                        try
                        {
                            VSProject vsProject;
                            // A failed cast or reference add is ignored by the empty catch, so the
                            // path defaults set above still stand.
                            vsProject = ( VSLangProj.VSProject )proj.Object;
                            vsProject.References.Add( "iAnywhere.Data.UltraLite.resources" );
                        }
                        catch( Exception )
                        {

                        }
                    }

                    //call release to be sure the message filter is disabled
                    Marshal.ReleaseComObject( dte );

                }
            }
            catch( Exception )
            {
            }
        }
    }

    /// <summary>
    /// Loads the message resources once, in the static constructor, and serves every later lookup
    /// from that set.
    /// </summary>
    internal class ULRes
    {
        /// <summary>
        /// Text of the DBMGR_PLACEHOLDER entry, or "-?-" when no resource set loaded; it stays null
        /// if a set loaded but lacks that entry.
        /// </summary>
        public static string _na;
        /// <summary>
        /// When null, every GetString call returns its key text unformatted as a resource.
        /// </summary>
        static System.Resources.ResourceSet _msgs;

        /// <summary>
        /// Tries CurrentUICulture first, then CurrentCulture, then "en". With tryParents true each
        /// attempt can also fall back to parent cultures before throwing
        /// MissingManifestResourceException.
        /// </summary>
        static ULRes()
        {
            _msgs = null;
            System.Resources.ResourceManager mgr = new System.Resources.ResourceManager("Messages", System.Reflection.Assembly.GetExecutingAssembly() );
            try {
                _msgs = mgr.GetResourceSet( System.Globalization.CultureInfo.CurrentUICulture, true, true );
            } catch(System.Resources.MissingManifestResourceException) {
                _msgs = null;
            }

            // The second attempt runs only when the first left _msgs null, and "en" is tried only
            // if the CurrentCulture attempt throws.
            if( _msgs == null ) {
                try {
                    _msgs = mgr.GetResourceSet( System.Globalization.CultureInfo.CurrentCulture, true, true );
                } catch(System.Resources.MissingManifestResourceException) {
                    try {
                        _msgs = mgr.GetResourceSet( new System.Globalization.CultureInfo("en"), true, true );
                    } catch(System.Resources.MissingManifestResourceException) {
                        // ok, we're hosed - looks like there isn't even an "en" .resources DLL
                    }
                }
            }

            // Enum ToString yields the member name, "DBMGR_PLACEHOLDER", which is the resource
            // key.
            String nameID = ULResID.DBMGR_PLACEHOLDER.ToString();
            if( _msgs != null ) {
                String v = _msgs.GetString( nameID );
                if( v != null ) {
                    _na = v;
                }
            } else {
                _na = "-?-";
            }
        }


        /// <summary>
        /// Each int overload looks up the format text by the number's decimal digits and applies
        /// String.Format. If the id is missing, the digits themselves act as the format.
        /// </summary>
        public static string GetString(int stringID, string parm)
        {
            string fmt = GetString(stringID);
            return String.Format(fmt, parm);
        }

        public static string GetString(int stringID, string parm1, string parm2)
        {
            string fmt = GetString(stringID);
            return String.Format(fmt, parm1, parm2);
        }

        public static string GetString(int stringID, string parm1, string parm2, string parm3)
        {
            string fmt = GetString(stringID);
            return String.Format(fmt, parm1, parm2, parm3);
        }

        /// <summary>
        /// Enum overloads are what Check and AdditionalParms use: the offending value goes in as
        /// argument 0 and the parameter name as argument 1.
        /// </summary>
        public static string GetString(ULResID stringID, string parm)
        {
            string fmt = GetString(stringID);
            return String.Format(fmt, parm);
        }

        public static string GetString(ULResID stringID, string parm1, string parm2)
        {
            string fmt = GetString(stringID);
            return String.Format(fmt, parm1, parm2);
        }

        public static string GetString(ULResID stringID, string parm1, string parm2, string parm3)
        {
            string fmt = GetString(stringID);
            return String.Format(fmt, parm1, parm2, parm3);
        }


        /// <summary>
        /// The key is the member name, so ULResID.SYNC_DLG_CAPTION looks up "SYNC_DLG_CAPTION". A
        /// missing entry returns that name, so callers always get non-null text.
        /// </summary>
        public static string GetString(ULResID stringID)
        {
            String nameID = stringID.ToString();
            if( _msgs != null ) {
                String v = _msgs.GetString( nameID );
                if( v != null ) {
                    return v;
                }
            }
            return nameID;
        }


        /// <summary>
        /// The key is the number's digits, so GetString(1) looks up "1", not the name of the enum
        /// member whose value is 1.
        /// </summary>
        public static string GetString(int stringID)
        {
            String nameID = stringID.ToString();
            if( _msgs != null ) {
                String v = _msgs.GetString( nameID );
                if( v != null ) {
                    return v;
                }
            }

            return nameID;
        }
    }

    /// <summary>
    /// Member names, not values, are the resource keys in the enum overloads, so renaming a member
    /// changes which entry it reads. Values run consecutively from 0.
    /// </summary>
    enum ULResID
    {
        DBMGR_PLACEHOLDER = 0,
        SYNC_DLG_CAPTION = 1,
        SYNC_DLG_CANCEL = 2,
        SYNC_DLG_DISMISS = 3,
        SYNC_DLG_INSERTS = 4,
        SYNC_DLG_UPDATES = 5,
        SYNC_DLG_DELETES = 6,
        SYNC_DLG_BYTES = 7,
        SYNC_DLG_SENT = 8,
        SYNC_DLG_RECEIVED = 9,
        SYNC_DLG_ERR_UPLOAD_OK = 10,
        SYNC_DLG_ERR = 11,
        PARSE_ERR_MISSING_QUOTE = 12,
        PARSE_ERR_NO_EQUAL_SIGN = 13,
        PARSE_ERR_BAD_KEYWORD = 14,
        IDS_UL_INVALID_CONN_VAL = 15,
        IDS_AMP_INVALID_CONN_STR_KEY_VAL = 16,
        IDS_UL_INVALID_CREATE_VAL = 17,
        IDS_AMP_NOT_ALLOWED_TO_CHANGE_CONN_PROP = 18,
        IDS_AMP_INVALID_OPER_CHANGEDATABASE = 19,
        IDS_AMP_CONN_IS_ALREADY_OPEN = 20,
        IDS_AMP_PROP_NOT_INITIALIZED1 = 21,
        IDS_AMP_PROP_NOT_INITIALIZED2 = 22,
        IDS_AMP_UNKNOWN_ASA_DB_TYPE = 23,
        IDS_AMP_TRAN_NOT_MATCH_CONN = 24,
        IDS_AMP_INVALID_OPER_ON_EXECUTE_CMD = 25,
        IDS_AMP_CMD_STOREDPROC_NOT_SUPPORTED = 26,
        IDS_AMP_PARALLEL_TRAN_NOT_SUPPORTED = 27,
        IDS_AMP_TRAN_COMPLETED = 28,
        IDS_AMP_CMD_TRAN_NOT_INIT = 29,
        IDS_AMP_INVALID_PARM_DATA_TYPE = 30,
        IDS_AMP_NO_MAPPING_FROM_DBTYPE_TO_ASADBTYPE = 31,
        IDS_AMP_INVALID_PARM_SIZE = 32,
        IDS_AMP_INVALID_PARM_PRECISION = 33,
        IDS_AMP_INVALID_PARM_INDEX_INT = 34,
        IDS_AMP_INVALID_PARM_INDEX_STRING = 35,
        IDS_AMP_INVALID_PARM_TYPE = 36,
        IDS_AMP_REMOVE_NOT_CONTAINED_PARM = 37,
        IDS_AMP_PARM_ALREADY_CONTAINED = 38,
        IDS_AMP_NULL_SRC_TABLE_NAME = 39,
        IDS_AMP_INVALID_START_RECORD = 40,
        IDS_AMP_INVALID_MAX_RECORDS = 41,
        IDS_AMP_MISSING_DATATABLE = 42,
        IDS_AMP_MISSING_DATACOLUMN = 43,
        IDS_AMP_MISSING_TABLEMAPPING_SOURCE = 44,
        IDS_AMP_MISSING_TABLEMAPPING_DATASET = 45,
        IDS_AMP_MISSING_COLUMNMAPPING_SOURCE = 46,
        IDS_AMP_INVALID_INSERT_COMMAND = 47,
        IDS_AMP_INVALID_UPDATE_COMMAND = 48,
        IDS_AMP_INVALID_DELETE_COMMAND = 49,
        IDS_AMP_ERRORS_OCCURRED = 50,
        IDS_AMP_DYNAMIC_SQL_NO_KEY_COL = 51,
        IDS_AMP_DYNAMIC_SQL_NO_BASE_TABLE = 52,
        IDS_AMP_DYNAMIC_SQL_MULTI_BASE_TABLE = 53,
        IDS_AMP_DYNAMIC_SQL_DUP_COLUMN = 54,
        IDS_AMP_DYNAMIC_SQL_NO_MODIFIABLE_COLUMN = 55,
        IDS_AMP_DB_CONCURRENCY_EX = 56,
    }

}
