/* Stand-in for the native database engine of 002 (ulnetclient16.dll): schemas of result sets,
 * tables, indexes and the database, read from SQLite's catalog. Index and table IDs are
 * 1-based, column IDs 0-based. A table's indexes are its primary key ("primary"), its other
 * indexes, and its foreign keys ("fk_<table>_<n>"). */
#define _GNU_SOURCE
#include "ulengine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

void schema_free_cols(ul_schema *s)
{
	for (int i = 0; i < s->ncols; i++) {
		free(s->cols[i].name); free(s->cols[i].base_table); free(s->cols[i].base_col);
	}
	free(s->cols);
	s->cols = NULL;
	s->ncols = 0;
}

/* True when the table exists; its name as created goes to *realname. */
int table_exists(ul_conn *c, const char *table, char **realname)
{
	sqlite3_stmt *st;
	int found = 0;
	if (sqlite3_prepare_v2(c->db, "SELECT name FROM main.sqlite_schema WHERE type = 'table' AND name = ? COLLATE NOCASE", -1, &st, NULL) == SQLITE_OK) {
		sqlite3_bind_text(st, 1, table, -1, SQLITE_TRANSIENT);
		if (sqlite3_step(st) == SQLITE_ROW) {
			found = 1;
			if (realname) *realname = strdup((const char *)sqlite3_column_text(st, 0));
		}
		sqlite3_finalize(st);
	}
	return found;
}

static sqlite3_stmt *query(ul_conn *c, const char *sql, const char *arg)
{
	sqlite3_stmt *st = NULL;
	if (sqlite3_prepare_v2(c->db, sql, -1, &st, NULL) != SQLITE_OK) return NULL;
	if (arg) sqlite3_bind_text(st, 1, arg, -1, SQLITE_TRANSIENT);
	return st;
}

static void add_name(char ***list, int *n, const char *name)
{
	*list = realloc(*list, (*n + 1) * sizeof(char *));
	(*list)[(*n)++] = strdup(name);
}

ul_table_schema *table_schema_load(ul_conn *c, const char *table)
{
	char *name = NULL;
	if (!table_exists(c, table, &name)) { ul_fail(c, SQLE_TABLE_NOT_FOUND, table, NULL); return NULL; }
	ul_table_schema *ts = calloc(1, sizeof *ts);
	ts->base.kind = KIND_TABLE;
	ts->base.conn = c;
	ts->name = name;
	sqlite3_stmt *st = query(c, "SELECT name, type, dflt_value, \"notnull\", pk FROM pragma_table_info(?)", name);
	int cap = 0, npk = 0, rowidpk = 0;
	while (st && sqlite3_step(st) == SQLITE_ROW) {
		int i = ts->base.ncols++;
		if (i >= cap) {
			cap = cap ? cap * 2 : 8;
			ts->base.cols = realloc(ts->base.cols, cap * sizeof(ul_col));
			ts->defaults = realloc(ts->defaults, cap * sizeof(char *));
			ts->notnull = realloc(ts->notnull, cap);
			ts->pk = realloc(ts->pk, cap);
		}
		ul_col *col = &ts->base.cols[i];
		memset(col, 0, sizeof *col);
		col->name = strdup((const char *)sqlite3_column_text(st, 0));
		col->base_table = strdup(name);
		col->base_col = strdup(col->name);
		const char *decl = (const char *)sqlite3_column_text(st, 1);
		col->type = type_from_decl(decl, &col->size, &col->precision, &col->scale);
		ts->defaults[i] = sqlite3_column_type(st, 2) == SQLITE_NULL ? NULL : strdup((const char *)sqlite3_column_text(st, 2));
		ts->notnull[i] = sqlite3_column_int(st, 3);
		ts->pk[i] = sqlite3_column_int(st, 4);
		if (ts->pk[i]) { npk++; if (decl && strcasecmp(decl, "INTEGER") == 0) rowidpk = 1; }
	}
	sqlite3_finalize(st);
	int haspk = npk && rowidpk && npk == 1;
	st = query(c, "SELECT name, origin FROM pragma_index_list(?) ORDER BY seq DESC", name);
	char **others = NULL;
	int nothers = 0;
	while (st && sqlite3_step(st) == SQLITE_ROW) {
		if (strcmp((const char *)sqlite3_column_text(st, 1), "pk") == 0) haspk = 1;
		else add_name(&others, &nothers, (const char *)sqlite3_column_text(st, 0));
	}
	sqlite3_finalize(st);
	if (haspk) add_name(&ts->indexes, &ts->nindexes, "primary");
	for (int i = 0; i < nothers; i++) { add_name(&ts->indexes, &ts->nindexes, others[i]); free(others[i]); }
	free(others);
	st = query(c, "SELECT DISTINCT id, \"table\" FROM pragma_foreign_key_list(?) ORDER BY id", name);
	while (st && sqlite3_step(st) == SQLITE_ROW) {
		char *fk = xprintf("fk_%s_%d", sqlite3_column_text(st, 1), sqlite3_column_int(st, 0));
		add_name(&ts->indexes, &ts->nindexes, fk);
		free(fk);
	}
	sqlite3_finalize(st);
	return ts;
}

void table_schema_free(ul_table_schema *ts)
{
	if (!ts) return;
	for (int i = 0; i < ts->base.ncols; i++) free(ts->defaults[i]);
	for (int i = 0; i < ts->nindexes; i++) free(ts->indexes[i]);
	schema_free_cols(&ts->base);
	free(ts->defaults); free(ts->notnull); free(ts->pk); free(ts->indexes); free(ts->name);
	free(ts);
}

void index_free(ul_index *ix)
{
	if (!ix) return;
	for (int i = 0; i < ix->ncols; i++) free(ix->cols[i]);
	free(ix->cols); free(ix->desc); free(ix->name); free(ix->ref_table); free(ix->ref_index);
	free(ix);
}

ul_index *index_load(ul_conn *c, const char *table, const char *name)
{
	ul_index *ix = calloc(1, sizeof *ix);
	ix->conn = c;
	ix->name = strdup(name);
	sqlite3_stmt *st;
	int found = 0;
	if (strcasecmp(name, "primary") == 0) {
		ix->primary = 1;
		st = query(c, "SELECT name FROM pragma_table_info(?) WHERE pk > 0 ORDER BY pk", table);
	} else if (strncasecmp(name, "fk_", 3) == 0 && strrchr(name, '_')) {
		ix->foreign = 1;
		int id = atoi(strrchr(name, '_') + 1);
		char *sql = xprintf("SELECT \"from\", \"table\" FROM pragma_foreign_key_list(?) WHERE id = %d ORDER BY seq", id);
		st = query(c, sql, table);
		free(sql);
		ix->ref_index = strdup("primary");
	} else {
		sqlite3_stmt *li = query(c, "SELECT \"unique\", origin FROM pragma_index_list(?) WHERE name = ?", table);
		if (li) sqlite3_bind_text(li, 2, name, -1, SQLITE_TRANSIENT);
		if (li && sqlite3_step(li) == SQLITE_ROW) {
			found = 1;
			int unique = sqlite3_column_int(li, 0);
			const char *origin = (const char *)sqlite3_column_text(li, 1);
			ix->unique_key = unique && strcmp(origin, "u") == 0;
			ix->unique_index = unique && !ix->unique_key;
		}
		sqlite3_finalize(li);
		if (!found) { index_free(ix); ul_fail(c, SQLE_INDEX_NOT_FOUND, name, NULL); return NULL; }
		st = query(c, "SELECT name, \"desc\" FROM pragma_index_xinfo(?) WHERE key = 1 ORDER BY seqno", name);
	}
	while (st && sqlite3_step(st) == SQLITE_ROW) {
		ix->cols = realloc(ix->cols, (ix->ncols + 1) * sizeof(char *));
		ix->desc = realloc(ix->desc, ix->ncols + 1);
		ix->cols[ix->ncols] = strdup((const char *)sqlite3_column_text(st, 0));
		ix->desc[ix->ncols] = ix->foreign || ix->primary ? 0 : sqlite3_column_int(st, 1);
		if (ix->foreign && !ix->ref_table) ix->ref_table = strdup((const char *)sqlite3_column_text(st, 1));
		ix->ncols++;
	}
	sqlite3_finalize(st);
	if (ix->ncols == 0) { index_free(ix); ul_fail(c, SQLE_INDEX_NOT_FOUND, name, NULL); return NULL; }
	return ix;
}

/* ---------- result set schema (also a table's columns) ---------- */

static ul_col *column(ul_schema *s, int16_t id)
{
	if (id < 0 || id >= s->ncols) { ul_fail(s->conn, SQLE_COLUMN_NOT_FOUND, NULL, NULL); return NULL; }
	return &s->cols[id];
}

EXPORT BOOL32 ULNativeResultSetSchemaGetColumnCount(ul_schema *s, int16_t *count) { *count = s->ncols; return 1; }

EXPORT BOOL32 ULNativeResultSetSchemaGetColumnID(ul_schema *s, const wchar16 *name, int16_t *id)
{
	char *n = w2u(name);
	for (int i = 0; i < s->ncols; i++)
		if (strcasecmp(s->cols[i].name, n) == 0) { *id = i; free(n); return 1; }
	ul_fail(s->conn, SQLE_COLUMN_NOT_FOUND, n, NULL);
	free(n);
	return 0;
}

EXPORT BOOL32 ULNativeResultSetSchemaGetColumnName(ul_schema *s, int16_t id, wchar16 *name, int32_t capacity, int16_t type)
{
	ul_col *col = column(s, id);
	if (!col) return 0;
	if (type == NAME_BASE_TABLE) return copy_out(col->base_table, name, capacity);
	if (type == NAME_BASE_COLUMN) return copy_out(col->base_col, name, capacity);
	if (type == NAME_BASE) {
		char *b = *col->base_table ? xprintf("%s.%s", col->base_table, col->base_col) : strdup("");
		int ok = copy_out(b, name, capacity);
		free(b);
		return ok;
	}
	return copy_out(col->name, name, capacity);
}

EXPORT BOOL32 ULNativeResultSetSchemaGetColumnSize(ul_schema *s, int16_t id, int32_t *v) { ul_col *c = column(s, id); if (!c) return 0; *v = c->size; return 1; }
EXPORT BOOL32 ULNativeResultSetSchemaGetColumnScale(ul_schema *s, int16_t id, int32_t *v) { ul_col *c = column(s, id); if (!c) return 0; *v = c->scale; return 1; }
EXPORT BOOL32 ULNativeResultSetSchemaGetColumnPrecision(ul_schema *s, int16_t id, int32_t *v) { ul_col *c = column(s, id); if (!c) return 0; *v = c->precision; return 1; }
EXPORT BOOL32 ULNativeResultSetSchemaGetColumnType(ul_schema *s, int16_t id, int16_t *v) { ul_col *c = column(s, id); if (!c) return 0; *v = c->type; return 1; }
EXPORT BOOL32 ULNativeResultSetSchemaIsAliased(ul_schema *s, int16_t id, uint8_t *v) { ul_col *c = column(s, id); if (!c) return 0; *v = c->aliased; return 1; }

/* ---------- table schema ---------- */

static const char *column_default(ul_table_schema *ts, int16_t id)
{
	return id >= 0 && id < ts->base.ncols && ts->defaults[id] ? ts->defaults[id] : "";
}

EXPORT void ULNativeTableSchemaClose(ul_table_schema *ts) { table_schema_free(ts); }

/* The default as the engine's SQL writes it. */
EXPORT BOOL32 ULNativeTableSchemaGetColumnDefault(ul_table_schema *ts, int16_t id, wchar16 *value, int32_t capacity)
{
	if (!column(&ts->base, id)) return 0;
	return copy_out(default_shown(column_default(ts, id)), value, capacity);
}

EXPORT BOOL32 ULNativeTableSchemaGetColumnPartitionSize(ul_table_schema *ts, int16_t id, uint64_t *v)
{
	if (!column(&ts->base, id)) return 0;
	const char *d = column_default(ts, id), *a = strstr(d, "ul_autoinc(");
	const char *second = a ? strchr(strchr(a, ',') + 1, ',') : NULL;
	*v = second ? strtoull(second + 1, NULL, 10) : 0;
	return 1;
}

static BOOL32 default_is(ul_table_schema *ts, int16_t id, uint8_t *ret, const char *fn, int args)
{
	if (!column(&ts->base, id)) return 0;
	const char *d = column_default(ts, id), *a = strstr(d, fn);
	*ret = a != NULL;
	if (a && args) {
		const char *comma = strchr(a, ',');
		int n = 1;
		while (comma && strchr(comma + 1, ',') && strchr(comma + 1, ',') < strchr(a, ')')) { n++; comma = strchr(comma + 1, ','); }
		*ret = (n + 1) == args;
	}
	return 1;
}

EXPORT BOOL32 ULNativeTableSchemaIsColumnAutoIncrement(ul_table_schema *ts, int16_t id, uint8_t *r) { return default_is(ts, id, r, "ul_autoinc(", 2); }
EXPORT BOOL32 ULNativeTableSchemaIsColumnGlobalAutoIncrement(ul_table_schema *ts, int16_t id, uint8_t *r) { return default_is(ts, id, r, "ul_autoinc(", 3); }
EXPORT BOOL32 ULNativeTableSchemaIsColumnCurrentDate(ul_table_schema *ts, int16_t id, uint8_t *r) { return default_is(ts, id, r, "ul_today()", 0); }
EXPORT BOOL32 ULNativeTableSchemaIsColumnCurrentTime(ul_table_schema *ts, int16_t id, uint8_t *r) { return default_is(ts, id, r, "ul_time()", 0); }
EXPORT BOOL32 ULNativeTableSchemaIsColumnCurrentTimestamp(ul_table_schema *ts, int16_t id, uint8_t *r) { return default_is(ts, id, r, "ul_now()", 0); }
EXPORT BOOL32 ULNativeTableSchemaIsColumnCurrentUTCTimestamp(ul_table_schema *ts, int16_t id, uint8_t *r) { return default_is(ts, id, r, "ul_utcnow()", 0); }
EXPORT BOOL32 ULNativeTableSchemaIsColumnNewUUID(ul_table_schema *ts, int16_t id, uint8_t *r) { return default_is(ts, id, r, "ul_newid()", 0); }

EXPORT BOOL32 ULNativeTableSchemaIsColumnNullable(ul_table_schema *ts, int16_t id, uint8_t *r)
{
	if (!column(&ts->base, id)) return 0;
	*r = !ts->notnull[id] && !ts->pk[id];
	return 1;
}

EXPORT BOOL32 ULNativeTableSchemaGetIndexCount(ul_table_schema *ts, int16_t *count) { *count = ts->nindexes; return 1; }

EXPORT BOOL32 ULNativeTableSchemaGetIndexName(ul_table_schema *ts, int16_t id, wchar16 *name, int32_t capacity)
{
	if (id < 1 || id > ts->nindexes) return ul_fail(ts->base.conn, SQLE_INDEX_NOT_FOUND, NULL, NULL);
	return copy_out(ts->indexes[id - 1], name, capacity);
}

EXPORT BOOL32 ULNativeTableSchemaGetIndexSchema(ul_table_schema *ts, const wchar16 *name, void **ret)
{
	char *n = w2u(name);
	*ret = index_load(ts->base.conn, ts->name, n);
	free(n);
	return *ret != NULL;
}

EXPORT BOOL32 ULNativeTableSchemaGetPrimaryKey(ul_table_schema *ts, void **ret)
{
	*ret = index_load(ts->base.conn, ts->name, "primary");
	return *ret != NULL;
}

/* The first index that starts with the column, or "". */
EXPORT BOOL32 ULNativeTableSchemaGetOptimalIndex(ul_table_schema *ts, int16_t id, wchar16 *value, int32_t capacity)
{
	if (!column(&ts->base, id)) return 0;
	for (int i = 0; i < ts->nindexes; i++) {
		ul_index *ix = index_load(ts->base.conn, ts->name, ts->indexes[i]);
		int starts = ix && ix->ncols > 0 && strcasecmp(ix->cols[0], ts->base.cols[id].name) == 0;
		index_free(ix);
		if (starts) return copy_out(ts->indexes[i], value, capacity);
	}
	ul_ok(ts->base.conn);
	return copy_out("", value, capacity);
}

static int publication_tables(ul_conn *c, const char *pub, char **tables)
{
	sqlite3_stmt *st = query(c, "SELECT tables FROM ulmeta_publications WHERE name = ?", pub);
	int found = st && sqlite3_step(st) == SQLITE_ROW;
	if (found && tables) *tables = strdup((const char *)sqlite3_column_text(st, 0));
	sqlite3_finalize(st);
	return found;
}

/* Whether a publication's comma-separated table list names the table. */
int publication_has_table(const char *tables, const char *table)
{
	const char *p = tables;
	size_t n = strlen(table);
	while (p && *p) {
		while (*p == ',' || *p == ' ') p++;
		if (strncasecmp(p, table, n) == 0 && (p[n] == ',' || p[n] == 0 || p[n] == ' ')) return 1;
		p = strchr(p, ',');
	}
	return 0;
}

EXPORT BOOL32 ULNativeTableSchemaIsInPublication(ul_table_schema *ts, const wchar16 *pubName, uint8_t *r)
{
	char *pub = w2u(pubName), *tables = NULL;
	int found = publication_tables(ts->base.conn, pub, &tables);
	if (!found) { ul_fail(ts->base.conn, SQLE_PUBLICATION_NOT_FOUND, pub, NULL); free(pub); return 0; }
	*r = publication_has_table(tables, ts->name);
	free(pub); free(tables);
	return 1;
}

EXPORT BOOL32 ULNativeTableSchemaGetPublicationPredicate(ul_table_schema *ts, const wchar16 *pubName, wchar16 *pred, int32_t capacity)
{
	char *pub = w2u(pubName);
	int found = publication_tables(ts->base.conn, pub, NULL);
	if (!found) ul_fail(ts->base.conn, SQLE_PUBLICATION_NOT_FOUND, pub, NULL);
	free(pub);
	return found && copy_out("", pred, capacity);
}

EXPORT BOOL32 ULNativeTableSchemaIsNeverSynchronized(ul_table_schema *ts, uint8_t *r) { *r = 0; return 1; }
EXPORT BOOL32 ULNativeTableSchemaUploadUnchangedRows(ul_table_schema *ts, uint8_t *r) { *r = 0; return 1; }

/* ---------- index schema ---------- */

EXPORT void ULNativeIndexSchemaClose(ul_index *ix) { index_free(ix); }
EXPORT BOOL32 ULNativeIndexSchemaGetColumnCount(ul_index *ix, int16_t *count) { *count = ix->ncols; return 1; }

EXPORT BOOL32 ULNativeIndexSchemaGetColumnName(ul_index *ix, int16_t ordinal, wchar16 *sb, int32_t capacity)
{
	if (ordinal < 1 || ordinal > ix->ncols) return ul_fail(ix->conn, SQLE_COLUMN_NOT_FOUND, NULL, NULL);
	return copy_out(ix->cols[ordinal - 1], sb, capacity);
}

EXPORT BOOL32 ULNativeIndexSchemaGetName(ul_index *ix, wchar16 *sb, int32_t capacity) { return copy_out(ix->name, sb, capacity); }
EXPORT BOOL32 ULNativeIndexSchemaGetReferencedIndexName(ul_index *ix, wchar16 *sb, int32_t capacity) { return copy_out(ix->ref_index ? ix->ref_index : "", sb, capacity); }
EXPORT BOOL32 ULNativeIndexSchemaGetReferencedTableName(ul_index *ix, wchar16 *sb, int32_t capacity) { return copy_out(ix->ref_table ? ix->ref_table : "", sb, capacity); }

EXPORT BOOL32 ULNativeIndexSchemaIsColumnDescending(ul_index *ix, const wchar16 *name, uint8_t *r)
{
	char *n = w2u(name);
	for (int i = 0; i < ix->ncols; i++)
		if (strcasecmp(ix->cols[i], n) == 0) { *r = ix->desc[i]; free(n); return 1; }
	ul_fail(ix->conn, SQLE_COLUMN_NOT_FOUND, n, NULL);
	free(n);
	return 0;
}

EXPORT BOOL32 ULNativeIndexSchemaIsForeignKey(ul_index *ix, uint8_t *r) { *r = ix->foreign; return 1; }
EXPORT BOOL32 ULNativeIndexSchemaIsForeignKeyCheckOnCommit(ul_index *ix, uint8_t *r) { *r = 0; return 1; }
EXPORT BOOL32 ULNativeIndexSchemaIsForeignKeyNullable(ul_index *ix, uint8_t *r) { *r = ix->foreign; return 1; }
EXPORT BOOL32 ULNativeIndexSchemaIsPrimaryKey(ul_index *ix, uint8_t *r) { *r = ix->primary; return 1; }
EXPORT BOOL32 ULNativeIndexSchemaIsUniqueIndex(ul_index *ix, uint8_t *r) { *r = ix->unique_index; return 1; }
EXPORT BOOL32 ULNativeIndexSchemaIsUniqueKey(ul_index *ix, uint8_t *r) { *r = ix->unique_key; return 1; }

/* ---------- database schema: read live, so tables made later show ---------- */


EXPORT BOOL32 ULNativeConnGetSchema(ul_conn *c, void **ret)
{
	ul_dbschema *d = calloc(1, sizeof *d);
	d->conn = c;
	conn_retain(c);
	*ret = d;
	return 1;
}

EXPORT void ULNativeDatabaseSchemaClose(ul_dbschema *d) { if (d) { conn_release(d->conn); free(d); } }

static int count_of(ul_conn *c, const char *sql)
{
	sqlite3_stmt *st = query(c, sql, NULL);
	int n = st && sqlite3_step(st) == SQLITE_ROW ? sqlite3_column_int(st, 0) : 0;
	sqlite3_finalize(st);
	return n;
}

static BOOL32 nth_name(ul_conn *c, const char *sql, int id, wchar16 *sb, int32_t capacity, int notfound)
{
	sqlite3_stmt *st = query(c, sql, NULL);
	int ok = 0;
	if (st) {
		sqlite3_bind_int(st, 1, id - 1);
		if (sqlite3_step(st) == SQLITE_ROW) ok = copy_out((const char *)sqlite3_column_text(st, 0), sb, capacity);
		sqlite3_finalize(st);
	}
	if (!ok) { copy_out("", sb, capacity); ul_fail(c, notfound, NULL, NULL); }
	return ok;
}

EXPORT BOOL32 ULNativeDatabaseSchemaGetTableCount(ul_dbschema *d, int32_t *ret) { *ret = count_of(d->conn, "SELECT count(*) FROM SYSTABLE"); return 1; }
EXPORT BOOL32 ULNativeDatabaseSchemaGetTableName(ul_dbschema *d, int32_t id, wchar16 *sb, int32_t capacity)
{
	return nth_name(d->conn, "SELECT table_name FROM SYSTABLE ORDER BY object_id LIMIT 1 OFFSET ?", id, sb, capacity, SQLE_TABLE_NOT_FOUND);
}
EXPORT BOOL32 ULNativeDatabaseSchemaGetTableSchema(ul_dbschema *d, const wchar16 *name, void **ret)
{
	char *n = w2u(name);
	*ret = table_schema_load(d->conn, n);
	free(n);
	return *ret != NULL;
}
EXPORT BOOL32 ULNativeDatabaseSchemaGetPublicationCount(ul_dbschema *d, int32_t *ret) { *ret = count_of(d->conn, "SELECT count(*) FROM ulmeta_publications"); return 1; }
EXPORT BOOL32 ULNativeDatabaseSchemaGetPublicationName(ul_dbschema *d, int32_t id, wchar16 *sb, int32_t capacity)
{
	return nth_name(d->conn, "SELECT name FROM ulmeta_publications ORDER BY rowid LIMIT 1 OFFSET ?", id, sb, capacity, SQLE_PUBLICATION_NOT_FOUND);
}
EXPORT BOOL32 ULNativeDatabaseSchemaGetPublicationID(ul_dbschema *d, const wchar16 *name, int16_t *ret)
{
	char *n = w2u(name);
	sqlite3_stmt *st = query(d->conn, "SELECT (SELECT count(*) FROM ulmeta_publications q WHERE q.rowid <= p.rowid) FROM ulmeta_publications p WHERE p.name = ?", n);
	int ok = st && sqlite3_step(st) == SQLITE_ROW;
	*ret = ok ? sqlite3_column_int(st, 0) : 0;
	sqlite3_finalize(st);
	if (!ok) ul_fail(d->conn, SQLE_PUBLICATION_NOT_FOUND, n, NULL);
	free(n);
	return ok;
}
