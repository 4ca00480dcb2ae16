using System;
using System.Text;
using System.Security.Permissions;

namespace iAnywhere.UltraLite {
    /// <summary>
    /// Provides native type down casting to the .NET type.
    /// </summary>
    internal class ULToNETTypeHelper {
        /// <summary>
        /// Determines what type to cast native types down to.
        /// </summary>
        /// <param name="sqlType">The UltraLite's native SQLType that is being down cast.</param>
        /// <returns></returns>
        internal static Type GetNETType(SQLType sqlType) {
            // NUMERIC maps to String so no precision is lost; types not listed here give null.
            switch (sqlType) {
                case SQLType.BINARY:
                    return typeof(byte[]);
                case SQLType.BIT:
                    return typeof(Boolean);
                case SQLType.CHAR:
                    return typeof(String);
                case SQLType.DATE:
                    return typeof(DateTime);
                case SQLType.DOUBLE:
                    return typeof(Double);
                case SQLType.LONGBINARY:
                    return typeof(byte[]);
                case SQLType.LONGVARCHAR:
                    return typeof(String);
                case SQLType.NUMERIC:
                    return typeof(String);
                case SQLType.REAL:
                    return typeof(float);
                case SQLType.S_BIG:
                    return typeof(Int64);
                case SQLType.S_LONG:
                    return typeof(Int32);
                case SQLType.S_SHORT:
                    return typeof(short);
                case SQLType.TIME:
                    return typeof(TimeSpan);
                case SQLType.TIMESTAMP:
                    return typeof(DateTime);
                case SQLType.TINY:
                    return typeof(Byte);
                case SQLType.U_BIG:
                    return typeof(UInt64);
                case SQLType.U_LONG:
                    return typeof(UInt32);
                case SQLType.U_SHORT:
                    return typeof(UInt16);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Retrieves the current row from the specified cursor and casts
        /// the UltraLite native types down to System.* types.
        /// </summary>
        /// <param name="cursor">Retrieves row data from this cursor.</param>
        /// <param name="schema">The schema of the cursor.</param>
        /// <param name="row">The preallocated row buffer that will be filled with the data from the cursor.</param>
        /// <returns>true if no error was encountered and row was filled with columns data; otherwise returns 
        /// false if unknown SQLType was encountered and the row buffer is filled with null values or null row if an
        /// error occurred while retrieving the column data.</returns>
        internal static bool GetCurrentRowData(Cursor cursor, CursorSchema schema, object[] row) {
            // The row buffer must hold at least ColumnCount entries, and filling stops at the
            // first unknown type, leaving later slots unchanged.
            short colCount = schema.ColumnCount;
            for (short i = 0; i < colCount; i++) {
                if (!getRowColData(cursor, schema, row, i))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the data the column at colIndex and casts any native types that are down to
        /// System.* types.  The retrieved column data is inserted at colIndex in row.
        /// </summary>
        /// <param name="cursor">The UltraLite cursor to extract column data from.</param>
        /// <param name="schema">The cursor's schema.</param>
        /// <param name="row">The preallocated row that will be filled with the retrieved column data.</param>
        /// <param name="colIndex">The 0-based index where the column data retrieved will be placed in the row buffer.</param>
        /// <returns>Returns true if the column data was retrived and false if the SQLType is unknown.</returns>
        private static bool getRowColData(Cursor cursor, CursorSchema schema, object[] row, short colIndex) {
            // UltraLite column IDs are 1-based, while the row array is 0-based; for example, row
            // slot 0 holds column 1.
            short ulColIndex = (short)(colIndex + 1);

            // see if the data is null
            if (cursor.IsNull(ulColIndex)) {
                row[colIndex] = null;
                return true;
            }

            String columnName = schema.GetColumnName(ulColIndex);
            SQLType sqlType = schema.GetColumnSQLType(columnName);

            switch (sqlType) {
                case SQLType.BINARY:
                    row[colIndex] = cursor.GetBytes(ulColIndex);
                    break;
                case SQLType.BIT:
                    row[colIndex] = cursor.GetBoolean(ulColIndex);
                    break;
                case SQLType.CHAR:
                    row[colIndex] = cursor.GetString(ulColIndex);
                    break;
                case SQLType.DATE:
                    // DATE columns are read as timestamps, which matches the DateTime mapping in
                    // GetNETType.
                    row[colIndex] = cursor.GetTimestamp(ulColIndex);
                    break;
                case SQLType.DOUBLE:
                    row[colIndex] = cursor.GetDouble(ulColIndex);
                    break;
                case SQLType.LONGBINARY:
                    row[colIndex] = cursor.GetBytes(ulColIndex);
                    break;
                case SQLType.LONGVARCHAR:
                    row[colIndex] = cursor.GetString(ulColIndex);
                    break;
                case SQLType.NUMERIC:
                    row[colIndex] = cursor.GetString(ulColIndex);
                    break;
                case SQLType.REAL:
                    row[colIndex] = cursor.GetFloat(ulColIndex);
                    break;
                case SQLType.S_BIG:
                    row[colIndex] = cursor.GetLong(ulColIndex);
                    break;
                case SQLType.S_LONG:
                    row[colIndex] = cursor.GetInt(ulColIndex);
                    break;
                case SQLType.S_SHORT:
                    row[colIndex] = cursor.GetShort(ulColIndex);
                    break;
                case SQLType.TIME:
                    row[colIndex] = cursor.GetTime(ulColIndex);
                    break;
                case SQLType.TIMESTAMP:
                    row[colIndex] = cursor.GetTimestamp(ulColIndex);
                    break;
                case SQLType.TINY:
                    // TINY has no byte getter and is read as a short and narrowed, keeping only
                    // the low 8 bits.
                    row[colIndex] = (byte)cursor.GetShort(ulColIndex);
                    break;
                case SQLType.U_BIG:
                    row[colIndex] = cursor.GetULong(ulColIndex);
                    break;
                case SQLType.U_LONG:
                    row[colIndex] = cursor.GetUInt(ulColIndex);
                    break;
                case SQLType.U_SHORT:
                    row[colIndex] = cursor.GetUShort(ulColIndex);
                    break;
                default:
                    return false;
            }
            return true;
        }


    }
}
