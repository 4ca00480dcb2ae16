/* Stand-in for the native libraries of 016 (ulnet9.dll and ulnetclient9.dll): the older table API
 * over the same engine stand-in (../ulengine, C over SQLite). This file is built twice, with
 * -DPFX=ULNET_ into libulnet9.so and with -DPFX=ULNETC_ into libulnetclient9.so.
 *
 * Conventions the managed side fixes: objects are int keys (0 is none); a connection keeps a table
 * of slots (from 1) that hold the keys of its schemas, cursors and statements, and a closed slot
 * gives key 0. Strings go across as NUL-terminated UTF-16; strings handed back are allocated here
 * and freed by FreePtr. Column IDs are 1-based. Calls return an SQLCode (0, a warning > 0, an
 * error < 0), or a slot where a negative value is the SQLCode.
 * Entry points beyond those 016's files declare (Con_Open, Con_Close, Con_Commit, Con_Rollback,
 * Con_GetSQLCode, Con_GetErrorParameter, Con_PrepareStatement, Con_Synchronize, DBM_CreateDatabase,
 * Cursor_*, CS_*, PS_*) serve the classes 016 lacked, in the same style.
 * A schema file (SchemaParms) holds the engine's SQL statements (CREATE TABLE, CREATE INDEX,
 * CREATE PUBLICATION) separated by ';'. Applying it creates what is missing and rebuilds a table
 * that exists to its new definition, keeping the values of the columns that remain. */
#define _GNU_SOURCE
#include "../ulengine/ulengine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define CAT(a, b) a##b
#define XCAT(a, b) CAT(a, b)
#define API(name) XCAT(PFX, name)
/* Every non-static function of this file is an entry point. */
#pragma GCC visibility push(default)

typedef int32_t SQLCODE;

/* The engine's entry points this file calls. */
void *ULNativeConnStringCreate(const wchar16 *connString, int32_t *ecode);
void *ULNativeConnOpen(void *connOpts, int32_t *code, wchar16 *parms);
void ULNativeConnClose(ul_conn *c, int32_t *code, wchar16 *parms);
BOOL32 ULNativeDBMgrCreateDatabase(const wchar16 *connParms, const wchar16 *createParms, int32_t *code, wchar16 *parms);
BOOL32 ULNativeConnCommit(ul_conn *c);
BOOL32 ULNativeConnRollback(ul_conn *c);
BOOL32 ULNativePrepStmtPrepare(ul_conn *c, const wchar16 *sql, ul_stmt **ret);
void ULNativePrepStmtClose(ul_stmt *s);
BOOL32 ULNativePrepStmtExecuteStatement(ul_stmt *s);
BOOL32 ULNativePrepStmtExecuteQuery(ul_stmt *s, ul_rs **ret);
BOOL32 ULNativeResultSetFirst(ul_rs *rs, uint8_t *ret);
BOOL32 ULNativeResultSetLast(ul_rs *rs, uint8_t *ret);
BOOL32 ULNativeResultSetNext(ul_rs *rs, uint8_t *ret);
BOOL32 ULNativeResultSetPrevious(ul_rs *rs, uint8_t *ret);
BOOL32 ULNativeResultSetBeforeFirst(ul_rs *rs);
BOOL32 ULNativeResultSetAfterLast(ul_rs *rs);
BOOL32 ULNativeResultSetIsNull(ul_rs *rs, int16_t col, uint8_t *value);
BOOL32 ULNativeResultSetGetInt64(ul_rs *rs, int16_t col, int64_t *value);
BOOL32 ULNativeResultSetGetDouble(ul_rs *rs, int16_t col, double *value);
BOOL32 ULNativeResultSetGetDateTime(ul_rs *rs, int16_t col, ul_datetime *value);
BOOL32 ULNativeResultSetGetStringLength(ul_rs *rs, int16_t col, int64_t *ret);
BOOL32 ULNativeResultSetGetString(ul_rs *rs, int16_t col, wchar16 *value, int32_t length);
BOOL32 ULNativeResultSetGetBinaryLength(ul_rs *rs, int16_t col, int64_t *ret);
BOOL32 ULNativeResultSetGetBytes(ul_rs *rs, int16_t col, int64_t srcOffset, uint8_t *dst, int32_t dstOffset, int32_t count, int64_t *ret);
BOOL32 ULNativeResultSetSetNull(ul_rs *rs, int16_t col);
BOOL32 ULNativeResultSetSetDefault(ul_rs *rs, int16_t col);
BOOL32 ULNativeResultSetSetBool(ul_rs *rs, int16_t col, int32_t value);
BOOL32 ULNativeResultSetSetInt64(ul_rs *rs, int16_t col, int64_t value);
BOOL32 ULNativeResultSetSetUInt64(ul_rs *rs, int16_t col, uint64_t value);
BOOL32 ULNativeResultSetSetDouble(ul_rs *rs, int16_t col, double value);
BOOL32 ULNativeResultSetSetString(ul_rs *rs, int16_t col, const wchar16 *value);
BOOL32 ULNativeResultSetSetBytes(ul_rs *rs, int16_t col, const uint8_t *value, int32_t length);
BOOL32 ULNativeResultSetSetDateTime(ul_rs *rs, int16_t col, const ul_datetime *value);
BOOL32 ULNativeResultSetSetGuid(ul_rs *rs, int16_t col, const uint8_t *value);
BOOL32 ULNativeResultSetAppendBytes(ul_rs *rs, int16_t col, const uint8_t *value, int32_t offset, int32_t size);
BOOL32 ULNativeResultSetAppendChars(ul_rs *rs, int16_t col, const wchar16 *value, int32_t offset, int32_t size);
BOOL32 ULNativeResultSetUpdateBegin(ul_rs *rs);
BOOL32 ULNativeResultSetUpdate(ul_rs *rs);
BOOL32 ULNativeResultSetDelete(ul_rs *rs);
BOOL32 ULNativeTableFindBegin(ul_rs *rs);
BOOL32 ULNativeTableLookupBegin(ul_rs *rs);
BOOL32 ULNativeTableInsertBegin(ul_rs *rs);
BOOL32 ULNativeTableFindFirst(ul_rs *rs, int16_t n, uint8_t *ret);
BOOL32 ULNativeTableFindLast(ul_rs *rs, int16_t n, uint8_t *ret);
BOOL32 ULNativeTableFindNext(ul_rs *rs, int16_t n, uint8_t *ret);
BOOL32 ULNativeTableFindPrevious(ul_rs *rs, int16_t n, uint8_t *ret);
BOOL32 ULNativeTableLookupForward(ul_rs *rs, int16_t n, uint8_t *ret);
BOOL32 ULNativeTableLookupBackward(ul_rs *rs, int16_t n, uint8_t *ret);
BOOL32 ULNativeTableInsert(ul_rs *rs);
BOOL32 ULNativeTableDeleteAllRows(ul_rs *rs);
BOOL32 ULNativeTableTruncateTable(ul_rs *rs);
BOOL32 ULNativeResultSetSchemaGetColumnID(ul_schema *s, const wchar16 *name, int16_t *id);
BOOL32 ULNativeResultSetSchemaGetColumnName(ul_schema *s, int16_t id, wchar16 *name, int32_t capacity, int16_t type);
BOOL32 ULNativeTableSchemaGetColumnDefault(ul_table_schema *ts, int16_t id, wchar16 *value, int32_t capacity);
BOOL32 ULNativeTableSchemaGetColumnPartitionSize(ul_table_schema *ts, int16_t id, uint64_t *v);
BOOL32 ULNativeTableSchemaIsColumnAutoIncrement(ul_table_schema *ts, int16_t id, uint8_t *r);
BOOL32 ULNativeTableSchemaIsColumnGlobalAutoIncrement(ul_table_schema *ts, int16_t id, uint8_t *r);
BOOL32 ULNativeTableSchemaIsColumnCurrentDate(ul_table_schema *ts, int16_t id, uint8_t *r);
BOOL32 ULNativeTableSchemaIsColumnCurrentTime(ul_table_schema *ts, int16_t id, uint8_t *r);
BOOL32 ULNativeTableSchemaIsColumnCurrentTimestamp(ul_table_schema *ts, int16_t id, uint8_t *r);
BOOL32 ULNativeTableSchemaIsColumnNewUUID(ul_table_schema *ts, int16_t id, uint8_t *r);
BOOL32 ULNativeTableSchemaIsColumnNullable(ul_table_schema *ts, int16_t id, uint8_t *r);
BOOL32 ULNativeTableSchemaIsInPublication(ul_table_schema *ts, const wchar16 *pubName, uint8_t *r);
BOOL32 ULNativeTableSchemaGetOptimalIndex(ul_table_schema *ts, int16_t id, wchar16 *value, int32_t capacity);
BOOL32 ULNativeIndexSchemaGetColumnName(ul_index *ix, int16_t ordinal, wchar16 *sb, int32_t capacity);
BOOL32 ULNativeIndexSchemaIsColumnDescending(ul_index *ix, const wchar16 *name, uint8_t *r);
BOOL32 ULNativeConnGetSchema(ul_conn *c, void **ret);
void ULNativeDatabaseSchemaClose(ul_dbschema *d);
BOOL32 ULNativeDatabaseSchemaGetTableCount(ul_dbschema *d, int32_t *ret);
BOOL32 ULNativeDatabaseSchemaGetTableName(ul_dbschema *d, int32_t id, wchar16 *sb, int32_t capacity);
BOOL32 ULNativeDatabaseSchemaGetPublicationCount(ul_dbschema *d, int32_t *ret);
BOOL32 ULNativeDatabaseSchemaGetPublicationName(ul_dbschema *d, int32_t id, wchar16 *sb, int32_t capacity);
BOOL32 ULNativeDatabaseSchemaGetPublicationID(ul_dbschema *d, const wchar16 *name, int16_t *ret);
void *ULNativeCallbackCreate(void);
void ULNativeCallbackDestroy(void *cb);
BOOL32 ULNativeSyncCallback(void *cb, void *status, wchar16 *tableName, int32_t capacity);
void ULNativeSyncCallbackDone(void *cb, BOOL32 cancel);
BOOL32 ULNativeConnSynchronize(ul_conn *c, const wchar16 *syncParms, void *data);
BOOL32 ULNativeConnGetSyncResult(ul_conn *c, int16_t *authStatus, int64_t *authValue, uint8_t *ignoredRows,
	uint8_t *partialDownloadRetained, int16_t *streamErrorCode, wchar16 *streamErrorParameters, int32_t *streamErrorSystem,
	ul_datetime *timestamp, uint8_t *uploadOK);
int32_t ULNativeSSWAdd(const wchar16 *messageName);
int32_t ULNativeSSWCreateWindow(const wchar16 *className);
int32_t ULNativeSSWCheckForMsg(int32_t key);
void ULNativeSSWPostDone(int32_t key);
int32_t ULNativeSSWDestroyWindow(int32_t key, const wchar16 *className);

/* ---------- keys and slots ---------- */

enum { K_FREE, K_CONN, K_TSCHEMA, K_INDEX, K_TABLE, K_RS, K_SCHEMA, K_STMT, K_PARMS, K_RESULT, K_UPGRADE };

typedef struct { int kind; void *p; int conn; } object;

typedef struct { ul_conn *c; int nslots; int *slots; } connection;

#define MAX_PARMS 40
typedef struct { char *v[MAX_PARMS]; int create; } parms;

typedef struct {
	int16_t authStatus, streamErrorCode;
	int64_t authValue;
	uint8_t ignoredRows, partialDownloadRetained, uploadOK;
	int32_t streamErrorSystem;
	ul_datetime timestamp;
} result;

static pthread_mutex_t k_lock = PTHREAD_MUTEX_INITIALIZER;
static object *objects;
static int nobjects;
/* Slots are also freed from the managed finalizer thread. */
static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;

static int key_new(int kind, void *p, int conn)
{
	pthread_mutex_lock(&k_lock);
	int k = 1;
	while (k < nobjects && objects[k].kind != K_FREE) k++;
	if (k >= nobjects) {
		int n = nobjects ? nobjects * 2 : 64;
		objects = realloc(objects, n * sizeof *objects);
		memset(objects + nobjects, 0, (n - nobjects) * sizeof *objects);
		nobjects = n;
	}
	objects[k].kind = kind; objects[k].p = p; objects[k].conn = conn;
	pthread_mutex_unlock(&k_lock);
	return k;
}

static void *key_get(int key, int kind)
{
	pthread_mutex_lock(&k_lock);
	void *p = key > 0 && key < nobjects && objects[key].kind == kind ? objects[key].p : NULL;
	pthread_mutex_unlock(&k_lock);
	return p;
}

static void key_free(int key)
{
	pthread_mutex_lock(&k_lock);
	if (key > 0 && key < nobjects) objects[key].kind = K_FREE;
	pthread_mutex_unlock(&k_lock);
}

static ul_conn *conn_of(int connKey) { connection *cn = key_get(connKey, K_CONN); return cn ? cn->c : NULL; }

/* Puts an object in a new slot of the connection; the slot, or the error code. */
static int slot_new(int connKey, int kind, void *p)
{
	connection *cn = key_get(connKey, K_CONN);
	if (!cn) return SQLE_ULTRALITE_OBJ_CLOSED;
	pthread_mutex_lock(&s_lock);
	int s = 1;
	while (s < cn->nslots && cn->slots[s]) s++;
	if (s >= cn->nslots) {
		int n = cn->nslots ? cn->nslots * 2 : 16;
		cn->slots = realloc(cn->slots, n * sizeof(int));
		memset(cn->slots + cn->nslots, 0, (n - cn->nslots) * sizeof(int));
		cn->nslots = n;
	}
	cn->slots[s] = key_new(kind, p, connKey);
	pthread_mutex_unlock(&s_lock);
	return s;
}

static void close_object(int key)
{
	pthread_mutex_lock(&k_lock);
	object o = key > 0 && key < nobjects ? objects[key] : (object){ 0 };
	pthread_mutex_unlock(&k_lock);
	switch (o.kind) {
	case K_TSCHEMA: table_schema_free(o.p); break;
	case K_INDEX: index_free(o.p); break;
	case K_TABLE: case K_RS: ULNativeResultSetClose(o.p); break;
	case K_STMT: ULNativePrepStmtClose(o.p); break;
	}
	key_free(key);
}

int32_t API(Con_GetKey)(int32_t connKey, int32_t slot, BOOL32 check)
{
	connection *cn = key_get(connKey, K_CONN);
	pthread_mutex_lock(&s_lock);
	int32_t key = cn && slot > 0 && slot < cn->nslots ? cn->slots[slot] : 0;
	pthread_mutex_unlock(&s_lock);
	return key;
}

void API(Con_CloseAndFreeSlot)(int32_t connKey, int32_t slot, BOOL32 children)
{
	connection *cn = key_get(connKey, K_CONN);
	pthread_mutex_lock(&s_lock);
	int32_t key = cn && slot > 0 && slot < cn->nslots ? cn->slots[slot] : 0;
	if (key) cn->slots[slot] = 0;
	pthread_mutex_unlock(&s_lock);
	if (key) close_object(key);
}

/* ---------- strings ---------- */

static wchar16 *wdup(const char *u)
{
	if (!u) return NULL;
	int n = u_wlen(u);
	wchar16 *w = malloc((n + 1) * sizeof(wchar16));
	u2w(u, w, n + 1);
	return w;
}

static wchar16 *wdup_w(const wchar16 *w) { char *u = w2u(w); wchar16 *r = wdup(u); free(u); return r; }

void API(FreePtr)(void *p) { free(p); }

/* The error code a failed engine call left on the connection. */
static SQLCODE err(ul_conn *c) { return c && c->err ? c->err : SQLE_NOERROR; }
static SQLCODE code_of(ul_conn *c, BOOL32 ok) { return ok ? SQLE_NOERROR : (c->err ? c->err : SQLE_DATABASE_ERROR); }
static void set(SQLCODE *code, SQLCODE v) { if (code) *code = v; }

/* ---------- parameter structures (DNP, CP, SP): strings by keyword ---------- */

enum { DB_CE = 10, DB_DESKTOP, PARMS_USED, ADDITIONAL, CE_DEFAULT, DESKTOP_DEFAULT, TO_STRING,
	SCHEMA_CE = 20, SCHEMA_DESKTOP, SCHEMA_ADDITIONAL, SCHEMA_USED,
	CON = 30, USERID, PASSWORD, DBKEY, UID_DEFAULT, PWD_DEFAULT, CACHE_SIZE };

static const char *default_of(int kw)
{
	switch (kw) {
	case DB_CE: case CE_DEFAULT: return "\\UltraLiteDB\\ulstore.udb";
	case DB_DESKTOP: case DESKTOP_DEFAULT: return "ulstore.udb";
	case USERID: case UID_DEFAULT: return "DBA";
	case PASSWORD: case PWD_DEFAULT: return "sql";
	}
	return NULL;
}

static int parms_new(int32_t structType)
{
	parms *p = calloc(1, sizeof *p);
	p->create = structType == 2;
	return key_new(K_PARMS, p, 0);
}

/* The connection string the engine reads; this desktop build uses the desktop file. */
static char *parms_string(parms *p, int schema)
{
	static const struct { int kw; const char *name; } items[] = {
		{ DB_DESKTOP, "nt_file" }, { DB_CE, "ce_file" }, { CON, "con" }, { USERID, "uid" },
		{ PASSWORD, "pwd" }, { DBKEY, "dbkey" }, { CACHE_SIZE, "cache_size" } };
	char *s = strdup("");
	for (size_t i = 0; i < sizeof items / sizeof *items; i++) {
		const char *v = p->v[items[i].kw] ? p->v[items[i].kw] : default_of(items[i].kw);
		if (!v) continue;
		char *n = xprintf("%s%s=%s;", s, items[i].name, v);
		free(s); s = n;
	}
	if (schema) for (int kw = SCHEMA_CE; kw <= SCHEMA_DESKTOP; kw++) if (p->v[kw]) {
		char *n = xprintf("%s%s=%s;", s, kw == SCHEMA_CE ? "schema_on_ce" : "schema_on_desktop", p->v[kw]);
		free(s); s = n;
	}
	if (p->v[ADDITIONAL]) { char *n = xprintf("%s%s", s, p->v[ADDITIONAL]); free(s); s = n; }
	return s;
}

static wchar16 *parms_get(int32_t key, int32_t kw)
{
	parms *p = key_get(key, K_PARMS);
	if (!p || kw < 0 || kw >= MAX_PARMS) return NULL;
	char *s = NULL;
	if (kw == PARMS_USED || kw == TO_STRING) s = parms_string(p, 0);
	else if (kw == SCHEMA_USED) s = xprintf("schema_on_desktop=%s;%s", p->v[SCHEMA_DESKTOP] ? p->v[SCHEMA_DESKTOP] : "", p->v[SCHEMA_ADDITIONAL] ? p->v[SCHEMA_ADDITIONAL] : "");
	else { const char *v = p->v[kw] ? p->v[kw] : default_of(kw); return wdup(v ? v : ""); }
	wchar16 *w = wdup(s);
	free(s);
	return w;
}

static void parms_set(int32_t key, int32_t kw, const wchar16 *value)
{
	parms *p = key_get(key, K_PARMS);
	if (!p || kw < 0 || kw >= MAX_PARMS) return;
	free(p->v[kw]);
	p->v[kw] = value ? w2u(value) : NULL;
}

static void parms_free(int32_t key)
{
	parms *p = key_get(key, K_PARMS);
	if (!p) return;
	for (int i = 0; i < MAX_PARMS; i++) free(p->v[i]);
	free(p);
	key_free(key);
}

int32_t API(DNP_Constructor)(int32_t structType) { return parms_new(structType); }
wchar16 * API(DNP_GetString)(int32_t key, int32_t kw) { return parms_get(key, kw); }
void API(DNP_SetString)(int32_t key, int32_t kw, const wchar16 *v) { parms_set(key, kw, v); }
void API(DNP_Destruct)(int32_t key) { parms_free(key); }
wchar16 * API(CP_GetString)(int32_t key, int32_t kw) { return parms_get(key, kw); }
void API(CP_SetString)(int32_t key, int32_t kw, const wchar16 *v) { parms_set(key, kw, v); }
/* A create structure holds its schema keywords itself. */
int32_t API(SP_Constructor)(int32_t createKey) { return createKey && key_get(createKey, K_PARMS) ? createKey : parms_new(0); }
wchar16 * API(SP_GetString)(int32_t key, int32_t kw) { return parms_get(key, kw); }
void API(SP_SetString)(int32_t key, int32_t kw, const wchar16 *v) { parms_set(key, kw, v); }
void API(SP_Destruct)(int32_t key) { parms_free(key); }

/* ---------- schema upgrade from a file ---------- */

typedef struct {
	pthread_mutex_t m;
	pthread_cond_t cv;
	int posted, stop, last;
	int16_t state;
	uint32_t counter, final, ops;
} upgrade;

enum { SU_STARTING, SU_UPGRADING, SU_ABORT, SU_ERROR, SU_DONE, SU_LAST = 128 };

/* Posts a report and waits until the reader has taken it. */
static int su_report(upgrade *u, int state, uint32_t counter, uint32_t final, uint32_t ops)
{
	if (!u) return 0;
	pthread_mutex_lock(&u->m);
	u->state = state; u->counter = counter; u->final = final; u->ops = ops;
	u->posted = 1;
	pthread_cond_broadcast(&u->cv);
	while (u->posted) pthread_cond_wait(&u->cv, &u->m);
	int stop = u->stop;
	pthread_mutex_unlock(&u->m);
	return stop;
}

static int exec_sql(ul_conn *c, const char *sql)
{
	wchar16 *w = wdup(sql);
	ul_stmt *s = NULL;
	int ok = ULNativePrepStmtPrepare(c, w, &s) && ULNativePrepStmtExecuteStatement(s);
	if (s) ULNativePrepStmtClose(s);
	free(w);
	return ok;
}

static int step_bound(ul_conn *c, const char *sql, const char *a)
{
	sqlite3_stmt *st;
	if (sqlite3_prepare_v2(c->db, sql, -1, &st, NULL) != SQLITE_OK) return 0;
	if (a) sqlite3_bind_text(st, 1, a, -1, SQLITE_TRANSIENT);
	int rc = sqlite3_step(st);
	sqlite3_finalize(st);
	return rc == SQLITE_ROW || rc == SQLITE_DONE ? (rc == SQLITE_ROW ? 2 : 1) : 0;
}

/* The name after the leading words ("create table", "create unique index", ...). */
static int statement_name(const char *sql, const char *kind, char *name, size_t size)
{
	char w[4][128] = { { 0 } };
	const char *p = sql;
	for (int i = 0; i < 4; i++) {
		while (isspace((unsigned char)*p)) p++;
		size_t n = 0;
		while (*p && !isspace((unsigned char)*p) && *p != '(' && n < 127) { if (*p != '"') w[i][n++] = *p; p++; }
		w[i][n] = 0;
	}
	if (strcasecmp(w[0], "create") != 0) return 0;
	int at = strcasecmp(w[1], kind) == 0 ? 2 : strcasecmp(w[2], kind) == 0 ? 3 : 0;
	if (!at) return 0;
	snprintf(name, size, "%s", w[at]);
	return 1;
}

/* Runs one statement of a schema file: a table that exists is rebuilt to its new definition. */
static int apply_statement(ul_conn *c, const char *sql)
{
	char name[128];
	if (statement_name(sql, "table", name, sizeof name) && table_exists(c, name, NULL)) {
		char *old = xprintf("ul_upgrade_%s", name);
		char *q = sqlite3_mprintf("ALTER TABLE \"%w\" RENAME TO \"%w\"", name, old);
		int ok = conn_begin_write(c) && sqlite3_exec(c->db, q, NULL, NULL, NULL) == SQLITE_OK && exec_sql(c, sql);
		sqlite3_free(q);
		if (ok) {
			/* The columns both definitions have, quoted and joined. */
			sqlite3_stmt *st;
			char *keep = NULL;
			if (sqlite3_prepare_v2(c->db, "SELECT group_concat('\"' || replace(name, '\"', '\"\"') || '\"', ', ') FROM pragma_table_info(?)"
				" WHERE name IN (SELECT name FROM pragma_table_info(?))", -1, &st, NULL) == SQLITE_OK) {
				sqlite3_bind_text(st, 1, name, -1, SQLITE_TRANSIENT);
				sqlite3_bind_text(st, 2, old, -1, SQLITE_TRANSIENT);
				if (sqlite3_step(st) == SQLITE_ROW && sqlite3_column_text(st, 0)) keep = strdup((const char *)sqlite3_column_text(st, 0));
				sqlite3_finalize(st);
			}
			char *copy = keep ? sqlite3_mprintf("INSERT INTO \"%w\" (%s) SELECT %s FROM \"%w\"", name, keep, keep, old) : NULL;
			char *drop = sqlite3_mprintf("DROP TABLE \"%w\"", old);
			ok = (!copy || sqlite3_exec(c->db, copy, NULL, NULL, NULL) == SQLITE_OK) && sqlite3_exec(c->db, drop, NULL, NULL, NULL) == SQLITE_OK;
			if (!ok) ul_fail_sqlite(c, SQLITE_ERROR);
			sqlite3_free(copy); sqlite3_free(drop); free(keep);
		}
		free(old);
		return ok;
	}
	if (statement_name(sql, "index", name, sizeof name)
		&& step_bound(c, "SELECT 1 FROM sqlite_master WHERE type = 'index' AND name = ?", name) == 2 && conn_begin_write(c)) {
		char *q = sqlite3_mprintf("DROP INDEX \"%w\"", name);
		step_bound(c, q, NULL);
		sqlite3_free(q);
	}
	if (statement_name(sql, "publication", name, sizeof name) && conn_begin_write(c))
		step_bound(c, "DELETE FROM ulmeta_publications WHERE name = ?", name);
	return exec_sql(c, sql);
}

static SQLCODE apply_file(ul_conn *c, int32_t parmsKey, upgrade *u)
{
	parms *p = key_get(parmsKey, K_PARMS);
	const char *file = p ? (p->v[SCHEMA_DESKTOP] ? p->v[SCHEMA_DESKTOP] : p->v[SCHEMA_CE]) : NULL;
	FILE *f = file ? fopen(file, "rb") : NULL;
	if (!f) { ul_fail(c, SQLE_CANNOT_ACCESS_FILE, file, NULL); return -951; /* SQLE_CANNOT_ACCESS_SCHEMA_FILE */ }
	fseek(f, 0, SEEK_END);
	long size = ftell(f);
	fseek(f, 0, SEEK_SET);
	char *text = calloc(1, size + 1);
	size_t got = fread(text, 1, size, f);
	fclose(f);
	text[got] = 0;
	/* Statements end at a ';' outside quotes. */
	int n = 0;
	char **stmts = calloc(got / 2 + 2, sizeof(char *));
	char quote = 0, *start = text;
	for (char *q = text; ; q++) {
		if (*q && quote) { if (*q == quote) quote = 0; continue; }
		if (*q == '\'' || *q == '"') { quote = *q; continue; }
		if (*q == ';' || !*q) {
			int end = !*q;
			*q = 0;
			while (isspace((unsigned char)*start)) start++;
			if (*start) stmts[n++] = start;
			start = q + 1;
			if (end) break;
		}
	}
	SQLCODE code = SQLE_NOERROR;
	int stop = su_report(u, SU_STARTING, 0, n, n);
	for (int i = 0; i < n && !stop; i++) {
		if (!apply_statement(c, stmts[i])) { code = err(c) ? err(c) : SQLE_SYNTAX_ERROR; break; }
		stop = su_report(u, SU_UPGRADING, i + 1, n, n);
	}
	if (stop) code = SQLE_INTERRUPTED;
	if (code == SQLE_NOERROR) code = code_of(c, ULNativeConnCommit(c));
	else ULNativeConnRollback(c);
	su_report(u, code == SQLE_NOERROR ? SU_DONE : stop ? SU_ABORT : SU_ERROR, n, n, n);
	free(stmts); free(text);
	return code;
}

SQLCODE API(Con_UpgradeSchemaFromFile)(int32_t connKey, int32_t parmsKey)
{
	ul_conn *c = conn_of(connKey);
	return c ? apply_file(c, parmsKey, NULL) : SQLE_ULTRALITE_OBJ_CLOSED;
}

int32_t API(SU_Init)(void)
{
	upgrade *u = calloc(1, sizeof *u);
	pthread_mutex_init(&u->m, NULL);
	pthread_cond_init(&u->cv, NULL);
	return key_new(K_UPGRADE, u, 0);
}

SQLCODE API(SU_ApplyFile)(int32_t connKey, int32_t parmsKey, int32_t data)
{
	ul_conn *c = conn_of(connKey);
	return c ? apply_file(c, parmsKey, key_get(data, K_UPGRADE)) : SQLE_ULTRALITE_OBJ_CLOSED;
}

/* The reader: waits for the next report, or for Last. */
void API(SU_GetNextReport)(int32_t data, int16_t *state, uint32_t *counter, uint32_t *final, uint32_t *ops)
{
	upgrade *u = key_get(data, K_UPGRADE);
	if (!u) { *state = SU_LAST; return; }
	pthread_mutex_lock(&u->m);
	while (!u->posted && !u->last) pthread_cond_wait(&u->cv, &u->m);
	if (u->posted) { *state = u->state; *counter = u->counter; *final = u->final; *ops = u->ops; }
	else *state = SU_LAST;
	pthread_mutex_unlock(&u->m);
}

static void su_signal(int32_t data, int stop, int last, int take)
{
	upgrade *u = key_get(data, K_UPGRADE);
	if (!u) return;
	pthread_mutex_lock(&u->m);
	if (stop) u->stop = 1;
	if (last) u->last = 1;
	if (take) u->posted = 0;
	pthread_cond_broadcast(&u->cv);
	pthread_mutex_unlock(&u->m);
}

void API(SU_Stop)(int32_t data) { su_signal(data, 1, 0, 0); }
void API(SU_Continue)(int32_t data) { su_signal(data, 0, 0, 1); }
void API(SU_Last)(int32_t data) { su_signal(data, 0, 1, 0); }

void API(SU_Complete)(int32_t data)
{
	upgrade *u = key_get(data, K_UPGRADE);
	if (!u) return;
	key_free(data);
	pthread_mutex_destroy(&u->m);
	pthread_cond_destroy(&u->cv);
	free(u);
}

/* ---------- database manager and connection ---------- */

int32_t API(DBM_OpenConnection)(int32_t parmsKey, SQLCODE *code)
{
	parms *p = key_get(parmsKey, K_PARMS);
	if (!p) { *code = SQLE_INVALID_PARAMETER; return 0; }
	char *s = parms_string(p, 0);
	wchar16 *w = wdup(s);
	int32_t c = 0;
	void *cs = ULNativeConnStringCreate(w, &c);
	ul_conn *conn = cs ? ULNativeConnOpen(cs, &c, NULL) : NULL;
	connstr_free(cs);
	free(s); free(w);
	*code = c;
	if (!conn) return 0;
	connection *cn = calloc(1, sizeof *cn);
	cn->c = conn;
	return key_new(K_CONN, cn, 0);
}

SQLCODE API(Con_Close)(int32_t connKey)
{
	connection *cn = key_get(connKey, K_CONN);
	if (!cn) return SQLE_ULTRALITE_OBJ_CLOSED;
	key_free(connKey);
	pthread_mutex_lock(&s_lock);
	for (int s = 1; s < cn->nslots; s++) if (cn->slots[s]) close_object(cn->slots[s]);
	pthread_mutex_unlock(&s_lock);
	ULNativeConnClose(cn->c, NULL, NULL);
	free(cn->slots);
	free(cn);
	return SQLE_NOERROR;
}

/* Creates the database file and applies the create structure's schema file, if it names one. */
SQLCODE API(DBM_CreateDatabase)(int32_t createKey)
{
	parms *p = key_get(createKey, K_PARMS);
	if (!p) return SQLE_INVALID_PARAMETER;
	char *s = parms_string(p, 0);
	wchar16 *w = wdup(s), *none = wdup("");
	int32_t code = 0;
	ULNativeDBMgrCreateDatabase(w, none, &code, NULL);
	free(s); free(w); free(none);
	if (code != SQLE_NOERROR || (!p->v[SCHEMA_DESKTOP] && !p->v[SCHEMA_CE])) return code;
	int32_t connKey = XCAT(PFX, DBM_OpenConnection)(createKey, &code);
	if (!connKey) return code;
	code = apply_file(conn_of(connKey), createKey, NULL);
	XCAT(PFX, Con_Close)(connKey);
	return code;
}

SQLCODE API(Con_Commit)(int32_t connKey) { ul_conn *c = conn_of(connKey); return c ? code_of(c, ULNativeConnCommit(c)) : SQLE_ULTRALITE_OBJ_CLOSED; }
SQLCODE API(Con_Rollback)(int32_t connKey) { ul_conn *c = conn_of(connKey); return c ? code_of(c, ULNativeConnRollback(c)) : SQLE_ULTRALITE_OBJ_CLOSED; }
SQLCODE API(Con_GetSQLCode)(int32_t connKey) { ul_conn *c = conn_of(connKey); return c ? err(c) : SQLE_ULTRALITE_OBJ_CLOSED; }
wchar16 * API(Con_GetErrorParameter)(int32_t connKey, int32_t index)
{
	ul_conn *c = conn_of(connKey);
	return c && index >= 0 && index < c->nparams ? wdup(c->params[index]) : NULL;
}

/* Opens a table cursor on a table schema's table: the new slot, or the error code. */
int32_t API(Con_OpenTable)(int32_t connKey, int32_t schemaSlot, const wchar16 *index)
{
	ul_conn *c = conn_of(connKey);
	ul_table_schema *ts = key_get(XCAT(PFX, Con_GetKey)(connKey, schemaSlot, 1), K_TSCHEMA);
	if (!c || !ts) return SQLE_ULTRALITE_OBJ_CLOSED;
	char *i = w2u(index);
	ul_rs *rs = rs_open_table(c, ts->name, i);
	free(i);
	return rs ? slot_new(connKey, K_TABLE, rs) : err(c);
}

int32_t API(Con_PrepareStatement)(int32_t connKey, const wchar16 *sql)
{
	ul_conn *c = conn_of(connKey);
	ul_stmt *s = NULL;
	if (!c) return SQLE_ULTRALITE_OBJ_CLOSED;
	return ULNativePrepStmtPrepare(c, sql, &s) ? slot_new(connKey, K_STMT, s) : code_of(c, 0);
}

/* ---------- synchronization ---------- */

/* The listener: state, table index in the database (from 1), table count, table total, the sent
 * and received counts; true asks to cancel. */
typedef BOOL32 (*progress_fn)(int16_t state, int32_t tableIndex, int32_t tableCount, int32_t tableTotal,
	int32_t sentBytes, int32_t sentInserts, int32_t sentUpdates, int32_t sentDeletes,
	int32_t recvBytes, int32_t recvInserts, int32_t recvUpdates, int32_t recvDeletes);

typedef struct { ul_conn *c; wchar16 *parms; void *cb; BOOL32 ok; } sync_job;

static void *sync_run(void *arg)
{
	sync_job *j = arg;
	j->ok = ULNativeConnSynchronize(j->c, j->parms, j->cb);
	return NULL;
}

/* The engine's state numbers in the order of 016's SyncProgressState. */
static int16_t state_016(int16_t s)
{
	static const int16_t map[] = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 14, 10, 11, 12, 13, 15 };
	return s >= 0 && s < 16 ? map[s] : s;
}

/* The sync runs on a thread of its own; its progress reaches the listener on the caller's thread. */
SQLCODE API(Con_Synchronize)(int32_t connKey, const wchar16 *userName, int32_t publicationMask, int32_t resultKey, progress_fn progress)
{
	ul_conn *c = conn_of(connKey);
	if (!c) return SQLE_ULTRALITE_OBJ_CLOSED;
	ul_dbschema *ds;
	ULNativeConnGetSchema(c, (void **)&ds);
	/* The mask: 0 the whole database, -1 every publication, else the publications of its bits. */
	char *user = w2u(userName), *pubs = strdup("");
	for (int p = 1; publicationMask && p <= 32; p++) {
		wchar16 pn[256];
		if ((publicationMask & (1u << (p - 1))) && ULNativeDatabaseSchemaGetPublicationName(ds, p, pn, 256)) {
			char *u = w2u(pn), *n = xprintf("%s%s%s", pubs, *pubs ? "," : "", u);
			free(u); free(pubs); pubs = n;
		}
	}
	char *text = xprintf("MobiLinkUid=%s;Publications=%s;", user ? user : "", publicationMask && !*pubs ? "-" : pubs);
	wchar16 *parms = wdup(text);
	free(user); free(pubs); free(text);
	/* A table's number in the database, as the listener knows the tables. */
	int32_t total = 0;
	ULNativeDatabaseSchemaGetTableCount(ds, &total);
	char **tables = calloc(total + 1, sizeof(char *));
	for (int i = 0; i < total; i++) {
		wchar16 tn[256];
		ULNativeDatabaseSchemaGetTableName(ds, i + 1, tn, 256);
		tables[i] = w2u(tn);
	}
	sync_job j = { c, parms, ULNativeCallbackCreate(), 0 };
	pthread_t t;
	pthread_create(&t, NULL, sync_run, &j);
	ul_sync_status s;
	wchar16 name[256];
	int index = 1;
	while (ULNativeSyncCallback(j.cb, &s, name, 256)) {
		char *n = w2u(name);
		for (int i = 0; *n && i < total; i++) if (strcasecmp(tables[i], n) == 0) index = i + 1;
		free(n);
		BOOL32 cancel = progress && progress(state_016(s.state), index, s.tableIndex + 1, s.tableCount,
			s.sentBytes, s.sentInserts, s.sentUpdates, s.sentDeletes, s.recvBytes, s.recvInserts, s.recvUpdates, s.recvDeletes);
		ULNativeSyncCallbackDone(j.cb, cancel);
	}
	pthread_join(t, NULL);
	for (int i = 0; i < total; i++) free(tables[i]);
	free(tables);
	free(parms);
	ULNativeDatabaseSchemaClose(ds);
	ULNativeCallbackDestroy(j.cb);
	SQLCODE code = code_of(c, j.ok);
	result *r = key_get(resultKey, K_RESULT);
	if (r) ULNativeConnGetSyncResult(c, &r->authStatus, &r->authValue, &r->ignoredRows, &r->partialDownloadRetained,
		&r->streamErrorCode, NULL, &r->streamErrorSystem, &r->timestamp, &r->uploadOK);
	if (r && code == SQLE_NOERROR) r->authStatus = 1000; /* AuthStatusCode.VALID */
	return code;
}

int32_t API(SR_Constructor)(void) { return key_new(K_RESULT, calloc(1, sizeof(result)), 0); }
void API(SR_Destructor)(int32_t key) { free(key_get(key, K_RESULT)); key_free(key); }
#define SR_FIELD(Name, T, expr) API(SR_##Name)(int32_t key) { result *r = key_get(key, K_RESULT); return r ? (T)(expr) : (T)0; }
int16_t SR_FIELD(GetAuthStatus, int16_t, r->authStatus)
BOOL32 SR_FIELD(GetIgnoredRows, BOOL32, r->ignoredRows)
BOOL32 SR_FIELD(GetPartialDownloadRetained, BOOL32, r->partialDownloadRetained)
int16_t SR_FIELD(GetStreamErrorCode, int16_t, r->streamErrorCode)
int16_t SR_FIELD(GetStreamErrorContext, int16_t, 0)
int16_t SR_FIELD(GetStreamErrorID, int16_t, 0)
int32_t SR_FIELD(GetStreamErrorSystem, int32_t, r->streamErrorSystem)
BOOL32 SR_FIELD(GetUploadOK, BOOL32, r->uploadOK)
void API(SR_GetAuthValue)(int32_t key, int64_t *v) { result *r = key_get(key, K_RESULT); *v = r ? r->authValue : 0; }

/* Milliseconds since 1970-01-01 of a date and time, and back (no time zone either way). */
static int64_t ms_of(const ul_datetime *d)
{
	int y = d->year, m = d->month, dd = d->day;
	y -= m <= 2;
	int era = (y >= 0 ? y : y - 399) / 400, yoe = y - era * 400;
	int doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + dd - 1, doe = yoe * 365 + yoe / 4 - yoe / 100 + doy;
	int64_t days = (int64_t)era * 146097 + doe - 719468;
	return ((days * 24 + d->hour) * 60 + d->minute) * 60000LL + d->second * 1000LL + d->millisecond;
}

static void datetime_of(int64_t ms, ul_datetime *d)
{
	int64_t days = ms >= 0 ? ms / 86400000 : -((-ms + 86399999) / 86400000), rest = ms - days * 86400000;
	int64_t z = days + 719468, era = (z >= 0 ? z : z - 146096) / 146097, doe = z - era * 146097;
	int64_t yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365, doy = doe - (365 * yoe + yoe / 4 - yoe / 100);
	int64_t mp = (5 * doy + 2) / 153, day = doy - (153 * mp + 2) / 5 + 1, month = mp < 10 ? mp + 3 : mp - 9;
	d->year = yoe + era * 400 + (month <= 2); d->month = month; d->day = day;
	d->hour = rest / 3600000; d->minute = rest / 60000 % 60; d->second = rest / 1000 % 60; d->millisecond = rest % 1000;
}

void API(SR_Get_Timestamp)(int32_t key, int32_t connKey, int64_t *v) { result *r = key_get(key, K_RESULT); *v = r && r->timestamp.year ? ms_of(&r->timestamp) : 0; }

/* ---------- database schema ---------- */

#define DS(connKey) ul_conn *c = conn_of(connKey); ul_dbschema d = { c }; (void)d
int32_t API(DS_GetTableCount)(int32_t connKey) { DS(connKey); int32_t n = 0; if (c) ULNativeDatabaseSchemaGetTableCount(&d, &n); return n; }
int32_t API(DS_GetPublicationCount)(int32_t connKey) { DS(connKey); int32_t n = 0; if (c) ULNativeDatabaseSchemaGetPublicationCount(&d, &n); return n; }

static wchar16 *named(BOOL32 (*fn)(ul_dbschema *, int32_t, wchar16 *, int32_t), int32_t connKey, int32_t id, SQLCODE *code)
{
	DS(connKey);
	wchar16 buf[512];
	if (!c) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return NULL; }
	if (!fn(&d, id, buf, 512)) { set(code, err(c)); return NULL; }
	set(code, SQLE_NOERROR);
	return wdup_w(buf);
}

wchar16 * API(DS_GetTableName)(int32_t connKey, uint16_t id, SQLCODE *code) { return named(ULNativeDatabaseSchemaGetTableName, connKey, id, code); }
wchar16 * API(DS_GetPublicationName)(int32_t connKey, int32_t id, SQLCODE *code) { return named(ULNativeDatabaseSchemaGetPublicationName, connKey, id, code); }

int32_t API(DS_GetPublicationMask)(int32_t connKey, const wchar16 *name)
{
	DS(connKey);
	int16_t id = 0;
	return c && ULNativeDatabaseSchemaGetPublicationID(&d, name, &id) && id > 0 && id <= 32 ? (int32_t)(1u << (id - 1)) : 0;
}

int32_t API(DS_GetTableCountInPublications)(int32_t connKey, int32_t mask)
{
	DS(connKey);
	int32_t tables = 0, n = 0;
	if (!c) return 0;
	ULNativeDatabaseSchemaGetTableCount(&d, &tables);
	for (int t = 1; t <= tables; t++) {
		wchar16 tn[256];
		ULNativeDatabaseSchemaGetTableName(&d, t, tn, 256);
		char *name = w2u(tn);
		ul_table_schema *ts = table_schema_load(c, name);
		int in = 0;
		for (int p = 1; ts && p <= 32 && !in; p++) {
			wchar16 pn[256];
			uint8_t r = 0;
			if ((mask & (1u << (p - 1))) && ULNativeDatabaseSchemaGetPublicationName(&d, p, pn, 256))
				in = ULNativeTableSchemaIsInPublication(ts, pn, &r) && r;
		}
		n += in;
		table_schema_free(ts);
		free(name);
	}
	ul_ok(c);
	return n;
}

wchar16 * API(DS_GetSignature)(int32_t connKey)
{
	DS(connKey);
	if (!c) return NULL;
	sqlite3_stmt *st;
	char *sig = strdup("");
	if (sqlite3_prepare_v2(c->db, "SELECT group_concat(name || ':' || sql, ';') FROM (SELECT name, sql FROM sqlite_master WHERE name NOT LIKE 'ulmeta%' AND name NOT LIKE 'sqlite%' AND sql IS NOT NULL ORDER BY name)", -1, &st, NULL) == SQLITE_OK) {
		if (sqlite3_step(st) == SQLITE_ROW && sqlite3_column_text(st, 0)) {
			const unsigned char *t = sqlite3_column_text(st, 0);
			uint64_t h = 1469598103934665603ULL;
			for (; *t; t++) h = (h ^ *t) * 1099511628211ULL;
			free(sig);
			sig = xprintf("%016llx", (unsigned long long)h);
		}
		sqlite3_finalize(st);
	}
	wchar16 *w = wdup(sig);
	free(sig);
	return w;
}

static char *option(ul_conn *c, const char *name)
{
	sqlite3_stmt *st;
	char *v = NULL;
	if (sqlite3_prepare_v2(c->db, "SELECT value FROM ulmeta_options WHERE name = ?", -1, &st, NULL) != SQLITE_OK) return NULL;
	sqlite3_bind_text(st, 1, name, -1, SQLITE_TRANSIENT);
	if (sqlite3_step(st) == SQLITE_ROW) v = strdup((const char *)sqlite3_column_text(st, 0));
	sqlite3_finalize(st);
	return v;
}

/* The database's creation options, by name. */
wchar16 * API(DS_GetStringProperty)(int32_t connKey, const wchar16 *prop, SQLCODE *code)
{
	DS(connKey);
	if (!c) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return NULL; }
	char *name = w2u(prop), *v = option(c, name);
	set(code, v ? SQLE_NOERROR : SQLE_INVALID_OPTION);
	if (!v) ul_fail(c, SQLE_INVALID_OPTION, name, NULL);
	wchar16 *w = wdup(v);
	free(name); free(v);
	return w;
}

BOOL32 API(DS_IsCaseSensitive)(int32_t connKey)
{
	DS(connKey);
	char *v = c ? option(c, "case") : NULL;
	BOOL32 r = v && strcasecmp(v, "respect") == 0;
	free(v);
	return r;
}

wchar16 * API(DS_GetCollationName)(int32_t connKey)
{
	DS(connKey);
	char *v = c ? option(c, "collation") : NULL;
	wchar16 *w = wdup(v ? v : "1252LATIN1");
	free(v);
	return w;
}

/* A table schema in a new slot. */
int32_t API(DS_GetTable)(int32_t connKey, const wchar16 *name, SQLCODE *code)
{
	ul_conn *c = conn_of(connKey);
	if (!c) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return SQLE_ULTRALITE_OBJ_CLOSED; }
	char *n = w2u(name);
	ul_ok(c);
	ul_table_schema *ts = table_schema_load(c, n);
	if (!ts && !err(c)) ul_fail(c, SQLE_TABLE_NOT_FOUND, n, NULL);
	free(n);
	set(code, ts ? SQLE_NOERROR : err(c));
	return ts ? slot_new(connKey, K_TSCHEMA, ts) : err(c);
}

/* ---------- column schemas of tables and result sets (CS) ---------- */

static ul_schema *schema_of(int32_t key)
{
	ul_schema *s = key_get(key, K_SCHEMA);
	if (!s) s = key_get(key, K_TSCHEMA);
	return s;
}

int16_t API(CS_ColumnCount)(int32_t key) { ul_schema *s = schema_of(key); return s ? s->ncols : 0; }

wchar16 * API(CS_GetColumnName)(int32_t key, int16_t id, SQLCODE *code)
{
	ul_schema *s = schema_of(key);
	wchar16 buf[512];
	if (!s) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return NULL; }
	if (!ULNativeResultSetSchemaGetColumnName(s, id - 1, buf, 512, NAME_SQL)) { set(code, err(s->conn)); return NULL; }
	set(code, SQLE_NOERROR);
	return wdup_w(buf);
}

/* The 1-based ID of a column, or the error code. */
int32_t API(CS_GetColumnID)(int32_t key, const wchar16 *name)
{
	ul_schema *s = schema_of(key);
	int16_t id;
	if (!s) return SQLE_ULTRALITE_OBJ_CLOSED;
	return ULNativeResultSetSchemaGetColumnID(s, name, &id) ? id + 1 : err(s->conn);
}

int16_t API(CS_GetColumnType)(int32_t key, int16_t id, SQLCODE *code)
{
	ul_schema *s = schema_of(key);
	if (!s) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return 0; }
	if (id < 1 || id > s->ncols) { set(code, SQLE_COLUMN_NOT_FOUND); return 0; }
	set(code, SQLE_NOERROR);
	int16_t t = s->cols[id - 1].type;
	return t == ULT_CHAR ? ULT_VARCHAR : t; /* 016's CHAR is the engine's VARCHAR; the other codes agree */
}

/* ---------- table schema ---------- */

#define TS(key) ul_table_schema *ts = key_get(key, K_TSCHEMA)

wchar16 * API(TS_Name)(int32_t key) { TS(key); return ts ? wdup(ts->name) : NULL; }

static int has_primary(ul_table_schema *ts) { return ts->nindexes && strcmp(ts->indexes[0], "primary") == 0; }

int32_t API(TS_IndexCount)(int32_t key) { TS(key); return ts ? ts->nindexes - has_primary(ts) : 0; }

wchar16 * API(TS_GetIndexName)(int32_t key, uint16_t id, SQLCODE *code)
{
	TS(key);
	if (!ts) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return NULL; }
	int at = id - 1 + has_primary(ts);
	if (at >= ts->nindexes) { set(code, SQLE_INDEX_NOT_FOUND); return NULL; }
	set(code, SQLE_NOERROR);
	return wdup(ts->indexes[at]);
}

static int32_t index_slot(int32_t connKey, ul_table_schema *ts, const char *name)
{
	ul_conn *c = conn_of(connKey);
	if (!ts || !c) return SQLE_ULTRALITE_OBJ_CLOSED;
	ul_ok(c);
	ul_index *ix = name && *name ? index_load(c, ts->name, name) : NULL;
	if (!ix) { if (!err(c) || err(c) == SQLE_NOTFOUND) ul_fail(c, SQLE_INDEX_NOT_FOUND, name, NULL); return err(c); }
	ul_ok(c);
	return slot_new(connKey, K_INDEX, ix);
}

int32_t API(TS_GetIndex)(int32_t key, int32_t connKey, const wchar16 *name)
{
	TS(key);
	char *n = w2u(name);
	int32_t r = index_slot(connKey, ts, n);
	free(n);
	return r;
}

int32_t API(TS_GetPrimaryKey)(int32_t key, int32_t connKey) { TS(key); return index_slot(connKey, ts, "primary"); }

int32_t API(TS_GetOptimalIndex)(int32_t key, int32_t connKey, int32_t columnID)
{
	TS(key);
	wchar16 buf[256];
	if (!ts) return SQLE_ULTRALITE_OBJ_CLOSED;
	if (!ULNativeTableSchemaGetOptimalIndex(ts, columnID - 1, buf, 256)) return err(ts->base.conn);
	char *n = w2u(buf);
	int32_t r = index_slot(connKey, ts, n);
	free(n);
	return r;
}

wchar16 * API(TS_GetColumnDefaultValue)(int32_t key, int32_t columnID, SQLCODE *code)
{
	TS(key);
	wchar16 buf[512];
	if (!ts) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return NULL; }
	if (!ULNativeTableSchemaGetColumnDefault(ts, columnID - 1, buf, 512)) { set(code, err(ts->base.conn)); return NULL; }
	set(code, SQLE_NOERROR);
	return buf[0] ? wdup_w(buf) : NULL;
}

SQLCODE API(TS_GetColumnPartitionSize)(int32_t key, int32_t columnID, uint64_t *v)
{
	TS(key);
	if (!ts) return SQLE_ULTRALITE_OBJ_CLOSED;
	return code_of(ts->base.conn, ULNativeTableSchemaGetColumnPartitionSize(ts, columnID - 1, v));
}

#define TS_COLUMN_FLAG(Name, Engine) \
	API(TS_##Name)(int32_t key, int32_t columnID, SQLCODE *code) { \
		TS(key); uint8_t r = 0; \
		if (!ts) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return 0; } \
		set(code, code_of(ts->base.conn, Engine(ts, columnID - 1, &r))); return r; }
BOOL32 TS_COLUMN_FLAG(IsColumnAutoIncrement, ULNativeTableSchemaIsColumnAutoIncrement)
BOOL32 TS_COLUMN_FLAG(IsColumnGlobalAutoIncrement, ULNativeTableSchemaIsColumnGlobalAutoIncrement)
BOOL32 TS_COLUMN_FLAG(IsColumnCurrentDate, ULNativeTableSchemaIsColumnCurrentDate)
BOOL32 TS_COLUMN_FLAG(IsColumnCurrentTime, ULNativeTableSchemaIsColumnCurrentTime)
BOOL32 TS_COLUMN_FLAG(IsColumnCurrentTimestamp, ULNativeTableSchemaIsColumnCurrentTimestamp)
BOOL32 TS_COLUMN_FLAG(IsColumnNewUUID, ULNativeTableSchemaIsColumnNewUUID)
BOOL32 TS_COLUMN_FLAG(IsColumnNullable, ULNativeTableSchemaIsColumnNullable)

BOOL32 API(TS_IsInPublication)(int32_t key, const wchar16 *name, SQLCODE *code)
{
	TS(key);
	uint8_t r = 0;
	if (!ts) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return 0; }
	set(code, code_of(ts->base.conn, ULNativeTableSchemaIsInPublication(ts, name, &r)));
	return r;
}

/* The engine's sync keeps no per-table history: every table uploads its changes only. */
BOOL32 API(TS_IsNeverSynchronized)(int32_t key, SQLCODE *code)
{
	TS(key);
	set(code, ts ? SQLE_NOERROR : SQLE_ULTRALITE_OBJ_CLOSED);
	return ts && !ts->base.conn->synced;
}

BOOL32 API(TS_GetUploadUnchangedRows)(int32_t key, SQLCODE *code) { TS(key); set(code, ts ? SQLE_NOERROR : SQLE_ULTRALITE_OBJ_CLOSED); return 0; }

/* ---------- index schema ---------- */

#define IS(key) ul_index *ix = key_get(key, K_INDEX)

int16_t API(IS_ColumnCount)(int32_t key) { IS(key); return ix ? ix->ncols : 0; }
wchar16 * API(IS_GetName)(int32_t key) { IS(key); return ix ? wdup(ix->name) : NULL; }

wchar16 * API(IS_GetColumnName)(int32_t key, int16_t ordinal, SQLCODE *code)
{
	IS(key);
	wchar16 buf[256];
	if (!ix) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return NULL; }
	if (!ULNativeIndexSchemaGetColumnName(ix, ordinal, buf, 256)) { set(code, err(ix->conn)); return NULL; }
	set(code, SQLE_NOERROR);
	return wdup_w(buf);
}

BOOL32 API(IS_IsColumnDescending)(int32_t key, const wchar16 *name, SQLCODE *code)
{
	IS(key);
	uint8_t r = 0;
	if (!ix) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return 0; }
	set(code, code_of(ix->conn, ULNativeIndexSchemaIsColumnDescending(ix, name, &r)));
	return r;
}

#define IS_TEXT(Name, expr) API(IS_##Name)(int32_t key, SQLCODE *code) { IS(key); set(code, ix ? SQLE_NOERROR : SQLE_ULTRALITE_OBJ_CLOSED); return ix ? wdup(expr) : NULL; }
wchar16 *IS_TEXT(GetReferencedIndexName, ix->ref_index ? ix->ref_index : "")
wchar16 *IS_TEXT(GetReferencedTableName, ix->ref_table ? ix->ref_table : "")
#define IS_FLAG(Name, expr) API(IS_##Name)(int32_t key, SQLCODE *code) { IS(key); set(code, ix ? SQLE_NOERROR : SQLE_ULTRALITE_OBJ_CLOSED); return ix ? (expr) : 0; }
BOOL32 IS_FLAG(IsForeignKey, ix->foreign)
BOOL32 IS_FLAG(IsForeignKeyCheckOnCommit, 0)
BOOL32 IS_FLAG(IsForeignKeyNullable, ix->foreign)
BOOL32 IS_FLAG(IsPrimaryKey, ix->primary)
BOOL32 IS_FLAG(IsUniqueIndex, ix->unique_index)
BOOL32 IS_FLAG(IsUniqueKey, ix->unique_key)

/* ---------- statements ---------- */

SQLCODE API(PS_ExecuteStatement)(int32_t key, int32_t *rows)
{
	ul_stmt *s = key_get(key, K_STMT);
	if (!s) return SQLE_ULTRALITE_OBJ_CLOSED;
	BOOL32 ok = ULNativePrepStmtExecuteStatement(s);
	*rows = s->rows_affected;
	return code_of(s->conn, ok);
}

/* A result set in a new slot of the connection, or the error code. */
int32_t API(PS_ExecuteQuery)(int32_t key, int32_t connKey)
{
	ul_stmt *s = key_get(key, K_STMT);
	ul_rs *rs = NULL;
	if (!s) return SQLE_ULTRALITE_OBJ_CLOSED;
	return ULNativePrepStmtExecuteQuery(s, &rs) ? slot_new(connKey, K_RS, rs) : code_of(s->conn, 0);
}

int32_t API(PS_GetSchema)(int32_t key, int32_t connKey)
{
	ul_stmt *s = key_get(key, K_STMT);
	return s ? slot_new(connKey, K_SCHEMA, &s->schema) : SQLE_ULTRALITE_OBJ_CLOSED;
}

/* ---------- cursors: tables and result sets ---------- */

static ul_rs *cursor_of(int32_t key)
{
	ul_rs *rs = key_get(key, K_TABLE);
	return rs ? rs : key_get(key, K_RS);
}

#define CURSOR(key) ul_rs *rs = cursor_of(key); if (!rs) return SQLE_ULTRALITE_OBJ_CLOSED
#define DONE(ok) return code_of(rs->conn, ok)

enum { MOVE_NEXT, MOVE_PREVIOUS, MOVE_FIRST, MOVE_LAST, MOVE_BEFORE_FIRST, MOVE_AFTER_LAST };

/* Moves the cursor: 0 on a row, SQLE_NOTFOUND off the rows. */
SQLCODE API(Cursor_Move)(int32_t key, int32_t how)
{
	CURSOR(key);
	uint8_t on = 0;
	BOOL32 ok;
	switch (how) {
	case MOVE_NEXT: ok = ULNativeResultSetNext(rs, &on); break;
	case MOVE_PREVIOUS: ok = ULNativeResultSetPrevious(rs, &on); break;
	case MOVE_FIRST: ok = ULNativeResultSetFirst(rs, &on); break;
	case MOVE_LAST: ok = ULNativeResultSetLast(rs, &on); break;
	case MOVE_BEFORE_FIRST: ok = ULNativeResultSetBeforeFirst(rs); break;
	default: ok = ULNativeResultSetAfterLast(rs); break;
	}
	return !ok ? err(rs->conn) : on ? SQLE_NOERROR : SQLE_NOTFOUND;
}

SQLCODE API(Cursor_IsNull)(int32_t key, int16_t col, int32_t *v) { CURSOR(key); uint8_t r = 0; BOOL32 ok = ULNativeResultSetIsNull(rs, col - 1, &r); *v = r; DONE(ok); }
SQLCODE API(Cursor_GetLong)(int32_t key, int16_t col, int64_t *v) { CURSOR(key); DONE(ULNativeResultSetGetInt64(rs, col - 1, v)); }
SQLCODE API(Cursor_GetDouble)(int32_t key, int16_t col, double *v) { CURSOR(key); DONE(ULNativeResultSetGetDouble(rs, col - 1, v)); }

SQLCODE API(Cursor_GetTimestamp)(int32_t key, int16_t col, int64_t *v)
{
	CURSOR(key);
	ul_datetime d;
	BOOL32 ok = ULNativeResultSetGetDateTime(rs, col - 1, &d);
	if (ok) *v = ms_of(&d);
	DONE(ok);
}

wchar16 * API(Cursor_GetString)(int32_t key, int16_t col, SQLCODE *code)
{
	ul_rs *rs = cursor_of(key);
	int64_t n = 0;
	if (!rs) { set(code, SQLE_ULTRALITE_OBJ_CLOSED); return NULL; }
	if (!ULNativeResultSetGetStringLength(rs, col - 1, &n)) { set(code, err(rs->conn)); return NULL; }
	wchar16 *w = malloc((n + 1) * sizeof(wchar16));
	BOOL32 ok = ULNativeResultSetGetString(rs, col - 1, w, n + 1);
	set(code, code_of(rs->conn, ok));
	return w;
}

/* Bytes: with a NULL buffer, the length. */
SQLCODE API(Cursor_GetBytes)(int32_t key, int16_t col, uint8_t *buf, int32_t *len)
{
	CURSOR(key);
	int64_t n = 0, got = 0;
	if (!buf) { BOOL32 ok = ULNativeResultSetGetBinaryLength(rs, col - 1, &n); *len = n; DONE(ok); }
	BOOL32 ok = ULNativeResultSetGetBytes(rs, col - 1, 0, buf, 0, *len, &got);
	*len = got;
	DONE(ok);
}

/* ---------- table cursors ---------- */

#define TABLE(key) ul_rs *rs = key_get(key, K_TABLE); if (!rs) return SQLE_ULTRALITE_OBJ_CLOSED
/* An operation that commits at once when the connection's key is given (AutoCommit). */
#define COMMITTED(ok, autoKey) do { BOOL32 ok_ = (ok); if (ok_ && (autoKey)) ok_ = ULNativeConnCommit(rs->conn); DONE(ok_); } while (0)
#define MOVED(ok, on) return !(ok) ? err(rs->conn) : (on) ? SQLE_NOERROR : SQLE_NOTFOUND

void API(Table_LookupBegin)(int32_t key) { ul_rs *rs = key_get(key, K_TABLE); if (rs) ULNativeTableLookupBegin(rs); }
void API(Table_FindBegin)(int32_t key) { ul_rs *rs = key_get(key, K_TABLE); if (rs) ULNativeTableFindBegin(rs); }
#define TABLE_MOVE(Name, Engine) API(Table_##Name)(int32_t key, int16_t n) { TABLE(key); uint8_t on = 0; BOOL32 ok = Engine(rs, n, &on); MOVED(ok, on); }
SQLCODE TABLE_MOVE(LookupForward, ULNativeTableLookupForward)
SQLCODE TABLE_MOVE(LookupBackward, ULNativeTableLookupBackward)
SQLCODE TABLE_MOVE(FindFirst, ULNativeTableFindFirst)
SQLCODE TABLE_MOVE(FindLast, ULNativeTableFindLast)
SQLCODE TABLE_MOVE(FindNext, ULNativeTableFindNext)
SQLCODE TABLE_MOVE(FindPrevious, ULNativeTableFindPrevious)

SQLCODE API(Table_InsertBegin)(int32_t key) { TABLE(key); DONE(ULNativeTableInsertBegin(rs)); }
SQLCODE API(Table_UpdateBegin)(int32_t key) { TABLE(key); DONE(ULNativeResultSetUpdateBegin(rs)); }
SQLCODE API(Table_Insert)(int32_t key, int32_t autoKey) { TABLE(key); COMMITTED(ULNativeTableInsert(rs), autoKey); }
SQLCODE API(Table_Update)(int32_t key, int32_t autoKey) { TABLE(key); COMMITTED(ULNativeResultSetUpdate(rs), autoKey); }
SQLCODE API(Table_Delete)(int32_t key, int32_t autoKey) { TABLE(key); COMMITTED(ULNativeResultSetDelete(rs), autoKey); }
SQLCODE API(Table_DeleteAllRows)(int32_t key, int32_t autoKey) { TABLE(key); COMMITTED(ULNativeTableDeleteAllRows(rs), autoKey); }
SQLCODE API(Table_Truncate)(int32_t key, int32_t autoKey) { TABLE(key); COMMITTED(ULNativeTableTruncateTable(rs), autoKey); }

#define TABLE_SET(Name, T, call) API(Table_Set##Name)(int32_t key, int16_t col, T val) { TABLE(key); DONE(call); }
SQLCODE TABLE_SET(Boolean, BOOL32, ULNativeResultSetSetBool(rs, col - 1, val))
SQLCODE TABLE_SET(Short, int16_t, ULNativeResultSetSetInt64(rs, col - 1, val))
SQLCODE TABLE_SET(UShort, uint16_t, ULNativeResultSetSetInt64(rs, col - 1, val))
SQLCODE TABLE_SET(Int, int32_t, ULNativeResultSetSetInt64(rs, col - 1, val))
SQLCODE TABLE_SET(UInt, uint32_t, ULNativeResultSetSetInt64(rs, col - 1, val))
SQLCODE TABLE_SET(Long, const int64_t *, ULNativeResultSetSetInt64(rs, col - 1, *val))
SQLCODE TABLE_SET(ULong, const uint64_t *, ULNativeResultSetSetUInt64(rs, col - 1, *val))
SQLCODE TABLE_SET(Double, const double *, ULNativeResultSetSetDouble(rs, col - 1, *val))
SQLCODE TABLE_SET(Float, const float *, ULNativeResultSetSetDouble(rs, col - 1, *val))
SQLCODE TABLE_SET(String, const wchar16 *, ULNativeResultSetSetString(rs, col - 1, val))
SQLCODE TABLE_SET(UUID, const uint8_t *, ULNativeResultSetSetGuid(rs, col - 1, val))
SQLCODE API(Table_SetNull)(int32_t key, int16_t col) { TABLE(key); DONE(ULNativeResultSetSetNull(rs, col - 1)); }
SQLCODE API(Table_SetToDefault)(int32_t key, int16_t col) { TABLE(key); DONE(ULNativeResultSetSetDefault(rs, col - 1)); }
SQLCODE API(Table_SetBytes)(int32_t key, int16_t col, const uint8_t *val, int32_t len) { TABLE(key); DONE(ULNativeResultSetSetBytes(rs, col - 1, val, len)); }
SQLCODE API(Table_AppendBytes)(int32_t key, int16_t col, const uint8_t *val, int32_t offset, int32_t count) { TABLE(key); DONE(ULNativeResultSetAppendBytes(rs, col - 1, val, offset, count)); }
SQLCODE API(Table_AppendChars)(int32_t key, int16_t col, const wchar16 *val, int32_t offset, int32_t count) { TABLE(key); DONE(ULNativeResultSetAppendChars(rs, col - 1, val, offset, count)); }

/* Milliseconds since 1970 for a timestamp; milliseconds after midnight for a time. */
SQLCODE API(Table_SetTimestamp)(int32_t key, int32_t connKey, int16_t col, const int64_t *ms)
{
	TABLE(key);
	ul_datetime d;
	datetime_of(*ms, &d);
	DONE(ULNativeResultSetSetDateTime(rs, col - 1, &d));
}

SQLCODE API(Table_SetTime)(int32_t key, int32_t connKey, int16_t col, const int64_t *ms)
{
	TABLE(key);
	ul_datetime d;
	datetime_of(*ms, &d);
	d.year = 1900; d.month = 1; d.day = 1;
	DONE(ULNativeResultSetSetDateTime(rs, col - 1, &d));
}

/* ---------- server-initiated synchronization: the engine's message window ---------- */

int32_t API(SSW_Add)(const wchar16 *messageName) { return ULNativeSSWAdd(messageName); }
int32_t API(SSW_CreateWindow)(const wchar16 *className) { return ULNativeSSWCreateWindow(className); }
int32_t API(SSW_CheckForMsg)(int32_t key) { return ULNativeSSWCheckForMsg(key); }
int32_t API(SSW_DestroyWindow)(int32_t key, const wchar16 *className) { return ULNativeSSWDestroyWindow(key, className); }
void API(SSW_PostDone)(int32_t key) { ULNativeSSWPostDone(key); }
