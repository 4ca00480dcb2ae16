/*
 * Declares numeric resource identifiers, a runtime type choice and the full set of operations the
 * code calls on its native layer, grouped by the object each call acts on: database manager,
 * connection, connection string, callbacks, prepared statements, result sets and table cursors,
 * schemas, file transfer and message windows. Native objects travel as IntPtr handles, and a call
 * that creates one either returns it or writes it through an IntPtr* argument. Most kinds of
 * handle have a matching Close or Destroy member. Scalar outputs come back through pointers, which
 * is why the interface is unsafe. Text comes back into a caller-supplied StringBuilder, usually
 * with its capacity passed beside it.
 */
using System;
using System.Text;

namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// After NA the values run without a gap from 12 to 81, which gives 70 identifiers besides NA;
    /// the blank lines only group related entries.
    /// </summary>
    internal enum ULResID
    {
        /// <summary>
        /// Zero is the default value of any enum, so an uninitialized ULResID field reads as NA.
        /// </summary>
        NA                                                     = 0,

        /// <summary>
        /// Values 1 through 11 belong to no member, so casting one of those numbers gives an
        /// unnamed ULResID.
        /// </summary>
        PARSE_ERR_NO_EQUAL_SIGN                                = 12,
        PARSE_ERR_BAD_KEYWORD                                  = 13,
        IDS_UL_INVALID_CONN_VAL                                = 14,
        IDS_UL_INVALID_CREATE_VAL                              = 15,

        /// <summary>
        /// Every value is written out explicitly, so a new member needs an unused number; C#
        /// accepts duplicate values in an enum and would not flag a clash.
        /// </summary>
        IDS_AMP_NOT_ALLOWED_TO_CHANGE_CONN_PROP                = 16,
        IDS_AMP_INVALID_OPER_CHANGEDATABASE                    = 17,
        IDS_AMP_CONN_IS_ALREADY_OPEN                           = 18,
        IDS_AMP_PROP_NOT_INITIALIZED1                          = 19,
        IDS_AMP_PROP_NOT_INITIALIZED2                          = 20,
        IDS_AMP_UNKNOWN_ASA_DB_TYPE                            = 21,
        IDS_AMP_TRAN_NOT_MATCH_CONN                            = 22,

        IDS_AMP_INVALID_OPER_ON_EXECUTE_CMD                    = 23,
        IDS_AMP_CMD_IS_ALREADY_EXECUTING                       = 24,
        IDS_AMP_CMD_STOREDPROC_NOT_SUPPORTED                   = 25,
        IDS_AMP_PARALLEL_TRAN_NOT_SUPPORTED                    = 26,
        IDS_AMP_TRAN_COMPLETED                                 = 27,
        IDS_AMP_CMD_TRAN_NOT_INIT                              = 28,

        IDS_AMP_INVALID_PARM_DATA_TYPE                         = 29,
        IDS_AMP_NO_MAPPING_FROM_DBTYPE_TO_ASADBTYPE            = 30,
        IDS_AMP_INVALID_PARM_SIZE                              = 31,
        IDS_AMP_INVALID_PARM_PRECISION                         = 32,
        IDS_AMP_INVALID_PARM_INDEX_INT                         = 33,
        IDS_AMP_INVALID_PARM_INDEX_STRING                      = 34,
        IDS_AMP_INVALID_PARM_TYPE                              = 35,
        IDS_AMP_REMOVE_NOT_CONTAINED_PARM                      = 36,
        IDS_AMP_PARM_ALREADY_CONTAINED                         = 37,

        IDS_AMP_NULL_SRC_TABLE_NAME                            = 38,
        IDS_AMP_INVALID_START_RECORD                           = 39,
        IDS_AMP_INVALID_MAX_RECORDS                            = 40,

        IDS_AMP_MISSING_DATATABLE                              = 41,
        IDS_AMP_MISSING_DATACOLUMN                             = 42,
        IDS_AMP_MISSING_TABLEMAPPING_SOURCE                    = 43,
        IDS_AMP_MISSING_TABLEMAPPING_DATASET                   = 44,
        IDS_AMP_MISSING_COLUMNMAPPING_SOURCE                   = 45,

        IDS_AMP_INVALID_INSERT_COMMAND                         = 46,
        IDS_AMP_INVALID_UPDATE_COMMAND                         = 47,
        IDS_AMP_INVALID_DELETE_COMMAND                         = 48,
        IDS_AMP_ERRORS_OCCURRED                                = 49,

        IDS_AMP_DYNAMIC_SQL_NO_KEY_COL                         = 50,
        IDS_AMP_DYNAMIC_SQL_NO_BASE_TABLE                      = 51,
        IDS_AMP_DYNAMIC_SQL_MULTI_BASE_TABLE                   = 52,
        IDS_AMP_DYNAMIC_SQL_DUP_COLUMN                         = 53,
        IDS_AMP_DYNAMIC_SQL_NO_MODIFIABLE_COLUMN               = 54,

        IDS_AMP_DB_CONCURRENCY_EX                              = 55,

        IDS_AMP_CONN_STR_BLDR_KEY                              = 56,
        IDS_AMP_CONN_STR_FORMAT                                = 57,

        IDS_AMP_INVALID_COLLECTION                             = 58,

        IDS_AMP_INVALID_RESTRICTIONS                           = 59,

        IDS_AMP_ASYNC_COMMAND_NOT_EXECUTING                    = 60,
        IDS_AMP_ASYNCRESULT_NOT_MATCH                          = 61,
        IDS_AMP_MISMATCHED_ASYNC_COMMAND                       = 62,

        IDS_AMP_VARYING_BULKCOPYMAPPING                        = 63,
        IDS_AMP_NEGATIVE_VAL                                   = 64,

        IDS_AMP_BULKCOPY_INVALID_COLUMN                        = 65,
        IDS_AMP_BULKCOPY_INVALID_SOURCE_COLUMN                 = 66,
        IDS_AMP_EXPECTED_NONEMPTY_STRING                       = 67,
        IDS_AMP_OPER_ON_CLOSED_BC                              = 68,
        IDS_AMP_BULKCOPY_CLOSE_IN_CALLBACK                     = 69,
        IDS_AMP_BULKCOPY_MODIFY_MAPPING_COLLECTION             = 70,

        IDS_AMP_BULKCOPY_TIMEOUT                               = 71,
        IDS_AMP_BULKCOPY_SCHEMA_NOT_MATCH                      = 72,
        IDS_AMP_BULKCOPY_INTERNAL_TRANSACTION                  = 73,
        IDS_AMP_BULKCOPY_COLUMN_TYPES_NOT_MATCH                = 74,
        IDS_AMP_ADD_RANGE_TYPE                                 = 75,

        /// <summary>
        /// The connection-string entries end the sequence, and 81 is the largest value in the enum.
        /// </summary>
        IDS_AMP_INVALID_CONN_STR_ERROR                          = 76,
        IDS_AMP_INVALID_CONN_STR_MEMORY_ERROR                   = 77,
        IDS_AMP_INVALID_CONN_STR_CONVERSION_ERROR               = 78,
        IDS_AMP_INVALID_CONN_STR_NOT_FOUND                      = 79,
        IDS_AMP_INVALID_CONN_STR_PARSE_ERROR                    = 80,
        IDS_AMP_INVALID_CONN_STR_UN_MATCHED_QUOTE               = 81,
    };

    /// <summary>
    /// Backed by short rather than int, so the value takes 16 bits wherever it is stored or
    /// marshaled; unlike the other two types here it is public.
    /// </summary>
    public enum ULRuntimeType : short
    {
        STANDALONE_UL = 0,
        /// <summary>
        /// Takes the implicit value 1, one more than STANDALONE_UL.
        /// </summary>
        UL_ENGINE_CLIENT
    }

    /// <summary>
    /// Declared unsafe because many members take pointer parameters; callers need an unsafe context
    /// and must pass addresses that stay fixed for the call, such as stack locals or pinned memory.
    /// </summary>
    internal unsafe interface ULNativeIface
    {
        //
        // nat_init
        //
        bool DBMgrDropDatabase(string connParms,
                        ULSQLCode* code, StringBuilder parms);
        /// <summary>
        /// The database manager calls take connection and creation parameters as strings rather
        /// than a handle, and report through a ULSQLCode pointer and a StringBuilder that comes
        /// with no capacity argument.
        /// </summary>
        bool DBMgrCreateDatabase(string connParms, string createParms,
                        ULSQLCode* code, StringBuilder parms);
        /// <summary>
        /// Here how is an int, while ConnValidateDatabase takes how as a short together with a
        /// table name.
        /// </summary>
        bool DBMgrValidateDatabase(string connParms, int how, ULSQLCode* code, StringBuilder parms);
        void DBMgrSignalSyncIsComplete();

        //
        // nat_conn
        //
        IntPtr ConnOpen(IntPtr connOpts, ULSQLCode* code, StringBuilder parms);
        /// <summary>
        /// ConnOpen returns the connection handle directly from an IntPtr of options, and ConnClose
        /// reports through the same ULSQLCode and StringBuilder pair as the database manager calls;
        /// most other connection members return bool and take the handle first.
        /// </summary>
        void   ConnClose(IntPtr natConn, ULSQLCode* code, StringBuilder parms);
        /// <summary>
        /// The new table handle is written through ret, and the table and index are named by
        /// strings.
        /// </summary>
        bool ConnOpenTable(IntPtr natConn, string tableName, string indexName, IntPtr* ret);
        bool ConnGetSchema(IntPtr natConn, IntPtr* ret);

        bool ConnCommit(IntPtr natConn);
        bool ConnRollback(IntPtr natConn);

        bool ConnGlobalAutoIncrementUsage(IntPtr natConn, short* val);
        /// <summary>
        /// The identity comes back as an unsigned 64-bit number, while ConnGlobalAutoIncrementUsage
        /// writes a short.
        /// </summary>
        bool ConnGetLastIdentity(IntPtr natConn, ulong* val);

        bool ConnChangeEncryptionKey(IntPtr natConn, string newKey);

        /// <summary>
        /// Here threshold and count are unsigned, whereas ResultSetGetRowCount uses signed ints for
        /// both.
        /// </summary>
        bool ConnCountUploadRows(IntPtr natConn, string pubs, uint threshold, uint* count);

        bool ConnGetLastDownloadTime(IntPtr natConn, string pubList, ULDateTime* ret);

        /// <summary>
        /// No length is passed with the uuid buffer, so its size is fixed by agreement with the
        /// implementation and the caller must allocate at least that much.
        /// </summary>
        bool ConnGetNewUUID(IntPtr natConn, Byte* uuid);

        bool ConnGrantConnectTo(IntPtr natConn, string uid, string pwd);

        bool ConnResetLastDownloadTime(IntPtr natConn, string pubList);

        bool ConnRevokeConnectFrom(IntPtr natConn, string uid);

        bool ConnRollbackPartialDownload(IntPtr natConn);

        bool ConnStartSynchronizationDelete(IntPtr natConn);

        bool ConnStopSynchronizationDelete(IntPtr natConn);

        bool ConnValidateDatabase(IntPtr natConn, short how, string tableName);

        /// <summary>
        /// Text goes into a buffer of the given capacity, and a null value is flagged separately
        /// through isNull, so an empty string and a null can be told apart.
        /// </summary>
        bool ConnGetDatabaseProperty(IntPtr natConn, string propName, StringBuilder value, int capacity, byte* isNull);
        bool ConnSetDatabaseOption(IntPtr natConn, string optName, string value);

        bool ConnSynchronize(IntPtr natConn, string syncParms, IntPtr data);

        /// <summary>
        /// Gathers a synchronization outcome through nine outputs in one call;
        /// streamErrorParameters is a StringBuilder with no capacity argument, and ignoredRows,
        /// partialDownloadRetained and uploadOK come back as bytes.
        /// </summary>
        bool ConnGetSyncResult(IntPtr natConn, ULAuthStatusCode* authStatus, long* authValue,
            byte* ignoredRows, byte* partialDownloadRetained,
            ULStreamErrorCode* streamErrorCode, StringBuilder streamErrorParameters, int* streamErrorSystem,
            ULDateTime* timestamp, byte* uploadOK);
        /// <summary>
        /// The callback is passed as an IntPtr with a separate isNull flag;
        /// ConnTerminateSyncListener takes the same connection and callback pair.
        /// </summary>
        bool ConnSetSyncListener(IntPtr natConn, IntPtr callback, bool isNull);
        void ConnTerminateSyncListener(IntPtr natConn, IntPtr callback);

        bool ConnCancelGetNotification(IntPtr natConn, string queueName, int* ret);

        bool ConnCreateNotificationQueue(IntPtr natConn, string queueName, string parameters);

        bool ConnDeclareEvent(IntPtr natConn, string eventName);

        bool ConnDestroyNotificationQueue(IntPtr natConn, string queueName);

        /// <summary>
        /// The result text is written into sb, whose capacity is passed beside it, and the wait is
        /// given as an int.
        /// </summary>
        bool ConnGetNotification(IntPtr natConn, string queueName, int wait_ms, StringBuilder sb, int capacity);

        bool ConnGetNotificationParameter(IntPtr natConn, string queueName, string parameterName, StringBuilder sb, int capacity);

        bool ConnRegisterForEvent(IntPtr natConn, string eventName, string objectName, string queueName, bool regNotUnreg);

        /// <summary>
        /// ConnSendNotification and ConnTriggerEvent both write an int through ret beside their
        /// bool result.
        /// </summary>
        bool ConnSendNotification(IntPtr natConn, string queueName, string eventName, string parameters, int* ret);

        bool ConnTriggerEvent(IntPtr natConn, string eventName, string parameters, int* ret);

        // conn string builder
        IntPtr ConnStringCreate(string connString, int* ecode);
        /// <summary>
        /// The handle from ConnStringCreate, which also writes a code through ecode, is released
        /// with ConnStringDestroy; the get and append members below act on that handle.
        /// </summary>
        void   ConnStringDestroy(IntPtr natObj);
        /// <summary>
        /// Unlike the other string getters, this one returns an int instead of a bool.
        /// </summary>
        int    ConnStringGetFullString(IntPtr natObj, StringBuilder sb, int capacity);
        bool   ConnStringGetItem(IntPtr natObj, string name, StringBuilder value, int capacity);
        bool   ConnStringAppendItem(IntPtr natObj, string name, string value);

        /// <summary>
        /// These three take only a connection handle and return their values directly;
        /// ConnGetErrorParameter fills sb for an index, and ConnGetErrorParameterCount returns a
        /// count to go with it.
        /// </summary>
        ULSQLCode ConnGetErrorCode(IntPtr natConn);
        int  ConnGetErrorParameterCount(IntPtr natConn);
        void ConnGetErrorParameter(IntPtr natConn, int index, StringBuilder sb, int capacity);

        /// <summary>
        /// Returns its count directly as an int rather than through a pointer.
        /// </summary>
        int ConnGetSQLCount(IntPtr natConn);

        //
        // nat_callback
        //
        IntPtr CallbackCreate();
        /// <summary>
        /// CallbackDestroy releases the handle CallbackCreate returns; the sync and file transfer
        /// members below take a handle under the same natObj name.
        /// </summary>
        void   CallbackDestroy(IntPtr natObj);
        /// <summary>
        /// Fills a ULSyncStatus and a table name buffer of the given capacity; SyncCallbackDone
        /// takes the same handle and a cancel flag, and the two file transfer members follow the
        /// same shape with ULFileTransferStatus.
        /// </summary>
        bool   SyncCallback(IntPtr natObj, ULSyncStatus* status, StringBuilder tableName, int capacity);
        void   SyncCallbackDone(IntPtr natObj, bool cancel);
        bool   FileTransferCallback(IntPtr natObj, ULFileTransferStatus* status);
        void   FileTransferCallbackDone(IntPtr natObj, bool cancel);

        //
        // nat_prepstmt
        //
        bool PrepStmtPrepare(IntPtr natConn, string sql, IntPtr* ret);
        /// <summary>
        /// PrepStmtPrepare writes the statement handle through ret from a connection handle and SQL
        /// text; PrepStmtClose releases it and returns nothing.
        /// </summary>
        void PrepStmtClose(IntPtr natPrepStmt);
        bool PrepStmtGetSchema(IntPtr natPrepStmt, IntPtr* ret);
        bool PrepStmtExecuteStatement(IntPtr natPrepStmt);
        /// <summary>
        /// Query execution writes a result set handle through ret, while PrepStmtExecuteStatement
        /// has no output besides its bool.
        /// </summary>
        bool PrepStmtExecuteQuery(IntPtr natPrepStmt, IntPtr* ret);
        bool PrepStmtHasResultSet(IntPtr natPrepStmt, byte* ret);
        /// <summary>
        /// Paired with PrepStmtGetPlanSize, which writes a size as an int; this call fills a buffer
        /// whose capacity is passed in.
        /// </summary>
        bool PrepStmtGetPlan(IntPtr natPrepStmt, StringBuilder plan, int capacity);
        bool PrepStmtGetPlanSize(IntPtr natPrepStmt, int* size);
        bool PrepStmtGetRowsAffectedCount(IntPtr natPrepStmt, int* ret);

        /// <summary>
        /// Parameters are addressed by an unsigned 16-bit pid, so ids can range from 0 to 65535,
        /// while result set columns use a signed short colID.
        /// </summary>
        bool PrepStmtSetParameterNull(IntPtr natPrepStmt, UInt16 pid);
        bool PrepStmtSetParameterBool(IntPtr natPrepStmt, UInt16 pid, bool value);
        bool PrepStmtSetParameterByte(IntPtr natPrepStmt, UInt16 pid, byte value);
        /// <summary>
        /// Byte data goes by pointer with an explicit length, whereas the Guid setter takes a
        /// pointer with no length.
        /// </summary>
        bool PrepStmtSetParameterBytes(IntPtr natPrepStmt, UInt16 pid, byte* value, int length);
        /// <summary>
        /// DateTime values go by pointer to a ULDateTime rather than by value.
        /// </summary>
        bool PrepStmtSetParameterDateTime(IntPtr natPrepStmt, UInt16 pid, ULDateTime* value);
        bool PrepStmtSetParameterInt16(IntPtr natPrepStmt, UInt16 pid, short value);
        bool PrepStmtSetParameterUInt16(IntPtr natPrepStmt, UInt16 pid, ushort value);
        bool PrepStmtSetParameterInt32(IntPtr natPrepStmt, UInt16 pid, int value);
        bool PrepStmtSetParameterUInt32(IntPtr natPrepStmt, UInt16 pid, UInt32 value);
        bool PrepStmtSetParameterInt64(IntPtr natPrepStmt, UInt16 pid, Int64 value);
        bool PrepStmtSetParameterUInt64(IntPtr natPrepStmt, UInt16 pid, UInt64 value);
        bool PrepStmtSetParameterGuid(IntPtr natPrepStmt, UInt16 pid, byte* value);
        bool PrepStmtSetParameterFloat(IntPtr natPrepStmt, UInt16 pid, float value);
        bool PrepStmtSetParameterDouble(IntPtr natPrepStmt, UInt16 pid, double value);
        bool PrepStmtSetParameterString(IntPtr natPrepStmt, UInt16 pid, string value);
        /// <summary>
        /// The chunk members take the same pid as the Set members and add string or byte data in
        /// pieces rather than in one call.
        /// </summary>
        bool PrepStmtAppendParameterStringChunk(IntPtr natPrepStmt, UInt16 pid, string value);
        bool PrepStmtAppendParameterByteChunk(IntPtr natPrepStmt, UInt16 pid, byte* value, int length);

        //
        // nat_rs
        //
        void ResultSetClose(IntPtr natRS);
        /// <summary>
        /// ResultSetClose releases the result set handle and returns nothing; ResultSetGetSchema
        /// writes a schema handle through ret.
        /// </summary>
        bool ResultSetGetSchema(IntPtr natRS, IntPtr* ret);

        /// <summary>
        /// Update is split into ResultSetUpdateBegin and ResultSetUpdate; the Set members further
        /// down take no row argument, only a column id.
        /// </summary>
        bool ResultSetUpdateBegin(IntPtr natRS);
        bool ResultSetUpdate(IntPtr natRS);
        bool ResultSetDelete(IntPtr natRS);

        // navigation
        bool ResultSetHasRows(IntPtr natRS, byte* ret);
        /// <summary>
        /// Both threshold and count are signed ints here, where ConnCountUploadRows uses unsigned
        /// types.
        /// </summary>
        bool ResultSetGetRowCount(IntPtr natRS, int threshold, int* count);
        bool ResultSetIsBeforeFirst(IntPtr natRS, byte* ret);
        bool ResultSetIsAfterLast(IntPtr natRS, byte* ret);
        bool ResultSetBeforeFirst(IntPtr natRS);
        bool ResultSetAfterLast(IntPtr natRS);
        /// <summary>
        /// The moving members also write a byte through ret beside the bool result;
        /// ResultSetBeforeFirst and ResultSetAfterLast have no such output.
        /// </summary>
        bool ResultSetFirst(IntPtr natRS, byte* ret);
        bool ResultSetLast(IntPtr natRS, byte* ret);
        bool ResultSetNext(IntPtr natRS, byte* ret);
        bool ResultSetPrevious(IntPtr natRS, byte* ret);
        /// <summary>
        /// The offset is a signed int, so the signature allows negative values.
        /// </summary>
        bool ResultSetRelative(IntPtr natRS, int offset, byte* ret);

        // getters
        bool ResultSetGetBool(IntPtr natRS, short colID, byte* value);
        bool ResultSetGetByte(IntPtr natRS, short colID, byte* value);
        /// <summary>
        /// For example, srcOffset 4096, dstOffset 0 and count 1024 ask for column bytes 4096 to
        /// 5119 placed at dst[0] to dst[1023], with a 64-bit figure written through ret;
        /// ResultSetGetBinaryLength gives the 64-bit length.
        /// </summary>
        bool ResultSetGetBytes(IntPtr natRS, short colID, Int64 srcOffset, byte* dst, int dstOffset, int count, Int64* ret);
        bool ResultSetGetBinaryLength(IntPtr natRS, short colID, Int64 *ret);
        /// <summary>
        /// Same shape as ResultSetGetBytes but with a char buffer, so dstOffset and count are in
        /// characters.
        /// </summary>
        bool ResultSetGetChars(IntPtr natRS, short colID, Int64 srcOffset, char* dst, int dstOffset, int count, Int64* ret);
        bool ResultSetGetDateTime(IntPtr natRS, short colID, ULDateTime* value);
        bool ResultSetGetDouble(IntPtr natRS, short colID, double* value);
        bool ResultSetGetFloat(IntPtr natRS, short colID, float* value);
        bool ResultSetGetInt16(IntPtr natRS, short colID, Int16* value);
        bool ResultSetGetInt32(IntPtr natRS, short colID, Int32* value);
        bool ResultSetGetInt64(IntPtr natRS, short colID, Int64* value);
        
        /// <summary>
        /// The length is an Int32 while ResultSetGetStringLength writes an Int64, so a length above
        /// Int32.MaxValue cannot be passed here.
        /// </summary>
        bool ResultSetGetString(IntPtr natRS, short colID, StringBuilder value, Int32 length);
        bool ResultSetGetStringLength(IntPtr natRS, short colID, Int64 *ret);
        bool ResultSetGetUInt16(IntPtr natRS, short colID, UInt16* value);
        bool ResultSetGetUInt32(IntPtr natRS, short colID, UInt32* value);
        bool ResultSetGetUInt64(IntPtr natRS, short colID, UInt64* value);
        /// <summary>
        /// As with the Guid setter, no buffer length is passed.
        /// </summary>
        bool ResultSetGetGuid(IntPtr natRS, short colID, byte* value);

        /// <summary>
        /// Null is tested by its own call, and the answer is written as a byte.
        /// </summary>
        bool ResultSetIsNull(IntPtr natRS, short colID, byte* value);

        /// <summary>
        /// Setters pass values directly, except DateTime and Guid, which go by pointer, and bytes,
        /// which go with a length.
        /// </summary>
        bool ResultSetSetBool(IntPtr natRS, short colID, bool value);
        bool ResultSetSetByte(IntPtr natRS, short colID, byte value);
        bool ResultSetSetBytes(IntPtr natRS, short colID, byte* value, int length);
        bool ResultSetSetDateTime(IntPtr natRS, short colID, ULDateTime* value);
        bool ResultSetSetDouble(IntPtr natRS, short colID, double value);
        bool ResultSetSetFloat(IntPtr natRS, short colID, float value);
        bool ResultSetSetInt16(IntPtr natRS, short colID, Int16 value);
        bool ResultSetSetInt32(IntPtr natRS, short colID, Int32 value);
        bool ResultSetSetInt64(IntPtr natRS, short colID, Int64 value);
        bool ResultSetSetString(IntPtr natRS, short colID, string value);
        bool ResultSetSetUInt16(IntPtr natRS, short colID, UInt16 value);
        bool ResultSetSetUInt32(IntPtr natRS, short colID, UInt32 value);
        bool ResultSetSetUInt64(IntPtr natRS, short colID, UInt64 value);
        bool ResultSetSetGuid(IntPtr natRS, short colID, byte* value);
        /// <summary>
        /// Two setters take no value at all: one for the column default and one for null.
        /// </summary>
        bool ResultSetSetDefault(IntPtr natRS, short colID);
        bool ResultSetSetNull(IntPtr natRS, short colID);
        /// <summary>
        /// The append members take an offset and a size into value, while ResultSetSetBytes takes
        /// only a length.
        /// </summary>
        bool ResultSetAppendBytes(IntPtr natRS, short colID, byte* value, int offset, int size);
        bool ResultSetAppendChars(IntPtr natRS, short colID, char* value, int offset, int size);

        //
        // TableCursor
        //

        bool TableDeleteAllRows(IntPtr natRS);

        /// <summary>
        /// Find and Lookup each have a Begin call followed by directional calls that take
        /// numColumns as a short and write a byte through ret; all TableCursor members use the
        /// natRS handle name, as the result set members do.
        /// </summary>
        bool TableFindBegin(IntPtr natRS);
        bool TableFindFirst(IntPtr natRS, short numColumns, byte* ret);
        bool TableFindLast(IntPtr natRS, short numColumns, byte* ret);
        bool TableFindNext(IntPtr natRS, short numColumns, byte* ret);
        bool TableFindPrevious(IntPtr natRS, short numColumns, byte* ret);

        /// <summary>
        /// Writes a table schema handle through ret.
        /// </summary>
        bool TableGetTableSchema(IntPtr natRS, IntPtr* ret);

        /// <summary>
        /// Insert is split into TableInsertBegin and TableInsert, in the same way as the Update
        /// pair above.
        /// </summary>
        bool TableInsertBegin(IntPtr natRS);
        bool TableInsert(IntPtr natRS);

        bool TableLookupBegin(IntPtr natRS);
        bool TableLookupForward(IntPtr natRS, short numColumns, byte* ret);
        bool TableLookupBackward(IntPtr natRS, short numColumns, byte* ret);

        bool TableTruncateTable(IntPtr natRS);

        //
        // nat_rss - result set schema
        //
        bool ResultSetSchemaGetColumnCount(IntPtr natRSS, Int16* count);
        /// <summary>
        /// Column ids are Int16, matching the short colID of the result set members, and
        /// GetColumnID finds one by name.
        /// </summary>
        bool ResultSetSchemaGetColumnID(IntPtr natRSS, string name, Int16* id);
        bool ResultSetSchemaGetColumnName(IntPtr natRSS, Int16 colID, StringBuilder name, int capacity, ULColumnNameType type);
        bool ResultSetSchemaGetColumnSize(IntPtr natRSS, Int16 colID, int* size);
        bool ResultSetSchemaGetColumnScale(IntPtr natRSS, Int16 colID, int* scale);
        bool ResultSetSchemaGetColumnPrecision(IntPtr natRSS, Int16 colID, int* precision);
        bool ResultSetSchemaGetColumnType(IntPtr natRSS, Int16 colID, Int16* scale);
        bool ResultSetSchemaIsAliased(IntPtr natRSS, Int16 colID, byte* ret);

        //
        // nat_tss
        //
        void TableSchemaClose(IntPtr natSchema);
        /// <summary>
        /// TableSchemaClose releases the handle; string results go into buffers whose capacity is
        /// passed in.
        /// </summary>
        bool TableSchemaGetColumnDefault(IntPtr natSchema, Int16 colID, StringBuilder value, int capacity);
        bool TableSchemaGetColumnPartitionSize(IntPtr natSchema, Int16 colID, UInt64* value);
        bool TableSchemaGetIndexCount(IntPtr natSchema, Int16* count);
        bool TableSchemaGetIndexName(IntPtr natSchema, Int16 indexID, StringBuilder name, int capacity);
        /// <summary>
        /// Writes an index schema handle through ret, and IndexSchemaClose below takes a handle of
        /// the same name.
        /// </summary>
        bool TableSchemaGetIndexSchema(IntPtr natSchema, string name, IntPtr* ret);
        bool TableSchemaGetOptimalIndex(IntPtr natSchema, Int16 colID, StringBuilder value, int capacity);
        bool TableSchemaGetPrimaryKey(IntPtr natSchema, IntPtr* ret);

        bool TableSchemaGetPublicationPredicate(IntPtr natSchema, string pubName, StringBuilder pred, int capacity);

        /// <summary>
        /// The Is... members write their answer as a byte through ret.
        /// </summary>
        bool TableSchemaIsColumnAutoIncrement(IntPtr natSchema, Int16 colID, byte* ret);
        bool TableSchemaIsColumnCurrentDate(IntPtr natSchema, Int16 colID, byte* ret);
        bool TableSchemaIsColumnCurrentTime(IntPtr natSchema, Int16 colID, byte* ret);
        bool TableSchemaIsColumnCurrentTimestamp(IntPtr natSchema, Int16 colID, byte* ret);
        bool TableSchemaIsColumnCurrentUTCTimestamp(IntPtr natSchema, Int16 colID, byte* ret);
        bool TableSchemaIsColumnGlobalAutoIncrement(IntPtr natSchema, Int16 colID, byte* ret);
        bool TableSchemaIsColumnNewUUID(IntPtr natSchema, Int16 colID, byte* ret);
        bool TableSchemaIsColumnNullable(IntPtr natSchema, Int16 colID, byte* ret);

        bool TableSchemaIsInPublication(IntPtr natSchema, string pubName, byte* ret);

        bool TableSchemaIsNeverSynchronized(IntPtr natSchema, byte* ret);
        bool TableSchemaUploadUnchangedRows(IntPtr natSchema, byte* ret);

        //
        // nat_iss - Index Schema
        //

        void IndexSchemaClose(IntPtr natSchema);

        bool IndexSchemaGetColumnCount(IntPtr natSchema, Int16* count);
        /// <summary>
        /// Columns are addressed by their position within the index, while
        /// IndexSchemaIsColumnDescending takes a column name.
        /// </summary>
        bool IndexSchemaGetColumnName(IntPtr natSchema, Int16 colOrdinalInIndex, StringBuilder sb, int capacity);
        bool IndexSchemaGetName(IntPtr natSchema, StringBuilder sb, int capacity);
        bool IndexSchemaGetReferencedIndexName(IntPtr natSchema, StringBuilder sb, int capacity);
        bool IndexSchemaGetReferencedTableName(IntPtr natSchema, StringBuilder sb, int capacity);

        bool IndexSchemaIsColumnDescending(IntPtr natSchema, string name, byte* ret);
        bool IndexSchemaIsForeignKey(IntPtr natSchema, byte* ret);
        bool IndexSchemaIsForeignKeyCheckOnCommit(IntPtr natSchema, byte* ret);
        bool IndexSchemaIsForeignKeyNullable(IntPtr natSchema, byte* ret);
        bool IndexSchemaIsPrimaryKey(IntPtr natSchema, byte* ret);
        bool IndexSchemaIsUniqueIndex(IntPtr natSchema, byte* ret);
        bool IndexSchemaIsUniqueKey(IntPtr natSchema, byte* ret);

        //
        // DatabaseSchema
        //
        void DatabaseSchemaClose(IntPtr natSchema);

        /// <summary>
        /// Publication and table counts are written as int, yet DatabaseSchemaGetPublicationID
        /// writes an Int16.
        /// </summary>
        bool DatabaseSchemaGetPublicationCount(IntPtr natSchema, int* ret);
        bool DatabaseSchemaGetPublicationID(IntPtr natSchema, string name, Int16* ret);
        /// <summary>
        /// Names are found by an int id and copied into sb up to capacity.
        /// </summary>
        bool DatabaseSchemaGetPublicationName(IntPtr natSchema, int pubID, StringBuilder sb, int capacity);
        bool DatabaseSchemaGetTableCount(IntPtr natSchema, int* ret);
        bool DatabaseSchemaGetTableName(IntPtr natSchema, int tableID, StringBuilder sb, int capacity);
        bool DatabaseSchemaGetTableSchema(IntPtr natSchema, string tableName, IntPtr* ret);

        /// <summary>
        /// Takes every transfer setting as a separate argument; authParms comes with its own count,
        /// and the outcome is written through the ULFileTransferResult pointer.
        /// </summary>
        bool FileTransfer(bool isDownload, string fileName, string localPath, string localFileName, 
            ULStreamType streamType, string streamParms, string userName, string remoteKey, string password, string version,
            bool enableResume,
            string[] authParms, int authParmCount,
            ULFileTransferResult* result,
            IntPtr callback);
        
        // database manager mutex utils
        int SSWAdd(string messageName);
        /// <summary>
        /// Keys are ints, SSWDestroyWindow takes both a key and the class name, and SSWPostDone
        /// returns nothing.
        /// </summary>
        int SSWCreateWindow(string className);
        int SSWCheckForMsg(int key);
        int SSWDestroyWindow(int key, string className);
        void SSWPostDone(int key);
    }
}
