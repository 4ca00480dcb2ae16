/* Stand-in for the native database engine of 002 (ulnetclient16.dll): values and their
 * conversions. Dates are text 'YYYY-MM-DD HH:MM:SS.fff', unique identifiers 16-byte blobs in
 * the framework's byte order, booleans 0 and 1. */
#define _GNU_SOURCE
#include "ulengine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <errno.h>

void val_free(ul_val *v)
{
	if (v->type == SQLITE_TEXT || v->type == SQLITE_BLOB) free(v->p);
	memset(v, 0, sizeof *v);
	v->type = SQLITE_NULL;
}

void val_copy(ul_val *dst, const ul_val *src)
{
	*dst = *src;
	if (src->type == SQLITE_TEXT || src->type == SQLITE_BLOB) {
		dst->p = malloc(src->len + 1);
		memcpy(dst->p, src->p, src->len);
		dst->p[src->len] = 0;
	}
}

void val_set_text(ul_val *v, const char *s, int len)
{
	val_free(v);
	if (len < 0) len = strlen(s);
	v->type = SQLITE_TEXT;
	v->p = malloc(len + 1);
	memcpy(v->p, s, len);
	v->p[len] = 0;
	v->len = len;
}

void val_set_blob(ul_val *v, const void *p, int len)
{
	val_free(v);
	v->type = SQLITE_BLOB;
	v->p = malloc(len + 1);
	if (len) memcpy(v->p, p, len);
	v->len = len;
}

void val_set_int(ul_val *v, int64_t i) { val_free(v); v->type = SQLITE_INTEGER; v->i = i; }
void val_set_double(ul_val *v, double d) { val_free(v); v->type = SQLITE_FLOAT; v->d = d; }

void val_from_column(ul_val *v, sqlite3_stmt *st, int i)
{
	memset(v, 0, sizeof *v);
	v->type = sqlite3_column_type(st, i);
	switch (v->type) {
	case SQLITE_INTEGER: v->i = sqlite3_column_int64(st, i); break;
	case SQLITE_FLOAT: v->d = sqlite3_column_double(st, i); break;
	case SQLITE_TEXT: v->type = SQLITE_NULL; val_set_text(v, (const char *)sqlite3_column_text(st, i), sqlite3_column_bytes(st, i)); break;
	case SQLITE_BLOB: v->type = SQLITE_NULL; val_set_blob(v, sqlite3_column_blob(st, i), sqlite3_column_bytes(st, i)); break;
	default: v->type = SQLITE_NULL;
	}
}

int val_bind(sqlite3_stmt *st, int idx, const ul_val *v)
{
	switch (v->type) {
	case SQLITE_INTEGER: return sqlite3_bind_int64(st, idx, v->i);
	case SQLITE_FLOAT: return sqlite3_bind_double(st, idx, v->d);
	case SQLITE_TEXT: return sqlite3_bind_text(st, idx, v->p, v->len, SQLITE_TRANSIENT);
	case SQLITE_BLOB: return sqlite3_bind_blob(st, idx, v->p, v->len, SQLITE_TRANSIENT);
	default: return sqlite3_bind_null(st, idx);
	}
}

static char *guid_text(const uint8_t *b)
{
	return xprintf("%02x%02x%02x%02x-%02x%02x-%02x%02x-%02x%02x-%02x%02x%02x%02x%02x%02x",
		b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15]);
}

/* The text of a value; type is the column's ULDbType, which decides how a blob reads. */
char *val_to_text(const ul_val *v, int type)
{
	switch (v->type) {
	case SQLITE_INTEGER:
		return xprintf("%lld", (long long)v->i);
	case SQLITE_FLOAT: {
		char *s = xprintf("%.15g", v->d);
		return s;
	}
	case SQLITE_TEXT:
		return strdup(v->p);
	case SQLITE_BLOB:
		if (v->len == 16 && (type == ULT_UUID || type == ULT_VARCHAR || type == ULT_CHAR || type == ULT_LONGVARCHAR))
			return guid_text((const uint8_t *)v->p);
		{
			char *s = malloc(v->len * 2 + 1);
			for (int i = 0; i < v->len; i++) sprintf(s + 2 * i, "%02x", (uint8_t)v->p[i]);
			s[v->len * 2] = 0;
			return s;
		}
	default:
		return strdup("");
	}
}

static int conversion_error(ul_conn *c, const ul_val *v, const char *to)
{
	char *s = val_to_text(v, ULT_BINARY);
	ul_fail(c, SQLE_CONVERSION_ERROR, s, to);
	free(s);
	return 0;
}

int val_to_int(ul_conn *c, const ul_val *v, int64_t *out)
{
	switch (v->type) {
	case SQLITE_INTEGER: *out = v->i; return 1;
	case SQLITE_FLOAT: *out = (int64_t)v->d; return 1;
	case SQLITE_NULL: *out = 0; return 1;
	case SQLITE_TEXT: {
		char *end;
		const char *s = v->p;
		while (isspace((unsigned char)*s)) s++;
		if (strcasecmp(s, "true") == 0) { *out = 1; return 1; }
		if (strcasecmp(s, "false") == 0) { *out = 0; return 1; }
		errno = 0;
		long long i = strtoll(s, &end, 10);
		if (*end == '.' || *end == 'e' || *end == 'E') { double d = strtod(s, &end); i = (long long)d; }
		while (isspace((unsigned char)*end)) end++;
		if (end == s || *end || errno == ERANGE) return conversion_error(c, v, "integer");
		*out = i;
		return 1;
	}
	default:
		return conversion_error(c, v, "integer");
	}
}

int val_to_double(ul_conn *c, const ul_val *v, double *out)
{
	switch (v->type) {
	case SQLITE_INTEGER: *out = (double)v->i; return 1;
	case SQLITE_FLOAT: *out = v->d; return 1;
	case SQLITE_NULL: *out = 0; return 1;
	case SQLITE_TEXT: {
		char *end;
		*out = strtod(v->p, &end);
		while (isspace((unsigned char)*end)) end++;
		if (end == v->p || *end) return conversion_error(c, v, "double");
		return 1;
	}
	default:
		return conversion_error(c, v, "double");
	}
}

/* 'YYYY-MM-DD[ HH:MM[:SS[.fff]]]', 'YYYY-MM-DDTHH:MM...' or 'HH:MM[:SS[.fff]]'. */
int val_to_datetime(ul_conn *c, const ul_val *v, ul_datetime *out)
{
	memset(out, 0, sizeof *out);
	if (v->type == SQLITE_NULL) { out->year = 1; out->month = 1; out->day = 1; return 1; }
	if (v->type != SQLITE_TEXT) return conversion_error(c, v, "timestamp");
	int y = 1, mo = 1, d = 1, h = 0, mi = 0, s = 0, n = 0;
	double frac = 0;
	const char *p = v->p;
	while (isspace((unsigned char)*p)) p++;
	if (sscanf(p, "%d-%d-%d%n", &y, &mo, &d, &n) == 3) {
		p += n;
		if (*p == ' ' || *p == 'T') p++;
		else if (*p) return conversion_error(c, v, "timestamp");
	} else {
		y = 1900; mo = 1; d = 1;
	}
	if (*p) {
		n = 0;
		if (sscanf(p, "%d:%d%n", &h, &mi, &n) < 2) return conversion_error(c, v, "timestamp");
		p += n;
		if (*p == ':') { n = 0; sscanf(p + 1, "%d%n", &s, &n); p += 1 + n; }
		if (*p == '.') { char *e; frac = strtod(p, &e); p = e; }
	}
	if (mo < 1 || mo > 12 || d < 1 || d > 31 || h > 23 || mi > 59 || s > 59)
		return conversion_error(c, v, "timestamp");
	out->year = y; out->month = mo; out->day = d; out->hour = h; out->minute = mi; out->second = s;
	out->millisecond = (uint16_t)(frac * 1000 + 0.5);
	if (out->millisecond > 999) out->millisecond = 999;
	return 1;
}

char *datetime_text(const ul_datetime *dt)
{
	return xprintf("%04u-%02u-%02u %02u:%02u:%02u.%03u", dt->year, dt->month, dt->day, dt->hour, dt->minute, dt->second, dt->millisecond);
}

int val_to_guid(ul_conn *c, const ul_val *v, uint8_t out[16])
{
	if (v->type == SQLITE_BLOB && v->len == 16) { memcpy(out, v->p, 16); return 1; }
	if (v->type == SQLITE_TEXT) {
		unsigned int b[16];
		if (sscanf(v->p, "%2x%2x%2x%2x-%2x%2x-%2x%2x-%2x%2x-%2x%2x%2x%2x%2x%2x", &b[3], &b[2], &b[1], &b[0], &b[5], &b[4],
				&b[7], &b[6], &b[8], &b[9], &b[10], &b[11], &b[12], &b[13], &b[14], &b[15]) == 16) {
			for (int i = 0; i < 16; i++) out[i] = b[i];
			return 1;
		}
	}
	return conversion_error(c, v, "uniqueidentifier");
}

/* SQLite's order: NULL, numbers, text, blobs. */
int val_compare(const ul_val *a, const ul_val *b)
{
	int ra = a->type == SQLITE_NULL ? 0 : a->type == SQLITE_TEXT ? 2 : a->type == SQLITE_BLOB ? 3 : 1;
	int rb = b->type == SQLITE_NULL ? 0 : b->type == SQLITE_TEXT ? 2 : b->type == SQLITE_BLOB ? 3 : 1;
	if (ra != rb) return ra < rb ? -1 : 1;
	switch (ra) {
	case 0: return 0;
	case 1: {
		if (a->type == SQLITE_INTEGER && b->type == SQLITE_INTEGER) return a->i < b->i ? -1 : a->i > b->i;
		double x = a->type == SQLITE_INTEGER ? (double)a->i : a->d, y = b->type == SQLITE_INTEGER ? (double)b->i : b->d;
		return x < y ? -1 : x > y;
	}
	case 2: return strcmp(a->p, b->p);
	default: {
		int n = a->len < b->len ? a->len : b->len, r = memcmp(a->p, b->p, n);
		return r ? r : a->len < b->len ? -1 : a->len > b->len;
	}
	}
}

/* The ULDbType of a declared column type, with its size, precision and scale. */
int16_t type_from_decl(const char *decl, int32_t *size, int32_t *precision, int32_t *scale)
{
	char t[128];
	int a = -1, b = -1;
	snprintf(t, sizeof t, "%s", decl ? decl : "");
	char *paren = strchr(t, '(');
	if (paren) { sscanf(paren + 1, "%d , %d", &a, &b); *paren = 0; }
	for (char *q = t; *q; q++) *q = toupper((unsigned char)*q);
	char *e = t + strlen(t);
	while (e > t && isspace((unsigned char)e[-1])) *--e = 0;
	char *s = t;
	while (isspace((unsigned char)*s)) s++;
	*precision = 0; *scale = 0;
	struct { const char *name; int16_t type; int32_t size; } map[] = {
		{ "UNSIGNED BIGINT", ULT_UBIGINT, 8 }, { "UNSIGNED INTEGER", ULT_UINT, 4 }, { "UNSIGNED INT", ULT_UINT, 4 },
		{ "UNSIGNED SMALLINT", ULT_USMALLINT, 2 }, { "BIGINT", ULT_BIGINT, 8 }, { "SMALLINT", ULT_SMALLINT, 2 },
		{ "TINYINT", ULT_TINYINT, 1 }, { "INTEGER", ULT_INTEGER, 4 }, { "INT", ULT_INTEGER, 4 }, { "BIT", ULT_BIT, 1 },
		{ "DOUBLE PRECISION", ULT_DOUBLE, 8 }, { "DOUBLE", ULT_DOUBLE, 8 }, { "FLOAT", ULT_REAL, 4 }, { "REAL", ULT_REAL, 4 },
		{ "DECIMAL", ULT_DECIMAL, 16 }, { "NUMERIC", ULT_DECIMAL, 16 }, { "MONEY", ULT_DECIMAL, 16 },
		{ "DATE", ULT_DATE, 10 }, { "TIME", ULT_TIME, 12 }, { "TIMESTAMP WITH TIME ZONE", ULT_TIMESTAMPTZ, 29 },
		{ "TIMESTAMP", ULT_TIMESTAMP, 23 }, { "DATETIME", ULT_TIMESTAMP, 23 }, { "SMALLDATETIME", ULT_TIMESTAMP, 23 },
		{ "LONG VARCHAR", ULT_LONGVARCHAR, 0x7fffffff }, { "LONG NVARCHAR", ULT_LONGVARCHAR, 0x7fffffff },
		{ "TEXT", ULT_LONGVARCHAR, 0x7fffffff }, { "XML", ULT_LONGVARCHAR, 0x7fffffff },
		{ "LONG BINARY", ULT_LONGBINARY, 0x7fffffff }, { "IMAGE", ULT_LONGBINARY, 0x7fffffff }, { "BLOB", ULT_LONGBINARY, 0x7fffffff },
		{ "UNIQUEIDENTIFIERSTR", ULT_VARCHAR, 36 }, { "UNIQUEIDENTIFIER", ULT_UUID, 16 },
		{ "VARBINARY", ULT_BINARY, 32767 }, { "BINARY", ULT_BINARY, 1 }, { "NVARCHAR", ULT_VARCHAR, 32767 },
		{ "VARCHAR", ULT_VARCHAR, 32767 }, { "NCHAR", ULT_CHAR, 1 }, { "CHAR", ULT_CHAR, 1 }, { "ST_GEOMETRY", ULT_GEOMETRY, 0x7fffffff },
	};
	for (size_t i = 0; i < sizeof map / sizeof map[0]; i++) {
		if (strcmp(s, map[i].name) == 0) {
			*size = map[i].size;
			if (map[i].type == ULT_DECIMAL) { *precision = a > 0 ? a : 30; *scale = b >= 0 ? b : 6; *size = *precision; }
			else if (a > 0 && (map[i].type == ULT_VARCHAR || map[i].type == ULT_CHAR || map[i].type == ULT_BINARY)) *size = a;
			return map[i].type;
		}
	}
	*size = 32767;
	return ULT_VARCHAR;
}
