/* Stand-in for the native sync server's .NET bridge mldnet16.dll, which can't be had: the entry
 * points 001 (iAnywhere.MobiLink) calls, over an in-memory model of one synchronization loaded
 * from a text file (mlstub_LoadSync): its tables with their columns (name, RP type, client-side
 * type, nullable, primary key), the uploaded inserts, deletes and updates (old and new values),
 * the last download time, and the download rows a script adds (upserts and deletes). A download
 * upsert equal to a row the remote uploaded is filtered out, as the server does. Values are kept
 * as text (binary as bytes), in the form the download setters write them (a bit string without
 * its leading zeros). Strings cross as UTF-8 (LPStr) or UTF-16 (LPWStr); BOOL is 4 bytes.
 *
 * The file, one item per line ('#' starts a comment):
 *   table <name>
 *   column <name> <RP type without DOMAIN_, e.g. S_LONG, VARCHAR, TIMESTAMP> [pk] [null]
 *   insert <v> | <v> ...        delete <v> | ...        update <old values> => <new values>
 *   last_download YYYY-MM-DD HH:MM:SS
 * A value is NULL, 0x<hex> for binary columns, or text: a UUID as its text, dates YYYY-MM-DD, times
 * HH:MM:SS[.fff], timestamps with a zone end in +HH:MM. A binary UUID is kept in a Guid's byte order,
 * as 001 sends it. */
#define _GNU_SOURCE
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <limits.h>

#define EXPORT __attribute__((visibility("default")))
typedef int32_t BOOL32;
typedef uint16_t wchar16;

enum { DA_DOUBLE = 1, DA_SBIGINT, DA_BINARY, DA_CHAR, DA_DATE_STRUCT, DA_INT, DA_REAL, DA_SHORT, DA_TIMESTAMP_STRUCT,
	DA_TIME_STRUCT, DA_UINT, DA_USHORT, DA_WCHAR, DA_UUID_BINARY, DA_UUID, DA_TIMESTAMP_STRUCT_WITH_ZONE,
	DA_TIMESTAMP_WITH_ZONE_CHAR, DA_UBIGINT, DA_BIT };

/* RP types by number, with the client-side type each is read and written in. */
static const struct { const char *name; int cs; } rp_types[] = {
	{ "ANY", DA_CHAR }, { "S_SHORT", DA_SHORT }, { "S_LONG", DA_INT }, { "NUMERIC", DA_CHAR }, { "REAL", DA_REAL },
	{ "DOUBLE", DA_DOUBLE }, { "DATE", DA_DATE_STRUCT }, { "STRING", DA_CHAR }, { "FIXCHAR", DA_CHAR },
	{ "VARCHAR", DA_CHAR }, { "LONGVARCHAR", DA_CHAR }, { "BINARY", DA_BINARY }, { "LONGBINARY", DA_BINARY },
	{ "TIMESTAMP", DA_TIMESTAMP_STRUCT }, { "TIME", DA_TIME_STRUCT }, { "BASE100", DA_CHAR }, { "ST_GEOMETRY", DA_BINARY },
	{ "TIMESTAMP_STRUCT", DA_TIMESTAMP_STRUCT }, { "VARIABLE", DA_CHAR }, { "TINY", DA_SHORT }, { "S_BIG", DA_SBIGINT },
	{ "LONG", DA_UINT }, { "SHORT", DA_USHORT }, { "BIG", DA_UBIGINT }, { "BIT", DA_BIT }, { "JAVA", DA_BINARY },
	{ "TIMESTAMP_ZONE", DA_TIMESTAMP_STRUCT_WITH_ZONE }, { "DECIMAL", DA_CHAR }, { "VARBINARY", DA_BINARY },
	{ "UUID", DA_UUID_BINARY }, { "VARBITSTRING", DA_CHAR }, { "LONGBITSTRING", DA_CHAR }, { "XML", DA_CHAR },
	{ "NSTRING", DA_WCHAR }, { "NFIXCHAR", DA_WCHAR }, { "NVARCHAR", DA_WCHAR }, { "LONGNVARCHAR", DA_WCHAR } };
#define RP_COUNT ((int)(sizeof rp_types / sizeof rp_types[0]))

typedef struct { int null; size_t len; char *data; } value;     /* data is NUL-terminated */
typedef struct { value *vals, *old; } row;
typedef struct { row *rows; int n, cap; } rowlist;
typedef struct { char *name; int rp, cs, nullable, pk; } column;
typedef struct {
	char *name;
	column *cols;
	int ncols;
	rowlist inserts, deletes, updates, upserts, dl_deletes;
	row pending;
	int has_pending, done;
} table;
typedef struct { table *tables; int ntables; int last[7]; } sync;
typedef struct { sync *s; int upload; } table_info;
typedef struct { rowlist *list; int pos; } row_set;

static void set_text(value *v, const char *s, size_t len)
{
	free(v->data);
	v->null = 0;
	v->len = len;
	v->data = malloc(len + 1);
	memcpy(v->data, s, len);
	v->data[len] = 0;
}

static void set_null(value *v) { free(v->data); v->data = NULL; v->len = 0; v->null = 1; }

static char *trim(char *s)
{
	while (isspace((unsigned char)*s)) s++;
	char *e = s + strlen(s);
	while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
	return s;
}

static void add_row(rowlist *l, row r)
{
	if (l->n == l->cap) { l->cap = l->cap ? l->cap * 2 : 8; l->rows = realloc(l->rows, l->cap * sizeof(row)); }
	l->rows[l->n++] = r;
}

static void parse_stamp(const char *s, int *y, int *m, int *d, int *h, int *mi, int *sec, int *ms, int *tzh, int *tzm);
static void parse_time(const char *s, int *h, int *mi, int *sec, int *ms);

/* A value as the download setters write it, so that equal values have equal text. */
static void normalize(column *c, value *v)
{
	char buf[128];
	int y, m, d, h, mi, s, ms, zh, zm;
	switch (c->cs) {
	case DA_DOUBLE: snprintf(buf, sizeof buf, "%.17g", strtod(v->data, NULL)); break;
	case DA_REAL: snprintf(buf, sizeof buf, "%.9g", strtof(v->data, NULL)); break;
	case DA_SBIGINT: case DA_INT: case DA_SHORT: snprintf(buf, sizeof buf, "%lld", strtoll(v->data, NULL, 10)); break;
	case DA_UBIGINT: case DA_UINT: case DA_USHORT: snprintf(buf, sizeof buf, "%llu", strtoull(v->data, NULL, 10)); break;
	case DA_DATE_STRUCT:
		parse_stamp(v->data, &y, &m, &d, &h, &mi, &s, &ms, &zh, &zm);
		snprintf(buf, sizeof buf, "%04d-%02d-%02d", y, m, d);
		break;
	case DA_TIME_STRUCT:
		parse_time(v->data, &h, &mi, &s, &ms);
		snprintf(buf, sizeof buf, "%02d:%02d:%02d", h, mi, s);
		break;
	case DA_TIMESTAMP_STRUCT:
		parse_stamp(v->data, &y, &m, &d, &h, &mi, &s, &ms, &zh, &zm);
		snprintf(buf, sizeof buf, "%04d-%02d-%02d %02d:%02d:%02d.%03d", y, m, d, h, mi, s, ms);
		break;
	case DA_TIMESTAMP_STRUCT_WITH_ZONE:
		parse_stamp(v->data, &y, &m, &d, &h, &mi, &s, &ms, &zh, &zm);
		snprintf(buf, sizeof buf, "%04d-%02d-%02d %02d:%02d:%02d.%03d %c%02d:%02d", y, m, d, h, mi, s, ms, zh < 0 || zm < 0 ? '-' : '+', abs(zh), abs(zm));
		break;
	case DA_BIT: { /* a bit string ("00000001", as 001 writes one): its value, without leading zeros */
		size_t z = strspn(v->data, "0");
		if (z && !v->data[z]) z--;
		memmove(v->data, v->data + z, v->len - z + 1);
		v->len -= z;
		return;
	}
	default: return;
	}
	set_text(v, buf, strlen(buf));
}

EXPORT void native_SwapBinUUIDBytes(void *data, unsigned char *u);
EXPORT void native_BinUUIDToStrUUID(void *data, const unsigned char *u, char *out);

/* "a | b | NULL" into a new array of the table's column count; returns 0 on a wrong count. */
static int parse_values(table *t, char *text, value **out)
{
	value *vals = calloc(t->ncols, sizeof(value));
	int n = 0;
	for (char *part = strtok_r(text, "|", &text); part; part = strtok_r(NULL, "|", &text), n++) {
		if (n >= t->ncols) break;
		char *v = trim(part);
		if (strcmp(v, "NULL") == 0) vals[n].null = 1;
		else if (t->cols[n].cs == DA_UUID_BINARY) {
			unsigned char u[16];
			for (int i = 0; i < 16; i++) { unsigned b = 0; while (*v == '-') v++; sscanf(v, "%2x", &b); u[i] = (unsigned char)b; if (*v) v += 2; }
			native_SwapBinUUIDBytes(NULL, u);
			set_text(&vals[n], (char *)u, 16);
		} else if (t->cols[n].cs == DA_BINARY && strncmp(v, "0x", 2) == 0) {
			size_t len = (strlen(v) - 2) / 2;
			char *bytes = malloc(len + 1);
			for (size_t i = 0; i < len; i++) { unsigned b; sscanf(v + 2 + 2 * i, "%2x", &b); bytes[i] = (char)b; }
			set_text(&vals[n], bytes, len);
			free(bytes);
		} else set_text(&vals[n], v, strlen(v));
		if (!vals[n].null) normalize(&t->cols[n], &vals[n]);
	}
	*out = vals;
	return n == t->ncols;
}

EXPORT sync *mlstub_LoadSync(const char *path)
{
	FILE *f = fopen(path, "r");
	if (!f) { fprintf(stderr, "cannot read %s\n", path); return NULL; }
	sync *s = calloc(1, sizeof *s);
	char line[8192];
	int lineno = 0, ok = 1;
	while (ok && fgets(line, sizeof line, f)) {
		lineno++;
		char *p = trim(line), *rest;
		if (!*p || *p == '#') continue;
		char *word = strtok_r(p, " \t", &rest);
		rest = trim(rest);
		table *t = s->ntables ? &s->tables[s->ntables - 1] : NULL;
		if (strcmp(word, "table") == 0) {
			s->tables = realloc(s->tables, (s->ntables + 1) * sizeof(table));
			memset(&s->tables[s->ntables], 0, sizeof(table));
			s->tables[s->ntables++].name = strdup(rest);
		} else if (strcmp(word, "column") == 0 && t) {
			char *name = strtok_r(rest, " \t", &rest), *type = strtok_r(NULL, " \t", &rest);
			column c = { name ? strdup(name) : NULL, -1, 0, 0, 0 };
			for (int i = 0; type && i < RP_COUNT; i++) if (strcasecmp(type, rp_types[i].name) == 0) c.rp = i;
			for (char *flag; (flag = strtok_r(NULL, " \t", &rest)); ) {
				if (strcasecmp(flag, "pk") == 0) c.pk = 1;
				else if (strcasecmp(flag, "null") == 0) c.nullable = 1;
			}
			if (!name || c.rp < 0) { ok = 0; break; }
			c.cs = rp_types[c.rp].cs;
			t->cols = realloc(t->cols, (t->ncols + 1) * sizeof(column));
			t->cols[t->ncols++] = c;
		} else if ((strcmp(word, "insert") == 0 || strcmp(word, "delete") == 0) && t) {
			row r = { 0 };
			ok = parse_values(t, rest, &r.vals);
			add_row(*word == 'i' ? &t->inserts : &t->deletes, r);
		} else if (strcmp(word, "update") == 0 && t) {
			char *arrow = strstr(rest, "=>");
			row r = { 0 };
			if (!arrow) { ok = 0; break; }
			*arrow = 0;
			ok = parse_values(t, rest, &r.old) && parse_values(t, arrow + 2, &r.vals);
			add_row(&t->updates, r);
		} else if (strcmp(word, "last_download") == 0) {
			int *d = s->last;
			ok = sscanf(rest, "%d-%d-%d %d:%d:%d", &d[0], &d[1], &d[2], &d[3], &d[4], &d[5]) == 6;
		} else ok = 0;
	}
	fclose(f);
	if (!ok) { fprintf(stderr, "%s:%d: not a sync line\n", path, lineno); return NULL; }
	return s;
}

/* Row i of a table's download upserts (or deletes), as "v | v | ..." (binary as 0x<hex>, a UUID as
 * its text); the text's length, or -1. */
EXPORT int mlstub_GetDownloadRow(sync *s, int table_index, BOOL32 is_delete, int i, char *buf, int size)
{
	table *t = &s->tables[table_index];
	rowlist *l = is_delete ? &t->dl_deletes : &t->upserts;
	if (i >= l->n) return -1;
	int len = 0;
	buf[0] = 0;
	for (int c = 0; c < t->ncols; c++) {
		value *v = &l->rows[i].vals[c];
		if (is_delete && !t->cols[c].pk) continue;
		char *text = v->data, *shown = NULL;
		if (!v->null && t->cols[c].cs == DA_UUID_BINARY && v->len == 16) {
			unsigned char u[16];
			memcpy(u, v->data, 16);
			native_SwapBinUUIDBytes(NULL, u);
			native_BinUUIDToStrUUID(NULL, u, text = shown = malloc(37));
		} else if (!v->null && t->cols[c].cs == DA_BINARY) {
			text = shown = malloc(2 * v->len + 3);
			strcpy(shown, "0x");
			for (size_t i = 0; i < v->len; i++) sprintf(shown + 2 + 2 * i, "%02x", (unsigned char)v->data[i]);
		}
		len += snprintf(buf + (len < size ? len : size), len < size ? size - len : 0, "%s%s", len ? " | " : "", v->null ? "NULL" : text);
		free(shown);
	}
	return len;
}

EXPORT int mlstub_GetNumTables(sync *s) { return s->ntables; }

/* ---- strings ---- */

static size_t utf16_len(const char *s)
{
	size_t n = 0;
	for (const unsigned char *p = (const unsigned char *)s; *p; p++)
		if ((*p & 0xC0) != 0x80) n += (*p >= 0xF0) ? 2 : 1;
	return n;
}

static void to_utf16(const char *s, wchar16 *out)
{
	const unsigned char *p = (const unsigned char *)s;
	while (*p) {
		uint32_t c = *p++;
		if (c >= 0xF0) { c = (c & 7) << 18; c |= (*p++ & 0x3F) << 12; c |= (*p++ & 0x3F) << 6; c |= *p++ & 0x3F; }
		else if (c >= 0xE0) { c = (c & 15) << 12; c |= (*p++ & 0x3F) << 6; c |= *p++ & 0x3F; }
		else if (c >= 0xC0) { c = (c & 31) << 6; c |= *p++ & 0x3F; }
		if (c >= 0x10000) { c -= 0x10000; *out++ = 0xD800 | (c >> 10); *out++ = 0xDC00 | (c & 0x3FF); }
		else *out++ = (wchar16)c;
	}
	*out = 0;
}

static char *from_utf16(const wchar16 *w, int n)
{
	char *out = malloc(4 * (size_t)n + 1), *o = out;
	for (int i = 0; i < n && w[i]; i++) {
		uint32_t c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
		if (c < 0x80) *o++ = (char)c;
		else if (c < 0x800) { *o++ = 0xC0 | (c >> 6); *o++ = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { *o++ = 0xE0 | (c >> 12); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
		else { *o++ = 0xF0 | (c >> 18); *o++ = 0x80 | ((c >> 12) & 0x3F); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
	}
	*o = 0;
	return out;
}

/* ---- schema ---- */

#define TABLE(data, i) (&((table_info *)(data))->s->tables[i])

EXPORT void native_GetNumColumns(int ti, void *data, int *n) { *n = TABLE(data, ti)->ncols; }
EXPORT void native_GetNumPKColumns(int ti, void *data, int *n)
{
	table *t = TABLE(data, ti);
	*n = 0;
	for (int c = 0; c < t->ncols; c++) *n += t->cols[c].pk;
}
EXPORT void native_GetColNameLen(int ti, void *data, int c, int *len) { *len = (int)utf16_len(TABLE(data, ti)->cols[c].name); }
EXPORT void native_GetColName(int ti, void *data, int c, wchar16 *name) { to_utf16(TABLE(data, ti)->cols[c].name, name); }
EXPORT void native_GetTableNameLen(int ti, void *data, int *len) { *len = (int)utf16_len(TABLE(data, ti)->name); }
EXPORT void native_GetTableName(int ti, void *data, wchar16 *name) { to_utf16(TABLE(data, ti)->name, name); }
EXPORT void native_GetColRPType(int ti, void *data, int c, int *rp) { *rp = TABLE(data, ti)->cols[c].rp; }
EXPORT void native_GetColCSType(int ti, void *data, int c, int *cs) { *cs = TABLE(data, ti)->cols[c].cs; }
EXPORT void native_GetColIsNullable(int ti, void *data, int c, BOOL32 *b) { *b = TABLE(data, ti)->cols[c].nullable; }
EXPORT void native_GetColIsPK(int ti, void *data, int c, BOOL32 *b) { *b = TABLE(data, ti)->cols[c].pk; }

EXPORT void native_GetLastDownloadTime(int ti, void *data, int *year, int *month, int *day, int *hours, int *minutes, int *seconds, int *fraction)
{
	int *d = ((table_info *)data)->s->last;
	(void)ti;
	*year = d[0] ? d[0] : 1900; *month = d[1] ? d[1] - 1 : 0; *day = d[2] ? d[2] : 1;   /* month from 0 */
	*hours = d[3]; *minutes = d[4]; *seconds = d[5]; *fraction = 0;
}

EXPORT BOOL32 native_MakeTableInfo(sync *download_tables, void *uploaded_transaction, table_info **info, int *num_tables)
{
	table_info *ti = calloc(1, sizeof *ti);
	ti->s = download_tables;
	ti->upload = uploaded_transaction != NULL;
	*info = ti;
	*num_tables = download_tables->ntables;
	return 1;
}

EXPORT void native_FreeTableInfo(table_info *info) { free(info); }

/* ---- uploaded rows ---- */

static void alloc_set(void *data, int ti, rowlist *l, row_set **set)
{
	(void)data; (void)ti;
	*set = calloc(1, sizeof(row_set));
	(*set)->list = l;
}
EXPORT void native_AllocInsertRowSet(void *data, int ti, row_set **set) { alloc_set(data, ti, &TABLE(data, ti)->inserts, set); }
EXPORT void native_AllocDeleteRowSet(void *data, int ti, row_set **set) { alloc_set(data, ti, &TABLE(data, ti)->deletes, set); }
EXPORT void native_AllocUpdateRowSet(void *data, int ti, row_set **set) { alloc_set(data, ti, &TABLE(data, ti)->updates, set); }
EXPORT void native_NextRow(void *data, int ti, row_set *set, row **cur)
{
	(void)data; (void)ti;
	*cur = set->pos < set->list->n ? &set->list->rows[set->pos++] : NULL;
}
EXPORT void native_FreeRow(void *data, int ti, row_set *set, row *cur) { (void)data; (void)ti; (void)set; (void)cur; }
EXPORT void native_FreeRowSet(void *data, int ti, row_set *set) { (void)data; (void)ti; free(set); }

static value *get(int c, row *r, BOOL32 new_ver) { return (!new_ver && r->old) ? &r->old[c] : &r->vals[c]; }
#define TEXT(c, r, n) (get(c, r, n)->data ? get(c, r, n)->data : "")

EXPORT void native_GetColIsNull(int ti, void *data, int c, row *r, BOOL32 n, BOOL32 *is_null) { (void)ti; (void)data; *is_null = get(c, r, n)->null; }
EXPORT void native_GetColCSDouble(int ti, void *data, int c, row *r, BOOL32 n, double *v) { (void)ti; (void)data; *v = strtod(TEXT(c, r, n), NULL); }
EXPORT void native_GetColCSReal(int ti, void *data, int c, row *r, BOOL32 n, float *v) { (void)ti; (void)data; *v = strtof(TEXT(c, r, n), NULL); }
EXPORT void native_GetColCSBigint(int ti, void *data, int c, row *r, BOOL32 n, int64_t *v) { (void)ti; (void)data; *v = strtoll(TEXT(c, r, n), NULL, 10); }
EXPORT void native_GetColCSUbigint(int ti, void *data, int c, row *r, BOOL32 n, uint64_t *v) { (void)ti; (void)data; *v = strtoull(TEXT(c, r, n), NULL, 10); }
EXPORT void native_GetColCSInteger(int ti, void *data, int c, row *r, BOOL32 n, int32_t *v) { (void)ti; (void)data; *v = (int32_t)strtol(TEXT(c, r, n), NULL, 10); }
EXPORT void native_GetColCSUinteger(int ti, void *data, int c, row *r, BOOL32 n, uint32_t *v) { (void)ti; (void)data; *v = (uint32_t)strtoul(TEXT(c, r, n), NULL, 10); }
EXPORT void native_GetColCSSmallint(int ti, void *data, int c, row *r, BOOL32 n, int16_t *v) { (void)ti; (void)data; *v = (int16_t)strtol(TEXT(c, r, n), NULL, 10); }
EXPORT void native_GetColCSUsmallint(int ti, void *data, int c, row *r, BOOL32 n, uint16_t *v) { (void)ti; (void)data; *v = (uint16_t)strtoul(TEXT(c, r, n), NULL, 10); }
EXPORT void native_GetColCSCharLen(int ti, void *data, int c, row *r, BOOL32 n, int *len) { (void)ti; (void)data; *len = (int)get(c, r, n)->len; }
EXPORT void native_GetColCSCharValue(int ti, void *data, int c, row *r, BOOL32 n, char *out) { (void)ti; (void)data; strcpy(out, TEXT(c, r, n)); }
EXPORT void native_GetColCSWCharLen(int ti, void *data, int c, row *r, BOOL32 n, int *len) { (void)ti; (void)data; *len = (int)utf16_len(TEXT(c, r, n)); }
EXPORT void native_GetColCSWCharValue(int ti, void *data, int c, row *r, BOOL32 n, wchar16 *out) { (void)ti; (void)data; to_utf16(TEXT(c, r, n), out); }
EXPORT void native_GetColCSBinaryLen(int ti, void *data, int c, row *r, BOOL32 n, int *len) { (void)ti; (void)data; *len = (int)get(c, r, n)->len; }
EXPORT void native_GetColCSBinaryValue(int ti, void *data, int c, row *r, BOOL32 n, char *out) { (void)ti; (void)data; memcpy(out, TEXT(c, r, n), get(c, r, n)->len); }

/* Dates are YYYY-MM-DD (month from 1), times HH:MM:SS[.fff], a zone +HH:MM after them. */
static void parse_time(const char *s, int *h, int *mi, int *sec, int *ms)
{
	double secs = 0;
	*h = *mi = 0;
	sscanf(s, "%d:%d:%lf", h, mi, &secs);
	*sec = (int)secs;
	*ms = (int)((secs - *sec) * 1000 + 0.5);
}
static void parse_stamp(const char *s, int *y, int *m, int *d, int *h, int *mi, int *sec, int *ms, int *tzh, int *tzm)
{
	*y = 1900; *m = *d = 1;
	sscanf(s, "%d-%d-%d", y, m, d);
	const char *t = strchr(s, ' ');
	*h = *mi = *sec = *ms = 0;
	if (t) parse_time(t + 1, h, mi, sec, ms);
	const char *z = t ? strpbrk(t + 1, "+-") : NULL;
	*tzh = *tzm = 0;
	if (z) { sscanf(z + 1, "%d:%d", tzh, tzm); if (*z == '-') { *tzh = -*tzh; *tzm = -*tzm; } }
}
EXPORT void native_GetColCSDateStruct(int ti, void *data, int c, row *r, BOOL32 n, int *y, int *m, int *d)
{
	int h, mi, s, ms, zh, zm;
	(void)ti; (void)data;
	parse_stamp(TEXT(c, r, n), y, m, d, &h, &mi, &s, &ms, &zh, &zm);
}
EXPORT void native_GetColCSTimeStruct(int ti, void *data, int c, row *r, BOOL32 n, int *h, int *mi, int *s)
{
	int ms;
	(void)ti; (void)data;
	parse_time(TEXT(c, r, n), h, mi, s, &ms);
}
EXPORT void native_GetColCSTimestampStruct(int ti, void *data, int c, row *r, BOOL32 n, int *y, int *m, int *d, int *h, int *mi, int *s, int *ms)
{
	int zh, zm;
	(void)ti; (void)data;
	parse_stamp(TEXT(c, r, n), y, m, d, h, mi, s, ms, &zh, &zm);
}
EXPORT void native_GetColCSTimestampStructWithZone(int ti, void *data, int c, row *r, BOOL32 n, int *y, int *m, int *d, int *h, int *mi, int *s, int *ms, int *zh, int *zm)
{
	(void)ti; (void)data;
	parse_stamp(TEXT(c, r, n), y, m, d, h, mi, s, ms, zh, zm);
}

/* ---- download rows ---- */

static value *pending(void *data, int ti, int c) { return &TABLE(data, ti)->pending.vals[c]; }

static BOOL32 set_format(void *data, int ti, int c, const char *fmt, ...) __attribute__((format(printf, 4, 5)));
static BOOL32 set_format(void *data, int ti, int c, const char *fmt, ...)
{
	char buf[128];
	va_list ap;
	va_start(ap, fmt);
	int n = vsnprintf(buf, sizeof buf, fmt, ap);
	va_end(ap);
	set_text(pending(data, ti, c), buf, (size_t)n);
	return 1;
}

/* Whether an integer fits the column's RP type. */
static int fits(void *data, int ti, int c, long double v)
{
	switch (TABLE(data, ti)->cols[c].rp) {
	case 1: return v >= SHRT_MIN && v <= SHRT_MAX;
	case 2: return v >= INT_MIN && v <= INT_MAX;
	case 19: return v >= SCHAR_MIN && v <= SCHAR_MAX;
	case 21: return v >= 0 && v <= UINT_MAX;
	case 22: return v >= 0 && v <= USHRT_MAX;
	case 23: return v >= 0;
	case 24: return v == 0 || v == 1;
	default: return 1;
	}
}

EXPORT void native_StartPendingRow(int ti, void *data, BOOL32 is_delete)
{
	table *t = TABLE(data, ti);
	(void)is_delete;
	t->pending.vals = calloc(t->ncols, sizeof(value));
	for (int c = 0; c < t->ncols; c++) t->pending.vals[c].null = 1;
	t->has_pending = 1;
}

EXPORT void native_CancelPendingRow(int ti, void *data)
{
	table *t = TABLE(data, ti);
	if (!t->has_pending) return;
	for (int c = 0; c < t->ncols; c++) free(t->pending.vals[c].data);
	free(t->pending.vals);
	t->has_pending = 0;
}

static int same_row(table *t, value *a, value *b)
{
	for (int c = 0; c < t->ncols; c++)
		if (a[c].null != b[c].null || (!a[c].null && (a[c].len != b[c].len || memcmp(a[c].data, b[c].data, a[c].len) != 0))) return 0;
	return 1;
}

EXPORT void native_CheckFilterAndEndPendingRow(int ti, void *data, BOOL32 is_delete, BOOL32 *was_filtered)
{
	table *t = TABLE(data, ti);
	*was_filtered = 0;
	if (!is_delete) {
		for (int i = 0; i < t->inserts.n; i++) *was_filtered |= same_row(t, t->inserts.rows[i].vals, t->pending.vals);
		for (int i = 0; i < t->updates.n; i++) *was_filtered |= same_row(t, t->updates.rows[i].vals, t->pending.vals);
	}
	if (*was_filtered) { native_CancelPendingRow(ti, data); return; }
	add_row(is_delete ? &t->dl_deletes : &t->upserts, t->pending);
	t->has_pending = 0;
}

EXPORT void native_DoneAddingRows(int ti, void *data) { native_CancelPendingRow(ti, data); TABLE(data, ti)->done = 1; }

EXPORT void native_SetColNull(int ti, void *data, int c) { set_null(pending(data, ti, c)); }
EXPORT BOOL32 native_SetColCSDouble(int ti, void *data, int c, double *v) { return set_format(data, ti, c, "%.17g", *v); }
EXPORT BOOL32 native_SetColCSReal(int ti, void *data, int c, float *v) { return set_format(data, ti, c, "%.9g", *v); }
EXPORT BOOL32 native_SetColCSBigint(int ti, void *data, int c, int64_t v) { return fits(data, ti, c, v) && set_format(data, ti, c, "%lld", (long long)v); }
EXPORT BOOL32 native_SetColCSUbigint(int ti, void *data, int c, uint64_t v) { return fits(data, ti, c, v) && set_format(data, ti, c, "%llu", (unsigned long long)v); }
EXPORT BOOL32 native_SetColCSInteger(int ti, void *data, int c, int32_t v) { return fits(data, ti, c, v) && set_format(data, ti, c, "%d", v); }
EXPORT BOOL32 native_SetColCSUinteger(int ti, void *data, int c, uint32_t v) { return fits(data, ti, c, v) && set_format(data, ti, c, "%u", v); }
EXPORT BOOL32 native_SetColCSSmallint(int ti, void *data, int c, int16_t v) { return fits(data, ti, c, v) && set_format(data, ti, c, "%d", v); }
EXPORT BOOL32 native_SetColCSUsmallint(int ti, void *data, int c, uint16_t v) { return fits(data, ti, c, v) && set_format(data, ti, c, "%u", v); }
EXPORT BOOL32 native_SetColCSChar(int ti, void *data, int c, const char *v, int size) { (void)size; set_text(pending(data, ti, c), v, strlen(v)); return 1; }
EXPORT BOOL32 native_SetColCSWChar(int ti, void *data, int c, const wchar16 *v, int size)
{
	char *s = from_utf16(v, size);
	set_text(pending(data, ti, c), s, strlen(s));
	normalize(&TABLE(data, ti)->cols[c], pending(data, ti, c));
	free(s);
	return 1;
}
EXPORT BOOL32 native_SetColCSBinary(int ti, void *data, int c, const char *v, int size) { set_text(pending(data, ti, c), v, (size_t)size); return 1; }
EXPORT BOOL32 native_SetColCSDateStruct(int ti, void *data, int c, int y, int m, int d) { return set_format(data, ti, c, "%04d-%02d-%02d", y, m, d); }
EXPORT BOOL32 native_SetColCSTimeStruct(int ti, void *data, int c, int h, int mi, int s) { return set_format(data, ti, c, "%02d:%02d:%02d", h, mi, s); }
EXPORT BOOL32 native_SetColCSTimestampStruct(int ti, void *data, int c, int y, int m, int d, int h, int mi, int s, int ms)
{
	return set_format(data, ti, c, "%04d-%02d-%02d %02d:%02d:%02d.%03d", y, m, d, h, mi, s, ms);
}
EXPORT BOOL32 native_SetColCSTimestampStructWithZone(int ti, void *data, int c, int y, int m, int d, int h, int mi, int s, int ms, int zh, int zm)
{
	return set_format(data, ti, c, "%04d-%02d-%02d %02d:%02d:%02d.%03d %c%02d:%02d", y, m, d, h, mi, s, ms, zh < 0 || zm < 0 ? '-' : '+', abs(zh), abs(zm));
}

/* ---- UUIDs: 16 bytes in network order <-> a Guid's byte order, and as text ---- */

EXPORT void native_SwapBinUUIDBytes(void *data, unsigned char *u)
{
	unsigned char t;
	(void)data;
	t = u[0]; u[0] = u[3]; u[3] = t; t = u[1]; u[1] = u[2]; u[2] = t;
	t = u[4]; u[4] = u[5]; u[5] = t; t = u[6]; u[6] = u[7]; u[7] = t;
}

EXPORT void native_BinUUIDToStrUUID(void *data, const unsigned char *u, char *out)
{
	(void)data;
	sprintf(out, "%02x%02x%02x%02x-%02x%02x-%02x%02x-%02x%02x-%02x%02x%02x%02x%02x%02x",
		u[0], u[1], u[2], u[3], u[4], u[5], u[6], u[7], u[8], u[9], u[10], u[11], u[12], u[13], u[14], u[15]);
}
