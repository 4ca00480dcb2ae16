using System;
using System.Runtime.InteropServices;
using System.Data;
using System.Data.Common;

namespace iAnywhere.Data.UltraLite
{
//WinMobile has to define DONT_HAVE_UNSIGNED
#if DONT_HAVE_UNSIGNED
using ushort = System.UInt16;
using uint   = System.UInt32;
using ulong  = System.UInt64;
#endif


internal class ULDataConvert
{
    static ULDataConvert()
    {
        InitMapDbTypeToULDbType();
    }
    
    static void InitMapDbTypeToULDbType()
    {
        for( int i = 0; i < s_mapDbTypeToULDbType_From.Length; i++ )
        {
            if( (int)s_mapDbTypeToULDbType_From[i] != i )
            {
                s_mapDbTypeToULDbType_UseRaw = false;
                return;
            }
        }
    }

    public static ULDbType MapToULDbType( DbType dbType )
    {
        ULDbType ulDbType = s_UL_DB_TYPE_NO_MAP;
        if( s_mapDbTypeToULDbType_UseRaw )
        {
            ulDbType = s_mapDbTypeToULDbType_To[ (int) dbType ];
        }
        else
        {
            for( int i = 0; i < s_mapDbTypeToULDbType_From.Length; i++ )
            {
                if( s_mapDbTypeToULDbType_From[ i ] == dbType )
                {
                    ulDbType = s_mapDbTypeToULDbType_To[ i ];
                    break;
                }
            }
        }
        if( ulDbType != s_UL_DB_TYPE_NO_MAP )
        {
            return ulDbType;
        }
        throw new ArgumentException( ULRes.GetString( ULResID.IDS_AMP_NO_MAPPING_FROM_DBTYPE_TO_ASADBTYPE, dbType.ToString() ), "DbType" );
    }

    public static DbType MapToDbType( ULDbType ulDbType )
    {
        if( ulDbType >= ULDbType.Char && ulDbType <= ULDbType.UniqueIdentifier )
        {
            return s_mapULDbTypeToDbType[ (int) ulDbType ];
        }
        throw new InvalidOperationException( ULRes.GetString( ULResID.IDS_AMP_UNKNOWN_ASA_DB_TYPE ) );
    }

    public static ULDbType GetULDbTypeFromValue( Object val )
    {
        Type dotNetType = val.GetType();
        if( dotNetType.IsEnum )
        {
            dotNetType = Enum.GetUnderlyingType( dotNetType );
        }
        for( int i = 0; i < s_mapDotNetTypeToULDbType_From.Length; i++ )
        {
            if( s_mapDotNetTypeToULDbType_From[ i ].Equals( dotNetType ) )
            {
                return s_mapDotNetTypeToULDbType_To[ i ];
            }
        }
        throw new ArgumentException( ULRes.GetString( ULResID.IDS_AMP_INVALID_PARM_DATA_TYPE, dotNetType.Name ), "Value" );
    }

    public static Type MapToDotNetType( ULDbType ulDbType )
    {
        if( ulDbType >= ULDbType.Char && ulDbType <= ULDbType.UniqueIdentifier )
        {
            return s_mapULDbTypeToDotNetType[ (int) ulDbType ];
        }
        throw new InvalidOperationException( ULRes.GetString( ULResID.IDS_AMP_UNKNOWN_ASA_DB_TYPE ) );
    }

    public static string MapToString( ULDbType ulDbType )
    {
        if( ulDbType >= ULDbType.Char && ulDbType <= ULDbType.UniqueIdentifier )
        {
            return s_mapULDbTypeToString[ (int) ulDbType ];
        }
        throw new InvalidOperationException( ULRes.GetString( ULResID.IDS_AMP_UNKNOWN_ASA_DB_TYPE ) );
    }

    #region Conversion_Helpers_used_in_connection_strings
	
	static ULDbType s_UL_DB_TYPE_NO_MAP = (ULDbType)(-1);


	private static DbType[] s_mapDbTypeToULDbType_From = 
	{
		DbType.AnsiString,    // 0
		DbType.Binary,        // 1
		DbType.Byte,          // 2
		DbType.Boolean,       // 3
		DbType.Currency,      // 4
		DbType.Date,          // 5
		DbType.DateTime,      // 6
		DbType.Decimal,       // 7
		DbType.Double,        // 8
        DbType.Guid,          // 9
		DbType.Int16,         // 10
		DbType.Int32,         // 11
		DbType.Int64,         // 12
		DbType.Object,        // 13
		DbType.SByte,         // 14
		DbType.Single,        // 15
		DbType.String,        // 16
		DbType.Time,          // 17
		DbType.UInt16,        // 18
		DbType.UInt32,        // 19
		DbType.UInt64,        // 20
		DbType.VarNumeric,    // 21
		DbType.AnsiStringFixedLength, // 22
		DbType.StringFixedLength, // 23
		DbType.Xml            // 24
	};


	private static ULDbType[] s_mapDbTypeToULDbType_To =
	{
		ULDbType.VarChar,      // 0
		ULDbType.Binary,       // 1
		ULDbType.TinyInt,      // 2
		ULDbType.Bit,          // 3
		s_UL_DB_TYPE_NO_MAP,   // 4
		ULDbType.Date,         // 5
		ULDbType.DateTime,     // 6
		ULDbType.Decimal,      // 7
		ULDbType.Double,       // 8
        ULDbType.UniqueIdentifier, // 9
		ULDbType.SmallInt,     // 10
		ULDbType.Integer,      // 11
		ULDbType.BigInt,       // 12
		s_UL_DB_TYPE_NO_MAP,   // 13
		s_UL_DB_TYPE_NO_MAP,   // 14
		ULDbType.Float,        // 15
		ULDbType.VarChar,      // 16
		ULDbType.Time,         // 17
		ULDbType.UnsignedSmallInt,    // 18
		ULDbType.UnsignedInt,  // 19
		ULDbType.UnsignedBigInt,      // 20
		s_UL_DB_TYPE_NO_MAP,  // 21
		ULDbType.Char,        // 22
		ULDbType.Char,        // 23
		s_UL_DB_TYPE_NO_MAP   // 24
	};


	private static bool s_mapDbTypeToULDbType_UseRaw = true;


	private static DbType[] s_mapULDbTypeToDbType = 
	{
		DbType.StringFixedLength,    // 0
		DbType.Int32,       // 1
		DbType.UInt32,        // 2
		DbType.Int16,       // 3
		DbType.UInt16,       // 4
		DbType.Int64,         // 5
		DbType.UInt64,       // 6
		DbType.Byte,         // 7
		DbType.Boolean,       // 8
		DbType.DateTime,         // 9
		DbType.Date,      // 10
		DbType.Time,        // 11
		DbType.Double,         // 12
		DbType.Single,          // 13
		DbType.Decimal,        // 14
		DbType.Binary,        // 15
		DbType.String,      // 16
		DbType.String,      // 17
		DbType.Binary,       // 18
        DbType.Guid          // 19
	};


	private static Type[] s_mapDotNetTypeToULDbType_From = 
	{ 
		typeof( bool ),            // 0
		typeof( byte ),            // 1
		typeof( DateTime ),        // 2
		typeof( decimal ),         // 3
		typeof( double ),          // 4
		typeof( Guid ),            // 5
		typeof( short ),           // 6
		typeof( int ),             // 7
		typeof( long ),            // 8
		typeof( float ),           // 9
		typeof( string ),          // 10
		typeof( TimeSpan ),        // 11
		typeof( ushort ),          // 12
		typeof( uint ),            // 13
		typeof( ulong ),           // 14
		typeof( byte[] ),          // 15
		typeof( char[] ),          // 16
		typeof( char ),            // 17
	};


	private static ULDbType[] s_mapDotNetTypeToULDbType_To = 
	{ 
		ULDbType.Bit,              // 0
		ULDbType.TinyInt,          // 1
		ULDbType.DateTime,         // 2
		ULDbType.Decimal,          // 3
		ULDbType.Double,           // 4
	    ULDbType.UniqueIdentifier, // 5
		ULDbType.SmallInt,         // 6
		ULDbType.Integer,          // 7
		ULDbType.BigInt,           // 8
		ULDbType.Float,            // 9
		ULDbType.VarChar,          // 10
		ULDbType.Time,             // 11
		ULDbType.UnsignedSmallInt, // 12
		ULDbType.UnsignedInt,      // 13
		ULDbType.UnsignedBigInt,   // 14
		ULDbType.Binary,           // 15
		ULDbType.VarChar,          // 16 char[] -> VARCHAR
		ULDbType.VarChar,          // 17 char -> VARCHAR
	};


	private static Type[] s_mapULDbTypeToDotNetType = 
	{ 
		typeof( string ),          // 0
		typeof( int ),             // 1
		typeof( uint ),            // 2
		typeof( short ),           // 3
		typeof( ushort ),          // 4
		typeof( long ),            // 5
		typeof( ulong ),           // 6
		typeof( byte ),            // 7
		typeof( bool ),            // 8
		typeof( DateTime ),        // 9
		typeof( DateTime ),        // 10
		typeof( TimeSpan ),        // 11
		typeof( double ),          // 12
		typeof( float ),           // 13
		typeof( decimal ),         // 14
		typeof( byte[] ),          // 15
		typeof( string ),          // 16
		typeof( string ),          // 17
		typeof( byte[] ),          // 18
	    typeof( Guid )               // 19
	};


	private static string[] s_mapULDbTypeToString = 
	{ 
 		"Char",                 // 0
		"Integer",              // 1
		"UnsignedInt",          // 2
		"SmallInt",             // 3
		"UnsignedSmallInt",     // 4
		"BigInt",               // 5
		"UnsignedBigInt",       // 6
		"TinyInt",              // 7
		"Bit",                  // 8
		"DateTime",             // 9
		"Date",                 // 10
		"Time",                 // 11
		"Double",               // 12
		"Real",                 // 13
		"Decimal",              // 14
		"Binary",               // 15
		"VarChar",              // 16
		"LongVarchar",          // 17
		"LongBinary",           // 18
	    "UniqueIdentifier"      // 19
	};
	#endregion
}

/// <summary>
/// When a stream error occurs, this enum identifies where in the registered instance of ULStreamHandler that the error occurred.
/// </summary>
public enum ULStreamErrorContext : short
{
    UNKNOWN = 0,                           
    REGISTER = 1,                          
    UNREGISTER = 2,                        
    CREATE = 3,                            
    DESTROY = 4,                           
    OPEN = 5,                              
    CLOSE = 6,                             
    READ = 7,                              
    WRITE = 8,                             
    WRITE_FLUSH = 9,                       
    END_WRITE = 10,                        
    END_READ = 11,                         
    YIELD = 12,                            
    SOFTSHUTDOWN = 13,
    GETVALUE = 14
};

/// <summary>
/// Stream error IDs, based on stream type.
/// </summary>
public enum ULStreamErrorID : short
{
    TCPIP = 0,
    SERIAL = 1,
    FAKE = 2,
    PALM_CONDUIT = 3,
    PALM_SS = 4,
    NETTECH = 5,
    RIMBB = 6,
    HTTP = 7,
    HTTPS = 8,
    DH_CAST = 9,
    SECURE = 10,
    CERTICOM = 11,
    JAVA_CERTICOM = 12,
    CERTICOM_SSL = 13,
    CERTICOM_TLS = 14,
    WIRESTRM = 15,
    WIRELESS = 16,
    REPLAY = 17,
    STRM = 18,
    UDP = 19,
    EMAIL = 20,
    FILE = 21,
    ACTIVESYNC = 22,
    RSA_TLS = 23,
    JAVA_RSA = 24,
    OPEN_SSL_RSA = 25,
    PALM_SSL = 26
};
}
