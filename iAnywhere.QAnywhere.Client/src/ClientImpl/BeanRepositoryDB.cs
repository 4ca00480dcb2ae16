/*
 * Builds SQL text from the helpers' table and correlation names and runs it through IDbConnection
 * commands. Every public operation wraps its work in an Operation delegate, and Run executes that
 * delegate either in the caller's transaction or in one it starts, commits on success and
 * otherwise rolls back. Writes fire the vetoable listeners before the statement and the change
 * listeners after it, so a listener that throws stops the statement from running. Reads go through
 * ReadProps and Fill, which create readType instances and set each column value, converted to the
 * property's type. Each table's column names are fetched once and then cached.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Text;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Maps row objects (BaseObj) to the table, or the join of tables, that its SchemaHelpers name.
    /// Columns carry the names of the objects' properties. A helper's include list (all of the
    /// object's properties when it is null or empty), less its exclude list, names what is read or
    /// written, among the columns its table has; keys are always read. In a join each property is
    /// read from the first table that has it, and the tables share only the columns they are
    /// joined on. Statements take '?' parameters in the order of paramz. An operation given no
    /// transaction runs in one of its own.
    /// </summary>
    internal class BeanRepositoryDB
    {
        private BeanRepositoryFactoryDB factory;
        private DbExceptionHandler errHandler;
        /// <summary>
        /// helpers[0] is the table that inserts, updates, deletes and key lookups target; the later
        /// helpers only take part in reads through the join.
        /// </summary>
        private SchemaHelper[] helpers;
        /// <summary>
        /// readType is what reads instantiate and whose property types drive conversion, and
        /// writeType supplies the default property list for writes.
        /// </summary>
        private Type readType;
        private Type writeType;
        /// <summary>
        /// Must be a FilterByCondition, since Where casts it; its condition is ANDed into every
        /// WHERE clause Where builds.
        /// </summary>
        private Filter joinFilter;
        /// <summary>
        /// Per-helper cache of column names, filled on first use by Columns; initialize replaces it
        /// with an empty cache.
        /// </summary>
        private string[][] columns;
        /// <summary>
        /// Multicast delegates that stay null until a listener is added; Fire skips a null one.
        /// </summary>
        private ChangeListener changeListeners;
        private VetoableChangeListener vetoableChangeListeners;

        /// <summary>
        /// The body Run executes with the connection and transaction to use; its return value
        /// becomes Run's result.
        /// </summary>
        private delegate object Operation(IDbConnection conn, IDbTransaction tx);

        public BeanRepositoryDB(BeanRepositoryFactoryDB factory, DbExceptionHandler errHandler)
        {
            this.factory = factory;
            this.errHandler = errHandler;
        }

        public void initialize(SchemaHelper helper, Type readType, Type writeType)
        {
            initialize(new SchemaHelper[] { helper }, readType, writeType, null);
        }

        /// <summary>
        /// Must be called before any operation, since all of them index helpers and columns.
        /// </summary>
        public void initialize(SchemaHelper[] helpers, Type readType, Type writeType, Filter join)
        {
            this.helpers = helpers;
            this.readType = readType;
            this.writeType = writeType;
            this.joinFilter = join;
            this.columns = new string[helpers.Length][];
        }

        /// <summary>
        /// Each overload without a transaction passes null, so Run gives the operation its own
        /// transaction and commits it.
        /// </summary>
        public void Add(object obj) { Add(obj, null); }
        public void Remove(object obj) { Remove(obj, null); }
        public void Remove(Filter srchFilter, object[] paramz) { Remove(srchFilter, paramz, null); }
        public void CustomStatement(string sql, object[] paramz, bool isQuery) { CustomStatement(sql, paramz, isQuery, null); }
        public void Update(object obj) { Update(obj, null); }
        public void Update(string[] propsToUpdate, string[] exprs, object[] exprParamz, Filter srchFilter, object[] paramz) { Update(propsToUpdate, exprs, exprParamz, srchFilter, paramz, null); }
        public void Upsert(object obj) { Upsert(obj, null); }
        public IEnumerator GetAll() { return GetAll(null); }
        public IEnumerator GetByFilter(Filter filter, object[] paramz) { return GetByFilter(filter, paramz, null); }
        public void Get(object obj) { Get(obj, null); }
        public object GetFirstByFilter(Filter filter, object[] paramz) { return GetFirstByFilter(filter, paramz, null); }
        public IEnumerator GetValues(string valueExpr, Filter filter, object[] paramz, bool distinct) { return GetValues(valueExpr, filter, paramz, distinct, null); }
        public object GetScalar(string expr, Filter filter, object[] paramz) { return GetScalar(expr, filter, paramz, null); }
        public long GetBytes(string expr, Filter filter, object[] paramz, long offset, long length, byte[] dest) { return GetBytes(expr, filter, paramz, offset, length, dest, null); }

        public void Add(object obj, BeanRepositoryTransaction transaction)
        {
            Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                Fire(vetoableChangeListeners, ChangeEventType.ADD, obj);
                InsertRow(obj, conn, tx);
                Fire(changeListeners, ChangeEventType.ADD, obj);
                return null;
            });
        }

        public void Remove(object obj, BeanRepositoryTransaction transaction)
        {
            Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                Fire(vetoableChangeListeners, ChangeEventType.REMOVE, obj);
                // Key values are read from obj in the order of helpers[0].Keys, the same order in
                // which KeyCondition emits its '?' marks.
                Execute(conn, tx, "DELETE FROM " + Table(0) + KeyCondition(), Values(obj, new ArrayList(helpers[0].Keys)));
                Fire(changeListeners, ChangeEventType.REMOVE, obj);
                return null;
            });
        }

        public void Remove(Filter srchFilter, object[] paramz, BeanRepositoryTransaction transaction)
        {
            Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                Fire(vetoableChangeListeners, ChangeEventType.REMOVE_FILTER, srchFilter);
                // DELETE takes no ORDER BY; with a null filter and no join condition Where returns
                // an empty string, so every row of the table is deleted.
                Execute(conn, tx, "DELETE FROM " + Table(0) + Where(srchFilter, false), paramz);
                Fire(changeListeners, ChangeEventType.REMOVE_FILTER, srchFilter);
                return null;
            });
        }

        public void CustomStatement(string sql, object[] paramz, bool isQuery, BeanRepositoryTransaction transaction)
        {
            Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                using (IDbCommand cmd = Command(conn, tx, sql, paramz)) {
                    if (isQuery) {
                        using (IDataReader reader = cmd.ExecuteReader()) {
                            // Reads through every row and discards it; nothing is returned to the
                            // caller.
                            while (reader.Read()) { }
                        }
                    }
                    else cmd.ExecuteNonQuery();
                }
                return null;
            });
        }

        public void Update(object obj, BeanRepositoryTransaction transaction)
        {
            Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                Fire(vetoableChangeListeners, ChangeEventType.UPDATE, obj);
                UpdateRow(obj, conn, tx);
                Fire(changeListeners, ChangeEventType.UPDATE, obj);
                return null;
            });
        }

        public void Update(string[] propsToUpdate, string[] exprs, object[] exprParamz, Filter srchFilter, object[] paramz, BeanRepositoryTransaction transaction)
        {
            Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                Fire(vetoableChangeListeners, ChangeEventType.UPDATE_FILTER, srchFilter);
                StringBuilder set = new StringBuilder();
                for (int i = 0; i < propsToUpdate.Length; i++)
                    set.Append(i == 0 ? "" : ", ").Append(propsToUpdate[i]).Append(" = ").Append(exprs[i]);
                // exprParamz are bound before paramz because the SET expressions come before the
                // WHERE in the text; Command skips a list that is null.
                Execute(conn, tx, "UPDATE " + Table(0) + " SET " + set + Where(srchFilter, false), exprParamz, paramz);
                Fire(changeListeners, ChangeEventType.UPDATE_FILTER, srchFilter);
                return null;
            });
        }

        /// <summary>
        /// Updates the row with obj's keys, or adds obj when there is none.
        /// </summary>
        public void Upsert(object obj, BeanRepositoryTransaction transaction)
        {
            Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                Fire(vetoableChangeListeners, ChangeEventType.UPSERT, obj);
                // The update's affected-row count decides: 0 means no row has these keys, so the
                // object is inserted, in the same transaction.
                if (UpdateRow(obj, conn, tx) == 0) InsertRow(obj, conn, tx);
                Fire(changeListeners, ChangeEventType.UPSERT, obj);
                return null;
            });
        }

        public IEnumerator GetAll(BeanRepositoryTransaction transaction)
        {
            // A null filter leaves only the join condition, if there is one, so every row is read.
            return GetByFilter(null, null, transaction);
        }

        public IEnumerator GetByFilter(Filter filter, object[] paramz, BeanRepositoryTransaction transaction)
        {
            // The whole list is built inside the transaction before its enumerator is returned, so
            // enumerating needs no open connection.
            return ((ArrayList)Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                return ReadObjects(filter, paramz, int.MaxValue, conn, tx);
            })).GetEnumerator();
        }

        /// <summary>
        /// Fills obj from the row with its keys.
        /// </summary>
        public void Get(object obj, BeanRepositoryTransaction transaction)
        {
            Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                ArrayList props = ReadProps(conn, tx);
                // The key values come from obj and obj is then filled in place, so its keys must
                // already be set; From(null) adds no extra FROM items.
                using (IDbCommand cmd = Command(conn, tx, "SELECT " + SelectList(props) + " FROM " + From(null) + KeyCondition(), Values(obj, new ArrayList(helpers[0].Keys))))
                using (IDataReader reader = cmd.ExecuteReader()) {
                    if (!reader.Read()) throw new NotFoundException(helpers[0].TableName);
                    Fill((BaseObj)obj, props, reader);
                }
                return null;
            });
        }

        public object GetFirstByFilter(Filter filter, object[] paramz, BeanRepositoryTransaction transaction)
        {
            return Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                // A max of 1 stops reading after the first row, which is the first in the filter's
                // ORDER BY when it has one.
                ArrayList found = ReadObjects(filter, paramz, 1, conn, tx);
                if (found.Count == 0) throw new NotFoundException(helpers[0].TableName);
                return found[0];
            });
        }

        public IEnumerator GetValues(string valueExpr, Filter filter, object[] paramz, bool distinct, BeanRepositoryTransaction transaction)
        {
            return ((ArrayList)Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                ArrayList values = new ArrayList();
                // distinct adds DISTINCT, so each value appears once; DBNull values come back as
                // null.
                using (IDbCommand cmd = Command(conn, tx, Select(valueExpr, filter, distinct), paramz))
                using (IDataReader reader = cmd.ExecuteReader()) {
                    while (reader.Read()) values.Add(reader.IsDBNull(0) ? null : reader.GetValue(0));
                }
                return values;
            })).GetEnumerator();
        }

        /// <summary>
        /// The first row's value of expr; a count the provider returns as a long comes back as an
        /// int, as the stores' count() gives it.
        /// </summary>
        public object GetScalar(string expr, Filter filter, object[] paramz, BeanRepositoryTransaction transaction)
        {
            return Run(transaction, delegate(IDbConnection conn, IDbTransaction tx) {
                using (IDbCommand cmd = Command(conn, tx, Select(expr, filter, false), paramz))
                using (IDataReader reader = cmd.ExecuteReader()) {
                    // Only the first row is read; any further rows are ignored.
                    if (!reader.Read()) throw new NotFoundException(helpers[0].TableName);
                    object val = reader.IsDBNull(0) ? null : reader.GetValue(0);
                    // For example, a count returned as the long 42 becomes the int 42, while
                    // 5000000000 stays a long because it is outside the int range.
                    if (val is long && (long)val >= int.MinValue && (long)val <= int.MaxValue) val = (int)(long)val;
                    return val;
                }
            });
        }

        /// <summary>
        /// Copies up to length bytes of the binary value of expr, from offset on, into dest; 0 at
        /// the end of the value.
        /// </summary>
        public long GetBytes(string expr, Filter filter, object[] paramz, long offset, long length, byte[] dest, BeanRepositoryTransaction transaction)
        {
            // expr must yield a byte array or a null; any other type fails the cast. The whole
            // value is fetched on every call.
            byte[] val = (byte[])GetScalar(expr, filter, paramz, transaction);
            if (val == null || offset >= val.Length) return 0;
            // For example, with a 10-byte value, offset 8 and length 5, count = min(5, 2) = 2, so
            // bytes 8 and 9 land in dest[0] and dest[1]; an offset of 10 returns 0. Copying always
            // starts at dest[0].
            long count = Math.Min(length, val.Length - offset);
            Array.Copy(val, offset, dest, 0, count);
            return count;
        }

        public Filter GetSubSelect(Filter filter, object[] paramz, string compColumn, string inColumn, int inColumnOwner, bool notIn)
        {
            // Builds "compColumn [not] in (SELECT corr.inColumn FROM ... WHERE ...)" as a new
            // condition filter whose parameter count is the inner filter's TotalParameters, or 0
            // for a null filter.
            string sub = helpers[inColumnOwner].CorrelationName + "." + inColumn;
            return new FilterByCondition(compColumn + (notIn ? " not in (" : " in (") + Select(sub, filter, false) + ")",
                filter == null ? 0 : filter.TotalParameters, null);
        }

        public object[] ExtractValues(FilterByKeys filter, object obj)
        {
            // Values for the filter's keys, taken from obj in the filter's key order, ready to
            // pass as paramz with that filter.
            return Values(obj, new ArrayList(filter.Keys));
        }

        /// <summary>
        /// Removing the last listener leaves the field null again, which Fire treats as having no
        /// listeners.
        /// </summary>
        public void AddChangeListener(ChangeListener listener) { changeListeners += listener; }
        public void RemoveChangeListener(ChangeListener listener) { changeListeners -= listener; }
        public void AddVetoableChangeListener(VetoableChangeListener listener) { vetoableChangeListeners += listener; }
        public void RemoveVetoableChangeListener(VetoableChangeListener listener) { vetoableChangeListeners -= listener; }

        private static void Fire(Delegate listeners, ChangeEventType type, object source)
        {
            // DynamicInvoke calls every listener in turn with a single ChangeEvent; an exception
            // thrown by a listener arrives wrapped in TargetInvocationException and, inside Run,
            // goes to errHandler.
            if (listeners != null) listeners.DynamicInvoke(new ChangeEvent(type, source));
        }

        private object Run(BeanRepositoryTransaction trans, Operation op)
        {
            // own marks a transaction that Run started itself. It is cleared only after Commit
            // succeeds, so finally rolls back when op or Commit throws.
            bool own = trans == null;
            if (own) trans = factory.StartTransaction();
            try {
                object result = op(trans.GetConnection(), trans.GetTransaction());
                if (own) {
                    trans.Commit();
                    own = false;
                }
                return result;
            }
            catch (BeanRepositoryException) {
                // BeanRepositoryExceptions pass through unchanged; any other exception goes to
                // errHandler, and if Handle returns, Run returns null.
                throw;
            }
            catch (Exception e) {
                errHandler.Handle(e);
                return null;
            }
            finally {
                if (own) trans.Rollback();
            }
        }

        private void InsertRow(object obj, IDbConnection conn, IDbTransaction tx)
        {
            // The column list and the '?' marks come from the same list in the same order, so
            // Values fills them to match; props {Id, Name} give "INSERT INTO T (Id, Name) VALUES
            // (?, ?)". Keys are included only when they are writable props.
            ArrayList props = Props(0, true, conn, tx);
            StringBuilder marks = new StringBuilder();
            foreach (string p in props) marks.Append(marks.Length == 0 ? "?" : ", ?");
            Execute(conn, tx, "INSERT INTO " + helpers[0].TableName + " (" + String.Join(", ", (string[])props.ToArray(typeof(string))) +
                ") VALUES (" + marks + ")", Values(obj, props));
        }

        private int UpdateRow(object obj, IDbConnection conn, IDbTransaction tx)
        {
            ArrayList props = Props(0, true, conn, tx);
            // Keys are left out of SET and go to the WHERE; their values are bound after the SET
            // values, matching the order in the text.
            ArrayList keys = new ArrayList(helpers[0].Keys);
            ArrayList set = new ArrayList();
            foreach (string p in props) if (!Has(helpers[0].Keys, p)) set.Add(p);
            // Without a column to set, the first key is set to itself, so that the count still
            // tells whether the row exists.
            if (set.Count == 0) set.Add(keys[0]);
            StringBuilder sql = new StringBuilder("UPDATE ").Append(Table(0)).Append(" SET ");
            for (int i = 0; i < set.Count; i++) sql.Append(i == 0 ? "" : ", ").Append(set[i]).Append(" = ?");
            // Returns ExecuteNonQuery's affected-row count, which Upsert relies on.
            return Execute(conn, tx, sql.Append(KeyCondition()).ToString(), Values(obj, set), Values(obj, keys));
        }

        private ArrayList ReadObjects(Filter filter, object[] paramz, int max, IDbConnection conn, IDbTransaction tx)
        {
            ArrayList props = ReadProps(conn, tx);
            ArrayList found = new ArrayList();
            using (IDbCommand cmd = Command(conn, tx, Select(SelectList(props), filter, false), paramz))
            using (IDataReader reader = cmd.ExecuteReader()) {
                // The count is checked before Read, so no extra row is fetched once max is
                // reached.
                while (found.Count < max && reader.Read()) {
                    // Passing true lets Activator use a non-public parameterless constructor.
                    BaseObj obj = (BaseObj)Activator.CreateInstance(readType, true);
                    Fill(obj, props, reader);
                    found.Add(obj);
                }
            }
            return found;
        }

        private void Fill(BaseObj obj, ArrayList props, IDataReader reader)
        {
            for (int i = 0; i < props.Count; i++) {
                // Each entry is {correlation, property}, and index i matches column i of the
                // SELECT list that SelectList built from the same list.
                string name = ((string[])props[i])[1];
                PropertyInfo info = readType.GetProperty(name);
                object val = reader.IsDBNull(i) ? null : reader.GetValue(i);
                Type type = info == null ? typeof(object) : info.PropertyType;
                // A null bound for a value-type property is skipped, leaving its default. A value
                // of another type is converted, so a decimal 3 read for an int property becomes 3,
                // and a property readType lacks gets the raw value.
                if (val == null && type.IsValueType) continue;
                if (val != null && type != typeof(object) && !type.IsInstanceOfType(val)) val = Convert.ChangeType(val, type);
                obj.SetVal(name, val);
            }
        }

        // The columns read: {correlation, property} for each property, from the first table that
        // has it.
        private ArrayList ReadProps(IDbConnection conn, IDbTransaction tx)
        {
            ArrayList props = new ArrayList();
            ArrayList names = new ArrayList();
            for (int h = 0; h < helpers.Length; h++) {
                foreach (string p in Props(h, false, conn, tx)) {
                    // The first table wins: a property already read from an earlier helper is not
                    // read again from a later one.
                    if (names.Contains(p)) continue;
                    names.Add(p);
                    props.Add(new string[] { helpers[h].CorrelationName, p });
                }
            }
            return props;
        }

        private ArrayList Props(int h, bool writable, IDbConnection conn, IDbTransaction tx)
        {
            SchemaHelper helper = helpers[h];
            string[] include = writable ? helper.IncludeWritableProps : helper.IncludeReadableProps;
            string[] exclude = writable ? helper.ExcludeWritableProps : helper.ExcludeReadableProps;
            // A null or empty include list means every public instance property of writeType for
            // writes, or of readType for reads.
            if (include == null || include.Length == 0) {
                PropertyInfo[] infos = (writable ? writeType : readType).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                include = new string[infos.Length];
                for (int i = 0; i < infos.Length; i++) include[i] = infos[i].Name;
            }
            string[] cols = Columns(h, conn, tx);
            ArrayList props = new ArrayList();
            foreach (string p in include)
                if (Has(cols, p) && !Has(exclude, p)) props.Add(p);
            // Reads always add the key columns, even when they are excluded or not included.
            if (!writable)
                foreach (string k in helper.Keys)
                    if (Has(cols, k) && !props.Contains(k)) props.Add(k);
            return props;
        }

        private string[] Columns(int h, IDbConnection conn, IDbTransaction tx)
        {
            if (columns[h] == null) {
                // WHERE 1 = 0 returns no rows, but the reader still reports the column names; this
                // runs once per helper, against the plain table name.
                using (IDbCommand cmd = Command(conn, tx, "SELECT * FROM " + helpers[h].TableName + " WHERE 1 = 0"))
                using (IDataReader reader = cmd.ExecuteReader()) {
                    string[] names = new string[reader.FieldCount];
                    for (int i = 0; i < names.Length; i++) names[i] = reader.GetName(i);
                    columns[h] = names;
                }
            }
            return columns[h];
        }

        private static bool Has(string[] names, string name)
        {
            // A null list holds no names, so a null exclude list excludes nothing.
            if (names != null)
                foreach (string n in names)
                    if (String.Equals(n, name, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        private static object[] Values(object obj, ArrayList props)
        {
            object[] values = new object[props.Count];
            // Each value comes from BaseObj.GetVal by property name, so obj must be a BaseObj.
            for (int i = 0; i < values.Length; i++) values[i] = ((BaseObj)obj).GetVal((string)props[i]);
            return values;
        }

        private static string SelectList(ArrayList props)
        {
            StringBuilder list = new StringBuilder();
            // For example, {"m","Id"} and {"m","Body"} give "m.Id, m.Body".
            foreach (string[] p in props) list.Append(list.Length == 0 ? "" : ", ").Append(p[0]).Append('.').Append(p[1]);
            return list.ToString();
        }

        private string Table(int h)
        {
            return helpers[h].TableName + " AS " + helpers[h].CorrelationName;
        }

        private string From(Filter filter)
        {
            StringBuilder from = new StringBuilder(Table(0));
            // NATURAL JOIN pairs rows on every column name the tables have in common, with no ON
            // clause.
            for (int h = 1; h < helpers.Length; h++) from.Append(" NATURAL JOIN ").Append(Table(h));
            FilterBySelector selector = filter as FilterBySelector;
            // A selector filter's ExtendedFrom is appended after a comma as further FROM items.
            if (selector != null && selector.ExtendedFrom != null) from.Append(", ").Append(selector.ExtendedFrom);
            return from.ToString();
        }

        private string KeyCondition()
        {
            // Each key of the first table becomes "key = ?" in Keys order, the same order Values
            // uses to supply the key values.
            return Where(new FilterByKeys(helpers[0].Keys, null), false);
        }

        // " WHERE ..." with the join condition and the filter's, and " ORDER BY ..." when asked.
        private string Where(Filter filter, bool ordered)
        {
            ArrayList conditions = new ArrayList();
            if (joinFilter != null) conditions.Add(((FilterByCondition)joinFilter).Condition);
            if (filter is FilterByCondition) conditions.Add(((FilterByCondition)filter).Condition);
            else if (filter is FilterByKeys)
                foreach (string k in ((FilterByKeys)filter).Keys) conditions.Add(k + " = ?");
            StringBuilder sql = new StringBuilder();
            // For example, a join condition "a.Id = b.Id" and keys {Id} give " WHERE (a.Id = b.Id)
            // AND (Id = ?)"; with neither, the result is an empty string.
            foreach (string c in conditions) sql.Append(sql.Length == 0 ? " WHERE (" : " AND (").Append(c).Append(')');
            // ORDER BY is added only when ordered is true: Select passes true, while DELETE,
            // UPDATE and key conditions pass false.
            if (ordered && filter != null && filter.OrderBy != null && filter.OrderBy.Length > 0)
                sql.Append(" ORDER BY ").Append(String.Join(", ", filter.OrderBy));
            return sql.ToString();
        }

        private string Select(string list, Filter filter, bool distinct)
        {
            // For example, list "m.Id", one table and no filter give "SELECT m.Id FROM T AS m".
            return "SELECT " + (distinct ? "DISTINCT " : "") + list + " FROM " + From(filter) + Where(filter, true);
        }

        private static IDbCommand Command(IDbConnection conn, IDbTransaction tx, string sql, params object[][] paramLists)
        {
            IDbCommand cmd = conn.CreateCommand();
            cmd.Transaction = tx;
            cmd.CommandText = sql;
            // Parameters are positional: every value of every list, in order, becomes one unnamed
            // parameter bound to a '?', with null sent as DBNull.Value.
            foreach (object[] list in paramLists) {
                if (list == null) continue;
                foreach (object val in list) {
                    IDbDataParameter p = cmd.CreateParameter();
                    p.Value = val == null ? DBNull.Value : val;
                    cmd.Parameters.Add(p);
                }
            }
            return cmd;
        }

        private static int Execute(IDbConnection conn, IDbTransaction tx, string sql, params object[][] paramLists)
        {
            // Disposes the command and returns its affected-row count.
            using (IDbCommand cmd = Command(conn, tx, sql, paramLists)) return cmd.ExecuteNonQuery();
        }
    }
}
