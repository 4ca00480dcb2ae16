using iAnywhere.UltraLite.Rowset;


namespace iAnywhere.UltraLite
{
  /// <summary>
	/// Get or Set the Information in the CreateParms structure 
	/// (See <see cref="SchemaParms" />)
  /// </summary>
  /// <remarks>
  /// The create parms structure is the same as the connection
  /// parms structure with the schema parameters added.
  /// </remarks>
  public sealed class CreateParms : ConnectionParms
  {
    /// <summary>
    /// Shares this object's native key instead of owning a structure of its own.
    /// </summary>
    private SchemaParms _schema;

		/// <summary>
		/// Constructs a new <see cref="CreateParms" /> object.
		/// </summary>
    public CreateParms() : base( CREATE_PARMS )
    {
      // The schema must exist before GetDefaults, because that method also loads the schema
      // defaults.
      _schema = new SchemaParms( _natKey );
      GetDefaults();
    }
		
		/// <summary>
		/// Sets and gets the native schema parameters object information
		/// </summary>
		/// <returns>Information regarding the native schema parameters: ( <see cref="SchemaParms" />)</returns>
    public SchemaParms Schema
    {
      set
      {
        // Copies the fields into the existing schema object and keeps no reference to the one
        // passed in, so later changes to it have no effect here.
        _schema.SchemaOnCE = value.SchemaOnCE;
        _schema.SchemaOnDesktop = value.SchemaOnDesktop;
        _schema.AdditionalParms = value.AdditionalParms;
      }
      get
      {
        return _schema;
      }
    }

		/// <summary>
		/// Internal method.
		/// </summary>
    internal new void GetDefaults()
		{
			base.GetDefaults();
			_schema.GetDefaults();
		}
  }
}
