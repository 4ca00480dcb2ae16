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

/// <summary>
/// A ULPublicationSchema instance represents a publication within the UltraLite database.
/// </summary>
public sealed class ULPublicationSchema
{
    public  const int SYNC_ALL_DB = 0;
    public  const int SYNC_ALL_PUBS = -1;

    /// <summary>
    /// Retrieves the name of the publication.
    /// </summary>
    public string Name
    {
        get
        {
            if( _conn._natKey == 0 ) 
            {
                throw new ULException( ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "ULPublicationSchema", null, null );
            }
            ulong offset = 0;
            if ( ULDatabaseManager._nonClient ) offset = (ulong)ULDatabaseSchema.ULNET_DS_GetPublicationMask( _conn._natKey, _name );
            else offset = (ulong)ULDatabaseSchema.ULNETC_DS_GetPublicationMask(_conn._natKey, _name);
            if( offset != 0 )
            {
                return _name;
            }
            throw new ULException( ULSQLCode.SQLE_PUBLICATION_NOT_FOUND, _name, null, null );
        }
    }

    /// <summary>
    /// Retrieves the synchronization mask value of the publication
    /// </summary>
    public int Mask
    {
        get
        {
            if (_conn._natKey == 0)
            {
                throw new ULException(ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "ULPublicationSchema", null, null);
            }
            int offset = 0;
            if (ULDatabaseManager._nonClient) offset = ULDatabaseSchema.ULNET_DS_GetPublicationMask(_conn._natKey, _name);
            else offset = ULDatabaseSchema.ULNETC_DS_GetPublicationMask(_conn._natKey, _name);
            if (offset != 0)
            {
                return offset;
            }
            throw new ULException(ULSQLCode.SQLE_PUBLICATION_NOT_FOUND, _name, null, null);
        }
    }

    /// <summary>
    /// Determines whether the ULPublicationSchema is open.
    /// </summary>
    public bool IsOpen 
    {
	    get{return _conn._natKey != 0;} 
    }

    internal ULPublicationSchema( ULConnection conn, string name)
    {
        _name = name;
        _conn = conn;
    }

    private ULConnection      _conn;
    string                    _name;
}
}
