/*
 * Adds table-level operations to a result set: deleting or truncating all rows, inserting rows,
 * and finding or looking up rows. Each operation calls Validate, then the matching native call on
 * the result set handle. If that call returns false, it calls the connection's RuntimeErrorCheck.
 * The parameterless Find and Lookup overloads pass -1 as the column count.
 */
using System;
using System.Data;


namespace iAnywhere.Data.UltraLite
{
    public class ULTable : ULResultSet 
    {
        internal ULTable(ULConnection conn, CommandBehavior cmdBehavior, ULCommand parent, IntPtr natRS, ULCursorSchema schema) : base(conn, cmdBehavior, parent, natRS, schema) {
        }

        /// <summary>Get the schema for this table.</summary>
        public ULTableSchema Schema {
            // Casts the base schema; an InvalidCastException results if this table was built with
            // another kind of ULCursorSchema.
            get { return (ULTableSchema)_schema; }
        }

        /// <summary>Delete all rows of currently open table.</summary>
        public void DeleteAllRows() {
            Validate();
            bool ok = _conn.Native.TableDeleteAllRows(_natRS);
            if (!ok)
                _conn.RuntimeErrorCheck();
        }

        public void FindBegin() {
            Validate();
            if (!_conn.Native.TableFindBegin(_natRS)) {
                _conn.RuntimeErrorCheck();
            }
        }

        public bool FindFirst() {
            return FindFirst(-1);
        }

        /// <summary>
        /// The native call writes isFound through its address, and the method returns true only
        /// when it holds exactly 1. If the call fails and RuntimeErrorCheck returns without
        /// throwing, the result is false, because isFound keeps its initial 0.
        /// </summary>
        public unsafe bool FindFirst(short numColumns) {
            Validate();
            byte isFound = 0;
            if (!_conn.Native.TableFindFirst(_natRS, numColumns, &isFound)) {
                _conn.RuntimeErrorCheck();
            }
            return isFound == 1 ? true : false;
         }

        public bool FindLast() {
            return FindLast(-1);
        }

        public unsafe bool FindLast(short numColumns) {
            Validate();
            byte isFound = 0;
            if (!_conn.Native.TableFindLast(_natRS, numColumns, &isFound)) {
                _conn.RuntimeErrorCheck();
            }
            return isFound == 1 ? true : false;
         }

        public bool FindNext() {
            return FindNext(-1);
        }

        public unsafe bool FindNext(short numColumns) {
            Validate();
            byte isFound = 0;
            if (!_conn.Native.TableFindNext(_natRS, numColumns, &isFound)) {
                _conn.RuntimeErrorCheck();
            }
            return isFound == 1 ? true : false;
         }

        public bool FindPrevious() {
            return FindPrevious(-1);
        }

        public unsafe bool FindPrevious(short numColumns) {
            Validate();
            byte isFound = 0;
            if (!_conn.Native.TableFindPrevious(_natRS, numColumns, &isFound)) {
                _conn.RuntimeErrorCheck();
            }
            return isFound == 1 ? true : false;
         }

        public void InsertBegin() {
            Validate();
            bool ok = _conn.Native.TableInsertBegin(_natRS);
            if (!ok)
                _conn.RuntimeErrorCheck();
         }

        /// <summary>Insert a new row.</summary>
        public void Insert() {
            // Unlike DeleteAllRows and Truncate, Insert calls AutoCommit on the connection after
            // the native insert.
            Validate();
            bool ok = _conn.Native.TableInsert(_natRS);
            if (!ok)
                _conn.RuntimeErrorCheck();
            _conn.AutoCommit();
         }

        public void LookupBegin() {
            Validate();
            if (!_conn.Native.TableLookupBegin(_natRS)) {
                _conn.RuntimeErrorCheck();
            }
        }

        public bool LookupForward() {
            return LookupForward(-1);
        }

        /// <summary>
        /// Same found-flag handling as FindFirst, applied to the lookup calls; LookupBackward and
        /// the other Find overloads follow the same pattern.
        /// </summary>
        public unsafe bool LookupForward(short numColumns) {
            Validate();
            byte isFound = 0;
            if (!_conn.Native.TableLookupForward(_natRS, numColumns, &isFound)) {
                _conn.RuntimeErrorCheck();
            }
            return isFound == 1 ? true : false;
         }

        public bool LookupBackward() {
            return LookupBackward(-1);
        }

        public unsafe bool LookupBackward(short numColumns) {
            Validate();
            byte isFound = 0;
            if (!_conn.Native.TableLookupBackward(_natRS, numColumns, &isFound)) {
                _conn.RuntimeErrorCheck();
            }
            return isFound == 1 ? true : false;
         }

        public void Truncate() {
            Validate();
            // Neither this method nor DeleteAllRows calls AutoCommit afterwards.
            bool ok = _conn.Native.TableTruncateTable(_natRS);
            if (!ok)
                _conn.RuntimeErrorCheck();
         }
    }
}
