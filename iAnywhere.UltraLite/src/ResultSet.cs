/*
 * A Cursor over a native result set slot that keeps the schema describing its columns and the
 * prepared statement that produced it. The constructor stores the schema and slot before calling
 * doOpen. Close drops the statement reference and then defers to Cursor.
 */
namespace iAnywhere.UltraLite {
	/////////////////////////////////////////////////////////////////
	//
	// ResultSet
	//
	// This class inherits from Cursor.
	//
	/////////////////////////////////////////////////////////////////
	using System;

	[CLSCompliant(false)]
	public class ResultSet : Cursor {
		sealed override public void Close() {
			// Dropping the reference to the producing statement comes before the base close.
			_ps = null;
			base.Close();
		}

		~ResultSet() {
		}

		/////////////////////////////////////////////////////////////////
		//
		// Property: Schema
		//
		// Returns the associated ResultSetSchema for this ResultSet
		//
		/////////////////////////////////////////////////////////////////
		public ResultSetSchema Schema 
		{ get { return _schema; } }

		/// <summary>
		/// This is the same object as Schema, passed to Cursor under its base type.
		/// </summary>
		internal override CursorSchema BaseSchema
		{ get { return _schema; } }

		internal ResultSet(Connection conn, int rsSlot, 
						ResultSetSchema rss, PreparedStatement ps) : base(conn) {
			_schema = rss;
			_jniSlot = rsSlot;
			// _schema and _jniSlot are already set when doOpen runs; _ps is assigned only
			// afterwards.
			doOpen();
			_ps = ps;
		}

		ResultSetSchema _schema;
		PreparedStatement _ps;
	}
}
