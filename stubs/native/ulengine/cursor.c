/* Stand-in for the native database engine of 002 (ulnetclient16.dll): prepared statements,
 * result sets and table cursors. A query's rows are read into memory when it runs, so result
 * sets scroll both ways; a query over one table keeps each row's rowid, which makes it
 * updatable. A table cursor holds the table's rows in the order of its index (the primary key
 * by default); find and lookup search that order. */
#define _GNU_SOURCE
#include "ulengine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

/* ---------- prepared statements ---------- */

static void col_from_stmt(ul_col *col, sqlite3_stmt *st, int i)
{
	const char *name = sqlite3_column_name(st, i), *table = sqlite3_column_table_name(st, i);
	const char *origin = sqlite3_column_origin_name(st, i), *decl = sqlite3_column_decltype(st, i);
	memset(col, 0, sizeof *col);
	col->name = strdup(name ? name : "");
	col->base_table = strdup(table ? table : "");
	col->base_col = strdup(origin ? origin : "");
	col->aliased = origin && name && strcasecmp(name, origin) != 0;
	col->type = type_from_decl(decl, &col->size, &col->precision, &col->scale);
}

static void schema_from_stmt(ul_schema *s, ul_conn *c, sqlite3_stmt *st, int skip)
{
	s->kind = KIND_RS;
	s->conn = c;
	s->ncols = sqlite3_column_count(st) - skip;
	s->cols = calloc(s->ncols > 0 ? s->ncols : 1, sizeof(ul_col));
	for (int i = 0; i < s->ncols; i++) col_from_stmt(&s->cols[i], st, i + skip);
}

static void schema_copy(ul_schema *dst, const ul_schema *src)
{
	*dst = *src;
	dst->cols = calloc(src->ncols > 0 ? src->ncols : 1, sizeof(ul_col));
	for (int i = 0; i < src->ncols; i++) {
		dst->cols[i] = src->cols[i];
		dst->cols[i].name = strdup(src->cols[i].name);
		dst->cols[i].base_table = strdup(src->cols[i].base_table);
		dst->cols[i].base_col = strdup(src->cols[i].base_col);
	}
}

/* The one table that every column of the query comes from, or NULL. */
static const char *single_table(ul_schema *s)
{
	const char *t = NULL;
	for (int i = 0; i < s->ncols; i++) {
		if (!*s->cols[i].base_table) return NULL;
		if (t && strcasecmp(t, s->cols[i].base_table) != 0) return NULL;
		t = s->cols[i].base_table;
	}
	return t;
}

static int has_word(const char *sql, const char *w)
{
	size_t n = strlen(w);
	for (const char *p = sql; (p = strcasestr(p, w)); p += n)
		if ((p == sql || !isalnum((unsigned char)p[-1])) && !isalnum((unsigned char)p[n])) return 1;
	return 0;
}

EXPORT BOOL32 ULNativePrepStmtPrepare(ul_conn *c, const wchar16 *sql, ul_stmt **ret)
{
	ul_ok(c);
	*ret = NULL;
	char *text = w2u(sql), *special = NULL;
	char *translated = translate_sql(c, text, &special);
	sqlite3_stmt *st;
	int rc = sqlite3_prepare_v2(c->db, translated, -1, &st, NULL);
	if (rc != SQLITE_OK || !st) {
		if (rc == SQLITE_OK) ul_fail(c, SQLE_SYNTAX_ERROR, text, NULL); else ul_fail_sqlite(c, rc);
		free(text); free(translated); free(special);
		return 0;
	}
	ul_stmt *s = calloc(1, sizeof *s);
	s->conn = c;
	conn_retain(c);
	s->st = st;
	s->special = special;
	s->sql = translated;
	s->nparams = sqlite3_bind_parameter_count(st);
	s->params = calloc(s->nparams + 1, sizeof(ul_val));
	s->has_rs = sqlite3_column_count(st) > 0 && !special;
	schema_from_stmt(&s->schema, c, st, 0);
	const char *table = s->has_rs ? single_table(&s->schema) : NULL;
	const char *q = translated;
	while (isspace((unsigned char)*q)) q++;
	if (table && strncasecmp(table, "sqlite_", 7) != 0 && strncasecmp(q, "select", 6) == 0 && !has_word(q, "distinct")
			&& !has_word(q, "group") && !has_word(q, "union") && !has_word(q, "intersect") && !has_word(q, "except") && !has_word(q, "join")) {
		char *withrowid = xprintf("SELECT _rowid_, %s", q + 6);
		sqlite3_stmt *st2;
		if (sqlite3_prepare_v2(c->db, withrowid, -1, &st2, NULL) == SQLITE_OK && st2) {
			const char *t0 = sqlite3_column_table_name(st2, 0);
			if (t0 && strcasecmp(t0, table) == 0 && sqlite3_bind_parameter_count(st2) == s->nparams) {
				sqlite3_finalize(s->st);
				s->st = st2;
				s->hidden_rowid = 1;
				s->table = strdup(table);
			} else sqlite3_finalize(st2);
		}
		free(withrowid);
	}
	free(text);
	*ret = s;
	return 1;
}

EXPORT void ULNativePrepStmtClose(ul_stmt *s)
{
	if (!s) return;
	sqlite3_finalize(s->st);
	for (int i = 0; i < s->nparams; i++) val_free(&s->params[i]);
	free(s->params); free(s->table); free(s->special); free(s->sql);
	schema_free_cols(&s->schema);
	ul_conn *c = s->conn;
	free(s);
	conn_release(c);
}

EXPORT BOOL32 ULNativePrepStmtGetSchema(ul_stmt *s, ul_schema **ret) { *ret = &s->schema; return 1; }
EXPORT BOOL32 ULNativePrepStmtHasResultSet(ul_stmt *s, uint8_t *ret) { *ret = s->has_rs; return 1; }
EXPORT BOOL32 ULNativePrepStmtGetRowsAffectedCount(ul_stmt *s, int32_t *ret) { *ret = s->rows_affected; return 1; }

static int bind_params(ul_stmt *s)
{
	sqlite3_reset(s->st);
	for (int i = 0; i < s->nparams; i++)
		val_bind(s->st, i + 1, &s->params[i]);
	return 1;
}

/* CREATE PUBLICATION name (TABLE t [WHERE ...], ...) and DROP PUBLICATION name. */
static int run_special(ul_stmt *s)
{
	ul_conn *c = s->conn;
	char name[256] = "", tables[2048] = "";
	const char *p = s->special;
	int create = strncasecmp(p, "create", 6) == 0;
	p = strcasestr(p, "publication") + 11;
	while (isspace((unsigned char)*p)) p++;
	int n = 0;
	while (*p && !isspace((unsigned char)*p) && *p != '(' && *p != ';' && n < 255) { if (*p != '"') name[n++] = *p; p++; }
	name[n] = 0;
	for (const char *t = p; create && (t = strcasestr(t, "table")); ) {
		if ((t > p && isalnum((unsigned char)t[-1])) || isalnum((unsigned char)t[5])) { t += 5; continue; }
		t += 5;
		while (isspace((unsigned char)*t)) t++;
		char tn[256];
		int m = 0;
		while (*t && (isalnum((unsigned char)*t) || *t == '_' || *t == '"') && m < 255) { if (*t != '"') tn[m++] = *t; t++; }
		tn[m] = 0;
		if (m) { if (*tables) strcat(tables, ","); strncat(tables, tn, sizeof tables - strlen(tables) - 1); }
	}
	if (!conn_begin_write(c)) return 0;
	sqlite3_stmt *st;
	sqlite3_prepare_v2(c->db, create ? "INSERT INTO ulmeta_publications VALUES (?, ?)" : "DELETE FROM ulmeta_publications WHERE name = ?", -1, &st, NULL);
	sqlite3_bind_text(st, 1, name, -1, SQLITE_TRANSIENT);
	if (create) sqlite3_bind_text(st, 2, tables, -1, SQLITE_TRANSIENT);
	int rc = sqlite3_step(st);
	sqlite3_finalize(st);
	if (rc != SQLITE_DONE) return create ? ul_fail(c, SQLE_SYNTAX_ERROR, name, NULL) : ul_fail_sqlite(c, rc);
	if (!create && sqlite3_changes(c->db) == 0) return ul_fail(c, SQLE_PUBLICATION_NOT_FOUND, name, NULL);
	c->sqlcount++;
	return 1;
}

/* An autoincrement primary key of type INTEGER is SQLite's rowid, which SQLite numbers itself
 * without the column's default: its last value is the last inserted rowid. */
static void note_rowid_identity(ul_conn *c, const char *table)
{
	sqlite3_stmt *st;
	if (sqlite3_prepare_v2(c->db, "SELECT 1 FROM pragma_table_info(?) WHERE pk = 1 AND upper(type) = 'INTEGER'"
			" AND dflt_value LIKE 'ul_autoinc(%' AND (SELECT count(*) FROM pragma_table_info(?) WHERE pk > 0) = 1", -1, &st, NULL) != SQLITE_OK)
		return;
	sqlite3_bind_text(st, 1, table, -1, SQLITE_TRANSIENT);
	sqlite3_bind_text(st, 2, table, -1, SQLITE_TRANSIENT);
	if (sqlite3_step(st) == SQLITE_ROW)
		c->last_identity = sqlite3_last_insert_rowid(c->db);
	sqlite3_finalize(st);
}

EXPORT BOOL32 ULNativePrepStmtExecuteStatement(ul_stmt *s)
{
	ul_conn *c = s->conn;
	ul_ok(c);
	s->rows_affected = 0;
	if (s->special) return run_special(s);
	int writes = !sqlite3_stmt_readonly(s->st);
	if (writes && !conn_begin_write(c)) return 0;
	bind_params(s);
	int rc;
	while ((rc = sqlite3_step(s->st)) == SQLITE_ROW) { }
	sqlite3_reset(s->st);
	if (rc != SQLITE_DONE) return ul_fail_sqlite(c, rc);
	if (writes) {
		s->rows_affected = sqlite3_changes(c->db);
		c->sqlcount++;
		if (strncasecmp(s->sql, "create", 6) == 0 || strncasecmp(s->sql, "alter", 5) == 0) sync_track_tables(c);
		const char *q = s->sql;
		while (isspace((unsigned char)*q)) q++;
		const char *into = strncasecmp(q, "insert", 6) == 0 ? strcasestr(q, "into") : NULL;
		if (s->rows_affected && into) {
			char table[256];
			int n = 0;
			for (into += 4; isspace((unsigned char)*into) || *into == '"'; into++) { }
			while (*into && (isalnum((unsigned char)*into) || *into == '_') && n < 255) table[n++] = *into++;
			table[n] = 0;
			note_rowid_identity(c, table);
		}
	}
	return 1;
}

/* ---------- result sets ---------- */

static void rs_clear_rows(ul_rs *rs)
{
	for (int r = 0; r < rs->nrows; r++) {
		for (int i = 0; i < rs->schema.ncols; i++) val_free(&rs->rows[r][i]);
		free(rs->rows[r]);
	}
	rs->nrows = 0;
}

/* Reads all rows of a statement; with skip, column 0 is the rowid. */
static int rs_fill(ul_rs *rs, sqlite3_stmt *st, int skip)
{
	int rc;
	while ((rc = sqlite3_step(st)) == SQLITE_ROW) {
		if (rs->nrows == rs->cap) {
			rs->cap = rs->cap ? rs->cap * 2 : 16;
			rs->rows = realloc(rs->rows, rs->cap * sizeof(ul_val *));
			rs->rowids = realloc(rs->rowids, rs->cap * sizeof(int64_t));
		}
		ul_val *row = calloc(rs->schema.ncols > 0 ? rs->schema.ncols : 1, sizeof(ul_val));
		for (int i = 0; i < rs->schema.ncols; i++) val_from_column(&row[i], st, i + skip);
		rs->rowids[rs->nrows] = skip ? sqlite3_column_int64(st, 0) : 0;
		rs->rows[rs->nrows++] = row;
	}
	sqlite3_reset(st);
	return rc == SQLITE_DONE ? 1 : ul_fail_sqlite(rs->conn, rc);
}

static ul_rs *rs_new(ul_conn *c)
{
	ul_rs *rs = calloc(1, sizeof *rs);
	rs->conn = c;
	conn_retain(c);
	rs->pos = -1;
	return rs;
}

static void rs_alloc_edit(ul_rs *rs)
{
	int n = rs->schema.ncols > 0 ? rs->schema.ncols : 1;
	rs->edit = calloc(n, sizeof(ul_val));
	rs->edit_set = calloc(n, 1);
	rs->key = calloc(n, sizeof(ul_val));
	rs->key_set = calloc(n, 1);
}

EXPORT BOOL32 ULNativePrepStmtExecuteQuery(ul_stmt *s, ul_rs **ret)
{
	ul_conn *c = s->conn;
	ul_ok(c);
	*ret = NULL;
	bind_params(s);
	ul_rs *rs = rs_new(c);
	schema_copy(&rs->schema, &s->schema);
	rs_alloc_edit(rs);
	if (!rs_fill(rs, s->st, s->hidden_rowid)) { ULNativeResultSetClose(rs); return 0; }
	rs->table = s->hidden_rowid ? strdup(s->table) : NULL;
	/* An expression's type follows its values. */
	for (int i = 0; i < rs->schema.ncols; i++) {
		ul_col *col = &rs->schema.cols[i];
		if (*col->base_table || sqlite3_column_decltype(s->st, i + s->hidden_rowid)) continue;
		for (int r = 0; r < rs->nrows; r++) {
			int t = rs->rows[r][i].type;
			if (t == SQLITE_NULL) continue;
			col->type = t == SQLITE_INTEGER ? ULT_INTEGER : t == SQLITE_FLOAT ? ULT_DOUBLE : t == SQLITE_BLOB ? ULT_BINARY : ULT_VARCHAR;
			if (t == SQLITE_INTEGER && (rs->rows[r][i].i > 2147483647LL || rs->rows[r][i].i < -2147483648LL)) col->type = ULT_BIGINT;
			col->size = t == SQLITE_INTEGER ? 4 : t == SQLITE_FLOAT ? 8 : 32767;
			break;
		}
	}
	*ret = rs;
	return 1;
}

EXPORT BOOL32 ULNativePrepStmtGetPlanSize(ul_stmt *s, int32_t *size);
EXPORT BOOL32 ULNativePrepStmtGetPlan(ul_stmt *s, wchar16 *plan, int32_t capacity)
{
	char *sql = xprintf("EXPLAIN QUERY PLAN %s", s->sql);
	sqlite3_stmt *st;
	size_t len = 0;
	char *out = calloc(1, 1);
	if (sqlite3_prepare_v2(s->conn->db, sql, -1, &st, NULL) == SQLITE_OK) {
		while (sqlite3_step(st) == SQLITE_ROW) {
			const char *d = (const char *)sqlite3_column_text(st, 3);
			out = realloc(out, len + strlen(d) + 2);
			if (len) out[len++] = '\n';
			strcpy(out + len, d);
			len += strlen(d);
		}
		sqlite3_finalize(st);
	}
	free(sql);
	int n = u2w(out, plan, plan ? capacity : 0);
	free(out);
	return plan ? 1 : n;
}

EXPORT BOOL32 ULNativePrepStmtGetPlanSize(ul_stmt *s, int32_t *size)
{
	*size = ULNativePrepStmtGetPlan(s, NULL, 0);
	return 1;
}

/* Parameters: pid is 0-based. */
static ul_val *param(ul_stmt *s, uint16_t pid)
{
	if (pid >= s->nparams) {
		char n[16];
		snprintf(n, sizeof n, "%u", pid);
		ul_fail(s->conn, SQLE_BAD_PARAM_INDEX, n, NULL);
		return NULL;
	}
	ul_ok(s->conn);
	return &s->params[pid];
}

#define SETPARAM(Name, T, body) \
	EXPORT BOOL32 ULNativePrepStmtSetParameter##Name(ul_stmt *s, uint16_t pid, T value) \
	{ ul_val *v = param(s, pid); if (!v) return 0; body; return 1; }

SETPARAM(Bool, int32_t, val_set_int(v, value != 0))
SETPARAM(Byte, uint8_t, val_set_int(v, value))
SETPARAM(Int16, int16_t, val_set_int(v, value))
SETPARAM(UInt16, uint16_t, val_set_int(v, value))
SETPARAM(Int32, int32_t, val_set_int(v, value))
SETPARAM(UInt32, uint32_t, val_set_int(v, value))
SETPARAM(Int64, int64_t, val_set_int(v, value))
SETPARAM(UInt64, uint64_t, val_set_int(v, (int64_t)value))
SETPARAM(Float, float, val_set_double(v, value))
SETPARAM(Double, double, val_set_double(v, value))

EXPORT BOOL32 ULNativePrepStmtSetParameterNull(ul_stmt *s, uint16_t pid) { ul_val *v = param(s, pid); if (!v) return 0; val_free(v); return 1; }

EXPORT BOOL32 ULNativePrepStmtSetParameterString(ul_stmt *s, uint16_t pid, const wchar16 *value)
{
	ul_val *v = param(s, pid);
	if (!v) return 0;
	char *u = w2u(value);
	val_set_text(v, u ? u : "", -1);
	free(u);
	return 1;
}

EXPORT BOOL32 ULNativePrepStmtAppendParameterStringChunk(ul_stmt *s, uint16_t pid, const wchar16 *value)
{
	ul_val *v = param(s, pid);
	if (!v) return 0;
	char *u = w2u(value);
	char *all = xprintf("%s%s", v->type == SQLITE_TEXT ? v->p : "", u ? u : "");
	val_set_text(v, all, -1);
	free(u); free(all);
	return 1;
}

EXPORT BOOL32 ULNativePrepStmtSetParameterBytes(ul_stmt *s, uint16_t pid, const uint8_t *value, int32_t length)
{
	ul_val *v = param(s, pid);
	if (!v) return 0;
	val_set_blob(v, value, length);
	return 1;
}

EXPORT BOOL32 ULNativePrepStmtAppendParameterByteChunk(ul_stmt *s, uint16_t pid, const uint8_t *value, int32_t length)
{
	ul_val *v = param(s, pid);
	if (!v) return 0;
	int old = v->type == SQLITE_BLOB ? v->len : 0;
	char *all = malloc(old + length + 1);
	if (old) memcpy(all, v->p, old);
	memcpy(all + old, value, length);
	val_set_blob(v, all, old + length);
	free(all);
	return 1;
}

EXPORT BOOL32 ULNativePrepStmtSetParameterDateTime(ul_stmt *s, uint16_t pid, const ul_datetime *value)
{
	ul_val *v = param(s, pid);
	if (!v) return 0;
	char *t = datetime_text(value);
	val_set_text(v, t, -1);
	free(t);
	return 1;
}

EXPORT BOOL32 ULNativePrepStmtSetParameterGuid(ul_stmt *s, uint16_t pid, const uint8_t *value)
{
	ul_val *v = param(s, pid);
	if (!v) return 0;
	val_set_blob(v, value, 16);
	return 1;
}

/* ---------- navigation ---------- */

EXPORT void ULNativeResultSetClose(ul_rs *rs)
{
	if (!rs) return;
	rs_clear_rows(rs);
	for (int i = 0; i < rs->schema.ncols; i++) { val_free(&rs->edit[i]); val_free(&rs->key[i]); }
	free(rs->rows); free(rs->rowids); free(rs->edit); free(rs->edit_set); free(rs->key); free(rs->key_set);
	free(rs->keycols); free(rs->keydesc); free(rs->table);
	schema_free_cols(&rs->schema);
	ul_conn *c = rs->conn;
	free(rs);
	conn_release(c);
}

EXPORT BOOL32 ULNativeResultSetGetSchema(ul_rs *rs, ul_schema **ret) { *ret = &rs->schema; return 1; }
EXPORT BOOL32 ULNativeResultSetHasRows(ul_rs *rs, uint8_t *ret) { *ret = rs->nrows > 0; return 1; }
EXPORT BOOL32 ULNativeResultSetGetRowCount(ul_rs *rs, int32_t threshold, int32_t *count) { *count = threshold > 0 && rs->nrows > threshold ? threshold : rs->nrows; return 1; }
EXPORT BOOL32 ULNativeResultSetIsBeforeFirst(ul_rs *rs, uint8_t *ret) { *ret = rs->pos < 0; return 1; }
EXPORT BOOL32 ULNativeResultSetIsAfterLast(ul_rs *rs, uint8_t *ret) { *ret = rs->pos >= rs->nrows; return 1; }
EXPORT BOOL32 ULNativeResultSetBeforeFirst(ul_rs *rs) { rs->pos = -1; rs->mode = MODE_NONE; return 1; }
EXPORT BOOL32 ULNativeResultSetAfterLast(ul_rs *rs) { rs->pos = rs->nrows; rs->mode = MODE_NONE; return 1; }

static BOOL32 move_to(ul_rs *rs, long pos, uint8_t *ret)
{
	if (pos < -1) pos = -1;
	if (pos > rs->nrows) pos = rs->nrows;
	rs->pos = pos;
	rs->mode = MODE_NONE;
	*ret = pos >= 0 && pos < rs->nrows;
	ul_ok(rs->conn);
	return 1;
}

EXPORT BOOL32 ULNativeResultSetFirst(ul_rs *rs, uint8_t *ret) { return move_to(rs, rs->nrows ? 0 : 1, ret); }
EXPORT BOOL32 ULNativeResultSetLast(ul_rs *rs, uint8_t *ret) { return move_to(rs, rs->nrows - 1, ret); }
EXPORT BOOL32 ULNativeResultSetNext(ul_rs *rs, uint8_t *ret) { return move_to(rs, rs->pos + 1, ret); }
EXPORT BOOL32 ULNativeResultSetPrevious(ul_rs *rs, uint8_t *ret) { return move_to(rs, rs->pos - 1, ret); }
EXPORT BOOL32 ULNativeResultSetRelative(ul_rs *rs, int32_t offset, uint8_t *ret) { return move_to(rs, (long)rs->pos + offset, ret); }

/* ---------- getters ---------- */

static const ul_val *cell(ul_rs *rs, int16_t col)
{
	if (col < 0 || col >= rs->schema.ncols) { ul_fail(rs->conn, SQLE_COLUMN_NOT_FOUND, NULL, NULL); return NULL; }
	if (rs->pos < 0 || rs->pos >= rs->nrows) { ul_fail(rs->conn, SQLE_NO_CURRENT_ROW, NULL, NULL); return NULL; }
	ul_ok(rs->conn);
	return &rs->rows[rs->pos][col];
}

#define GETINT(Name, T) \
	EXPORT BOOL32 ULNativeResultSetGet##Name(ul_rs *rs, int16_t col, T *value) \
	{ const ul_val *v = cell(rs, col); int64_t i; if (!v || !val_to_int(rs->conn, v, &i)) return 0; *value = (T)i; return 1; }

GETINT(Byte, uint8_t)
GETINT(Int16, int16_t)
GETINT(UInt16, uint16_t)
GETINT(Int32, int32_t)
GETINT(UInt32, uint32_t)
GETINT(Int64, int64_t)
GETINT(UInt64, uint64_t)

EXPORT BOOL32 ULNativeResultSetGetBool(ul_rs *rs, int16_t col, uint8_t *value)
{
	const ul_val *v = cell(rs, col);
	int64_t i;
	if (!v || !val_to_int(rs->conn, v, &i)) return 0;
	*value = i != 0;
	return 1;
}

EXPORT BOOL32 ULNativeResultSetGetDouble(ul_rs *rs, int16_t col, double *value)
{
	const ul_val *v = cell(rs, col);
	return v && val_to_double(rs->conn, v, value);
}

EXPORT BOOL32 ULNativeResultSetGetFloat(ul_rs *rs, int16_t col, float *value)
{
	double d;
	const ul_val *v = cell(rs, col);
	if (!v || !val_to_double(rs->conn, v, &d)) return 0;
	*value = (float)d;
	return 1;
}

EXPORT BOOL32 ULNativeResultSetGetDateTime(ul_rs *rs, int16_t col, ul_datetime *value)
{
	const ul_val *v = cell(rs, col);
	return v && val_to_datetime(rs->conn, v, value);
}

EXPORT BOOL32 ULNativeResultSetGetGuid(ul_rs *rs, int16_t col, uint8_t *value)
{
	const ul_val *v = cell(rs, col);
	return v && val_to_guid(rs->conn, v, value);
}

EXPORT BOOL32 ULNativeResultSetIsNull(ul_rs *rs, int16_t col, uint8_t *value)
{
	const ul_val *v = cell(rs, col);
	if (!v) return 0;
	*value = v->type == SQLITE_NULL;
	return 1;
}

static char *cell_text(ul_rs *rs, int16_t col)
{
	const ul_val *v = cell(rs, col);
	return v ? val_to_text(v, rs->schema.cols[col].type) : NULL;
}

EXPORT BOOL32 ULNativeResultSetGetString(ul_rs *rs, int16_t col, wchar16 *value, int32_t length)
{
	char *t = cell_text(rs, col);
	if (!t) return 0;
	u2w(t, value, length);
	free(t);
	return 1;
}

EXPORT BOOL32 ULNativeResultSetGetStringLength(ul_rs *rs, int16_t col, int64_t *ret)
{
	char *t = cell_text(rs, col);
	if (!t) return 0;
	*ret = u_wlen(t);
	free(t);
	return 1;
}

/* Copies up to count - 1 characters from srcOffset and a terminating NUL; without a buffer,
 * the length of the whole value. */
EXPORT BOOL32 ULNativeResultSetGetChars(ul_rs *rs, int16_t col, int64_t srcOffset, wchar16 *dst, int32_t dstOffset, int32_t count, int64_t *ret)
{
	char *t = cell_text(rs, col);
	if (!t) return 0;
	int len = u_wlen(t);
	if (!dst) { *ret = len; free(t); return 1; }
	wchar16 *all = malloc((len + 1) * sizeof(wchar16));
	u2w(t, all, len + 1);
	int64_t n = len - srcOffset;
	if (n > count - 1) n = count - 1;
	if (n < 0) n = 0;
	memcpy(dst + dstOffset, all + srcOffset, n * sizeof(wchar16));
	if (count > 0) dst[dstOffset + n] = 0;
	*ret = n;
	free(all); free(t);
	return 1;
}

static int cell_bytes(ul_rs *rs, int16_t col, const char **p, int *len)
{
	const ul_val *v = cell(rs, col);
	if (!v) return 0;
	if (v->type == SQLITE_BLOB || v->type == SQLITE_TEXT) { *p = v->p; *len = v->len; return 1; }
	if (v->type == SQLITE_NULL) { *p = ""; *len = 0; return 1; }
	char *s = val_to_text(v, ULT_BINARY);
	ul_fail(rs->conn, SQLE_CONVERSION_ERROR, s, "binary");
	free(s);
	return 0;
}

EXPORT BOOL32 ULNativeResultSetGetBinaryLength(ul_rs *rs, int16_t col, int64_t *ret)
{
	const char *p; int len;
	if (!cell_bytes(rs, col, &p, &len)) return 0;
	*ret = len;
	return 1;
}

EXPORT BOOL32 ULNativeResultSetGetBytes(ul_rs *rs, int16_t col, int64_t srcOffset, uint8_t *dst, int32_t dstOffset, int32_t count, int64_t *ret)
{
	const char *p; int len;
	if (!cell_bytes(rs, col, &p, &len)) return 0;
	if (!dst) { *ret = len; return 1; }
	int64_t n = len - srcOffset;
	if (n > count) n = count;
	if (n < 0) n = 0;
	memcpy(dst + dstOffset, p + srcOffset, n);
	*ret = n;
	return 1;
}

/* ---------- setters: the row being updated or inserted, or the values of a find ---------- */

static ul_val *edit(ul_rs *rs, int16_t col)
{
	if (col < 0 || col >= rs->schema.ncols) { ul_fail(rs->conn, SQLE_COLUMN_NOT_FOUND, NULL, NULL); return NULL; }
	if (rs->mode == MODE_NONE) { ul_fail(rs->conn, SQLE_METHOD_CANNOT_BE_CALLED, NULL, NULL); return NULL; }
	ul_ok(rs->conn);
	rs->edit_set[col] = 1;
	return &rs->edit[col];
}

#define SETVAL(Name, T, body) \
	EXPORT BOOL32 ULNativeResultSetSet##Name(ul_rs *rs, int16_t col, T value) \
	{ ul_val *v = edit(rs, col); if (!v) return 0; body; return 1; }

SETVAL(Bool, int32_t, val_set_int(v, value != 0))
SETVAL(Byte, uint8_t, val_set_int(v, value))
SETVAL(Int16, int16_t, val_set_int(v, value))
SETVAL(UInt16, uint16_t, val_set_int(v, value))
SETVAL(Int32, int32_t, val_set_int(v, value))
SETVAL(UInt32, uint32_t, val_set_int(v, value))
SETVAL(Int64, int64_t, val_set_int(v, value))
SETVAL(UInt64, uint64_t, val_set_int(v, (int64_t)value))
SETVAL(Float, float, val_set_double(v, value))
SETVAL(Double, double, val_set_double(v, value))

EXPORT BOOL32 ULNativeResultSetSetNull(ul_rs *rs, int16_t col) { ul_val *v = edit(rs, col); if (!v) return 0; val_free(v); return 1; }

EXPORT BOOL32 ULNativeResultSetSetDefault(ul_rs *rs, int16_t col)
{
	if (!edit(rs, col)) return 0;
	val_free(&rs->edit[col]);
	rs->edit_set[col] = 0;
	return 1;
}

EXPORT BOOL32 ULNativeResultSetSetString(ul_rs *rs, int16_t col, const wchar16 *value)
{
	ul_val *v = edit(rs, col);
	if (!v) return 0;
	char *u = w2u(value);
	val_set_text(v, u ? u : "", -1);
	free(u);
	return 1;
}

EXPORT BOOL32 ULNativeResultSetSetBytes(ul_rs *rs, int16_t col, const uint8_t *value, int32_t length)
{
	ul_val *v = edit(rs, col);
	if (!v) return 0;
	val_set_blob(v, value, length);
	return 1;
}

EXPORT BOOL32 ULNativeResultSetSetDateTime(ul_rs *rs, int16_t col, const ul_datetime *value)
{
	ul_val *v = edit(rs, col);
	if (!v) return 0;
	char *t = datetime_text(value);
	val_set_text(v, t, -1);
	free(t);
	return 1;
}

EXPORT BOOL32 ULNativeResultSetSetGuid(ul_rs *rs, int16_t col, const uint8_t *value)
{
	ul_val *v = edit(rs, col);
	if (!v) return 0;
	val_set_blob(v, value, 16);
	return 1;
}

EXPORT BOOL32 ULNativeResultSetAppendBytes(ul_rs *rs, int16_t col, const uint8_t *value, int32_t offset, int32_t size)
{
	ul_val *v = edit(rs, col);
	if (!v) return 0;
	int old = v->type == SQLITE_BLOB || v->type == SQLITE_TEXT ? v->len : 0;
	char *all = malloc(old + size + 1);
	if (old) memcpy(all, v->p, old);
	memcpy(all + old, value + offset, size);
	val_set_blob(v, all, old + size);
	free(all);
	return 1;
}

EXPORT BOOL32 ULNativeResultSetAppendChars(ul_rs *rs, int16_t col, const wchar16 *value, int32_t offset, int32_t size)
{
	ul_val *v = edit(rs, col);
	if (!v) return 0;
	wchar16 *piece = calloc(size + 1, sizeof(wchar16));
	memcpy(piece, value + offset, size * sizeof(wchar16));
	char *u = w2u(piece);
	char *all = xprintf("%s%s", v->type == SQLITE_TEXT ? v->p : "", u);
	val_set_text(v, all, -1);
	free(piece); free(u); free(all);
	return 1;
}

/* ---------- updates ---------- */

static int current_row(ul_rs *rs)
{
	if (rs->pos < 0 || rs->pos >= rs->nrows) return ul_fail(rs->conn, SQLE_NO_CURRENT_ROW, NULL, NULL);
	return 1;
}

EXPORT BOOL32 ULNativeResultSetUpdateBegin(ul_rs *rs)
{
	ul_ok(rs->conn);
	if (!rs->table) return ul_fail(rs->conn, SQLE_NON_UPDATEABLE_CURSOR, NULL, NULL);
	if (!current_row(rs)) return 0;
	for (int i = 0; i < rs->schema.ncols; i++) { val_free(&rs->edit[i]); val_copy(&rs->edit[i], &rs->rows[rs->pos][i]); }
	memset(rs->edit_set, 0, rs->schema.ncols);
	rs->mode = MODE_UPDATE;
	return 1;
}

/* Reads the current row again after a change. */
static void refresh_row(ul_rs *rs, int r)
{
	char *cols = strdup("");
	for (int i = 0; i < rs->schema.ncols; i++) {
		const char *bc = *rs->schema.cols[i].base_col ? rs->schema.cols[i].base_col : NULL;
		char *n = bc ? sqlite3_mprintf("%s\"%w\"", i ? ", " : "", bc) : sqlite3_mprintf("%sNULL", i ? ", " : "");
		char *joined = xprintf("%s%s", cols, n);
		free(cols); sqlite3_free(n);
		cols = joined;
	}
	char *sql = sqlite3_mprintf("SELECT %s FROM \"%w\" WHERE _rowid_ = %lld", cols, rs->table, (long long)rs->rowids[r]);
	sqlite3_stmt *st;
	if (sqlite3_prepare_v2(rs->conn->db, sql, -1, &st, NULL) == SQLITE_OK) {
		if (sqlite3_step(st) == SQLITE_ROW)
			for (int i = 0; i < rs->schema.ncols; i++)
				if (*rs->schema.cols[i].base_col) { val_free(&rs->rows[r][i]); val_from_column(&rs->rows[r][i], st, i); }
		sqlite3_finalize(st);
	}
	sqlite3_free(sql);
	free(cols);
}

static int exec_bound(ul_conn *c, const char *sql, ul_val *vals, uint8_t *set, int n, int64_t rowid)
{
	sqlite3_stmt *st;
	int rc = sqlite3_prepare_v2(c->db, sql, -1, &st, NULL);
	if (rc != SQLITE_OK) return ul_fail_sqlite(c, rc);
	int idx = 1;
	for (int i = 0; i < n; i++) if (set[i]) val_bind(st, idx++, &vals[i]);
	if (rowid >= 0) sqlite3_bind_int64(st, idx, rowid);
	rc = sqlite3_step(st);
	sqlite3_finalize(st);
	if (rc != SQLITE_DONE) return ul_fail_sqlite(c, rc);
	c->sqlcount++;
	return 1;
}

EXPORT BOOL32 ULNativeResultSetUpdate(ul_rs *rs)
{
	ul_conn *c = rs->conn;
	ul_ok(c);
	if (rs->mode != MODE_UPDATE) return ul_fail(c, SQLE_METHOD_CANNOT_BE_CALLED, NULL, NULL);
	rs->mode = MODE_NONE;
	char *sets = strdup("");
	int any = 0;
	for (int i = 0; i < rs->schema.ncols; i++) {
		if (!rs->edit_set[i]) continue;
		if (!*rs->schema.cols[i].base_col) { free(sets); return ul_fail(c, SQLE_NON_UPDATEABLE_CURSOR, rs->schema.cols[i].name, NULL); }
		char *n = sqlite3_mprintf("%s\"%w\" = ?", any++ ? ", " : "", rs->schema.cols[i].base_col);
		char *joined = xprintf("%s%s", sets, n);
		free(sets); sqlite3_free(n);
		sets = joined;
	}
	if (!any) { free(sets); return 1; }
	char *sql = sqlite3_mprintf("UPDATE \"%w\" SET %s WHERE _rowid_ = ?", rs->table, sets);
	free(sets);
	int ok = conn_begin_write(c) && exec_bound(c, sql, rs->edit, rs->edit_set, rs->schema.ncols, rs->rowids[rs->pos]);
	sqlite3_free(sql);
	if (ok) refresh_row(rs, rs->pos);
	return ok;
}

EXPORT BOOL32 ULNativeResultSetDelete(ul_rs *rs)
{
	ul_conn *c = rs->conn;
	ul_ok(c);
	if (!rs->table) return ul_fail(c, SQLE_NON_UPDATEABLE_CURSOR, NULL, NULL);
	if (!current_row(rs)) return 0;
	rs->mode = MODE_NONE;
	char *sql = sqlite3_mprintf("DELETE FROM \"%w\" WHERE _rowid_ = ?", rs->table);
	int ok = conn_begin_write(c) && exec_bound(c, sql, NULL, NULL, 0, rs->rowids[rs->pos]);
	sqlite3_free(sql);
	if (!ok) return 0;
	for (int i = 0; i < rs->schema.ncols; i++) val_free(&rs->rows[rs->pos][i]);
	free(rs->rows[rs->pos]);
	memmove(rs->rows + rs->pos, rs->rows + rs->pos + 1, (rs->nrows - rs->pos - 1) * sizeof(ul_val *));
	memmove(rs->rowids + rs->pos, rs->rowids + rs->pos + 1, (rs->nrows - rs->pos - 1) * sizeof(int64_t));
	rs->nrows--;
	rs->pos--;
	return 1;
}

/* ---------- table cursors ---------- */

static int rs_reload(ul_rs *rs)
{
	rs_clear_rows(rs);
	char *order = strdup("");
	for (int k = 0; k < rs->nkeys; k++) {
		char *n = sqlite3_mprintf("\"%w\"%s, ", rs->schema.cols[rs->keycols[k]].base_col, rs->keydesc[k] ? " DESC" : "");
		char *joined = xprintf("%s%s", order, n);
		free(order); sqlite3_free(n);
		order = joined;
	}
	char *sql = sqlite3_mprintf("SELECT _rowid_, * FROM \"%w\" ORDER BY %s_rowid_", rs->table, order);
	free(order);
	sqlite3_stmt *st;
	int rc = sqlite3_prepare_v2(rs->conn->db, sql, -1, &st, NULL);
	sqlite3_free(sql);
	if (rc != SQLITE_OK) return ul_fail_sqlite(rs->conn, rc);
	int ok = rs_fill(rs, st, 1);
	sqlite3_finalize(st);
	return ok;
}

ul_rs *rs_open_table(ul_conn *c, const char *table, const char *index)
{
	ul_table_schema *ts = table_schema_load(c, table);
	if (!ts) return NULL;
	ul_index *ix = NULL;
	if (index && *index) {
		ix = index_load(c, ts->name, index);
		if (!ix) { table_schema_free(ts); return NULL; }
	} else if (ts->nindexes && strcmp(ts->indexes[0], "primary") == 0) {
		ix = index_load(c, ts->name, "primary");
	}
	ul_rs *rs = rs_new(c);
	schema_copy(&rs->schema, &ts->base);
	rs->schema.kind = KIND_RS;
	rs_alloc_edit(rs);
	rs->is_table = 1;
	rs->table = strdup(ts->name);
	if (ix) {
		rs->nkeys = ix->ncols;
		rs->keycols = calloc(ix->ncols, sizeof(int));
		rs->keydesc = calloc(ix->ncols, 1);
		for (int k = 0; k < ix->ncols; k++) {
			rs->keydesc[k] = ix->desc[k];
			for (int i = 0; i < rs->schema.ncols; i++)
				if (strcasecmp(rs->schema.cols[i].name, ix->cols[k]) == 0) rs->keycols[k] = i;
		}
	}
	index_free(ix);
	table_schema_free(ts);
	if (!rs_reload(rs)) { ULNativeResultSetClose(rs); return NULL; }
	ul_ok(c);
	return rs;
}

EXPORT BOOL32 ULNativeConnOpenTable(ul_conn *c, const wchar16 *tableName, const wchar16 *indexName, ul_rs **ret)
{
	char *t = w2u(tableName), *i = w2u(indexName);
	*ret = rs_open_table(c, t, i);
	free(t); free(i);
	return *ret != NULL;
}

EXPORT BOOL32 ULNativeTableGetTableSchema(ul_rs *rs, void **ret)
{
	*ret = table_schema_load(rs->conn, rs->table);
	return *ret != NULL;
}

static int table_only(ul_rs *rs)
{
	ul_ok(rs->conn);
	return rs->is_table ? 1 : ul_fail(rs->conn, SQLE_METHOD_CANNOT_BE_CALLED, NULL, NULL);
}

static BOOL32 begin_mode(ul_rs *rs, int mode)
{
	if (!table_only(rs)) return 0;
	for (int i = 0; i < rs->schema.ncols; i++) val_free(&rs->edit[i]);
	memset(rs->edit_set, 0, rs->schema.ncols);
	rs->mode = mode;
	return 1;
}

EXPORT BOOL32 ULNativeTableFindBegin(ul_rs *rs) { return begin_mode(rs, MODE_FIND); }
EXPORT BOOL32 ULNativeTableLookupBegin(ul_rs *rs) { return begin_mode(rs, MODE_LOOKUP); }
EXPORT BOOL32 ULNativeTableInsertBegin(ul_rs *rs) { return begin_mode(rs, MODE_INSERT); }

/* The values set since FindBegin or LookupBegin become the key to search for. */
static void take_key(ul_rs *rs)
{
	if (rs->mode == MODE_FIND || rs->mode == MODE_LOOKUP) {
		for (int i = 0; i < rs->schema.ncols; i++) { val_free(&rs->key[i]); val_copy(&rs->key[i], &rs->edit[i]); }
		memcpy(rs->key_set, rs->edit_set, rs->schema.ncols);
	}
	rs->mode = MODE_NONE;
}

/* Compares a row's first n key columns with the key, in index order. */
static int key_compare(ul_rs *rs, int r, int n)
{
	for (int k = 0; k < n && k < rs->nkeys; k++) {
		int col = rs->keycols[k];
		int cmp = val_compare(&rs->rows[r][col], &rs->key[col]);
		if (rs->keydesc[k]) cmp = -cmp;
		if (cmp) return cmp;
	}
	return 0;
}

static int key_count(ul_rs *rs, int16_t n) { return n < 0 || n > rs->nkeys ? rs->nkeys : n; }

static BOOL32 find(ul_rs *rs, int16_t numColumns, int from, int step, uint8_t *ret)
{
	if (!table_only(rs)) return 0;
	take_key(rs);
	int n = key_count(rs, numColumns);
	for (int r = from; r >= 0 && r < rs->nrows; r += step)
		if (key_compare(rs, r, n) == 0) { rs->pos = r; *ret = 1; return 1; }
	rs->pos = step > 0 ? rs->nrows : -1;
	*ret = 0;
	return 1;
}

EXPORT BOOL32 ULNativeTableFindFirst(ul_rs *rs, int16_t n, uint8_t *ret) { return find(rs, n, 0, 1, ret); }
EXPORT BOOL32 ULNativeTableFindLast(ul_rs *rs, int16_t n, uint8_t *ret) { return find(rs, n, rs->nrows - 1, -1, ret); }
EXPORT BOOL32 ULNativeTableFindNext(ul_rs *rs, int16_t n, uint8_t *ret) { return find(rs, n, rs->pos + 1, 1, ret); }
EXPORT BOOL32 ULNativeTableFindPrevious(ul_rs *rs, int16_t n, uint8_t *ret) { return find(rs, n, rs->pos - 1, -1, ret); }

/* Forward: the first row whose key is at least the value; backward: the last at most. */
EXPORT BOOL32 ULNativeTableLookupForward(ul_rs *rs, int16_t numColumns, uint8_t *ret)
{
	if (!table_only(rs)) return 0;
	take_key(rs);
	int n = key_count(rs, numColumns), r = 0;
	while (r < rs->nrows && key_compare(rs, r, n) < 0) r++;
	rs->pos = r;
	*ret = r < rs->nrows;
	return 1;
}

EXPORT BOOL32 ULNativeTableLookupBackward(ul_rs *rs, int16_t numColumns, uint8_t *ret)
{
	if (!table_only(rs)) return 0;
	take_key(rs);
	int n = key_count(rs, numColumns), r = rs->nrows - 1;
	while (r >= 0 && key_compare(rs, r, n) > 0) r--;
	rs->pos = r;
	*ret = r >= 0;
	return 1;
}

EXPORT BOOL32 ULNativeTableInsert(ul_rs *rs)
{
	ul_conn *c = rs->conn;
	if (!table_only(rs)) return 0;
	if (rs->mode != MODE_INSERT) return ul_fail(c, SQLE_METHOD_CANNOT_BE_CALLED, NULL, NULL);
	rs->mode = MODE_NONE;
	char *names = strdup(""), *marks = strdup("");
	int any = 0;
	for (int i = 0; i < rs->schema.ncols; i++) {
		if (!rs->edit_set[i]) continue;
		char *n = sqlite3_mprintf("%s\"%w\"", any ? ", " : "", rs->schema.cols[i].base_col);
		char *joined = xprintf("%s%s", names, n), *m = xprintf("%s%s?", marks, any ? ", " : "");
		free(names); free(marks); sqlite3_free(n);
		names = joined; marks = m;
		any++;
	}
	char *sql = any ? sqlite3_mprintf("INSERT INTO \"%w\" (%s) VALUES (%s)", rs->table, names, marks)
		: sqlite3_mprintf("INSERT INTO \"%w\" DEFAULT VALUES", rs->table);
	free(names); free(marks);
	int ok = conn_begin_write(c) && exec_bound(c, sql, rs->edit, rs->edit_set, rs->schema.ncols, -1);
	sqlite3_free(sql);
	if (!ok) return 0;
	int64_t rowid = sqlite3_last_insert_rowid(c->db);
	note_rowid_identity(c, rs->table);
	if (!rs_reload(rs)) return 0;
	rs->pos = rs->nrows;
	for (int r = 0; r < rs->nrows; r++) if (rs->rowids[r] == rowid) rs->pos = r;
	return 1;
}

/* Truncating isn't a change to synchronize; deleting all rows is. */
static BOOL32 delete_all(ul_rs *rs, int truncate)
{
	if (!table_only(rs)) return 0;
	char *sql = sqlite3_mprintf("DELETE FROM \"%w\"", rs->table);
	int stop = rs->conn->stop_sync_delete;
	rs->conn->stop_sync_delete = stop || truncate;
	int ok = conn_begin_write(rs->conn) && exec_bound(rs->conn, sql, NULL, NULL, 0, -1);
	rs->conn->stop_sync_delete = stop;
	sqlite3_free(sql);
	if (ok) ok = rs_reload(rs);
	rs->pos = -1;
	return ok;
}

EXPORT BOOL32 ULNativeTableDeleteAllRows(ul_rs *rs) { return delete_all(rs, 0); }
EXPORT BOOL32 ULNativeTableTruncateTable(ul_rs *rs) { return delete_all(rs, 1); }
