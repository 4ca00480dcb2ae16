/*
 * Counts how many holders share one native prepared-statement slot and frees that slot through the
 * connection's native close call when the count reaches zero. Ref and UnRef change the count under
 * a lock on this instance. The last UnRef clears the cached parameter state and calls the static
 * Close. The instance Close frees the slot whatever the count is.
 */
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Data.Common;

namespace iAnywhere.Data.UltraLite
{
/// <summary>
/// ULPreparedStatement class which is a representation of a prepared statement within an UltraLite database that is valid on a connection.
/// </summary>
internal class ULPreparedStatement
{
    internal ULPreparedStatement( int natSlot ) : base()
    {
        _natSlot = natSlot;
        // The creator holds the first reference, so one matching UnRef closes the statement.
        _refCount = 1;
        _sentParms = null;
        _changeIDs = null;
        _numSent = 0;
    }
    
    internal void Ref()
    {
        lock(this)
        {
            _refCount ++;
        }
    }
    
    internal void UnRef( ULConnection conn, bool checkException )
    {
        lock(this)
        {
            _refCount --;
            if( _refCount == 0 )
            {
                // The slot is marked -1 before the native call, so any later Close sees it as
                // already closed.
                int natSlot = _natSlot;
                _natSlot = -1;
                _sentParms = null;
                _changeIDs = null;
                _numSent = 0;
                Close( conn, natSlot, checkException );
            }
        }
    }
    
    internal bool IsActive
    {
        get{
        lock(this)
        {
            // True only when another holder besides the creator exists, for example a count of 2
            // after one Ref.
            return (_refCount > 1);
        }}
    }

    internal void Close( ULConnection conn, bool checkException )
    {
        lock(this)
        {
            int natSlot = _natSlot;
            _natSlot = -1;
            Close( conn, natSlot, checkException );
        }
    }

    internal static void Close( ULConnection conn, int natSlot, bool checkException )
    {
        if( natSlot != -1 && conn != null )
        {
            lock(conn) // conn can be null for connectionless reader
            {
                // A zero key means the native connection is gone, so no native close is attempted.
                if( conn._natKey != 0)
                {
                    ULSQLCode retVal;
                    if (ULDatabaseManager._nonClient)
                    {
                        retVal = ULConnection.ULNET_Con_CloseWithChildren(conn._natKey, natSlot, true);
                    }
                    else
                    {
                        retVal = ULConnection.ULNETC_Con_CloseWithChildren(conn._natKey, natSlot, true);
                    }
                    natSlot = -1;
                    // A failing return code raises an error only when checkException is set;
                    // otherwise it is ignored.
                    if( checkException && retVal != ULSQLCode.SQLE_NOERROR )
                    {
                        conn.RuntimeError( retVal );
                    }
                }
            }
        }
    }

    int                 _refCount;
    internal int        _natSlot = -1;
    internal ULParameter[] _sentParms;
    internal long[]     _changeIDs;
    internal int        _numSent;
}
}
