/* Stand-in for the native database engine of 002 (ulnetclient16.dll): the shared declarations.
 * The engine keeps each database in an SQLite file; see connection.c for the conventions that
 * the managed side fixes (UTF-16 strings, 4-byte BOOL, caller buffers, opaque handles). */
#ifndef ULENGINE_H
#define ULENGINE_H

#include <stdint.h>
#include <stddef.h>
#include <pthread.h>
#include <sqlite3.h>

typedef uint16_t wchar16;
typedef int32_t BOOL32;
#define EXPORT __attribute__((visibility("default")))

/* Engine error codes (ULSQLCode) that the stand-in produces. */
enum {
	SQLE_NOERROR = 0, SQLE_NOTFOUND = 100,
	SQLE_INVALID_LOGON = -103, SQLE_PERMISSION_DENIED = -121, SQLE_SYNTAX_ERROR = -131,
	SQLE_NOT_IMPLEMENTED = -134, SQLE_UNKNOWN_USERID = -140, SQLE_TABLE_NOT_FOUND = -141,
	SQLE_COLUMN_NOT_FOUND = -143, SQLE_CONVERSION_ERROR = -157, SQLE_OVERFLOW_ERROR = -158,
	SQLE_INDEX_NOT_FOUND = -183, SQLE_CURSOROP_NOT_ALLOWED = -187,
	SQLE_PRIMARY_KEY_NOT_UNIQUE = -193, SQLE_INVALID_FOREIGN_KEY = -194,
	SQLE_COLUMN_CANNOT_BE_NULL = -195, SQLE_INDEX_NOT_UNIQUE = -196, SQLE_NO_CURRENT_ROW = -197,
	SQLE_INVALID_OPTION = -200, SQLE_LOCKED = -210, SQLE_PUBLICATION_NOT_FOUND = -280,
	SQLE_DATABASE_ERROR = -301, SQLE_CANNOT_ACCESS_FILE = -602, SQLE_DATABASE_NOT_CREATED = -645,
	SQLE_DROP_DATABASE_FAILED = -651, SQLE_METHOD_CANNOT_BE_CALLED = -669,
	SQLE_BAD_PARAM_INDEX = -689, SQLE_INVALID_PARAMETER = -735,
	SQLE_NOT_SUPPORTED_IN_ULTRALITE = -749, SQLE_NON_UPDATEABLE_CURSOR = -813,
	SQLE_ULTRALITE_OBJ_CLOSED = -908, SQLE_ULTRALITE_DATABASE_NOT_FOUND = -954,
	SQLE_FILE_NOT_DB = -1004, SQLE_USER_ALREADY_EXISTS = -1198,
	SQLE_EVENT_NOTIFICATION_QUEUE_NOT_FOUND = -1263, SQLE_EVENT_OBJECT_ALREADY_EXISTS = -1265,
	SQLE_EVENT_NOTIFICATION_QUEUE_TIMEOUT = -1266, SQLE_EVENT_PARAMETER_NOT_FOUND = -1267,
	SQLE_EVENT_NOT_FOUND = -771, SQLE_MOBILINK_COMMUNICATIONS_ERROR = -1305, SQLE_INTERRUPTED = -299,
	SQLE_SYNC_INFO_INVALID = -956, SQLE_PARTIAL_DOWNLOAD_NOT_FOUND = -1103,
	SQLE_SYNCHRONIZATION_IN_PROGRESS = -1272
};

/* ULDbType codes. */
enum {
	ULT_CHAR = 0, ULT_INTEGER = 1, ULT_UINT = 2, ULT_SMALLINT = 3, ULT_USMALLINT = 4,
	ULT_BIGINT = 5, ULT_UBIGINT = 6, ULT_TINYINT = 7, ULT_BIT = 8, ULT_TIMESTAMP = 9,
	ULT_DATE = 10, ULT_TIME = 11, ULT_DOUBLE = 12, ULT_REAL = 13, ULT_DECIMAL = 14,
	ULT_BINARY = 15, ULT_VARCHAR = 16, ULT_LONGVARCHAR = 17, ULT_LONGBINARY = 18,
	ULT_UUID = 19, ULT_GEOMETRY = 20, ULT_TIMESTAMPTZ = 21
};

/* ULColumnNameType */
enum { NAME_SQL = 0, NAME_SQL_COLUMN_ONLY = 1, NAME_BASE_TABLE = 2, NAME_BASE_COLUMN = 3, NAME_BASE = 4 };

/* The managed side's ULDateTime: seven 16-bit fields. */
typedef struct { uint16_t year, month, day, hour, minute, second, millisecond; } ul_datetime;

/* A value: SQLite's storage classes, text kept as UTF-8. */
typedef struct {
	int type; /* SQLITE_NULL, SQLITE_INTEGER, SQLITE_FLOAT, SQLITE_TEXT, SQLITE_BLOB */
	int64_t i;
	double d;
	char *p;  /* text (NUL-terminated) or blob */
	int len;
} ul_val;

typedef struct ul_conn {
	sqlite3 *db;
	char *file;
	char *user;
	int refs, closed;
	int32_t err;
	int nparams;
	char params[3][512];
	int sqlcount, in_txn;
	uint64_t last_identity;
	pthread_mutex_t lock;
	struct ul_conn *next_open; /* all open connections of the process */
	/* synchronization */
	int stop_sync_delete, syncing;
	void *listener;
	ul_datetime sync_time;
	int sync_download_only, synced;
} ul_conn;

typedef struct {
	char *name;       /* alias, or the column's name */
	char *base_table; /* "" for an expression */
	char *base_col;
	int16_t type;
	int32_t size, precision, scale;
	int aliased;
} ul_col;

enum { KIND_RS = 1, KIND_TABLE = 2 };

/* Columns of a statement, a result set or a table: what the ResultSetSchema calls read. */
typedef struct {
	int kind;
	ul_conn *conn;
	int ncols;
	ul_col *cols;
} ul_schema;

typedef struct {
	ul_schema base;      /* kind KIND_TABLE */
	char *name;
	char **defaults;     /* as written in the table definition, or NULL */
	uint8_t *notnull, *pk;
	int nindexes;
	char **indexes;      /* index names as the engine shows them, 1-based by position */
} ul_table_schema;

typedef struct {
	ul_conn *conn;
	char *name;
	int ncols;
	char **cols;
	uint8_t *desc;
	int primary, unique_index, unique_key, foreign;
	char *ref_table, *ref_index;
} ul_index;

typedef struct ul_rs ul_rs;

typedef struct {
	ul_schema schema;   /* first: PrepStmtGetSchema hands out its address */
	ul_conn *conn;
	sqlite3_stmt *st;
	int has_rs, hidden_rowid, nparams;
	ul_val *params;
	char *table;        /* the single base table of a query, for updates */
	char *special;      /* a statement the engine runs itself (publications), or NULL */
	int rows_affected;
	char *sql;
} ul_stmt;

enum { MODE_NONE, MODE_UPDATE, MODE_INSERT, MODE_FIND, MODE_LOOKUP };

struct ul_rs {
	ul_schema schema;   /* first: ResultSetGetSchema hands out its address */
	ul_conn *conn;
	int nrows, cap;
	ul_val **rows;
	int64_t *rowids;
	char *table;        /* base table when the rows can be updated, else NULL */
	int pos;
	int mode;
	ul_val *edit;
	uint8_t *edit_set;
	/* table cursors */
	int is_table;
	int nkeys;
	int *keycols;
	uint8_t *keydesc;
	ul_val *key;        /* the values of the last find */
	uint8_t *key_set;
};

/* The engine's database schema: the connection it reads. */
typedef struct { ul_conn *conn; } ul_dbschema;

/* The managed ULSyncStatus that a sync posts to its listener. */
typedef struct {
	int16_t state, tableCount, tableIndex, tableID;
	int32_t sentBytes, sentInserts, sentUpdates, sentDeletes, recvBytes, recvInserts, recvUpdates,
		ignoredUpdates, recvDeletes, ignoredDeletes, truncateDeletes;
	uint16_t flags;
	int32_t currentDownloadRowCount, totalDownloadRowCount;
} ul_sync_status;

enum { ST_STARTING, ST_CONNECTING, ST_SENDING_HEADER, ST_SENDING_TABLE, ST_SENDING_DATA, ST_FINISHING_UPLOAD,
	ST_RECEIVING_UPLOAD_ACK, ST_RECEIVING_TABLE, ST_RECEIVING_DATA, ST_COMMITTING_DOWNLOAD, ST_ROLLING_BACK_DOWNLOAD,
	ST_SENDING_DOWNLOAD_ACK, ST_DISCONNECTING, ST_DONE, ST_ERROR, ST_CANCELLED };

/* connection.c */
int ul_fail(ul_conn *c, int code, const char *p1, const char *p2);
int ul_fail_sqlite(ul_conn *c, int rc);
void ul_ok(ul_conn *c);
void conn_retain(ul_conn *c);
void conn_release(ul_conn *c);
int option_set(ul_conn *c, const char *name, const char *value);
int publication_has_table(const char *tables, const char *table);
int conn_begin_write(ul_conn *c);
const char *default_shown(const char *d);
char *translate_sql(ul_conn *c, const char *sql, char **special);
void *connstr_parse(const char *text);
const char *connstr_get(void *cs, const char *key);
void connstr_free(void *cs);
char *w2u(const wchar16 *w);
int u2w(const char *u, wchar16 *dst, int capacity);
int u_wlen(const char *u);
int copy_out(const char *u, wchar16 *dst, int capacity);
char *xstrdup(const char *s);
char *xprintf(const char *fmt, ...);

/* values.c */
void val_free(ul_val *v);
void val_copy(ul_val *dst, const ul_val *src);
void val_from_column(ul_val *v, sqlite3_stmt *st, int i);
int val_bind(sqlite3_stmt *st, int idx, const ul_val *v);
void val_set_text(ul_val *v, const char *s, int len);
void val_set_blob(ul_val *v, const void *p, int len);
void val_set_int(ul_val *v, int64_t i);
void val_set_double(ul_val *v, double d);
int val_to_int(ul_conn *c, const ul_val *v, int64_t *out);
int val_to_double(ul_conn *c, const ul_val *v, double *out);
char *val_to_text(const ul_val *v, int type); /* malloc'd UTF-8 */
int val_to_datetime(ul_conn *c, const ul_val *v, ul_datetime *out);
int val_to_guid(ul_conn *c, const ul_val *v, uint8_t out[16]);
int val_compare(const ul_val *a, const ul_val *b);
char *datetime_text(const ul_datetime *dt);
int16_t type_from_decl(const char *decl, int32_t *size, int32_t *precision, int32_t *scale);

/* schema.c */
ul_table_schema *table_schema_load(ul_conn *c, const char *table);
void table_schema_free(ul_table_schema *ts);
ul_index *index_load(ul_conn *c, const char *table, const char *name);
void index_free(ul_index *ix);
void schema_free_cols(ul_schema *s);
int table_exists(ul_conn *c, const char *table, char **realname);

/* features.c */
void sync_track_tables(ul_conn *c);
void notifications_conn_closed(ul_conn *c);

/* cursor.c */
ul_rs *rs_open_table(ul_conn *c, const char *table, const char *index);
void ULNativeResultSetClose(ul_rs *rs);

#endif
