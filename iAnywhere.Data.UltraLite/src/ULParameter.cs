namespace iAnywhere.Data.UltraLite
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;

    //! Represents a parameter to a ULCommand, and optionally, its mapping to DataSet columns.
    [TypeConverter( "iAnywhere.VSPackage.UltraLite.ParameterTypeConverter, iAnywhere.VSPackage.UltraLite, Culture=neutral, PublicKeyToken=ff11483eb5a8c1a5, Version=16.0.0.2320" )]public sealed class ULParameter
		: DbParameter
		, ICloneable
	{
        private DbType			_dbType;

        private bool			_inferType;

        private bool			_isNullable;

        private string			_name;

        private int				_offset;

        private byte			_precision;

        private byte			_scale;

		private int				_size;

        private string			_sourceColumn;

        private bool			_sourceColumnNullMapping;

        private DataRowVersion  _sourceVersion;

        private ULDbType		_ulDbType;

		private object			_value;

        // Constructors
        //
        //! Initializes a new instance of the ULParameter class.
        public ULParameter()
		{
			Init();
        }
        
        //! Initializes a new instance of the ULParameter class that uses the parameter name and the value of the new ULParameter.
		public ULParameter( string parameterName, object value )
		{
			Init();
			ParameterName = parameterName;
			Value = value;
        }

		//! Initializes a new instance of the ULParameter class that uses the parameter name and the parameter type.
		public ULParameter( string parameterName, ULDbType dbType )
		{
			Init( parameterName, dbType );
		}
        
        //! Initializes a new instance of the ULParameter class that uses the parameter name, the parameter type, and the column size.
        public ULParameter( string parameterName, ULDbType dbType, int size )
		{
			Init( parameterName, dbType );
            Size = size;
        }
        
        //! Initializes a new instance of the ULParameter class that uses the parameter name, the parameter type, the length of the parameter, and the source column name.
        public ULParameter( string parameterName, ULDbType dbType, int size, string sourceColumn )
		{
			Init( parameterName, dbType );
			Size = size;
			SourceColumn = sourceColumn;
        }
        
        //! Initializes a new instance of the ULParameter class that uses the parameter name, the parameter type, the length of the parameter, the driection of the parameter, the precision of the parameter, the scale of the parameter, the source column, one of the DataRowVersion values, and the value of the System.Data.SqlDbType.VarBinary.
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        public ULParameter( string parameterName, ULDbType dbType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value )
		{
			Init( parameterName, dbType );
			Size = size;
			Precision = precision;
			Direction = direction;
			IsNullable = isNullable;
			Scale = scale;
			SourceColumn = sourceColumn;
			SourceVersion = sourceVersion;
			Value = value;
        }

        internal ULParameter( ULParameter other )
        {
            // Values that implement ICloneable are deep-copied so that a clone and its source
            // never share a mutable value such as a byte array; all other values are shared by
            // reference.
            ICloneable tmp = other._value as ICloneable;

            if( tmp == null )
                _value = other._value;
            else
                _value = tmp.Clone();

            _dbType			= other._dbType;
            _inferType		= other._inferType;
            _isNullable		= other._isNullable;
            _name			= other._name;
			_offset			= other._offset;
			_precision		= other._precision;
            _scale			= other._scale;
			_size				= other._size;
			_sourceColumn	= other._sourceColumn;
            _sourceColumnNullMapping = other._sourceColumnNullMapping;
            _sourceVersion	= other._sourceVersion;
            _ulDbType		= other._ulDbType;
        }

        //! Creates a clone of this ULParameter object.
		Object ICloneable.Clone()
        {
            // The clone keeps the inference state, so a clone of an untyped parameter still infers
            // its type from the next value assigned to it.
            ULParameter clone = new ULParameter( this );
			return clone;
		}

        private void Init()
        {
            _dbType			= DbType.AnsiString;
            // Type inference stays on until DbType or ULDbType is set explicitly; until then each
            // new non-null value picks the parameter type.
            _inferType		= true;
            _isNullable		= false;
			// The name and source column start as empty strings rather than null, because their
			// setters call Equals on the current value and would throw on null.
			_name			= "";
			_offset			= 0;
			_precision		= 0;
            _scale			= 0;
			_size			= 0;
			_sourceColumn	= "";
			_sourceVersion	= DataRowVersion.Current;
			_ulDbType		= ULDbType.VarChar;
			_value			= null;
        }

		private void Init( string parameterName, ULDbType dbType )
		{
			Init();
			ParameterName = parameterName;
			// The property is set rather than the field so that DbType is kept in step and type
			// inference is switched off.
			ULDbType = dbType; // for side-effects
        }

        //! Gets or sets the DbType of the parameter.
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        [RefreshProperties( RefreshProperties.All )]
        [Description( "" ) ]
        [Category( "Data" )]
        public override DbType DbType
		{
			get { return _dbType; }
			set
			{
				// The ULDbType is derived first so the pair is updated together and never
				// disagrees.
				ULDbType ulDbType = ULDbTypeConverter.FromDbType( value );

				if( _dbType != value || _ulDbType != ulDbType )
				{
					_dbType   = value;
					_ulDbType = ulDbType;
				}
				// Any explicit type assignment, even one that repeats the current type, stops
				// later values from changing the type.
				_inferType  = false;
			}
        }

        //! This property is not supported.
        [DefaultValue( ParameterDirection.Input )]
        [Description( "" ) ]
        [Category( "Data" )]
        public override ParameterDirection Direction
		{
			get	{ return ParameterDirection.Input; }
			set
			{
				// Only Input parameters are accepted; Input itself is taken without error so that
				// designers and generic code can set the default.
				if( value != ParameterDirection.Input )
					throw new ULException( ULSQLCode.SQLE_NOT_SUPPORTED_IN_ULTRALITE, "ParameterDirection." + value.ToString() );
            }
        }

        //! Gets or sets a value indicating whether the parameter accepts null values.
        [Browsable( false )]
        [DefaultValue( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignOnly( true )]
        [Description( "" ) ]
        [Category( "Data" )]
        public override bool IsNullable
		{
			get { return _isNullable; }
			set { _isNullable = value; }
        }

        //! Indicates an offset to apply to the offset value specified by System.Data.IDataParameter.SourceColumn when this parameter is used with parameter arrays.
        [Browsable( false )]
        [DefaultValue( 0 )]
        [Description( "" ) ]
        [Category( "Data" )]
        public int Offset
		{
			get { return _offset; }
			set { _offset = value; }
        }

        //! Gets or sets the name of the ULParameter.
        [DefaultValue( "" )]
        [Description( "" ) ]
        [Category( "Misc" )]
        public override string ParameterName
		{
			get { return _name; }
			set
			{
				// A null name is stored as an empty string, so ParameterName never returns null.
				if( !_name.Equals( value ) )
				{
					if( value == null )
						_name = "";
					else
						_name = value;
				}
			}
		}

        //! Gets or sets the maximum number of digits used to represent System.Data.IDataParameter.Value.
        [DefaultValue( (byte) 0 )]
        [Description( "" ) ]
        [Category( "Data" )]
        public byte Precision
		{
			get { return _precision; }
			set { _precision = value; }
        }

        //! Gets or sets the number of decimal places to which System.Data.IDataParameter.Value is resolved.
        [DefaultValue( (byte) 0 )]
        [Description( "" ) ]
        [Category( "Data" )]
        public byte Scale
		{
			get { return _scale; }
			set { _scale = value; }
        }

        //! Gets or sets the maximum size, in bytes, of the data within the column.
        [DefaultValue( 0 )]
        [Description( "" ) ]
        [Category( "Data" )]
        public override int Size
		{
			get { return _size; }
			set { _size = value; }
        }

        //! Gets or sets the name of the source column that is mapped to the System.Data.DataSet and used for loading or returning the System.Data.IDataParameter.Value.
        [DefaultValue( "" )]
        [Description( "" ) ]
        [Category( "Data" )]
        public override string SourceColumn
		{
			get { return _sourceColumn; }
			set
			{
				// A null source column is stored as an empty string, so SourceColumn never returns
				// null.
				if( !_sourceColumn.Equals( value ) )
				{
					if( value == null )
						_sourceColumn = "";
					else
						_sourceColumn = value;
				}
			}
		}

        //! Gets or sets a value indicating whether the source column is nullable.
        public override bool SourceColumnNullMapping
		{
			get { return _sourceColumnNullMapping; }
			set { _sourceColumnNullMapping = value; }
        }

        //! Gets or sets the DataRowVersion to use when you load System.Data.IDataParameter.Value.
        [DefaultValue( DataRowVersion.Current )]
        [Description( "" ) ]
        [Category( "Data" )]
        public override DataRowVersion SourceVersion
		{
			get { return _sourceVersion; }
			set { _sourceVersion = value; }
        }

        //! Gets or sets the ULDbType value of the parameter.
        [Description( "" ) ]
        [DefaultValue( ULDbType.VarChar )]
        [Category( "Data" )]
        [RefreshProperties( RefreshProperties.All )]
        public ULDbType ULDbType
		{
			get { return _ulDbType; }
			set
			{
				// Setting the same type again skips the DbType conversion, but inference is still
				// switched off.
				if( _ulDbType != value )
				{
					_ulDbType = value;
					_dbType = ULDbTypeConverter.ToDbType( value );
				}
				_inferType = false;
			}
        }

        //! Gets or sets the value of the parameter.
        [DefaultValue( null )]
        [Description("")]
        [Category("Data")]
        [TypeConverterAttribute(typeof(StringConverter))]
        public override object Value
		{
			get	{ return _value; }
			set
			{
				// Reference comparison: assigning the same boxed object again does nothing, while
				// an equal value in a new box is stored again.
				if( _value != value )
				{
					_value = value;
				   	// Null and DBNull carry no CLR type, so they leave the current type unchanged.
				   	if( _inferType && _value != null && !DBNull.Value.Equals( _value ) )
					{
						_ulDbType = ULDbTypeConverter.FromType( _value.GetType() );
						_dbType = ULDbTypeConverter.ToDbType( _ulDbType );
					}
				}
			}
		}

        //! Resets the type associated with this System.Data.IDataParameter.
		public override void ResetDbType()
		{
		}
		
		override public string ToString()
		{
			return _name;
		}
	}
}
