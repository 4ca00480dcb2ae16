using System;

namespace iAnywhere.UltraLite
{
  /// <summary>
  /// Name/value parameters for creating or upgrading a local UltraLite database schema.
  /// </summary>
  public sealed class SchemaParms : System.ComponentModel.Component {
    #region String parameters
    /// <summary>
    /// Keyword numbers passed to the native SetString/GetString calls; each property is bound to
    /// one of these, so changing a value changes which native setting is read or written.
    /// </summary>
    private const int SCHEMA_ON_CE= 20;
    private const int SCHEMA_ON_DESKTOP = 21;
    private const int ADDITIONAL = 22;
    private const int PARMS_USED = 23;
    #endregion String parameters

    /// <summary>
    /// Handle to the native parameter structure; zero means none was created or it has already been
    /// released.
    /// </summary>
    [NonSerialized]
    internal Int32 _natKey;
    /// <summary>
    /// Only an object that owns its native structure may destroy it in the finalizer; the hidden
    /// constructor leaves this false.
    /// </summary>
    [NonSerialized]
    internal bool _ownNativeStruct;

    #region Field storage
    private String _schemaOnCE;
    private String _schemaOnDesktop;
    private String _additionalParms;
    #endregion Field storage

    #region Constructors/destructors
    /// <summary>
    /// Create an object to hold parameters for creating or upgrading a database.
    /// </summary>
    public SchemaParms() {
      // Every native call picks the ulnet9 or ulnetclient9 entry point by
      // DatabaseManager._nonClient, so a handle must always go back to the same library that
      // created it.
      if (DatabaseManager._nonClient)
        _natKey = ULNET_SP_Constructor(0);
      else
        _natKey = ULNETC_SP_Constructor(0);
      // A zero handle from the native constructor is reported as a closed object rather than
      // allowed to reach later native calls.
      if (_natKey == 0)
        throw new SQLException(SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "SchemaParms", null, null);
      GetDefaults();
      // Ownership is set last, so the finalizer releases the structure only once construction has
      // finished.
      _ownNativeStruct = true;
    }
    /// <summary>
    /// Hidden constructor.
    /// </summary>
    /// <param name="createKey">0 for normal setting, other value to require internal handling</param>
    internal SchemaParms(Int32 createKey) {
      if (DatabaseManager._nonClient)
        _natKey = ULNET_SP_Constructor(createKey);
      else
        _natKey = ULNETC_SP_Constructor(createKey);
      if (_natKey == 0)
        throw new SQLException(SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "SchemaParms", null, null);
    }
    /// <summary>
    /// Create an object to hold parameters for creating or upgrading a database, and set several parameters in one call.
    /// </summary>
    /// <param name="schemaOnCE">Name of file containing Windows CE database schema.</param>
    /// <param name="schemaOnDesktop">Name of file containing Windows desktop database schema.</param>
    /// <param name="additionalParms">Additional schema parameters.  The format is a list of "name=value" pairs, separated by semicolons.</param>
    public SchemaParms(String schemaOnCE, String schemaOnDesktop, string additionalParms) {
      if (DatabaseManager._nonClient)
        _natKey = ULNET_SP_Constructor(0);
      else
        _natKey = ULNETC_SP_Constructor(0);
      if (_natKey == 0)
        throw new SQLException(SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "SchemaParms", null, null);
      // Assigning through the properties, not the fields, also pushes each value into the native
      // structure; null or empty arguments clear that setting.
      SchemaOnCE = schemaOnCE;
      SchemaOnDesktop = schemaOnDesktop;
      AdditionalParms = additionalParms;
      _ownNativeStruct = true;
    }
    /// <summary>
    /// Release the native parameter structure owned by this object.
    /// </summary>
    ~SchemaParms() {
      // The handle is zeroed after destruction so the native structure is released only once.
      if (_natKey != 0 && _ownNativeStruct) {
        if (DatabaseManager._nonClient)
          ULNET_SP_Destruct(_natKey);
        else
          ULNETC_SP_Destruct(_natKey);
        _natKey = 0;
      }
    }
    #endregion Constructors/destructors

    #region Properties
    /// <summary>
    /// Gets/sets name of the schema file for use on Windows CE.
    /// </summary>
    unsafe public String SchemaOnCE {
      get { return _schemaOnCE; }
      set {
        // Null and empty strings are treated alike: both clear the cached value and pass a null
        // pointer to the native setting.
        if (null != value && 0 < value.Length) {
          // An unchanged value is not sent to native code again.
          if (false == value.Equals(_schemaOnCE)) {
            _schemaOnCE = value;
            // The null-terminated copy stays pinned only for the duration of the native call.
            fixed (char* kw = ValueSupport.ToNullArray(value)) {
              if (DatabaseManager._nonClient)
                ULNET_SP_SetString(_natKey, SCHEMA_ON_CE, kw);
              else
                ULNETC_SP_SetString(_natKey, SCHEMA_ON_CE, kw);
            }
          }
        }
        else {
          _schemaOnCE = null;
          if (DatabaseManager._nonClient)
            ULNET_SP_SetString(_natKey, SCHEMA_ON_CE, null);
          else
            ULNETC_SP_SetString(_natKey, SCHEMA_ON_CE, null);
        }
      }
    }
    /// <summary>
    /// Gets/sets name of the schema file for use on the Windows desktop.
    /// </summary>
    unsafe public String SchemaOnDesktop {
      get { return _schemaOnDesktop; }
      set {
        if (null != value && 0 < value.Length) {
          if (false == value.Equals(_schemaOnDesktop)) {
            _schemaOnDesktop = value;
            fixed (char* kw = ValueSupport.ToNullArray(value)) {
              if (DatabaseManager._nonClient)
                ULNET_SP_SetString(_natKey, SCHEMA_ON_DESKTOP, kw);
              else
                ULNETC_SP_SetString(_natKey, SCHEMA_ON_DESKTOP, kw);
            }
          }
        }
        else {
          _schemaOnDesktop = null;
          if (DatabaseManager._nonClient)
            ULNET_SP_SetString(_natKey, SCHEMA_ON_DESKTOP, null);
          else
            ULNETC_SP_SetString(_natKey, SCHEMA_ON_DESKTOP, null);
        }
      }
    }
    /// <summary>
    /// Gets/sets additional parameters for creating or upgrading the local UltraLite database schema.  The format is a list of "name=value" pairs, separated by semicolons.
    /// </summary>
    unsafe public String AdditionalParms {
      get { return _additionalParms; }
      set {
        if (null != value && 0 < value.Length) {
          if (false == value.Equals(_additionalParms)) {
            _additionalParms = value;
            fixed (char* kw = ValueSupport.ToNullArray(value)) {
              if (DatabaseManager._nonClient)
                ULNET_SP_SetString(_natKey, ADDITIONAL, kw);
              else
                ULNETC_SP_SetString(_natKey, ADDITIONAL, kw);
            }
          }
        }
        else {
          _additionalParms = null;
          if (DatabaseManager._nonClient)
            ULNET_SP_SetString(_natKey, ADDITIONAL, null);
          else
            ULNETC_SP_SetString(_natKey, ADDITIONAL, null);
        }
      }
    }
    /// <summary>
    /// Gets summarized description of all the parameters ever used with this object.
    /// </summary>
    unsafe public string ParmsUsed {
      // The native summary is copied into a managed string straight away; a null pointer from
      // native code would make this throw.
      get {
        char* pchar;
        if (DatabaseManager._nonClient)
          pchar = ULNET_SP_GetString(_natKey, PARMS_USED);
        else
          pchar = ULNETC_SP_GetString(_natKey, PARMS_USED);
        return new string(pchar);
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Create string representation of this object.
    /// </summary>
    override public String ToString() {
      // Capacity estimate: the fixed prefixes add 12 and 17; for example, a 10-character CE name
      // and a 15-character desktop name reserve 22 + 32 = 54 characters.
      int length = 0;
      if (null != _schemaOnCE)
        length += _schemaOnCE.Length + 12;
      if (null != _schemaOnDesktop)
        length += _schemaOnDesktop.Length + 17;
      // The additional parameters are appended as given, with no added separator, so they should
      // already be in "name=value;" form.
      if (null != _additionalParms) {
        length += _additionalParms.Length;
      }
      System.Text.StringBuilder sb = new System.Text.StringBuilder(length);
      if (null != _schemaOnCE) {
        sb.Append("SchemaOnCE=");
        sb.Append(_schemaOnCE);
        sb.Append(";");
      }
      if (null != _schemaOnDesktop) {
        sb.Append("SchemaOnDesktop=");
        sb.Append(_schemaOnDesktop);
        sb.Append(";");
      }
      if (null != _additionalParms) {
        sb.Append(_additionalParms);
      }
      return sb.ToString();
    }
    /// <summary>
    /// Fill in all the default field values.
    /// </summary>
    internal void GetDefaults() {
    }
    #endregion Methods

    #region Native method
    [System.Runtime.InteropServices.DllImport("ulnet9.dll")]
    unsafe private static extern Int32 ULNET_SP_Constructor(Int32 structType);
    [System.Runtime.InteropServices.DllImport("ulnetclient9.dll")]
    unsafe private static extern Int32 ULNETC_SP_Constructor(Int32 structType);
    [System.Runtime.InteropServices.DllImport("ulnet9.dll")]
    unsafe private static extern void ULNET_SP_SetString(Int32 key, Int32 keyword, char* value);
    [System.Runtime.InteropServices.DllImport("ulnetclient9.dll")]
    unsafe private static extern void ULNETC_SP_SetString(Int32 key, Int32 keyword, char* value);
    [System.Runtime.InteropServices.DllImport("ulnet9.dll")]
    unsafe private static extern char* ULNET_SP_GetString(Int32 key, Int32 keyword);
    [System.Runtime.InteropServices.DllImport("ulnetclient9.dll")]
    unsafe private static extern char* ULNETC_SP_GetString(Int32 key, Int32 keyword);
    [System.Runtime.InteropServices.DllImport("ulnet9.dll")]
    unsafe private static extern void ULNET_SP_Destruct(Int32 key);
    [System.Runtime.InteropServices.DllImport("ulnetclient9.dll")]
    unsafe private static extern void ULNETC_SP_Destruct(Int32 key);
    #endregion Native method
  }
}
