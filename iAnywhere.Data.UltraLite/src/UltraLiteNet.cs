/*
 * Declares the public types of the UltraLite data provider, covering connections, commands with
 * parameters, transactions, readers and tables for row access, and schema descriptions for the
 * database, tables, indexes, publications and result sets. It also declares synchronization
 * settings and results, a data adapter, and listener interfaces for schema upgrades and sync
 * progress. The types link only through property and parameter types: ULConnection exposes
 * ULSyncParms, ULSyncResult, ULDatabaseSchema and the static ULDatabaseManager, and ULCommand
 * takes a ULConnection and a ULTransaction. ULDatabaseManager and ULDatabaseSchema take
 * ULConnectionParms, and listeners receive ULSchemaUpgradeData or ULSyncProgressData. As written,
 * no member keeps state: every setter discards its value, every getter returns its type's default
 * (null, zero, false or the zero enum value), and every method and event accessor returns without
 * doing anything. No call order is enforced anywhere.
 */
using System;
using System.Data;
using System.ComponentModel;

namespace iAnywhere.Data.UltraLite {
    /// <summary>
    /// Deriving from Component lets a command be placed in a designer container. Text, type,
    /// timeout, index name, connection, transaction and row source can only be written, while
    /// Parameters and Plan can only be read.
    /// </summary>
    public sealed class ULCommand : Component {
        public string IndexName {
            set { }
        }
        public string CommandText {
            set { }
        }
        public int CommandTimeout {
            set { }
        }
        public CommandType CommandType {
            set { }
        }
        public ULConnection Connection {
            set { }
        }
        /// <summary>
        /// There is no setter, so the collection object can't be replaced from outside. The getter
        /// returns default, which is null for this class type.
        /// </summary>
        public ULParameterCollection Parameters { get { return default(ULParameterCollection); } }
        public ULTransaction Transaction {
            set { }
        }
        public UpdateRowSource UpdatedRowSource {
            set { }
        }
        public string Plan { get { return default(string); } }

        /// <summary>
        /// Component.Dispose() calls this with true, and Component's finalizer calls it with false.
        /// Because base.Dispose(disposing) is not called, Component's own steps, removing itself
        /// from its site's container and raising Disposed, do not run when either path reaches
        /// here.
        /// </summary>
        protected override void Dispose(bool disposing) { }
        public void Prepare() { }
        public void Cancel() { }
    }

    /// <summary>
    /// Hub type of the provider. Its properties lead to the database manager, schema and sync
    /// objects, and its methods cover open and create, user grants, key changes and
    /// synchronization.
    /// </summary>
    public sealed class ULConnection : Component {
        public string ConnectionString {
            set { }
        }
        public int ConnectionTimeout { get { return default(int); } }
        public string Database { get { return default(string); } }
        public ConnectionState State { get { return default(ConnectionState); } }
        /// <summary>
        /// Static, so it is read from the type and shared by every connection rather than held per
        /// instance.
        /// </summary>
        public static ULDatabaseManager DatabaseManager { get { return default(ULDatabaseManager); } }
        public ULDatabaseSchema Schema { get { return default(ULDatabaseSchema); } }
        public ulong LastIdentity { get { return default(ulong); } }
        public long DatabaseID {
            set { }
        }
        public short GlobalAutoIncrementUsage { get { return default(short); } }
        public ULSyncParms SyncParms { get { return default(ULSyncParms); } }
        public ULSyncResult SyncResult { get { return default(ULSyncResult); } }
        /// <summary>
        /// The custom add and remove accessors have empty bodies, so a handler attached with += is
        /// not stored and nothing here can raise it. StateChange below behaves the same way.
        /// </summary>
        public event ULInfoMessageEventHandler InfoMessage {
            add { }
            remove { }
        }
        public event StateChangeEventHandler StateChange {
            add { }
            remove { }
        }

        public void Open() { }
        public void OpenWithCreate() { }
        public void ChangeDatabase(string database) { }
        public void RollbackPartialDownload() { }
        /// <summary>
        /// Takes the same int type that ULPublicationSchema.Mask and ULSyncParms.PublicationMask
        /// carry, so values read from one can be passed to the other without conversion.
        /// </summary>
        public void ResetLastDownloadTime(int publicationMask) { }
        public void GrantConnectTo(string userID, string password) { }
        public void RevokeConnectFrom(string userID) { }
        public void ChangeEncryptionKey(string newKey) { }
        public void StartSynchronizationDelete() { }
        public void StopSynchronizationDelete() { }
        public void Synchronize() { }
        /// <summary>
        /// Overload that accepts a progress listener; its SyncProgressed callback receives
        /// ULSyncProgressData, which carries the ULSyncParms and ULSyncResult alongside the
        /// counters.
        /// </summary>
        public void Synchronize(ULSyncProgressListener listener) { }
        public void Close() { }
        /// <summary>
        /// Same shape as ULCommand.Dispose(bool): the base is not called, so Component's container
        /// removal and Disposed event are skipped here too.
        /// </summary>
        protected override void Dispose(bool disposing) { }
    }

    /// <summary>
    /// Reachable through the static ULConnection.DatabaseManager or its own public constructor. It
    /// registers server-sync and active-sync listeners by application name and drops a database
    /// identified by a ULConnectionParms.
    /// </summary>
    public sealed class ULDatabaseManager {
        /// <summary>
        /// Static setter, unlike the instance methods below, so it is assigned on the type and not
        /// through a manager object.
        /// </summary>
        public static ULRuntimeType RuntimeType {
            set { }
        }

        public void SetServerSyncListener(string messageName, string applicationName, ULServerSyncListener listener) { }
        public void SetActiveSyncListener(string applicationName, ULActiveSyncListener listener) { }
        /// <summary>
        /// Takes the same parameter object used by ULDatabaseSchema.ApplyFile, so one
        /// ULConnectionParms instance can describe the database for both calls.
        /// </summary>
        public void DropDatabase(ULConnectionParms parms) { }

        public ULDatabaseManager() : base() { }
    }

    /// <summary>
    /// The designer attribute names a designer type in a separate assembly by its
    /// assembly-qualified string and IDesigner as the designer base type. Together with
    /// DesktopCompatibleAttribute, it only affects design-time tools and changes no runtime
    /// behavior.
    /// </summary>
    [System.ComponentModel.DesignerAttribute("iAnywhere.Data.UltraLite.ULConnectionParmsDesigner,iAnywhere.Data.UltraLiteDesigner,Version=9.0.2.3302,Culture=neutral, PublicKeyToken=ebdab8d53cff0621", "System.ComponentModel.Design.IDesigner, System, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089")]
    [Microsoft.CompactFramework.Design.DesktopCompatibleAttribute(true)]
    public class ULConnectionParms : Component {
        /// <summary>
        /// CategoryAttribute and DescriptionAttribute only feed the property grid: properties with
        /// the same category string are grouped, and the description is the help text for the
        /// selected property. The order of the two attributes differs between properties and has no
        /// effect.
        /// </summary>
        [CategoryAttribute("Identifying the database"), DescriptionAttribute("Specifies the path and filename of the UltraLite database on Windows CE.")]
        public string DatabaseOnCE {
            set { }
        }

        [DescriptionAttribute("Specifies the path and filename of the UltraLite database on Windows desktop platforms."), CategoryAttribute("Identifying the database")]
        public string DatabaseOnDesktop {
            set { }
        }

        [DescriptionAttribute("Specifies the path and filename of the UltraLite schema on Windows CE."), CategoryAttribute("Identifying the schema")]
        public string SchemaOnCE {
            set { }
        }

        [DescriptionAttribute("Specifies the path and filename of the UltraLite schema on Windows desktop platforms."), CategoryAttribute("Identifying the schema")]
        public string SchemaOnDesktop {
            set { }
        }

        [DescriptionAttribute("Specifies a name for the connection."), CategoryAttribute("Misc")]
        public string ConnectionName {
            set { }
        }

        [DescriptionAttribute("Specifies an authenticated user for the database."), CategoryAttribute("Misc")]
        public string UserID {
            set { }
        }

        [DescriptionAttribute("Specifies the password for the authenticated user."), CategoryAttribute("Misc")]
        public string Password {
            set { }
        }

        [DescriptionAttribute("Specifies a key for encrypting the database."), CategoryAttribute("Misc")]
        public string EncryptionKey {
            set { }
        }

        /// <summary>
        /// Typed as string rather than a number, so no numeric range check can happen at this
        /// setter; any format is carried as text.
        /// </summary>
        [CategoryAttribute("Misc"), DescriptionAttribute("Specifies the size of the cache.")]
        public string CacheSize {
            set { }
        }

        [CategoryAttribute("Misc"), DescriptionAttribute("Specifies additional parameters as a semicolon-separated list of name=value pairs.")]
        public string AdditionalParms {
            set { }
        }

        /// <summary>
        /// Nested delegate, so outside code must name it as ULConnectionParms.UnusedEventHandler;
        /// it has the standard sender plus EventArgs shape.
        /// </summary>
        public delegate void UnusedEventHandler(object sender, EventArgs e);

        public event ULConnectionParms.UnusedEventHandler UnusedEvent {
            add { }
            remove { }
        }
    }

    /// <summary>
    /// Read-only description of an open database: table and publication counts, signature,
    /// collation and case sensitivity. ApplyFile is the only method.
    /// </summary>
    public sealed class ULDatabaseSchema {
        public int TableCount { get { return default(int); } }
        public int PublicationCount { get { return default(int); } }
        public string Signature { get { return default(string); } }
        public bool IsOpen { get { return default(bool); } }
        public bool IsCaseSensitive { get { return default(bool); } }
        public string CollationName { get { return default(string); } }

        /// <summary>
        /// Overload with a ULSchemaUpgradeListener, whose SchemaUpgrading callback receives a
        /// ULSchemaUpgradeData and returns a bool.
        /// </summary>
        public void ApplyFile(ULConnectionParms parms, ULSchemaUpgradeListener listener) { }
        public void ApplyFile(ULConnectionParms parms) { }

        public ULDatabaseSchema() : base() { }
    }

    /// <summary>
    /// Progress values are long. If a fraction is computed from ProgressCounter and
    /// FinalProgressCount, cast to double first: 250 of 1000 gives 0.25, while integer division
    /// gives 0. Guard against a zero FinalProgressCount before dividing.
    /// </summary>
    public class ULSchemaUpgradeData {
        public ULSchemaUpgradeState State { get { return default(ULSchemaUpgradeState); } }
        public long ProgressCounter { get { return default(long); } }
        public long FinalProgressCount { get { return default(long); } }
        public long UpgradeOperations { get { return default(long); } }

        public ULSchemaUpgradeData() : base() { }
    }

    public sealed class ULPublicationSchema {
        public string Name { get { return default(string); } }
        public int Mask { get { return default(int); } }
        public bool IsOpen { get { return default(bool); } }

        public ULPublicationSchema() : base() { }
    }

    /// <summary>
    /// Mutable settings object whose properties are all write-only. DownloadOnly, UploadOnly and
    /// PingOnly are independent bools, so nothing in this class prevents setting more than one.
    /// </summary>
    public sealed class ULSyncParms {
        public string[] AuthenticationParms {
            set { }
        }
        public bool CheckpointStore {
            set { }
        }
        public bool DisableConcurrency {
            set { }
        }
        public bool DownloadOnly {
            set { }
        }
        public bool KeepPartialDownload {
            set { }
        }
        public string NewPassword {
            set { }
        }
        public string Password {
            set { }
        }
        public bool PingOnly {
            set { }
        }
        public int PublicationMask {
            set { }
        }
        public bool ResumePartialDownload {
            set { }
        }
        public bool SendColumnNames {
            set { }
        }
        public bool SendDownloadAck {
            set { }
        }
        public ULStreamType Stream {
            set { }
        }
        public string StreamParms {
            set { }
        }
        public bool UploadOnly {
            set { }
        }
        public string UserName {
            set { }
        }
        public string Version {
            set { }
        }

        /// <summary>
        /// Takes another ULSyncParms as its source, letting one configured instance seed another,
        /// such as the one exposed by ULConnection.SyncParms.
        /// </summary>
        public void CopyFrom(ULSyncParms source) { }

        public ULSyncParms() : base() { }
    }

    /// <summary>
    /// Not sealed, and read-only from outside. Stream errors are split across a code enum, a
    /// context enum, an ID enum and a plain int for the system value.
    /// </summary>
    public class ULSyncResult {
        public ULAuthStatusCode AuthStatus { get { return default(ULAuthStatusCode); } }
        public long AuthValue { get { return default(long); } }
        public bool IgnoredRows { get { return default(bool); } }
        public bool PartialDownloadRetained { get { return default(bool); } }
        public ULStreamErrorCode StreamErrorCode { get { return default(ULStreamErrorCode); } }
        public ULStreamErrorContext StreamErrorContext { get { return default(ULStreamErrorContext); } }
        public ULStreamErrorID StreamErrorID { get { return default(ULStreamErrorID); } }
        public int StreamErrorSystem { get { return default(int); } }
        public DateTime Timestamp { get { return default(DateTime); } }
        public bool UploadOK { get { return default(bool); } }

        public ULSyncResult() : base() { }
    }

    /// <summary>
    /// Payload type for ULConnection.InfoMessage through ULInfoMessageEventHandler; NativeError
    /// uses the same ULSQLCode type as ULException.NativeError.
    /// </summary>
    public sealed class ULInfoMessageEventArgs : EventArgs {
        public ULSQLCode NativeError { get { return default(ULSQLCode); } }
        public string Message { get { return default(string); } }
        public string Source { get { return default(string); } }

        public ULInfoMessageEventArgs() : base() { }
    }

    /// <summary>
    /// Dispose is an ordinary public method, and the class does not implement IDisposable, so a
    /// using statement on a ULTransaction will not compile; call Dispose explicitly. ULDataReader
    /// and ULDataAdapter follow the same pattern.
    /// </summary>
    public sealed class ULTransaction {
        public ULConnection Connection { get { return default(ULConnection); } }
        public IsolationLevel IsolationLevel { get { return default(IsolationLevel); } }

        public void Dispose() { }
        public void Commit() { }
        public void Rollback() { }

        public ULTransaction() : base() { }
    }

    /// <summary>
    /// Deriving from MarshalByRefObject means that across application domains callers get a proxy
    /// instead of a copy. Rows are addressed by ordinal or column name, and position is exposed
    /// through the BOF and EOF flags and the two Move methods.
    /// </summary>
    public class ULDataReader : MarshalByRefObject {
        public bool IsClosed { get { return default(bool); } }
        public int Depth { get { return default(int); } }
        public int RecordsAffected { get { return default(int); } }
        public object this[int index] { get { return default(object); } }
        /// <summary>
        /// Overload resolution picks by argument type: reader[0] uses the int ordinal indexer,
        /// while reader["0"] looks up a column named "0".
        /// </summary>
        public object this[string name] { get { return default(object); } }
        public int FieldCount { get { return default(int); } }
        public int RowCount { get { return default(int); } }
        public bool IsBOF { get { return default(bool); } }
        public bool IsEOF { get { return default(bool); } }
        /// <summary>
        /// Declared as the abstract ULCursorSchema, so either a table schema or a result set schema
        /// fits this property type.
        /// </summary>
        public ULCursorSchema Schema { get { return default(ULCursorSchema); } }

        public void Close() { }
        public void Dispose() { }
        public void MoveAfterLast() { }
        public void MoveBeforeFirst() { }

        public ULDataReader() : base() { }
    }

    /// <summary>
    /// Base shared by ULTableSchema and ULResultSetSchema, each of which supplies Name. The public
    /// constructor can only be reached through a derived constructor because the class is abstract.
    /// </summary>
    public abstract class ULCursorSchema {
        public abstract string Name { get; }

        public bool IsOpen { get { return default(bool); } }
        public short ColumnCount { get { return default(short); } }

        public ULCursorSchema() : base() { }
    }

    /// <summary>
    /// Adds row-editing calls to the reader. The typed Set methods address a column by int ID, so
    /// each CLR type has its own overload name rather than one object-typed setter.
    /// </summary>
    public class ULTable : ULDataReader {
        /// <summary>
        /// Declared without override, so this hides ULDataReader.Schema instead of replacing it.
        /// For ULDataReader r = table, r.Schema calls the base getter, while table.Schema calls
        /// this one.
        /// </summary>
        public ULTableSchema Schema { get { return default(ULTableSchema); } }

        public void LookupBegin() { }
        public void FindBegin() { }
        public void Truncate() { }
        public void DeleteAllRows() { }
        public void Delete() { }
        public void InsertBegin() { }
        public void Insert() { }
        public void UpdateBegin() { }
        public void Update() { }
        public void SetToDefault(int columnID) { }
        public void SetString(int columnID, string value) { }
        public void SetDecimal(int columnID, decimal value) { }
        public void SetGuid(int columnID, Guid value) { }
        public void SetInt16(int columnID, short value) { }
        public void SetInt32(int columnID, int value) { }
        public void SetInt64(int columnID, long value) { }
        public void SetUInt16(int columnID, ushort value) { }
        public void SetByte(int columnID, byte value) { }
        public void SetUInt32(int columnID, uint value) { }
        public void SetUInt64(int columnID, ulong value) { }
        public void SetFloat(int columnID, float value) { }
        public void SetDouble(int columnID, double value) { }
        public void SetBoolean(int columnID, bool value) { }
        public void SetDateTime(int columnID, DateTime value) { }
        public void SetTimeSpan(int columnID, TimeSpan value) { }
        public void SetBytes(int columnID, byte[] value) { }
        /// <summary>
        /// The buffer, offset and count follow the usual .NET slice shape; with bufferOffset 2 and
        /// count 3, the slice is elements 2, 3 and 4. AppendChars below takes the same three
        /// arguments for a char array.
        /// </summary>
        public void AppendBytes(int columnID, byte[] buffer, int bufferOffset, int count) { }
        public void AppendChars(int columnID, char[] buffer, int bufferOffset, int count) { }
        public void SetDBNull(int columnID) { }

        public ULTable() : base() { }
    }

    /// <summary>
    /// Sealed table variant of ULCursorSchema that supplies Name through override. PrimaryKey
    /// returns a ULIndexSchema, the same type that describes the table's other indexes.
    /// </summary>
    public sealed class ULTableSchema : ULCursorSchema {
        public override string Name { get { return default(string); } }
        public int IndexCount { get { return default(int); } }
        public ULIndexSchema PrimaryKey { get { return default(ULIndexSchema); } }
        public bool UploadUnchangedRows { get { return default(bool); } }
        public bool IsNeverSynchronized { get { return default(bool); } }

        public ULTableSchema() : base() { }
    }

    /// <summary>
    /// Flat set of flags for an index. The two Referenced names are strings, so the referenced
    /// table and index are found by name, not through object references.
    /// </summary>
    public sealed class ULIndexSchema {
        public string Name { get { return default(string); } }
        public short ColumnCount { get { return default(short); } }
        public string ReferencedIndexName { get { return default(string); } }
        public string ReferencedTableName { get { return default(string); } }
        public bool IsUniqueIndex { get { return default(bool); } }
        public bool IsUniqueKey { get { return default(bool); } }
        public bool IsPrimaryKey { get { return default(bool); } }
        public bool IsForeignKey { get { return default(bool); } }
        public bool IsForeignKeyNullable { get { return default(bool); } }
        public bool IsForeignKeyCheckOnCommit { get { return default(bool); } }
        public bool IsOpen { get { return default(bool); } }

        public ULIndexSchema() : base() { }
    }

    /// <summary>
    /// Snapshot passed to ULSyncProgressListener.SyncProgressed. Byte totals are long while row
    /// counts are int, and the SyncResult and SyncParms types match those on ULConnection.
    /// </summary>
    public class ULSyncProgressData {
        public ULSyncProgressState State { get { return default(ULSyncProgressState); } }
        public int TableTotal { get { return default(int); } }
        public int TableCount { get { return default(int); } }
        public int TableIndex { get { return default(int); } }
        public long SentBytes { get { return default(long); } }
        public int SentInserts { get { return default(int); } }
        public int SentUpdates { get { return default(int); } }
        public int SentDeletes { get { return default(int); } }
        public long ReceivedBytes { get { return default(long); } }
        public int ReceivedInserts { get { return default(int); } }
        public int ReceivedUpdates { get { return default(int); } }
        public int ReceivedDeletes { get { return default(int); } }
        public ULSyncResult SyncResult { get { return default(ULSyncResult); } }
        public ULSyncParms SyncParms { get { return default(ULSyncParms); } }
        public ULSQLCode SQLCode { get { return default(ULSQLCode); } }
        public string ErrorMessage { get { return default(string); } }

        public ULSyncProgressData() : base() { }
    }

    /// <summary>
    /// Both indexers have only setters, so an expression such as parameters[0] used as a value will
    /// not compile; reading back requires CopyTo. Count is the only readable property.
    /// </summary>
    public sealed class ULParameterCollection {
        public int Count { get { return default(int); } }

        public ULParameter this[int index] {
            set { }
        }

        public ULParameter this[string parameterName] {
            set { }
        }

        public void Clear() { }
        public void CopyTo(Array array, int index) { }
        /// <summary>
        /// The value is typed as object, so any argument compiles here, not only a ULParameter.
        /// </summary>
        public void Insert(int index, object value) { }
        public void Remove(object value) { }
        public void RemoveAt(int index) { }
        /// <summary>
        /// Overloads RemoveAt by position and by name; a string argument always binds to this
        /// overload.
        /// </summary>
        public void RemoveAt(string parameterName) { }

        public ULParameterCollection() : base() { }
    }

    /// <summary>
    /// Six constructors cover increasing amounts of detail, from none up to the full set, and each
    /// chains to base() and ignores its arguments.
    /// </summary>
    public sealed class ULParameter : MarshalByRefObject {

        public ULParameter() : base() { }
        public ULParameter(string parameterName, object value) : base() { }
        public ULParameter(string parameterName, ULDbType dbType) : base() { }
        public ULParameter(string parameterName, ULDbType dbType, int size) : base() { }
        public ULParameter(string parameterName, ULDbType dbType, int size, string sourceColumn) : base() { }
        public ULParameter(string parameterName, ULDbType dbType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value) : base() { }

        /// <summary>
        /// Two independent type setters exist, this one taking System.Data.DbType and ULDbType
        /// below taking the provider's own enum.
        /// </summary>
        public DbType DbType {
            set { }
        }

        public ParameterDirection Direction {
            set { }
        }

        public bool IsNullable {
            set { }
        }

        public int Offset {
            set { }
        }

        public string ParameterName {
            set { }
        }

        public byte Precision {
            set { }
        }

        public byte Scale {
            set { }
        }

        public int Size {
            set { }
        }

        public string SourceColumn {
            set { }
        }

        public DataRowVersion SourceVersion {
            set { }
        }

        public ULDbType ULDbType {
            set { }
        }

        public object Value {
            set { }
        }
    }

    /// <summary>
    /// The internal constructor means only this assembly can create instances. It passes row,
    /// command, statement type and table mapping to RowUpdatedEventArgs.
    /// </summary>
    public sealed class ULRowUpdatedEventArgs : System.Data.Common.RowUpdatedEventArgs {
        internal ULRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }

        /// <summary>
        /// Hides the base IDbCommand Command with a ULCommand-typed property. Through a
        /// RowUpdatedEventArgs reference, the base property and the command given to the
        /// constructor are used instead; RecordsAffected below is hidden the same way.
        /// </summary>
        public ULCommand Command { get { return default(ULCommand); } }
        public int RecordsAffected { get { return default(int); } }
    }

    public sealed class ULRowUpdatingEventArgs : System.Data.Common.RowUpdatingEventArgs {
        internal ULRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }

        /// <summary>
        /// Setter-only property hiding the base Command by name. Reading e.Command through a
        /// ULRowUpdatingEventArgs reference therefore will not compile; cast to
        /// RowUpdatingEventArgs to reach the base property.
        /// </summary>
        public ULCommand Command {
            set { }
        }
    }

    /// <summary>
    /// Standalone class that does not derive from a System.Data.Common adapter. It holds four
    /// command slots, mapping settings and row events typed with the provider's own event argument
    /// classes.
    /// </summary>
    public sealed class ULDataAdapter {

        public ULDataAdapter() : base() { }
        public ULDataAdapter(ULCommand selectCommand) : base() { }
        /// <summary>
        /// The two string overloads differ only in whether the connection is passed as a
        /// ULConnection or as a connection string.
        /// </summary>
        public ULDataAdapter(string selectCommandText, ULConnection selectConnection) : base() { }
        public ULDataAdapter(string selectCommandText, string selectConnectionString) : base() { }

        public ULCommand DeleteCommand {
            set { }
        }

        public ULCommand InsertCommand {
            set { }
        }

        public ULCommand SelectCommand {
            set { }
        }

        public ULCommand UpdateCommand {
            set { }
        }

        public MissingMappingAction MissingMappingAction {
            set { }
        }

        public MissingSchemaAction MissingSchemaAction {
            set { }
        }

        /// <summary>
        /// Read-only reference typed as the System.Data.Common mapping collection; there is no
        /// setter to replace it.
        /// </summary>
        public System.Data.Common.DataTableMappingCollection TableMappings { get { return default(System.Data.Common.DataTableMappingCollection); } }

        public bool ContinueUpdateOnError {
            set { }
        }

        public bool AcceptChangesDuringFill {
            set { }
        }

        /// <summary>
        /// Custom accessors with empty bodies, like those on ULConnection, so handlers added to
        /// RowUpdated, RowUpdating or FillError are not stored.
        /// </summary>
        public event ULRowUpdatedEventHandler RowUpdated {
            add { }
            remove { }
        }

        public event ULRowUpdatingEventHandler RowUpdating {
            add { }
            remove { }
        }

        public event FillErrorEventHandler FillError {
            add { }
            remove { }
        }

        public void Dispose() { }
    }

    /// <summary>
    /// Sealed result set variant of ULCursorSchema, returned wherever a reader's schema is not a
    /// table's.
    /// </summary>
    public sealed class ULResultSetSchema : ULCursorSchema {
        public override string Name { get { return default(string); } }

        public ULResultSetSchema() : base() { }
    }

    /// <summary>
    /// Declares no constructors, so it only gets the implicit public parameterless one. Source
    /// hides the virtual Exception.Source instead of overriding it, so reading Source through an
    /// Exception reference returns the base value.
    /// </summary>
    public class ULException : System.ApplicationException {
        public ULSQLCode NativeError { get { return default(ULSQLCode); } }
        public string Source { get { return default(string); } }
    }

    /// <summary>
    /// Follows the standard sender plus event-args shape; it is used by ULConnection.InfoMessage.
    /// </summary>
    public delegate void ULInfoMessageEventHandler(object sender, ULInfoMessageEventArgs e);

    /// <summary>
    /// Registered through ULDatabaseManager.SetActiveSyncListener. The callback receives one bool
    /// argument, launchedByProvider.
    /// </summary>
    public interface ULActiveSyncListener {
        void ActiveSyncInvoked(bool launchedByProvider);
    }

    public delegate void ULRowUpdatedEventHandler(object sender, ULRowUpdatedEventArgs e);

    public delegate void ULRowUpdatingEventHandler(object sender, ULRowUpdatingEventArgs e);

    /// <summary>
    /// Implementations return a bool from each callback. What the caller does with that value is
    /// outside this interface.
    /// </summary>
    public interface ULSchemaUpgradeListener {
        bool SchemaUpgrading(ULSchemaUpgradeData data);
    }

    /// <summary>
    /// Registered through ULDatabaseManager.SetServerSyncListener, whose first argument is also a
    /// message name string.
    /// </summary>
    public interface ULServerSyncListener {
        void ServerSyncInvoked(string messageName);
    }

    /// <summary>
    /// Passed to ULConnection.Synchronize(listener). Like SchemaUpgrading, it returns a bool on
    /// each progress report.
    /// </summary>
    public interface ULSyncProgressListener {
        bool SyncProgressed(ULSyncProgressData data);
    }
}
