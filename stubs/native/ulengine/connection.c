/* Stand-in for the native database engine of 002 (ulnetclient16.dll), which can't be had: the
 * database manager, connection strings, connections, errors and the SQL dialect. A database is
 * an SQLite file (WAL mode) with the engine's own tables (ulmeta_*): options, users and
 * publications. Conventions the managed side fixes: strings are UTF-16 and NUL-terminated,
 * output strings go into caller buffers of a given capacity, BOOL is 4 bytes, handles are
 * opaque pointers, and a failed call returns false with the error kept on the connection
 * (ConnGetErrorCode, ConnGetErrorParameter). */
#define _GNU_SOURCE
#include "ulengine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdarg.h>
#include <ctype.h>
#include <unistd.h>
#include <time.h>
#include <sys/time.h>

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static ul_conn *g_open; /* open connections, for ConnCount */

/* ---------- strings ---------- */

char *xstrdup(const char *s) { return s ? strdup(s) : NULL; }

char *xprintf(const char *fmt, ...)
{
	va_list ap;
	char *s = NULL;
	va_start(ap, fmt);
	if (vasprintf(&s, fmt, ap) < 0)
		s = NULL;
	va_end(ap);
	return s;
}

/* UTF-16 to a malloc'd UTF-8 string; NULL stays NULL. */
char *w2u(const wchar16 *w)
{
	if (!w)
		return NULL;
	size_t n = 0;
	while (w[n])
		n++;
	char *out = malloc(n * 3 + 1), *o = out;
	for (size_t i = 0; i < n; i++) {
		uint32_t cp = w[i];
		if (cp >= 0xD800 && cp < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
			cp = 0x10000 + ((cp - 0xD800) << 10) + (w[++i] - 0xDC00);
		if (cp < 0x80) *o++ = cp;
		else if (cp < 0x800) { *o++ = 0xC0 | cp >> 6; *o++ = 0x80 | (cp & 63); }
		else if (cp < 0x10000) { *o++ = 0xE0 | cp >> 12; *o++ = 0x80 | (cp >> 6 & 63); *o++ = 0x80 | (cp & 63); }
		else { *o++ = 0xF0 | cp >> 18; *o++ = 0x80 | (cp >> 12 & 63); *o++ = 0x80 | (cp >> 6 & 63); *o++ = 0x80 | (cp & 63); }
	}
	*o = 0;
	return out;
}

/* UTF-8 to UTF-16 into dst (capacity code units, NUL included when it fits); returns the
 * number of code units of the whole string, whether or not they fit. dst may be NULL. */
int u2w(const char *u, wchar16 *dst, int capacity)
{
	int n = 0;
	const unsigned char *s = (const unsigned char *)(u ? u : "");
	while (*s) {
		uint32_t cp;
		if (*s < 0x80) cp = *s++;
		else if ((*s & 0xE0) == 0xC0) { cp = (*s++ & 31) << 6; cp |= *s ? (*s++ & 63) : 0; }
		else if ((*s & 0xF0) == 0xE0) { cp = (*s++ & 15) << 12; if (*s) cp |= (*s++ & 63) << 6; if (*s) cp |= (*s++ & 63); }
		else { cp = (*s++ & 7) << 18; if (*s) cp |= (*s++ & 63) << 12; if (*s) cp |= (*s++ & 63) << 6; if (*s) cp |= (*s++ & 63); }
		if (cp >= 0x10000) {
			if (dst && n + 1 < capacity - 1) { dst[n] = 0xD800 + ((cp - 0x10000) >> 10); dst[n + 1] = 0xDC00 + ((cp - 0x10000) & 0x3FF); }
			n += 2;
		} else {
			if (dst && n < capacity - 1) dst[n] = cp;
			n++;
		}
	}
	if (dst && capacity > 0)
		dst[n < capacity - 1 ? n : capacity - 1] = 0;
	return n;
}

int u_wlen(const char *u) { return u2w(u, NULL, 0); }

/* Copies a string out into a caller buffer; false when it doesn't fit. */
int copy_out(const char *u, wchar16 *dst, int capacity)
{
	int n = u2w(u, dst, capacity);
	return n < capacity;
}

/* ---------- errors ---------- */

int ul_fail(ul_conn *c, int code, const char *p1, const char *p2)
{
	if (!c)
		return 0;
	c->err = code;
	c->nparams = 0;
	if (p1) snprintf(c->params[c->nparams++], sizeof c->params[0], "%s", p1);
	if (p2) snprintf(c->params[c->nparams++], sizeof c->params[0], "%s", p2);
	return 0;
}

void ul_ok(ul_conn *c)
{
	if (c) { c->err = SQLE_NOERROR; c->nparams = 0; }
}

/* The text between the first pair of double quotes, or after "prefix: ". */
static void quoted_name(const char *msg, const char *prefix, char *out, size_t size)
{
	const char *p = strstr(msg, prefix);
	out[0] = 0;
	if (p) {
		p += strlen(prefix);
		snprintf(out, size, "%s", p);
		char *e = strpbrk(out, " \"");
		if (e) *e = 0;
	}
}

/* Maps an SQLite failure to the engine's code. */
int ul_fail_sqlite(ul_conn *c, int rc)
{
	const char *msg = sqlite3_errmsg(c->db);
	char name[256];
	int ext = sqlite3_extended_errcode(c->db);
	if (ext == SQLITE_CONSTRAINT_PRIMARYKEY || ext == SQLITE_CONSTRAINT_ROWID) {
		quoted_name(msg, "failed: ", name, sizeof name);
		char *dot = strchr(name, '.'); if (dot) *dot = 0;
		return ul_fail(c, SQLE_PRIMARY_KEY_NOT_UNIQUE, name, NULL);
	}
	if (ext == SQLITE_CONSTRAINT_UNIQUE) {
		quoted_name(msg, "failed: ", name, sizeof name);
		char *dot = strchr(name, '.'); if (dot) *dot = 0;
		return ul_fail(c, SQLE_INDEX_NOT_UNIQUE, "", name);
	}
	if (ext == SQLITE_CONSTRAINT_NOTNULL) {
		quoted_name(msg, "failed: ", name, sizeof name);
		char *dot = strchr(name, '.');
		if (dot) { *dot = 0; return ul_fail(c, SQLE_COLUMN_CANNOT_BE_NULL, dot + 1, name); }
		return ul_fail(c, SQLE_COLUMN_CANNOT_BE_NULL, name, NULL);
	}
	if (ext == SQLITE_CONSTRAINT_FOREIGNKEY)
		return ul_fail(c, SQLE_INVALID_FOREIGN_KEY, "", "");
	if ((rc & 0xff) == SQLITE_BUSY || (rc & 0xff) == SQLITE_LOCKED)
		return ul_fail(c, SQLE_LOCKED, NULL, NULL);
	if (strncmp(msg, "no such table: ", 15) == 0)
		return ul_fail(c, SQLE_TABLE_NOT_FOUND, msg + 15, NULL);
	if (strncmp(msg, "no such column: ", 16) == 0)
		return ul_fail(c, SQLE_COLUMN_NOT_FOUND, msg + 16, NULL);
	if (strstr(msg, "syntax error") || strstr(msg, "incomplete input") || strstr(msg, "unrecognized token")) {
		const char *q = strchr(msg, '"');
		if (q) { snprintf(name, sizeof name, "%s", q + 1); char *e = strchr(name, '"'); if (e) *e = 0; }
		else snprintf(name, sizeof name, "%s", msg);
		return ul_fail(c, SQLE_SYNTAX_ERROR, name, NULL);
	}
	if (strstr(msg, "already exists"))
		return ul_fail(c, SQLE_SYNTAX_ERROR, msg, NULL);
	return ul_fail(c, SQLE_DATABASE_ERROR, msg, NULL);
}

/* ---------- connection strings ---------- */

typedef struct { int n; char **keys, **vals; } ul_connstr;

static void cs_add(ul_connstr *cs, const char *k, int klen, const char *v, int vlen)
{
	cs->keys = realloc(cs->keys, (cs->n + 1) * sizeof(char *));
	cs->vals = realloc(cs->vals, (cs->n + 1) * sizeof(char *));
	cs->keys[cs->n] = strndup(k, klen);
	cs->vals[cs->n] = strndup(v, vlen);
	cs->n++;
}

static void cs_free(ul_connstr *cs)
{
	for (int i = 0; i < cs->n; i++) { free(cs->keys[i]); free(cs->vals[i]); }
	free(cs->keys); free(cs->vals); free(cs);
}

/* "k=v;k='v;w'" into pairs; 0, or 4 (parse error) or 5 (unmatched quote). */
static int cs_parse(ul_connstr *cs, const char *s)
{
	while (*s) {
		while (*s == ';' || isspace((unsigned char)*s)) s++;
		if (!*s) break;
		const char *k = s;
		while (*s && *s != '=' && *s != ';') s++;
		if (*s != '=') return 4;
		const char *ke = s;
		while (ke > k && isspace((unsigned char)ke[-1])) ke--;
		if (ke == k) return 4;
		s++;
		while (*s == ' ' || *s == '\t') s++;
		const char *v, *ve;
		if (*s == '\'' || *s == '"') {
			char q = *s++;
			v = s;
			while (*s && *s != q) s++;
			if (!*s) return 5;
			ve = s++;
			while (*s && *s != ';') { if (!isspace((unsigned char)*s)) return 4; s++; }
		} else {
			v = s;
			while (*s && *s != ';') s++;
			ve = s;
			while (ve > v && isspace((unsigned char)ve[-1])) ve--;
		}
		cs_add(cs, k, ke - k, v, ve - v);
	}
	return 0;
}

static const char *cs_get(ul_connstr *cs, const char *key)
{
	for (int i = cs->n - 1; i >= 0; i--)
		if (strcasecmp(cs->keys[i], key) == 0)
			return cs->vals[i];
	return NULL;
}

static const char *cs_get_any(ul_connstr *cs, const char *const *keys)
{
	for (; *keys; keys++) {
		const char *v = cs_get(cs, *keys);
		if (v && *v) return v;
	}
	return NULL;
}

void *connstr_parse(const char *text)
{
	ul_connstr *cs = calloc(1, sizeof *cs);
	if (cs_parse(cs, text ? text : "")) { cs_free(cs); return NULL; }
	return cs;
}
const char *connstr_get(void *cs, const char *key) { return cs ? cs_get(cs, key) : NULL; }
void connstr_free(void *cs) { if (cs) cs_free(cs); }

EXPORT void *ULNativeConnStringCreate(const wchar16 *connString, int *ecode)
{
	ul_connstr *cs = calloc(1, sizeof *cs);
	char *s = w2u(connString);
	int rc = cs_parse(cs, s ? s : "");
	free(s);
	*ecode = rc;
	if (rc) { cs_free(cs); return NULL; }
	return cs;
}

EXPORT void ULNativeConnStringDestroy(void *obj) { if (obj) cs_free(obj); }

static char *cs_full(ul_connstr *cs)
{
	size_t size = 1;
	for (int i = 0; i < cs->n; i++) size += strlen(cs->keys[i]) + strlen(cs->vals[i]) + 4;
	char *out = calloc(1, size);
	for (int i = 0; i < cs->n; i++) {
		if (i) strcat(out, ";");
		strcat(out, cs->keys[i]);
		strcat(out, "=");
		int quote = strchr(cs->vals[i], ';') != NULL || (cs->vals[i][0] && isspace((unsigned char)cs->vals[i][0]));
		if (quote) strcat(out, "'");
		strcat(out, cs->vals[i]);
		if (quote) strcat(out, "'");
	}
	return out;
}

EXPORT int32_t ULNativeConnStringGetFullString(void *obj, wchar16 *sb, int32_t capacity)
{
	char *s = cs_full(obj);
	int n = u2w(s, sb, sb ? capacity : 0);
	free(s);
	return n;
}

EXPORT BOOL32 ULNativeConnStringGetItem(void *obj, const wchar16 *name, wchar16 *value, int32_t capacity)
{
	char *k = w2u(name);
	const char *v = cs_get(obj, k);
	free(k);
	if (!v) return 0;
	return copy_out(v, value, capacity);
}

EXPORT BOOL32 ULNativeConnStringAppendItem(void *obj, const wchar16 *name, const wchar16 *value)
{
	char *k = w2u(name), *v = w2u(value);
	cs_add(obj, k, strlen(k), v ? v : "", v ? strlen(v) : 0);
	free(k); free(v);
	return 1;
}

/* The database file that a connection string names. */
static char *cs_file(ul_connstr *cs)
{
	static const char *const files[] = { "dbf", "nt_file", "file_name", "ce_file", NULL };
	const char *f = cs_get_any(cs, files);
	if (f) return strdup(f);
	const char *dbn = cs_get(cs, "dbn");
	if (dbn && *dbn) return xprintf("%s.udb", dbn);
	return NULL;
}

/* ---------- SQL functions and the dialect ---------- */

static void now_text(int utc, char *out, size_t size, int what)
{
	struct timeval tv;
	struct tm tm;
	gettimeofday(&tv, NULL);
	if (utc) gmtime_r(&tv.tv_sec, &tm); else localtime_r(&tv.tv_sec, &tm);
	int ms = tv.tv_usec / 1000;
	if (what == 1) snprintf(out, size, "%04d-%02d-%02d", tm.tm_year + 1900, tm.tm_mon + 1, tm.tm_mday);
	else if (what == 2) snprintf(out, size, "%02d:%02d:%02d.%03d", tm.tm_hour, tm.tm_min, tm.tm_sec, ms);
	else snprintf(out, size, "%04d-%02d-%02d %02d:%02d:%02d.%03d", tm.tm_year + 1900, tm.tm_mon + 1, tm.tm_mday, tm.tm_hour, tm.tm_min, tm.tm_sec, ms);
}

static void fn_now(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
	char buf[40];
	intptr_t what = (intptr_t)sqlite3_user_data(ctx);
	now_text(what == 3, buf, sizeof buf, what == 3 ? 0 : (int)what);
	sqlite3_result_text(ctx, buf, -1, SQLITE_TRANSIENT);
}

static void fn_newid(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
	uint8_t b[16];
	sqlite3_randomness(16, b);
	b[7] = (b[7] & 0x0F) | 0x40; /* version 4, in the framework's byte order */
	b[8] = (b[8] & 0x3F) | 0x80;
	sqlite3_result_blob(ctx, b, 16, SQLITE_TRANSIENT);
}

/* DEFAULT AUTOINCREMENT: one more than the column's largest value; GLOBAL AUTOINCREMENT takes
 * its values from the partition of the database's global_database_id. */
static void fn_autoinc(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
	ul_conn *c = sqlite3_user_data(ctx);
	const char *t = (const char *)sqlite3_value_text(argv[0]);
	const char *col = (const char *)sqlite3_value_text(argv[1]);
	int64_t lo = 0, hi = INT64_MAX;
	if (argc > 2) {
		int64_t part = sqlite3_value_int64(argv[2]), gid = 0;
		sqlite3_stmt *st;
		if (sqlite3_prepare_v2(c->db, "SELECT value FROM ulmeta_options WHERE name='global_database_id'", -1, &st, NULL) == SQLITE_OK) {
			if (sqlite3_step(st) == SQLITE_ROW) gid = sqlite3_column_int64(st, 0);
			sqlite3_finalize(st);
		}
		lo = gid * part;
		hi = lo + part;
	}
	char *sql = sqlite3_mprintf("SELECT max(\"%w\") FROM \"%w\" WHERE \"%w\" > %lld AND \"%w\" <= %lld", col, t, col, (long long)lo, col, (long long)hi);
	sqlite3_stmt *st;
	int64_t next = lo + 1;
	if (sqlite3_prepare_v2(c->db, sql, -1, &st, NULL) == SQLITE_OK) {
		if (sqlite3_step(st) == SQLITE_ROW && sqlite3_column_type(st, 0) != SQLITE_NULL)
			next = sqlite3_column_int64(st, 0) + 1;
		sqlite3_finalize(st);
	}
	sqlite3_free(sql);
	c->last_identity = next;
	sqlite3_result_int64(ctx, next);
}

/* A column default as the engine's SQL writes it (the functions below stand for its keywords). */
const char *default_shown(const char *d)
{
	if (!d) return NULL;
	const char *a = strstr(d, "ul_autoinc(");
	if (a) return strchr(strchr(a, ',') + 1, ',') ? "global autoincrement" : "autoincrement";
	return strstr(d, "ul_utcnow()") ? "current utc timestamp" : strstr(d, "ul_now()") ? "current timestamp"
		: strstr(d, "ul_today()") ? "current date" : strstr(d, "ul_time()") ? "current time"
		: strstr(d, "ul_newid()") ? "newid()" : d;
}

static void fn_default(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
	const char *shown = default_shown((const char *)sqlite3_value_text(argv[0]));
	if (shown) sqlite3_result_text(ctx, shown, -1, SQLITE_TRANSIENT); else sqlite3_result_null(ctx);
}

static int is_ident(char ch) { return isalnum((unsigned char)ch) || ch == '_' || ch == '$' || ch == '#' || ch == '@'; }

/* Case-insensitive match of a run of words separated by blanks at s; returns its length. */
static int words_at(const char *s, const char *words)
{
	const char *p = s;
	if (p > s && is_ident(p[-1])) return 0;
	while (*words) {
		if (*words == ' ') {
			if (!isspace((unsigned char)*p)) return 0;
			while (isspace((unsigned char)*p)) p++;
			words++;
			continue;
		}
		if (tolower((unsigned char)*p) != tolower((unsigned char)*words)) return 0;
		p++; words++;
	}
	return is_ident(*p) ? 0 : (int)(p - s);
}

typedef struct { char *s; size_t len, cap; } buf_t;
static void buf_put(buf_t *b, const char *s, size_t n)
{
	if (b->len + n + 1 > b->cap) { b->cap = (b->len + n + 1) * 2; b->s = realloc(b->s, b->cap); }
	memcpy(b->s + b->len, s, n);
	b->len += n;
	b->s[b->len] = 0;
}
static void buf_puts(buf_t *b, const char *s) { buf_put(b, s, strlen(s)); }

/* The name at s (quoted or not) into out; returns the characters read. */
static int read_name(const char *s, char *out, size_t size)
{
	const char *p = s;
	while (isspace((unsigned char)*p)) p++;
	size_t n = 0;
	if (*p == '"' || *p == '[' || *p == '`') {
		char close = *p == '[' ? ']' : *p;
		p++;
		while (*p && *p != close) { if (n + 1 < size) out[n++] = *p; p++; }
		if (*p) p++;
	} else {
		while (is_ident(*p) || *p == '.') { if (n + 1 < size) out[n++] = *p; p++; }
	}
	out[n] = 0;
	return p - s;
}

/* Whether owner.name (owner of length n) names a table or view under an owner, which the
 * engine ignores: name is one of the database's tables and owner is no schema of SQLite's. */
static int owned_table(ul_conn *c, const char *owner, size_t n, const char *name)
{
	if ((n == 4 && strncasecmp(owner, "main", 4) == 0) || (n == 4 && strncasecmp(owner, "temp", 4) == 0)) return 0;
	size_t len = 0;
	while (is_ident(name[len])) len++;
	sqlite3_stmt *st;
	if (sqlite3_prepare_v2(c->db, "SELECT 1 FROM sqlite_master WHERE type IN ('table', 'view') AND name = ?1 COLLATE NOCASE", -1, &st, NULL) != SQLITE_OK) return 0;
	sqlite3_bind_text(st, 1, name, (int)len, SQLITE_TRANSIENT);
	int found = sqlite3_step(st) == SQLITE_ROW;
	sqlite3_finalize(st);
	return found;
}

static char *option_get(ul_conn *c, const char *name);

/* Whether s starts a list of numbers only, such as "(7, -1.5)". */
static int numbers_list(const char *s)
{
	while (isspace((unsigned char)*s)) s++;
	if (*s != '(') return 0;
	do {
		for (s++; isspace((unsigned char)*s); s++) ;
		if (*s == '-' || *s == '+') s++;
		if (!isdigit((unsigned char)*s)) return 0;
		while (isdigit((unsigned char)*s) || *s == '.') s++;
		while (isspace((unsigned char)*s)) s++;
	} while (*s == ',');
	return *s == ')';
}

/* Rewrites what SQLite can't read: CURRENT TIMESTAMP/DATE/TIME, NEWID(), TOP n [START AT m],
 * DEFAULT [GLOBAL] AUTOINCREMENT in CREATE TABLE, owners before table names, and publications
 * (returned in *special for the engine to run). In a database created with case=ignore, the
 * character columns of a new table compare ignoring case. Quoted text stays as it is. */
char *translate_sql(ul_conn *c, const char *sql, char **special)
{
	*special = NULL;
	const char *p = sql;
	while (isspace((unsigned char)*p)) p++;
	if (words_at(p, "create publication") || words_at(p, "drop publication")) {
		*special = strdup(p);
		return strdup("SELECT 1 WHERE 0");
	}
	buf_t b = { 0 };
	char table[256] = "", column[256] = "";
	int create_table = 0, depth = 0, at_col_start = 0, char_col = 0, nocase = 0, between = 0;
	long long top = -1, start = 1;
	int n = words_at(p, "create table");
	if (n) {
		create_table = 1;
		char *cs = option_get(c, "case");
		nocase = cs && strcasecmp(cs, "ignore") == 0;
		free(cs);
		buf_put(&b, p, n);
		p += n;
		const char *q = p;
		while (isspace((unsigned char)*q)) q++;
		if (words_at(q, "if not exists")) { int m = words_at(q, "if not exists"); buf_put(&b, p, q + m - p); p = q + m; }
		int m = read_name(p, table, sizeof table);
		buf_put(&b, p, m);
		p += m;
	}
	while (*p) {
		if (*p == '\'' || *p == '"' || *p == '[') {
			char close = *p == '[' ? ']' : *p;
			const char *q = p + 1;
			while (*q && !(*q == close && q[1] != close)) q += (*q == close) ? 2 : 1;
			if (*q) q++;
			if (create_table && at_col_start && *p != '\'') {
				char name[256];
				read_name(p, name, sizeof name);
				snprintf(column, sizeof column, "%s", name);
				at_col_start = 0;
			}
			buf_put(&b, p, q - p);
			p = q;
			continue;
		}
		if (create_table) {
			if ((*p == ')' && depth == 1) || (*p == ',' && depth == 1)) {
				if (nocase && char_col) buf_puts(&b, " COLLATE NOCASE");
				char_col = 0;
			}
			if (*p == '(') { depth++; if (depth == 1) at_col_start = 1; buf_put(&b, p, 1); p++; continue; }
			if (*p == ')') { depth--; buf_put(&b, p, 1); p++; continue; }
			if (*p == ',' && depth == 1) { at_col_start = 1; buf_put(&b, p, 1); p++; continue; }
			if (depth == 1 && !at_col_start && is_ident(*p) && !is_ident(p[-1])) {
				const char *q = p;
				while (is_ident(*q)) q++;
				for (const char *w = p; w + 4 <= q; w++)
					if (strncasecmp(w, "char", 4) == 0 || strncasecmp(w, "text", 4) == 0) char_col = 1;
			}
			if (at_col_start && is_ident(*p)) {
				char name[256];
				int m = read_name(p, name, sizeof name);
				snprintf(column, sizeof column, "%s", name);
				at_col_start = 0;
				buf_put(&b, p, m);
				p += m;
				continue;
			}
			if ((n = words_at(p, "default autoincrement"))) {
				char *r = sqlite3_mprintf("DEFAULT (ul_autoinc('%q', '%q'))", table, column);
				buf_puts(&b, r); sqlite3_free(r);
				p += n;
				continue;
			}
			if ((n = words_at(p, "default global autoincrement"))) {
				p += n;
				long long part = 1LL << 32;
				const char *q = p;
				while (isspace((unsigned char)*q)) q++;
				if (*q == '(') { part = strtoll(q + 1, (char **)&q, 10); while (*q && *q != ')') q++; if (*q) q++; p = q; }
				char *r = sqlite3_mprintf("DEFAULT (ul_autoinc('%q', '%q', %lld))", table, column, part);
				buf_puts(&b, r); sqlite3_free(r);
				continue;
			}
		}
		if ((n = words_at(p, "current utc timestamp"))) { buf_puts(&b, "(ul_utcnow())"); p += n; continue; }
		if ((n = words_at(p, "current timestamp"))) { buf_puts(&b, "(ul_now())"); p += n; continue; }
		if ((n = words_at(p, "current date"))) { buf_puts(&b, "(ul_today())"); p += n; continue; }
		if ((n = words_at(p, "current time"))) { buf_puts(&b, "(ul_time())"); p += n; continue; }
		if ((n = words_at(p, "newid")) && p[n] == '(') { buf_puts(&b, "ul_newid"); p += n; continue; }
		if (!create_table && (n = words_at(p, "top"))) {
			const char *q = p + n;
			char *e;
			long long v = strtoll(q, &e, 10);
			if (e != q) {
				top = v;
				q = e;
				while (isspace((unsigned char)*q)) q++;
				int m = words_at(q, "start at");
				if (m) { start = strtoll(q + m, &e, 10); q = e; }
				p = q;
				continue;
			}
		}
		if (!create_table && (isdigit((unsigned char)*p) || ((*p == '-' || *p == '+') && isdigit((unsigned char)p[1])))
			&& (p == sql || !(is_ident(p[-1]) || p[-1] == '.'))) {
			/* A number compared with a value (by an operator or BETWEEN): the engine converts the
			 * value (a string) to a number, as SQLite does for an operand of NUMERIC affinity. */
			const char *q = p + !isdigit((unsigned char)*p), *r;
			while (isdigit((unsigned char)*q) || *q == '.') q++;
			size_t k = b.len;
			while (k && isspace((unsigned char)b.s[k - 1])) k--;
			for (r = q; isspace((unsigned char)*r); r++) ;
			int before = k && strchr("=<>", b.s[k - 1]), after = *r && strchr("=<>!", *r) && isdigit((unsigned char)*p);
			if (k >= 7 && (k == 7 || !is_ident(b.s[k - 8])) && words_at(b.s + k - 7, "between")) before = between = 1;
			else if (between && k >= 4 && !is_ident(b.s[k - 4]) && words_at(b.s + k - 3, "and")) before = 1, between = 0;
			if (!is_ident(*q) && (before || after)) {
				buf_puts(&b, "CAST(");
				buf_put(&b, p, q - p);
				buf_puts(&b, " AS NUMERIC)");
				p = q;
				continue;
			}
		}
		if (!create_table && (p == sql || !is_ident(p[-1])) && ((n = words_at(p, "in")) || (n = words_at(p, "not in")))
			&& numbers_list(p + n)) {
			/* A value looked for in a list of numbers written in the statement is converted to a
			 * number, as for a comparison ("+" binds tighter than IN). */
			buf_puts(&b, " + 0 ");
			buf_put(&b, p, n);
			p += n;
			continue;
		}
		if (!create_table && is_ident(*p) && !isdigit((unsigned char)*p) && (p == sql || p[-1] != '.')) {
			const char *q = p;
			while (is_ident(*q)) q++;
			if (*q == '.' && is_ident(q[1]) && owned_table(c, p, q - p, q + 1)) p = q + 1;
			else { buf_put(&b, p, q - p); p = q; }
			continue;
		}
		buf_put(&b, p, 1);
		p++;
	}
	if (!b.s) buf_puts(&b, "");
	if (top >= 0) {
		while (b.len && (isspace((unsigned char)b.s[b.len - 1]) || b.s[b.len - 1] == ';')) b.s[--b.len] = 0;
		char tail[64];
		snprintf(tail, sizeof tail, " LIMIT %lld OFFSET %lld", top, start > 0 ? start - 1 : 0);
		buf_puts(&b, tail);
	}
	return b.s;
}

/* ---------- database manager ---------- */

static const char *const meta_sql =
	"PRAGMA journal_mode=WAL;"
	"CREATE TABLE IF NOT EXISTS ulmeta_options (name TEXT PRIMARY KEY COLLATE NOCASE, value TEXT);"
	"CREATE TABLE IF NOT EXISTS ulmeta_users (name TEXT PRIMARY KEY COLLATE NOCASE, pwd TEXT);"
	"CREATE TABLE IF NOT EXISTS ulmeta_publications (name TEXT PRIMARY KEY COLLATE NOCASE, tables TEXT);"
	"CREATE TABLE IF NOT EXISTS ulmeta_changes (tbl TEXT COLLATE NOCASE, row INTEGER, op TEXT);";

static int file_exists(const char *f) { return f && access(f, F_OK) == 0; }

static void set_code(int32_t *code, wchar16 *parms, int value, const char *p)
{
	*code = value;
	if (parms) u2w(p ? p : "", parms, 128);
}

EXPORT BOOL32 ULNativeDBMgrCreateDatabase(const wchar16 *connParms, const wchar16 *createParms, int32_t *code, wchar16 *parms)
{
	ul_connstr cs = { 0 }, cp = { 0 };
	char *s = w2u(connParms), *t = w2u(createParms);
	int bad = cs_parse(&cs, s) || cs_parse(&cp, t);
	char *file = bad ? NULL : cs_file(&cs);
	BOOL32 ok = 0;
	if (!file) set_code(code, parms, SQLE_DATABASE_NOT_CREATED, s);
	else if (file_exists(file)) set_code(code, parms, SQLE_DATABASE_NOT_CREATED, file);
	else {
		sqlite3 *db;
		if (sqlite3_open_v2(file, &db, SQLITE_OPEN_READWRITE | SQLITE_OPEN_CREATE, NULL) != SQLITE_OK) {
			set_code(code, parms, SQLE_CANNOT_ACCESS_FILE, file);
		} else {
			sqlite3_exec(db, meta_sql, NULL, NULL, NULL);
			sqlite3_exec(db, "BEGIN", NULL, NULL, NULL);
			sqlite3_stmt *st;
			sqlite3_prepare_v2(db, "INSERT OR REPLACE INTO ulmeta_options VALUES (?, ?)", -1, &st, NULL);
			for (int i = 0; i < cp.n; i++) {
				sqlite3_bind_text(st, 1, cp.keys[i], -1, SQLITE_TRANSIENT);
				sqlite3_bind_text(st, 2, cp.vals[i], -1, SQLITE_TRANSIENT);
				sqlite3_step(st); sqlite3_reset(st);
			}
			sqlite3_finalize(st);
			const char *uid = cs_get(&cs, "uid"), *pwd = cs_get(&cs, "pwd");
			sqlite3_prepare_v2(db, "INSERT INTO ulmeta_users VALUES (?, ?)", -1, &st, NULL);
			sqlite3_bind_text(st, 1, uid && *uid ? uid : "DBA", -1, SQLITE_TRANSIENT);
			sqlite3_bind_text(st, 2, pwd ? pwd : "sql", -1, SQLITE_TRANSIENT);
			sqlite3_step(st);
			sqlite3_finalize(st);
			ok = sqlite3_exec(db, "COMMIT", NULL, NULL, NULL) == SQLITE_OK;
			sqlite3_close(db);
			if (ok) set_code(code, parms, SQLE_NOERROR, NULL);
			else set_code(code, parms, SQLE_DATABASE_NOT_CREATED, file);
		}
	}
	for (int i = 0; i < cs.n; i++) { free(cs.keys[i]); free(cs.vals[i]); }
	for (int i = 0; i < cp.n; i++) { free(cp.keys[i]); free(cp.vals[i]); }
	free(cs.keys); free(cs.vals); free(cp.keys); free(cp.vals);
	free(s); free(t); free(file);
	return ok;
}

EXPORT BOOL32 ULNativeDBMgrDropDatabase(const wchar16 *connParms, int32_t *code, wchar16 *parms)
{
	ul_connstr *cs = ULNativeConnStringCreate(connParms, code);
	char *file = cs ? cs_file(cs) : NULL;
	BOOL32 ok = 0;
	if (!file || !file_exists(file)) set_code(code, parms, SQLE_ULTRALITE_DATABASE_NOT_FOUND, file);
	else if (unlink(file) != 0) set_code(code, parms, SQLE_DROP_DATABASE_FAILED, file);
	else {
		char *aux = xprintf("%s-wal", file); unlink(aux); free(aux);
		aux = xprintf("%s-shm", file); unlink(aux); free(aux);
		set_code(code, parms, SQLE_NOERROR, NULL);
		ok = 1;
	}
	if (cs) cs_free(cs);
	free(file);
	return ok;
}

static int is_ul_database(sqlite3 *db)
{
	sqlite3_stmt *st;
	int ok = sqlite3_prepare_v2(db, "SELECT count(*) FROM ulmeta_options", -1, &st, NULL) == SQLITE_OK
		&& sqlite3_step(st) == SQLITE_ROW;
	sqlite3_finalize(st);
	return ok;
}

static int integrity_ok(sqlite3 *db)
{
	sqlite3_stmt *st;
	int ok = sqlite3_prepare_v2(db, "PRAGMA integrity_check", -1, &st, NULL) == SQLITE_OK
		&& sqlite3_step(st) == SQLITE_ROW && strcmp((const char *)sqlite3_column_text(st, 0), "ok") == 0;
	sqlite3_finalize(st);
	return ok;
}

EXPORT BOOL32 ULNativeDBMgrValidateDatabase(const wchar16 *connParms, int32_t how, int32_t *code, wchar16 *parms)
{
	ul_connstr *cs = ULNativeConnStringCreate(connParms, code);
	char *file = cs ? cs_file(cs) : NULL;
	BOOL32 ok = 0;
	sqlite3 *db = NULL;
	if (!file || !file_exists(file)) set_code(code, parms, SQLE_ULTRALITE_DATABASE_NOT_FOUND, file);
	else if (sqlite3_open_v2(file, &db, SQLITE_OPEN_READONLY, NULL) != SQLITE_OK || !is_ul_database(db)) set_code(code, parms, SQLE_FILE_NOT_DB, file);
	else if (!integrity_ok(db)) set_code(code, parms, SQLE_DATABASE_ERROR, file);
	else { set_code(code, parms, SQLE_NOERROR, NULL); ok = 1; }
	if (db) sqlite3_close(db);
	if (cs) cs_free(cs);
	free(file);
	return ok;
}

/* ---------- connections ---------- */

/* Each view's body is a subquery that SQLite doesn't flatten (LIMIT -1): flattened into an ordered
 * query that joins them several times, SQLite 3.40 loses its rows. */
static const char *const catalog_sql =
	"CREATE TEMP VIEW SYSTABLE AS SELECT * FROM ( SELECT rowid AS object_id, name AS table_name, 'base' AS table_type, 'normal' AS sync_type"
	" FROM main.sqlite_schema WHERE type = 'table' AND name NOT LIKE 'sqlite\\_%' ESCAPE '\\' AND name NOT LIKE 'ulmeta\\_%' ESCAPE '\\') LIMIT -1;"
	"CREATE TEMP VIEW SYSCOLUMN AS SELECT * FROM ( SELECT t.object_id AS table_id, c.cid + 1 AS object_id, c.name AS column_name,"
	" ul_default(c.dflt_value) AS \"default\", CASE WHEN c.\"notnull\" OR c.pk THEN 'N' ELSE 'Y' END AS nulls"
	" FROM SYSTABLE t, pragma_table_info(t.table_name) c) LIMIT -1;"
	"CREATE TEMP VIEW ulrowidpk AS SELECT * FROM ( SELECT t.object_id AS table_id, c.cid AS cid FROM SYSTABLE t, pragma_table_info(t.table_name) c"
	" WHERE c.pk = 1 AND upper(c.type) = 'INTEGER' AND (SELECT count(*) FROM pragma_table_info(t.table_name) k WHERE k.pk > 0) = 1) LIMIT -1;"
	"CREATE TEMP VIEW SYSINDEX AS SELECT * FROM ("
	" SELECT t.object_id AS table_id, i.seq + 1 AS object_id, CASE WHEN i.origin = 'pk' THEN 'primary' ELSE i.name END AS index_name,"
	" CASE WHEN i.origin = 'pk' THEN 'primary' WHEN i.\"unique\" THEN 'unique' ELSE 'index' END AS type,"
	" NULL AS primary_table_id, NULL AS primary_index_id"
	" FROM SYSTABLE t, pragma_index_list(t.table_name) i"
	" UNION ALL SELECT r.table_id, 0, 'primary', 'primary', NULL, NULL FROM ulrowidpk r"
	" UNION ALL SELECT t.object_id, 1000 + f.id, 'fk_' || f.\"table\" || '_' || f.id, 'foreign',"
	" p.object_id, coalesce((SELECT k.seq + 1 FROM pragma_index_list(f.\"table\") k WHERE k.origin = 'pk'), 0)"
	" FROM SYSTABLE t, pragma_foreign_key_list(t.table_name) f, SYSTABLE p WHERE f.seq = 0 AND p.table_name = f.\"table\" COLLATE NOCASE) LIMIT -1;"
	"CREATE TEMP VIEW SYSIXCOL AS SELECT * FROM ("
	" SELECT t.object_id AS table_id, i.seq + 1 AS index_id, x.seqno AS sequence, x.cid + 1 AS column_id, CASE WHEN x.\"desc\" THEN 'D' ELSE 'A' END AS \"order\""
	" FROM SYSTABLE t, pragma_index_list(t.table_name) i, pragma_index_xinfo(i.name) x WHERE x.key = 1"
	" UNION ALL SELECT r.table_id, 0, 0, r.cid + 1, 'A' FROM ulrowidpk r"
	" UNION ALL SELECT t.object_id, 1000 + f.id, coalesce((SELECT k.seqno FROM pragma_index_list(f.\"table\") p, pragma_index_xinfo(p.name) k"
	" WHERE p.origin = 'pk' AND k.key = 1 AND k.name = f.\"to\" COLLATE NOCASE), f.seq), c.cid + 1, 'A'"
	" FROM SYSTABLE t, pragma_foreign_key_list(t.table_name) f, pragma_table_info(t.table_name) c WHERE c.name = f.\"from\") LIMIT -1;";

static void conn_register(ul_conn *c)
{
	sqlite3_create_function(c->db, "ul_now", 0, SQLITE_UTF8, (void *)0, fn_now, NULL, NULL);
	sqlite3_create_function(c->db, "ul_today", 0, SQLITE_UTF8, (void *)1, fn_now, NULL, NULL);
	sqlite3_create_function(c->db, "ul_time", 0, SQLITE_UTF8, (void *)2, fn_now, NULL, NULL);
	sqlite3_create_function(c->db, "ul_utcnow", 0, SQLITE_UTF8, (void *)3, fn_now, NULL, NULL);
	sqlite3_create_function(c->db, "ul_newid", 0, SQLITE_UTF8, NULL, fn_newid, NULL, NULL);
	sqlite3_create_function(c->db, "ul_autoinc", 2, SQLITE_UTF8, c, fn_autoinc, NULL, NULL);
	sqlite3_create_function(c->db, "ul_autoinc", 3, SQLITE_UTF8, c, fn_autoinc, NULL, NULL);
	sqlite3_create_function(c->db, "ul_default", 1, SQLITE_UTF8, NULL, fn_default, NULL, NULL);
	sqlite3_busy_timeout(c->db, 10000);
	sqlite3_exec(c->db, "PRAGMA foreign_keys=ON;", NULL, NULL, NULL);
	sqlite3_exec(c->db, catalog_sql, NULL, NULL, NULL);
	sync_track_tables(c);
}

void conn_retain(ul_conn *c)
{
	pthread_mutex_lock(&g_lock);
	c->refs++;
	pthread_mutex_unlock(&g_lock);
}

void conn_release(ul_conn *c)
{
	pthread_mutex_lock(&g_lock);
	int last = --c->refs == 0;
	pthread_mutex_unlock(&g_lock);
	if (last) {
		sqlite3_close_v2(c->db);
		free(c->file); free(c->user);
		free(c);
	}
}

/* Writes run in a transaction that ConnCommit or ConnRollback ends; reads see what others
 * committed. */
int conn_begin_write(ul_conn *c)
{
	if (c->in_txn)
		return 1;
	int rc = sqlite3_exec(c->db, "BEGIN IMMEDIATE", NULL, NULL, NULL);
	if (rc != SQLITE_OK)
		return ul_fail_sqlite(c, rc);
	c->in_txn = 1;
	return 1;
}

EXPORT void *ULNativeConnOpen(void *connOpts, int32_t *code, wchar16 *parms)
{
	ul_connstr *cs = connOpts;
	char *file = cs ? cs_file(cs) : NULL;
	if (!file || !file_exists(file)) {
		set_code(code, parms, SQLE_ULTRALITE_DATABASE_NOT_FOUND, file ? file : "");
		free(file);
		return NULL;
	}
	ul_conn *c = calloc(1, sizeof *c);
	c->file = file;
	c->refs = 1;
	pthread_mutex_init(&c->lock, NULL);
	if (sqlite3_open_v2(file, &c->db, SQLITE_OPEN_READWRITE | SQLITE_OPEN_FULLMUTEX, NULL) != SQLITE_OK || !is_ul_database(c->db)) {
		set_code(code, parms, SQLE_FILE_NOT_DB, file);
		conn_release(c);
		return NULL;
	}
	const char *uid = cs_get(cs, "uid"), *pwd = cs_get(cs, "pwd");
	if (!uid) uid = cs_get(cs, "userid");
	if (!uid) uid = cs_get(cs, "user id");
	if (!pwd) pwd = cs_get(cs, "password");
	c->user = strdup(uid && *uid ? uid : "DBA");
	sqlite3_stmt *st;
	int valid = 0;
	if (sqlite3_prepare_v2(c->db, "SELECT pwd FROM ulmeta_users WHERE name = ?", -1, &st, NULL) == SQLITE_OK) {
		sqlite3_bind_text(st, 1, c->user, -1, SQLITE_TRANSIENT);
		if (sqlite3_step(st) == SQLITE_ROW)
			valid = strcmp((const char *)sqlite3_column_text(st, 0), pwd ? pwd : "sql") == 0;
		sqlite3_finalize(st);
	}
	/* A database key, once set, must be given. */
	if (valid && sqlite3_prepare_v2(c->db, "SELECT value FROM ulmeta_options WHERE name = 'ulmeta_key'", -1, &st, NULL) == SQLITE_OK) {
		if (sqlite3_step(st) == SQLITE_ROW) {
			const char *key = cs_get(cs, "dbkey");
			if (!key) key = cs_get(cs, "key");
			valid = key && strcmp(key, (const char *)sqlite3_column_text(st, 0)) == 0;
		}
		sqlite3_finalize(st);
	}
	if (!valid) {
		set_code(code, parms, SQLE_INVALID_LOGON, NULL);
		conn_release(c);
		return NULL;
	}
	conn_register(c);
	pthread_mutex_lock(&g_lock);
	c->next_open = g_open;
	g_open = c;
	pthread_mutex_unlock(&g_lock);
	set_code(code, parms, SQLE_NOERROR, NULL);
	return c;
}

EXPORT void ULNativeConnClose(ul_conn *c, int32_t *code, wchar16 *parms)
{
	if (!c) return;
	if (c->in_txn) sqlite3_exec(c->db, "ROLLBACK", NULL, NULL, NULL);
	c->in_txn = 0;
	c->closed = 1;
	pthread_mutex_lock(&g_lock);
	for (ul_conn **p = &g_open; *p; p = &(*p)->next_open)
		if (*p == c) { *p = c->next_open; break; }
	pthread_mutex_unlock(&g_lock);
	notifications_conn_closed(c);
	if (code) set_code(code, parms, SQLE_NOERROR, NULL);
	conn_release(c);
}

EXPORT int32_t ULNativeConnGetErrorCode(ul_conn *c) { return c ? c->err : SQLE_NOERROR; }
EXPORT int32_t ULNativeConnGetErrorParameterCount(ul_conn *c) { return c ? c->nparams : 0; }
EXPORT void ULNativeConnGetErrorParameter(ul_conn *c, int32_t index, wchar16 *sb, int32_t capacity)
{
	u2w(c && index >= 0 && index < c->nparams ? c->params[index] : "", sb, capacity);
}
EXPORT int32_t ULNativeConnGetSQLCount(ul_conn *c) { return c ? c->sqlcount : 0; }

EXPORT BOOL32 ULNativeConnCommit(ul_conn *c)
{
	ul_ok(c);
	if (c->in_txn) {
		int rc = sqlite3_exec(c->db, "COMMIT", NULL, NULL, NULL);
		if (rc != SQLITE_OK) return ul_fail_sqlite(c, rc);
	}
	c->in_txn = 0;
	c->sqlcount = 0;
	return 1;
}

EXPORT BOOL32 ULNativeConnRollback(ul_conn *c)
{
	ul_ok(c);
	if (c->in_txn) sqlite3_exec(c->db, "ROLLBACK", NULL, NULL, NULL);
	c->in_txn = 0;
	c->sqlcount = 0;
	return 1;
}

EXPORT BOOL32 ULNativeConnGetLastIdentity(ul_conn *c, uint64_t *val)
{
	ul_ok(c);
	*val = c->last_identity;
	return 1;
}

EXPORT BOOL32 ULNativeConnGetNewUUID(ul_conn *c, uint8_t *uuid)
{
	ul_ok(c);
	sqlite3_randomness(16, uuid);
	uuid[7] = (uuid[7] & 0x0F) | 0x40;
	uuid[8] = (uuid[8] & 0x3F) | 0x80;
	return 1;
}

/* Percent of the global autoincrement partitions used so far. */
EXPORT BOOL32 ULNativeConnGlobalAutoIncrementUsage(ul_conn *c, int16_t *val)
{
	ul_ok(c);
	*val = 0;
	sqlite3_stmt *st;
	if (sqlite3_prepare_v2(c->db, "SELECT t.table_name, k.name, k.dflt_value FROM SYSTABLE t, pragma_table_info(t.table_name) k"
			" WHERE k.dflt_value LIKE '%ul_autoinc(%,%,%'", -1, &st, NULL) != SQLITE_OK)
		return 1;
	int64_t gid = 0;
	sqlite3_stmt *g;
	if (sqlite3_prepare_v2(c->db, "SELECT value FROM ulmeta_options WHERE name = 'global_database_id'", -1, &g, NULL) == SQLITE_OK) {
		if (sqlite3_step(g) == SQLITE_ROW) gid = sqlite3_column_int64(g, 0);
		sqlite3_finalize(g);
	}
	while (sqlite3_step(st) == SQLITE_ROW) {
		const char *dflt = (const char *)sqlite3_column_text(st, 2);
		const char *comma = strrchr(dflt, ',');
		long long part = comma ? atoll(comma + 1) : 0;
		if (part <= 0) continue;
		char *sql = xprintf("SELECT max(\"%s\") FROM \"%s\" WHERE \"%s\" > %lld AND \"%s\" <= %lld",
			sqlite3_column_text(st, 1), sqlite3_column_text(st, 0), sqlite3_column_text(st, 1), gid * part, sqlite3_column_text(st, 1), gid * part + part);
		if (sqlite3_prepare_v2(c->db, sql, -1, &g, NULL) == SQLITE_OK) {
			if (sqlite3_step(g) == SQLITE_ROW) {
				int used = (int)((sqlite3_column_int64(g, 0) - gid * part) * 100 / part);
				if (used > *val) *val = used;
			}
			sqlite3_finalize(g);
		}
		free(sql);
	}
	sqlite3_finalize(st);
	return 1;
}

/* ---------- properties and options ---------- */

static char *option_get(ul_conn *c, const char *name)
{
	sqlite3_stmt *st;
	char *v = NULL;
	if (sqlite3_prepare_v2(c->db, "SELECT value FROM ulmeta_options WHERE name = ?", -1, &st, NULL) == SQLITE_OK) {
		sqlite3_bind_text(st, 1, name, -1, SQLITE_TRANSIENT);
		if (sqlite3_step(st) == SQLITE_ROW && sqlite3_column_type(st, 0) != SQLITE_NULL)
			v = strdup((const char *)sqlite3_column_text(st, 0));
		sqlite3_finalize(st);
	}
	return v;
}

/* Writes an option now; it is part of the current transaction when there is one. */
int option_set(ul_conn *c, const char *name, const char *value)
{
	sqlite3_stmt *st;
	int rc = sqlite3_prepare_v2(c->db, "INSERT OR REPLACE INTO ulmeta_options VALUES (?, ?)", -1, &st, NULL);
	if (rc != SQLITE_OK) return ul_fail_sqlite(c, rc);
	sqlite3_bind_text(st, 1, name, -1, SQLITE_TRANSIENT);
	if (value) sqlite3_bind_text(st, 2, value, -1, SQLITE_TRANSIENT); else sqlite3_bind_null(st, 2);
	rc = sqlite3_step(st);
	sqlite3_finalize(st);
	return rc == SQLITE_DONE ? 1 : ul_fail_sqlite(c, rc);
}

EXPORT BOOL32 ULNativeConnGetDatabaseProperty(ul_conn *c, const wchar16 *propName, wchar16 *value, int32_t capacity, uint8_t *isNull)
{
	ul_ok(c);
	char *name = w2u(propName), *v = NULL;
	char buf[64];
	*isNull = 0;
	if (strcasecmp(name, "File") == 0) v = strdup(c->file);
	else if (strcasecmp(name, "Name") == 0) {
		const char *base = strrchr(c->file, '/');
		v = strdup(base ? base + 1 : c->file);
		char *dot = strrchr(v, '.'); if (dot) *dot = 0;
	} else if (strcasecmp(name, "ConnCount") == 0) {
		int n = 0;
		pthread_mutex_lock(&g_lock);
		for (ul_conn *o = g_open; o; o = o->next_open) if (strcmp(o->file, c->file) == 0) n++;
		pthread_mutex_unlock(&g_lock);
		snprintf(buf, sizeof buf, "%d", n); v = strdup(buf);
	} else if (strcasecmp(name, "PageSize") == 0) {
		snprintf(buf, sizeof buf, "%d", 4096); v = option_get(c, "page_size"); if (!v) v = strdup(buf);
	} else if (strcasecmp(name, "Encryption") == 0) {
		char *key = option_get(c, "ulmeta_key");
		v = strdup(key ? "Simple" : "None"); free(key);
	} else if (strcasecmp(name, "ulmeta_key") != 0) {
		v = option_get(c, name);
		if (!v) {
			/* Defaults of a database created without the option. */
			static const char *const defaults[][2] = {
				{ "CaseSensitive", "ON" }, { "CharSet", "UTF-8" }, { "Collation", "UTF8BIN" },
				{ "date_format", "YYYY-MM-DD" }, { "date_order", "YMD" }, { "global_database_id", "0" },
				{ "nearest_century", "50" }, { "precision", "30" }, { "scale", "6" },
				{ "time_format", "HH:NN:SS.SSS" }, { "timestamp_format", "YYYY-MM-DD HH:NN:SS.SSS" },
				{ "isolation_level", "read_committed" }, { "ml_remote_id", NULL } };
			int known = 0;
			for (size_t i = 0; i < sizeof defaults / sizeof defaults[0]; i++)
				if (strcasecmp(name, defaults[i][0]) == 0) { known = 1; v = xstrdup(defaults[i][1]); }
			if (strcasecmp(name, "CaseSensitive") == 0) {
				char *cs = option_get(c, "case");
				if (cs) { free(v); v = strdup(strcasecmp(cs, "respect") == 0 ? "ON" : "OFF"); free(cs); }
			}
			if (!known) { ul_fail(c, SQLE_INVALID_OPTION, name, NULL); free(name); return 0; }
			if (!v) *isNull = 1;
		}
	} else {
		ul_fail(c, SQLE_INVALID_OPTION, name, NULL); free(name); return 0;
	}
	copy_out(v ? v : "", value, capacity);
	free(v); free(name);
	return 1;
}

EXPORT BOOL32 ULNativeConnSetDatabaseOption(ul_conn *c, const wchar16 *optName, const wchar16 *value)
{
	ul_ok(c);
	char *name = w2u(optName), *v = w2u(value);
	static const char *const settable[] = { "global_database_id", "ml_remote_id", "isolation_level", "commit_flush", "commit_flush_count", "commit_flush_timeout", NULL };
	int known = 0;
	for (int i = 0; settable[i]; i++) if (strcasecmp(name, settable[i]) == 0) known = 1;
	BOOL32 ok = known ? option_set(c, name, v) : ul_fail(c, SQLE_INVALID_OPTION, name, NULL);
	free(name); free(v);
	return ok;
}

EXPORT BOOL32 ULNativeConnValidateDatabase(ul_conn *c, int16_t how, const wchar16 *tableName)
{
	ul_ok(c);
	return integrity_ok(c->db) ? 1 : ul_fail(c, SQLE_DATABASE_ERROR, c->file, NULL);
}

EXPORT void ULNativeDBMgrSignalSyncIsComplete(void) { }
