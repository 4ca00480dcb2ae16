using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Data;

namespace iAnywhere.Data.UltraLite
{
	/// <summary>
	/// a class used by internally by the ListSourceBase class as a wrapper
	/// around the object array it uses to keep column data in its "rows"
	/// </summary>
	internal class ListSourceBaseRow
	{
		private object [] _dataItems;

		/// <summary>
		/// the only constructor available. It initializes the array it
		/// uses internally to store elements of the row
		/// </summary>
		/// <param name="numColumns">number of columns in the row</param>
		internal ListSourceBaseRow (int numColumns)
		{
			// Every slot starts out null, which GetValue reports as DBNull until getRowColData
			// fills it.
			_dataItems = new object [numColumns];
			for (int i=0;i<numColumns;i++)
			{
				_dataItems[i] = null;
			}
		}

		/// <summary>
		/// an accessor for the internal array of data items
		/// </summary>
		/// <remarks>
		/// This method provides access to all data items in this row.
		/// </remarks>
		/// <param name="index">index of data item to read or write to</param>
		/// <returns>the object stored in the row at the supplied index</returns>
		public object this[int index]  
		{ 
			get
			{
				// The index must lie in 0 to numColumns - 1. Anything outside that range throws
				// instead of reaching the array.
				if (index < 0 || index >= _dataItems.Length)
				{
					throw new ArgumentOutOfRangeException ();
				}
				return _dataItems[index];
			} 
			set
			{
				if (index < 0 || index >= _dataItems.Length)
				{
					throw new ArgumentOutOfRangeException ();
				}
				_dataItems[index] = value;
			} 
		}
	}

	/// <summary>
	/// a class used internally by the ListSourceBase class to represent the description of one column in its data set
	/// </summary>
	internal class ListSourceBaseColumn : PropertyDescriptor
	{
		private string _name;
		private int _columnNumber;
		private Type _type;

		/// <summary>
		/// the only constructor available to construct a PropertyDescriptor
		/// with the column name, the number of the column(for lookup into a ListSourceBaseRow
		/// class) and the ultralite data type
		/// </summary>
		internal ListSourceBaseColumn (int number, string name, ULDbType ultype) : base (name, null)
		{
			_columnNumber = number;
			_name = name;
			_type = ULDbTypeConverter.ToType (ultype);
		}

		/// <summary>
		/// returns the type of the ListSourceBaseRows in the data set
		/// </summary>
		public override Type ComponentType
		{
			get
			{
				return typeof (ListSourceBaseRow);
			}
		}

		/// <summary>
		/// returns the type of the data in the <see cref="ListSourceBaseColumn"/>
		/// </summary>
		public override Type PropertyType
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// given a <see cref="ListSourceBaseRow"/> class, this method returns the value of the data value in
		/// the column represented by this <see cref="ListSourceBaseColumn"/>
		/// </summary>
		/// <param name="component">instance of <see cref="ListSourceBaseRow"/></param>
		/// <returns>value of the column for that row</returns>
		public override object GetValue (object component)
		{
			// The component must be a ListSourceBaseRow. Any other type fails the cast with
			// InvalidCastException.
			ListSourceBaseRow row = (ListSourceBaseRow)component;
			object value = row [_columnNumber];
			// A null slot means a database NULL, and binding code expects DBNull.Value for that.
			if (value ==null)
			{
				return DBNull.Value;
			}
			return value;
		}

		/// <summary>
		/// returns true if the column corresponds to a read-only column in the row
		/// </summary>
		/// <remarks>
		/// The <see cref="ListSourceBase"/> is always read-only.
		/// </remarks>
		public override bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// returns whether the column can be reset for the <see cref="ListSourceBaseRow"/>
		/// </summary>
		/// <remarks>
		/// this method is not currently implemented and always returns false
		/// </remarks>
		/// <param name="component">instance of <see cref="ListSourceBaseRow"/></param>
		/// <returns>whether or not the column can currently be reset - always false</returns>
		public override bool CanResetValue (object component)
		{
			return false;
		}

		/// <summary>
		/// returns whether the column must be persistant
		/// </summary>
		/// <remarks>
		/// this method is not currently implemented and always returns false
		/// </remarks>
		/// <param name="component">instance of <see cref="ListSourceBaseRow"/></param>
		/// <returns>whether or not the column must be persisted</returns>
		public override bool ShouldSerializeValue (object component)
		{
			return false;
		}

		/// <summary>
		/// sets the value of the column for the <see cref="ListSourceBaseRow"/>
		/// </summary>
		/// <remarks>
		/// this method is not currently implemented and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <param name="component">instance of <see cref="ListSourceBaseRow"/></param>
		/// <param name="value">new value of the column for that <see cref="ListSourceBaseRow"/></param>
		public override void SetValue (object component, object value)
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// causes the column for the <see cref="ListSourceBaseRow"/> to be reset
		/// </summary>
		/// <remarks>
		/// this method is not currently implemented and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <param name="component">instance of <see cref="ListSourceBaseRow"/></param>
		public override void ResetValue (object component)
		{
			throw new NotSupportedException ();
		}
	}

	/// <summary>
	/// a class to assist the <see ref="ListSourceBase"/> class in managing the data represented in a
	/// <see ref="ULTable"/> class
	/// </summary>
	internal class ListSourceManager
	{
		/// <summary>
		/// takes the current row in the <see ref="ULTable"/> class and puts it into the <see ref="ListSourceBaseRow"/>
		/// supplied 
		/// </summary>
		/// <param name="table">table representing the data from the database</param>
		/// <param name="schema">table schema of the <see ref="ULTable"/> class</param>
		/// <param name="row">row to update with the current data in the <see ref="ULTable"/> object</param>
		/// <returns>whether or not the current row in the <see ref="ULTable"/> could be 
		/// successfully be represented as a ListSourceBaseRow</returns>
		internal static bool GetCurrentRowData (ULDataReader table, ULCursorSchema schema, ListSourceBaseRow row)
		{
			// Columns are read in schema order and stop at the first one that cannot be converted.
			// In that case the row is left partly filled and must not be used.
			short columns = schema.ColumnCount;
			for (short i=0;i<columns;i++)
			{
				if (!getRowColData (table, schema, row, i))
				{
					return false;
				}
			}
			return true;
		}

		private static bool getRowColData (ULDataReader table, ULCursorSchema schema, ListSourceBaseRow row, short colIndex)
		{
			// get the index of the column specified.
			short i = colIndex;
			//is the data NULL?
			if (table.IsDBNull (i))
			{
				row [colIndex] = null;
				return true;
			}
			string name = schema.GetColumnName (i);
			ULDbType type = schema.GetColumnULDbType (i);
			switch (type)
			{
				case ULDbType.Binary:
					row [colIndex] = table.GetBytes (i);
					break;
				case ULDbType.Bit:
					row [colIndex] = table.GetBoolean (i);
					break;
				case ULDbType.Char:
					row [colIndex] = table.GetString(i);
					break;
				case ULDbType.Date:
					row [colIndex] = table.GetDateTime (i);
					break;
				case ULDbType.Double:
					row [colIndex] = table.GetDouble (i);
					break;
				case ULDbType.LongBinary:
					row [colIndex] = table.GetBytes (i);
					break;
				case ULDbType.LongVarchar:
					row [colIndex] = table.GetString (i);
					break;
				// Decimal values are kept as strings, so the boxed value is a string even when the
				// column's PropertyType says otherwise.
				case ULDbType.Decimal:
					row[colIndex] = table.GetString(i);
					break;
				case ULDbType.Float:
					row [colIndex] = table.GetFloat (i);
					break;
				case ULDbType.BigInt:
					row [colIndex] = (System.Int64)table.GetInt64 (i);
					break;
				case ULDbType.Integer:
					row [colIndex] = (System.Int32)table.GetInt32 (i);
					break;
				case ULDbType.SmallInt:
					row [colIndex] = (System.Int16)table.GetInt16 (i);
					break;
				case ULDbType.Time:
					row [colIndex] = table.GetDateTime (i);
					break;
				case ULDbType.DateTime:
					row [colIndex] = table.GetDateTime (i);
					break;
				case ULDbType.TinyInt:
					row [colIndex] = (byte)table.GetByte (i);
					break;
				case ULDbType.UnsignedBigInt:
					row [colIndex] = (ulong)table.GetUInt64 (colIndex);
					break;
				case ULDbType.UnsignedInt:
					row [colIndex] = (uint)table.GetUInt32 (colIndex);
					break;
				case ULDbType.UnsignedSmallInt:
					row [colIndex] = (ushort)table.GetUInt16 (colIndex);
					break;
				case ULDbType.VarChar:
					row [colIndex] = table.GetString (i);
					break;
				// An unlisted type returns false instead of throwing. The indexer turns that into
				// a ULException for the whole row.
				default:
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// a class which implements the <see ref="IList"/>, <see ref="ICollection"/> and <see ref="ITypedList"/> to
	/// provide read-only access to a <see ref="ULTable"/> class
	/// </summary>
	/// <remarks>
	/// Note it does not support any updates to the rows.
	/// </remarks>
	internal class ListSourceBase : IList, ICollection, ITypedList
	{
		private PropertyDescriptorCollection _propertyDescriptors;
		private ULDataReader _data;
		private ULCursorSchema _schema;
		private string _dataName;
		private int _currentRowPosition;
		private int _numberOfRows;
		private ListSourceBaseRow _currentRow;
		private int _currentRowIndex;
		private short _numberOfColumns;


		/// <summary> 
		/// the only constructor to instantiated this class with the data provided 
		/// </summary>
		/// <param name="table">an open <see ref="ULTable"/> object with a valid schema to create this list 
		/// source object with</param>
		/// <exception cref="ULException">thrown if the table is null</exception>
		internal ListSourceBase (ULDataReader table)
		{
			_data = table;
			_currentRowIndex = -1;
			_currentRow = null;
			// ULTable is tested before the other reader types so that tables are named after their
			// schema and other readers get a fixed list name.
			if (_data is ULTable)
			{
				_schema = ((ULTable)_data).Schema;
				_dataName = _schema.Name;
			}
			else if (_data is ULResultSet)
			{
				_schema = ((ULResultSet)_data).Schema;
				_dataName = "ULResultSet";
			}
			else if (_data != null)
			{
				_schema = _data.Schema;
				_dataName = "ULDataReader";
			}
			else
			{
				// A null reader is rejected here, so every other member can assume _data and
				// _schema are set.
				throw new ULException (ULSQLCode.SQLE_DATATYPE_NOT_ALLOWED, "DataGridSource");
			}
			InitFromTable ();
		}

		/// <summary>
		/// finalizer; releases nothing
		/// </summary>
		~ListSourceBase ()
		{
		}

		private void InitFromTable ()
		{
			short columnNum = 0;
			_numberOfColumns = _schema.ColumnCount;				//get number of columns for this table
			// The row count is read once here. Count and the bounds check in the indexer never see
			// rows added or removed later.
			_numberOfRows = _data.GetRowCount (0);
			_currentRowPosition = -1;
			// The cursor is placed before the first row to agree with _currentRowPosition = -1.
			// The relative moves in the indexer depend on these two staying in step.
			_data.MoveBeforeFirst ();

			string name;
			ULDbType type;
			PropertyDescriptor [] descriptors = new PropertyDescriptor [_numberOfColumns];
			// for each column, get the column information and create a property descriptor for it
			for (columnNum = 0; columnNum < _numberOfColumns; columnNum++)
			{
				//get the column type and name from the schema
				type = _schema.GetColumnULDbType (columnNum);
				name = _schema.GetColumnName (columnNum);
				// Columns with no name, such as unnamed expressions in a result set, get a
				// generated name so each property descriptor has a non-empty name.
				if (string.IsNullOrEmpty (name))
				{
					name = string.Format ("__lsb_col_{0}", columnNum);
				}
				// The descriptor's column number must match the index into ListSourceBaseRow,
				// since GetValue reads the row by that number.
				descriptors [columnNum] = new ListSourceBaseColumn (columnNum, name, type);
			}
			_propertyDescriptors = new PropertyDescriptorCollection (descriptors);
		}
		
		private ListSourceBaseRow NewRow ()
		{
			return new ListSourceBaseRow (_numberOfColumns);
		}

		/// <summary>
		/// provides the <see ref="ITypedList"/> implementation to return the property descriptors for this class
		/// </summary>
		/// <param name="listAccessors">unused</param>
		/// <returns>a list of property descriptors for this list source class</returns>
		PropertyDescriptorCollection ITypedList.GetItemProperties (PropertyDescriptor [] listAccessors)
		{
			return _propertyDescriptors;
		}

		/// <summary>
		/// provides the <see ref="ITypedList"/> implementation to return the list name
		/// </summary>
		/// <param name="listAccessors">unused</param>
		/// <returns>the name of the list presented by this source</returns>
		string ITypedList.GetListName (PropertyDescriptor [] listAccessors)
		{
			return _dataName;
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation to indicate that the number of rows 
		/// provided by this list source class never changes
		/// </summary>
		/// <returns>always true</returns>
		public bool IsFixedSize
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation to indicate that this list source class
		/// only represents a read-only view - it cannot be updated
		/// </summary>
		/// <returns>always true</returns>
		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation for the read access to the list from a given row
		/// </summary>
		/// <remarks>
		/// Setting a row is not supported and always throws a <see cref="NotSupportedException"/>.
		/// </remarks>
		/// <param name="index">the index of the row to get the data values for</param>
		/// <returns>an instance of a <see ref="ListSourceBaseRow"/> object which represents the data values
		/// for that row</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">the supplied index is out of range</exception>
		/// <exception cref="ULException">a column of the row has a data type that cannot be represented</exception>
		/// <exception cref="System.NotSupportedException">thrown when a row is set</exception>
		public object this[int index]  
		{ 
			get
			{
				int offset;

				if (index < 0 || index >= _numberOfRows)
				{
					throw new ArgumentOutOfRangeException ();
				}
				// Only one row is cached. A grid that reads the same index again for each column
				// gets the same row object without touching the cursor.
				if (index == _currentRowIndex)
				{
					return _currentRow;
				}
				// The cache is cleared before the move, so a move or conversion that throws never
				// leaves a stale row marked as current for a later call.
				_currentRowIndex = -1; //don't want the entire routine to fail
				_currentRow = null;
				// Rows are reached by a relative move from the last fetched position, so reading
				// rows in order costs one step each. For example, moving from row 3 to row 7 gives
				// an offset of 4. The first read starts from -1, which matches the before-first
				// position set in InitFromTable, so row 0 moves by 1.
				offset = index - _currentRowPosition;
				_data.MoveRelative (offset);
				// The position is recorded before the row is converted. If conversion then throws,
				// the cursor has still moved to this index, so the next offset is computed from
				// here.
				_currentRowPosition= index;		//cache the current table pointer
				ListSourceBaseRow row = NewRow();
				// A column type with no conversion makes the whole row fail instead of showing a
				// partial row.
				if (!ListSourceManager.GetCurrentRowData(_data, _schema, row))
				{
					throw new ULException (ULSQLCode.SQLE_DATATYPE_NOT_ALLOWED, _dataName);
				}
				_currentRowIndex = index;
				_currentRow = row;
				return row;
			} 
			set
			{
				throw new NotSupportedException ();
			} 
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation to determine the number of rows in a given
		/// <see ref="ULTable"/> class
		/// </summary>
		/// <remarks>
		/// The count is read once when this object is created. Therefore, 
		/// it will not reflect any updates to the <see ref="ULTable"/> that may have occured since
		/// that time.
		/// </remarks>
		/// <exception cref="System.NotSupportedException">thrown when the count is set</exception>
		public int Count
		{
			get
			{
				return _numberOfRows;
			}
			set
			{
				throw new NotSupportedException ();
			}
		}

		
		/// <summary>
		/// provides the <see ref="IList"/> implementation to determine whether the data for the
		/// <see ref="ULTable"/> accessible through this class may be changed from any source
		/// </summary>
		/// <remarks>
		/// Always returns false.
		/// </remarks>
		public Boolean IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation that adds a row into a list source
		/// </summary>
		/// <remarks>
		/// This method is currently not supported and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <param name="value">row containing the data to add to ListSourceBase</param>
		/// <returns>the index of the newly added row</returns>
		/// <exception cref="System.NotSupportedException">always throws this exception</exception>
		public int Add (object value)
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation that clears the current set of data
		/// </summary>
		/// <remarks>
		/// This method is currently not supported and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <exception cref="System.NotSupportedException">
		/// always throws this exception</exception>
		public void Clear ()
		{
			throw new NotSupportedException ();
		}
		
		/// <summary>
		/// provides the <see ref="IList"/> implementation that determines whether or not a row for data is present
		/// </summary>
		/// <remarks>
		/// This method is currently not supported and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <returns>always throws this exception</returns>
		/// <exception cref="System.NotSupportedException">always throws this exception</exception>
		public bool Contains (object value)
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation to determine the index of a particular row
		/// in the data currently represented by this source.
		/// </summary>
		/// <remarks>
		/// This method is currently not supported and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <returns>index of the row specified</returns>
		/// <exception cref="System.NotSupportedException">always throws this exception</exception>
		public int IndexOf (object value)
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation to insert a row at a specified index location
		/// </summary>
		/// <remarks>
		/// This method is currently not supported and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <param name="index">the index at which the row is to be inserted</param>
		/// <param name="value">the row to insert</param>
		/// <exception cref="System.NotSupportedException">always throws this exception</exception>
		public void Insert (int index, object value)
		{
			throw new NotSupportedException ();
		}
		
		/// <summary>
		/// provides the <see ref="IList"/> implementation to remove a row
		/// </summary>
		/// <remarks>
		/// This method is currently not supported and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <param name="value">the row</param>
		/// <exception cref="System.NotSupportedException">always throws this exception</exception>
		public void Remove (object value)
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation to remove the data of a specified row at the row index
		/// </summary>
		/// <remarks>
		/// This method is currently not supported and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <param name="index">index of the row to remove</param>
		/// <exception cref="System.NotSupportedException">always throws this exception</exception>
		public void RemoveAt (int index)
		{
			throw new NotSupportedException ();
		}
		
		/// <summary>
		/// provides the <see ref="IList"/> implementation to copy rows into another <see ref="Array"/>
		/// </summary>
		/// <remarks>
		/// This method is currently not supported and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <param name="array">destination to copy rows to</param>
		/// <param name="index">index at which to start copying the rows</param>
		/// <exception cref="System.NotSupportedException">always throws this exception</exception>
		public void CopyTo (Array array, int index)
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation to get an object representation of the
		/// underlying <see ref="ULTable"/>
		/// </summary>
		/// <remarks>
		/// This method is currently not supported and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <exception cref="System.NotSupportedException">always throws this exception</exception>
		public object SyncRoot
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// provides the <see ref="IList"/> implementation to get an enumerator for iterating through
		/// the rows in the data accessible through this <see ref="IList"/> class
		/// </summary>
		/// <remarks>
		/// This method is currently not supported and will always throw a <see cref="NotSupportedException"/>
		/// </remarks>
		/// <exception cref="System.NotSupportedException">always throws this exception</exception>
		public IEnumerator GetEnumerator()
		{
			throw new NotSupportedException ();
		}
	}
}
