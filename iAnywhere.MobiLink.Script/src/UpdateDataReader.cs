using System.Data;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// A class for reading a stream of update rows. In addition to basic row movement
    /// functionality provided by IDataReader, an UpdateDataReader provides functionality
    /// to set the row values to represent the old or new values of the current update row.
    /// </summary>
    public interface UpdateDataReader : IDataReader
    {
        /// <summary>
        /// Sets the row values to represent the new row values of the current update row.
        /// </summary>
        void SetNewRowValues();
        
        /// <summary>
        /// Sets the row values to represent the old row values of the current update row.
        /// </summary>
        void SetOldRowValues();
    }
}
