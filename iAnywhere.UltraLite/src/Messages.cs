/*
 * Internal message identifiers numbered in order from DBMGR_PLACEHOLDER at zero.
 */
namespace iAnywhere.UltraLite
{
    internal enum Messages : int
    {
	    DBMGR_PLACEHOLDER = 0,
	    DBMGR_JNI_KEY,

	    /// <summary>
	    /// Inserting or reordering members shifts the value of every later member.
	    /// </summary>
	    SYNC_DLG_CAPTION,
	    SYNC_DLG_CANCEL,
	    SYNC_DLG_DISMISS,
	    SYNC_DLG_INSERTS,
	    SYNC_DLG_UPDATES,
	    SYNC_DLG_DELETES,
	    SYNC_DLG_BYTES,
	    SYNC_DLG_SENT,
	    SYNC_DLG_RECEIVED,
	    SYNC_DLG_ERR_UPLOAD_OK,
	    SYNC_DLG_ERR
    }
}
