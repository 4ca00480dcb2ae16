/*
 * Wraps a native table-data pointer and a table count, building one MLDownloadTableData per index
 * and handing them out under a shared lock object. ResetData resets each entry, then clears the
 * pointer, count and array, so later lookups by name return null and GetDownloadTables returns
 * null.
 */
using System;

using iAnywhere.MobiLink.Script;

namespace iAnywhere.MobiLink
{
    public class MLDownloadData : DownloadData
    {
        //members are public so that the C++ side can use them
        public object _call_lock_obj;
        public IntPtr _native_table_data;
        public int _num_tables;
        private MLDownloadTableData[] _table_data_array;

        public MLDownloadData(int num_tables, IntPtr native_table_data) : base()
        {
            _native_table_data = native_table_data;
            _num_tables = num_tables;
            // The array is sized before the loop, so if a constructor throws, the remaining slots
            // stay null; the error is printed and not rethrown.
            _table_data_array = new MLDownloadTableData[_num_tables];
            _call_lock_obj = new object();
            try
            {
                for (int i = 0; i < _num_tables; i++)
                    _table_data_array[i] = new MLDownloadTableData(this, i);
            }
            catch(Exception e)
            {
                //something bad has happened
                MLPrintStreamWriter.DNetPrintError(0, new string[] { "failed to allocate download data" });
                System.Console.Error.Write(e.ToString());
            }
        }

        //reset all the values of this object back to the default
        public void ResetData()
        {
            lock (_call_lock_obj)
            {
                for (int i = 0; i < _num_tables; i++)
                    _table_data_array[i].ResetData();
            }

            // These fields are cleared after the lock is released, once every entry has been
            // reset.
            _native_table_data = IntPtr.Zero;
            _num_tables = 0;
            _table_data_array = null;
        }

        //methods

        public DownloadTableData[] GetDownloadTables()
        {
            lock (_call_lock_obj)
            {
                return _table_data_array;
            }
        }

        public DownloadTableData GetDownloadTableByName(String table_name)
        {
            lock (_call_lock_obj)
            {
                for (int i = 0; i < _num_tables; i++)
                {
                    // The string comparison is exact and case-sensitive, and the first match wins;
                    // a null name matches nothing, so the method returns null.
                    if (_table_data_array[i].GetName().Equals(table_name))
                        return _table_data_array[i];
                }    
            }

            //not found
            return null;
        }
    }
}
