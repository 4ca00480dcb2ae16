/* Stand-in for the native database engine of 002 (ulnetclient16.dll): users and the database
 * key; synchronization, which plays a plain sync server; notification queues and events;
 * file transfer; and the message window of server-initiated synchronization.
 *
 * Synchronization: triggers record each table's changed rows (ulmeta_changes). A sync walks
 * the progress states through the listener, uploads (forgets) the rows changed since the last
 * sync in the publications asked for, downloads nothing, and keeps the download time.
 * File transfer: the server's files are the folder that the environment variable
 * UL_FILE_TRANSFER_ROOT names (a user's own subfolder first). Server-initiated sync: the
 * extra entry point ULNativeSSWPostMessage plays the notifier that posts a message to the
 * application's window class. */
#define _GNU_SOURCE
#include "ulengine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <errno.h>
#include <time.h>
#include <sys/time.h>
#include <sys/stat.h>

/* ---------- users and key: they take effect at once, unless a transaction is pending ---------- */

static int exec_text(ul_conn *c, const char *sql, const char *a, const char *b)
{
	sqlite3_stmt *st;
	int rc = sqlite3_prepare_v2(c->db, sql, -1, &st, NULL);
	if (rc != SQLITE_OK) return ul_fail_sqlite(c, rc);
	if (a) sqlite3_bind_text(st, 1, a, -1, SQLITE_TRANSIENT);
	if (b) sqlite3_bind_text(st, 2, b, -1, SQLITE_TRANSIENT);
	rc = sqlite3_step(st);
	sqlite3_finalize(st);
	return rc == SQLITE_DONE ? 1 : ul_fail_sqlite(c, rc);
}

EXPORT BOOL32 ULNativeConnGrantConnectTo(ul_conn *c, const wchar16 *uid, const wchar16 *pwd)
{
	ul_ok(c);
	char *u = w2u(uid), *p = w2u(pwd);
	int ok = exec_text(c, "INSERT OR REPLACE INTO ulmeta_users VALUES (?, ?)", u, p ? p : "");
	free(u); free(p);
	return ok;
}

EXPORT BOOL32 ULNativeConnRevokeConnectFrom(ul_conn *c, const wchar16 *uid)
{
	ul_ok(c);
	char *u = w2u(uid);
	int ok = exec_text(c, "DELETE FROM ulmeta_users WHERE name = ?", u, NULL);
	if (ok && !sqlite3_changes(c->db)) ok = ul_fail(c, SQLE_UNKNOWN_USERID, u, NULL);
	free(u);
	return ok;
}

/* The key that later connections must give (dbkey); an empty key removes it. */
EXPORT BOOL32 ULNativeConnChangeEncryptionKey(ul_conn *c, const wchar16 *newKey)
{
	ul_ok(c);
	char *k = w2u(newKey);
	int ok = k && *k ? option_set(c, "ulmeta_key", k) : exec_text(c, "DELETE FROM ulmeta_options WHERE name = 'ulmeta_key'", NULL, NULL);
	free(k);
	return ok;
}

/* ---------- listener callbacks: the engine posts a status and waits for the answer ---------- */

typedef struct {
	pthread_mutex_t m;
	pthread_cond_t cv;
	int posted, acked, cancel, finished;
	uint8_t status[64];
	size_t len;
	char name[256];
} ul_callback;

EXPORT void *ULNativeCallbackCreate(void)
{
	ul_callback *cb = calloc(1, sizeof *cb);
	pthread_mutex_init(&cb->m, NULL);
	pthread_cond_init(&cb->cv, NULL);
	return cb;
}

EXPORT void ULNativeCallbackDestroy(ul_callback *cb)
{
	if (!cb) return;
	pthread_mutex_destroy(&cb->m);
	pthread_cond_destroy(&cb->cv);
	free(cb);
}

/* Returns the listener's cancel request. */
static int report(ul_callback *cb, const void *status, size_t len, const char *name)
{
	if (!cb) return 0;
	pthread_mutex_lock(&cb->m);
	if (cb->finished) { pthread_mutex_unlock(&cb->m); return 0; }
	memcpy(cb->status, status, len);
	cb->len = len;
	snprintf(cb->name, sizeof cb->name, "%s", name ? name : "");
	cb->posted = 1;
	cb->acked = 0;
	pthread_cond_broadcast(&cb->cv);
	while (!cb->acked && !cb->finished) pthread_cond_wait(&cb->cv, &cb->m);
	int cancel = cb->acked && cb->cancel;
	pthread_mutex_unlock(&cb->m);
	return cancel;
}

static void finish(ul_callback *cb)
{
	if (!cb) return;
	pthread_mutex_lock(&cb->m);
	cb->finished = 1;
	pthread_cond_broadcast(&cb->cv);
	pthread_mutex_unlock(&cb->m);
}

/* The listener's side: blocks for the next status; false once the engine is done. */
static BOOL32 await(ul_callback *cb, void *status, size_t len, wchar16 *name, int32_t capacity)
{
	pthread_mutex_lock(&cb->m);
	while (!cb->posted && !cb->finished) pthread_cond_wait(&cb->cv, &cb->m);
	int got = cb->posted;
	if (got) {
		memcpy(status, cb->status, len);
		if (name) u2w(cb->name, name, capacity);
		cb->posted = 0;
	}
	pthread_mutex_unlock(&cb->m);
	return got;
}

static void answer(ul_callback *cb, BOOL32 cancel)
{
	pthread_mutex_lock(&cb->m);
	cb->acked = 1;
	cb->cancel = cancel;
	pthread_cond_broadcast(&cb->cv);
	pthread_mutex_unlock(&cb->m);
}

EXPORT BOOL32 ULNativeSyncCallback(ul_callback *cb, void *status, wchar16 *tableName, int32_t capacity) { return await(cb, status, 60, tableName, capacity); }
EXPORT void ULNativeSyncCallbackDone(ul_callback *cb, BOOL32 cancel) { answer(cb, cancel); }
EXPORT BOOL32 ULNativeFileTransferCallback(ul_callback *cb, void *status) { return await(cb, status, 32, NULL, 0); }
EXPORT void ULNativeFileTransferCallbackDone(ul_callback *cb, BOOL32 cancel) { answer(cb, cancel); }

/* ---------- synchronization ---------- */

static void fn_track_deletes(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
	ul_conn *c = sqlite3_user_data(ctx);
	sqlite3_result_int(ctx, !c->stop_sync_delete);
}

/* Triggers that record each user table's changed rows. */
void sync_track_tables(ul_conn *c)
{
	sqlite3_create_function(c->db, "ul_track_deletes", 0, SQLITE_UTF8, c, fn_track_deletes, NULL, NULL);
	sqlite3_exec(c->db, "CREATE TABLE IF NOT EXISTS ulmeta_changes (tbl TEXT COLLATE NOCASE, row INTEGER, op TEXT)", NULL, NULL, NULL);
	sqlite3_stmt *st;
	if (sqlite3_prepare_v2(c->db, "SELECT table_name FROM SYSTABLE", -1, &st, NULL) != SQLITE_OK) return;
	while (sqlite3_step(st) == SQLITE_ROW) {
		const char *t = (const char *)sqlite3_column_text(st, 0);
		char *sql = sqlite3_mprintf(
			"CREATE TRIGGER IF NOT EXISTS \"ulsync_i_%w\" AFTER INSERT ON \"%w\" BEGIN INSERT INTO ulmeta_changes VALUES ('%q', NEW._rowid_, 'I'); END;"
			"CREATE TRIGGER IF NOT EXISTS \"ulsync_u_%w\" AFTER UPDATE ON \"%w\" BEGIN INSERT INTO ulmeta_changes VALUES ('%q', NEW._rowid_, 'U'); END;"
			"CREATE TRIGGER IF NOT EXISTS \"ulsync_d_%w\" AFTER DELETE ON \"%w\" WHEN ul_track_deletes() BEGIN INSERT INTO ulmeta_changes VALUES ('%q', OLD._rowid_, 'D'); END;",
			t, t, t, t, t, t, t, t, t);
		sqlite3_exec(c->db, sql, NULL, NULL, NULL);
		sqlite3_free(sql);
	}
	sqlite3_finalize(st);
}

typedef struct { int n; char **names; } name_list;

static void list_add(name_list *l, const char *s)
{
	for (int i = 0; i < l->n; i++) if (strcasecmp(l->names[i], s) == 0) return;
	l->names = realloc(l->names, (l->n + 1) * sizeof(char *));
	l->names[l->n++] = strdup(s);
}

static void list_free(name_list *l)
{
	for (int i = 0; i < l->n; i++) free(l->names[i]);
	free(l->names);
}

/* The tables of the publications in a comma-separated list; all tables for an empty list. */
static int publication_tables_of(ul_conn *c, const char *pubs, name_list *tables)
{
	sqlite3_stmt *st;
	if (!pubs || !*pubs || strcmp(pubs, "*") == 0) {
		sqlite3_prepare_v2(c->db, "SELECT table_name FROM SYSTABLE ORDER BY object_id", -1, &st, NULL);
		while (sqlite3_step(st) == SQLITE_ROW) list_add(tables, (const char *)sqlite3_column_text(st, 0));
		sqlite3_finalize(st);
		return 1;
	}
	char *copy = strdup(pubs), *save = NULL;
	for (char *pub = strtok_r(copy, ",", &save); pub; pub = strtok_r(NULL, ",", &save)) {
		while (isspace((unsigned char)*pub)) pub++;
		sqlite3_prepare_v2(c->db, "SELECT tables FROM ulmeta_publications WHERE name = ?", -1, &st, NULL);
		sqlite3_bind_text(st, 1, pub, -1, SQLITE_TRANSIENT);
		if (sqlite3_step(st) != SQLITE_ROW) {
			sqlite3_finalize(st);
			ul_fail(c, SQLE_PUBLICATION_NOT_FOUND, pub, NULL);
			free(copy);
			return 0;
		}
		char *list = strdup((const char *)sqlite3_column_text(st, 0)), *s2 = NULL;
		sqlite3_finalize(st);
		for (char *t = strtok_r(list, ",", &s2); t; t = strtok_r(NULL, ",", &s2)) list_add(tables, t);
		free(list);
	}
	free(copy);
	return 1;
}

/* A table's rows changed since the last sync: a row inserted and deleted again counts as none. */
static void count_changes(ul_conn *c, const char *table, int32_t *ins, int32_t *upd, int32_t *del)
{
	sqlite3_stmt *st;
	*ins = *upd = *del = 0;
	if (sqlite3_prepare_v2(c->db, "SELECT group_concat(op, '') FROM ulmeta_changes WHERE tbl = ? GROUP BY row", -1, &st, NULL) != SQLITE_OK) return;
	sqlite3_bind_text(st, 1, table, -1, SQLITE_TRANSIENT);
	while (sqlite3_step(st) == SQLITE_ROW) {
		const char *ops = (const char *)sqlite3_column_text(st, 0);
		int i = strchr(ops, 'I') != NULL, d = strchr(ops, 'D') != NULL;
		if (i && d) continue;
		if (i) (*ins)++; else if (d) (*del)++; else (*upd)++;
	}
	sqlite3_finalize(st);
}

EXPORT BOOL32 ULNativeConnCountUploadRows(ul_conn *c, const wchar16 *pubs, uint32_t threshold, uint32_t *count)
{
	ul_ok(c);
	char *p = w2u(pubs);
	name_list tables = { 0 };
	*count = 0;
	int ok = publication_tables_of(c, p, &tables);
	for (int t = 0; ok && t < tables.n; t++) {
		int32_t i, u, d;
		count_changes(c, tables.names[t], &i, &u, &d);
		*count += i + u + d;
	}
	if (threshold && *count > threshold) *count = threshold;
	list_free(&tables);
	free(p);
	return ok;
}

static void now_datetime(ul_datetime *dt)
{
	struct timeval tv;
	struct tm tm;
	gettimeofday(&tv, NULL);
	localtime_r(&tv.tv_sec, &tm);
	dt->year = tm.tm_year + 1900; dt->month = tm.tm_mon + 1; dt->day = tm.tm_mday;
	dt->hour = tm.tm_hour; dt->minute = tm.tm_min; dt->second = tm.tm_sec; dt->millisecond = tv.tv_usec / 1000;
}

static char *download_key(const char *pub) { return xprintf("ulmeta_download_%s", pub && *pub ? pub : "*"); }

EXPORT BOOL32 ULNativeConnGetLastDownloadTime(ul_conn *c, const wchar16 *pubList, ul_datetime *ret)
{
	ul_ok(c);
	char *p = w2u(pubList), *key = download_key(p);
	name_list tables = { 0 };
	int ok = !p || !*p || strcmp(p, "*") == 0 || publication_tables_of(c, p, &tables);
	list_free(&tables);
	memset(ret, 0, sizeof *ret);
	ret->year = 1900; ret->month = 1; ret->day = 1;
	sqlite3_stmt *st;
	if (ok && sqlite3_prepare_v2(c->db, "SELECT value FROM ulmeta_options WHERE name = ?", -1, &st, NULL) == SQLITE_OK) {
		sqlite3_bind_text(st, 1, key, -1, SQLITE_TRANSIENT);
		if (sqlite3_step(st) == SQLITE_ROW) {
			ul_val v = { 0 };
			val_from_column(&v, st, 0);
			val_to_datetime(c, &v, ret);
			val_free(&v);
		}
		sqlite3_finalize(st);
	}
	free(p); free(key);
	return ok;
}

EXPORT BOOL32 ULNativeConnResetLastDownloadTime(ul_conn *c, const wchar16 *pubList)
{
	ul_ok(c);
	char *p = w2u(pubList), *key = download_key(p);
	int ok = exec_text(c, "DELETE FROM ulmeta_options WHERE name = ?", key, NULL);
	free(p); free(key);
	return ok;
}

EXPORT BOOL32 ULNativeConnRollbackPartialDownload(ul_conn *c) { return ul_fail(c, SQLE_PARTIAL_DOWNLOAD_NOT_FOUND, NULL, NULL); }
EXPORT BOOL32 ULNativeConnStartSynchronizationDelete(ul_conn *c) { ul_ok(c); c->stop_sync_delete = 0; return 1; }
EXPORT BOOL32 ULNativeConnStopSynchronizationDelete(ul_conn *c) { ul_ok(c); c->stop_sync_delete = 1; return 1; }

EXPORT BOOL32 ULNativeConnSetSyncListener(ul_conn *c, void *callback, BOOL32 isNull)
{
	ul_ok(c);
	c->listener = isNull ? NULL : callback;
	return 1;
}

EXPORT void ULNativeConnTerminateSyncListener(ul_conn *c, void *callback)
{
	finish(callback);
	if (c && c->listener == callback) c->listener = NULL;
}

static int step_state(ul_callback *cb, ul_sync_status *s, int state, const char *table)
{
	s->state = state;
	return report(cb, s, sizeof *s, table);
}

static int option_true(const char *v) { return v && (strcasecmp(v, "true") == 0 || strcasecmp(v, "yes") == 0 || strcmp(v, "1") == 0); }

EXPORT BOOL32 ULNativeConnSynchronize(ul_conn *c, const wchar16 *syncParms, ul_callback *data)
{
	ul_ok(c);
	char *text = w2u(syncParms);
	void *parms = connstr_parse(text);
	char *items[6] = { 0 };
	static const char *const names[6] = { "MobiLinkUid", "Publications", "Ping", "DownloadOnly", "UploadOnly", "SendDownloadACK" };
	for (int i = 0; parms && i < 6; i++) items[i] = xstrdup(connstr_get(parms, names[i]));
	connstr_free(parms);
	free(text);
	ul_callback *cb = data ? data : c->listener;
	name_list tables = { 0 };
	int ok = 1;
	if (!items[0] || !*items[0]) ok = ul_fail(c, SQLE_SYNC_INFO_INVALID, "MobiLinkUid", NULL);
	else if (c->syncing) ok = ul_fail(c, SQLE_SYNCHRONIZATION_IN_PROGRESS, NULL, NULL);
	else ok = publication_tables_of(c, items[1], &tables);
	if (ok && c->in_txn) ok = sqlite3_exec(c->db, "COMMIT", NULL, NULL, NULL) == SQLITE_OK ? (c->in_txn = 0, c->sqlcount = 0, 1) : ul_fail_sqlite(c, SQLITE_ERROR);
	int ping = option_true(items[2]), download_only = option_true(items[3]), upload_only = option_true(items[4]);
	ul_sync_status s = { 0 };
	int cancel = 0;
	if (ok) {
		c->syncing = 1;
		s.tableCount = tables.n;
		cancel = step_state(cb, &s, ST_STARTING, "") || step_state(cb, &s, ST_CONNECTING, "") || step_state(cb, &s, ST_SENDING_HEADER, "");
		for (int t = 0; !cancel && !ping && !download_only && t < tables.n; t++) {
			int32_t i, u, d;
			count_changes(c, tables.names[t], &i, &u, &d);
			s.tableIndex = t;
			s.tableID = t + 1;
			cancel = step_state(cb, &s, ST_SENDING_TABLE, tables.names[t]);
			s.sentInserts += i; s.sentUpdates += u; s.sentDeletes += d;
			s.sentBytes += 32 * (i + u + d) + 16;
			if (!cancel) cancel = step_state(cb, &s, ST_SENDING_DATA, tables.names[t]);
		}
		if (!cancel) cancel = step_state(cb, &s, ST_FINISHING_UPLOAD, "") || step_state(cb, &s, ST_RECEIVING_UPLOAD_ACK, "");
		for (int t = 0; !cancel && !ping && !upload_only && t < tables.n; t++) {
			s.tableIndex = t;
			s.tableID = t + 1;
			cancel = step_state(cb, &s, ST_RECEIVING_TABLE, tables.names[t]);
		}
		if (!cancel) cancel = step_state(cb, &s, ST_COMMITTING_DOWNLOAD, "");
		if (!cancel && option_true(items[5])) cancel = step_state(cb, &s, ST_SENDING_DOWNLOAD_ACK, "");
		if (!cancel) cancel = step_state(cb, &s, ST_DISCONNECTING, "");
		if (cancel) {
			step_state(cb, &s, ST_CANCELLED, "");
			ok = ul_fail(c, SQLE_INTERRUPTED, NULL, NULL);
		} else if (!ping) {
			/* The upload is acknowledged: its changes are forgotten. */
			sqlite3_exec(c->db, "BEGIN IMMEDIATE", NULL, NULL, NULL);
			for (int t = 0; !download_only && t < tables.n; t++)
				exec_text(c, "DELETE FROM ulmeta_changes WHERE tbl = ?", tables.names[t], NULL);
			now_datetime(&c->sync_time);
			if (!upload_only) {
				char *now = datetime_text(&c->sync_time);
				char *copy = items[1] && *items[1] ? strdup(items[1]) : strdup("*"), *save = NULL;
				for (char *pub = strtok_r(copy, ",", &save); pub; pub = strtok_r(NULL, ",", &save)) {
					char *key = download_key(pub);
					option_set(c, key, now);
					free(key);
				}
				free(copy); free(now);
			}
			sqlite3_exec(c->db, "COMMIT", NULL, NULL, NULL);
			ul_ok(c);
			c->sync_download_only = download_only;
			c->synced = 1;
			step_state(cb, &s, ST_DONE, "");
		} else step_state(cb, &s, ST_DONE, "");
		c->syncing = 0;
	}
	if (data) finish(data);
	for (int i = 0; i < 6; i++) free(items[i]);
	list_free(&tables);
	return ok;
}

EXPORT BOOL32 ULNativeConnGetSyncResult(ul_conn *c, int16_t *authStatus, int64_t *authValue, uint8_t *ignoredRows,
	uint8_t *partialDownloadRetained, int16_t *streamErrorCode, wchar16 *streamErrorParameters, int32_t *streamErrorSystem,
	ul_datetime *timestamp, uint8_t *uploadOK)
{
	ul_ok(c);
	*authStatus = c->synced ? 1 : 0;
	*authValue = 0;
	*ignoredRows = 0;
	*partialDownloadRetained = 0;
	*streamErrorCode = 0;
	if (streamErrorParameters) streamErrorParameters[0] = 0;
	*streamErrorSystem = 0;
	*timestamp = c->sync_time;
	if (!c->synced) { memset(timestamp, 0, sizeof *timestamp); timestamp->year = 1900; timestamp->month = 1; timestamp->day = 1; }
	*uploadOK = c->synced && !c->sync_download_only;
	return 1;
}

/* ---------- notification queues and events: per connection, sent to every queue of the name in the database ---------- */

typedef struct note { char *event, *params; struct note *next; } note;

typedef struct queue {
	char *file, *name;
	ul_conn *owner;
	note *head, *tail;
	note *last;          /* the notification GetNotification returned last */
	int waiters, cancels;
	struct queue *next;
} queue;

typedef struct reg { char *file, *event, *object, *queue; ul_conn *owner; struct reg *next; } reg;
typedef struct evt { char *file, *name; struct evt *next; } evt;

static pthread_mutex_t n_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t n_cv = PTHREAD_COND_INITIALIZER;
static queue *queues;
static reg *regs;
static evt *events;
static const char *const system_events[] = { "Commit", "SyncComplete", "TableModified", NULL };

static queue *find_queue(ul_conn *c, const char *name)
{
	for (queue *q = queues; q; q = q->next)
		if (q->owner == c && strcasecmp(q->name, name) == 0) return q;
	return NULL;
}

static int event_known(ul_conn *c, const char *name)
{
	for (int i = 0; system_events[i]; i++) if (strcasecmp(system_events[i], name) == 0) return 1;
	for (evt *e = events; e; e = e->next)
		if (strcmp(e->file, c->file) == 0 && strcasecmp(e->name, name) == 0) return 1;
	return 0;
}

static void note_free(note *n) { if (n) { free(n->event); free(n->params); free(n); } }

static void queue_free(queue *q)
{
	for (note *n = q->head, *next; n; n = next) { next = n->next; note_free(n); }
	note_free(q->last);
	free(q->file); free(q->name);
	free(q);
}

static void push(queue *q, const char *event, const char *params)
{
	note *n = calloc(1, sizeof *n);
	n->event = strdup(event ? event : "");
	n->params = strdup(params ? params : "");
	if (q->tail) q->tail->next = n; else q->head = n;
	q->tail = n;
}

/* Drops the connection's registrations for the queue (all of them when queue is NULL); n_lock held. */
static void drop_regs(ul_conn *c, const char *queue)
{
	for (reg **r = &regs; *r; ) {
		if ((*r)->owner == c && (!queue || strcasecmp((*r)->queue, queue) == 0)) {
			reg *gone = *r; *r = gone->next;
			free(gone->file); free(gone->event); free(gone->object); free(gone->queue); free(gone);
		} else r = &(*r)->next;
	}
}

void notifications_conn_closed(ul_conn *c)
{
	pthread_mutex_lock(&n_lock);
	for (queue **p = &queues; *p; ) {
		queue *q = *p;
		if (q->owner == c) { *p = q->next; q->owner = NULL; q->cancels += q->waiters; if (!q->waiters) queue_free(q); }
		else p = &q->next;
	}
	drop_regs(c, NULL);
	pthread_cond_broadcast(&n_cv);
	pthread_mutex_unlock(&n_lock);
}

EXPORT BOOL32 ULNativeConnCreateNotificationQueue(ul_conn *c, const wchar16 *queueName, const wchar16 *parameters)
{
	ul_ok(c);
	char *name = w2u(queueName);
	pthread_mutex_lock(&n_lock);
	int ok = !find_queue(c, name);
	if (ok) {
		queue *q = calloc(1, sizeof *q);
		q->file = strdup(c->file);
		q->name = strdup(name);
		q->owner = c;
		q->next = queues;
		queues = q;
	}
	pthread_mutex_unlock(&n_lock);
	if (!ok) ul_fail(c, SQLE_EVENT_OBJECT_ALREADY_EXISTS, name, NULL);
	free(name);
	return ok;
}

EXPORT BOOL32 ULNativeConnDestroyNotificationQueue(ul_conn *c, const wchar16 *queueName)
{
	ul_ok(c);
	char *name = w2u(queueName);
	pthread_mutex_lock(&n_lock);
	int ok = 0;
	for (queue **p = &queues; *p; p = &(*p)->next) {
		queue *q = *p;
		if (q->owner == c && strcasecmp(q->name, name) == 0) {
			*p = q->next;
			q->owner = NULL;
			q->cancels += q->waiters;
			if (!q->waiters) queue_free(q);
			ok = 1;
			break;
		}
	}
	if (ok) drop_regs(c, name);
	pthread_cond_broadcast(&n_cv);
	pthread_mutex_unlock(&n_lock);
	if (!ok) ul_fail(c, SQLE_EVENT_NOTIFICATION_QUEUE_NOT_FOUND, name, NULL);
	free(name);
	return ok;
}

EXPORT BOOL32 ULNativeConnDeclareEvent(ul_conn *c, const wchar16 *eventName)
{
	ul_ok(c);
	char *name = w2u(eventName);
	pthread_mutex_lock(&n_lock);
	int ok = !event_known(c, name);
	if (ok) {
		evt *e = calloc(1, sizeof *e);
		e->file = strdup(c->file);
		e->name = strdup(name);
		e->next = events;
		events = e;
	}
	pthread_mutex_unlock(&n_lock);
	if (!ok) ul_fail(c, SQLE_EVENT_OBJECT_ALREADY_EXISTS, name, NULL);
	free(name);
	return ok;
}

EXPORT BOOL32 ULNativeConnRegisterForEvent(ul_conn *c, const wchar16 *eventName, const wchar16 *objectName, const wchar16 *queueName, BOOL32 regNotUnreg)
{
	ul_ok(c);
	char *event = w2u(eventName), *object = w2u(objectName), *qname = w2u(queueName);
	pthread_mutex_lock(&n_lock);
	int ok = 1;
	if (!event_known(c, event)) ok = ul_fail(c, SQLE_EVENT_NOT_FOUND, event, NULL);
	else if (!find_queue(c, qname)) ok = ul_fail(c, SQLE_EVENT_NOTIFICATION_QUEUE_NOT_FOUND, qname, NULL);
	else if (regNotUnreg) {
		reg *r = calloc(1, sizeof *r);
		r->file = strdup(c->file); r->event = strdup(event); r->object = object && *object ? strdup(object) : NULL; r->queue = strdup(qname);
		r->owner = c;
		r->next = regs;
		regs = r;
	} else {
		for (reg **p = &regs; *p; ) {
			reg *r = *p;
			if (r->owner == c && strcasecmp(r->event, event) == 0 && strcasecmp(r->queue, qname) == 0
					&& (!object || !*object || (r->object && strcasecmp(r->object, object) == 0))) {
				*p = r->next;
				free(r->file); free(r->event); free(r->object); free(r->queue); free(r);
			} else p = &r->next;
		}
	}
	pthread_mutex_unlock(&n_lock);
	free(event); free(object); free(qname);
	return ok;
}

/* A parameter of a "name=value;..." list, or NULL. */
static char *param_value(const char *params, const char *name)
{
	size_t n = strlen(name);
	for (const char *p = params; p && *p; ) {
		while (*p == ';' || isspace((unsigned char)*p)) p++;
		const char *eq = strchr(p, '='), *end = strchr(p, ';');
		if (!end) end = p + strlen(p);
		if (eq && eq < end && (size_t)(eq - p) == n && strncasecmp(p, name, n) == 0) return strndup(eq + 1, end - eq - 1);
		p = end;
	}
	return NULL;
}

EXPORT BOOL32 ULNativeConnTriggerEvent(ul_conn *c, const wchar16 *eventName, const wchar16 *parameters, int32_t *ret)
{
	ul_ok(c);
	char *event = w2u(eventName), *params = w2u(parameters);
	char *object = param_value(params, "object_name");
	*ret = 0;
	pthread_mutex_lock(&n_lock);
	int ok = event_known(c, event);
	for (reg *r = regs; ok && r; r = r->next) {
		if (strcmp(r->file, c->file) != 0 || strcasecmp(r->event, event) != 0) continue;
		if (r->object && (!object || strcasecmp(r->object, object) != 0)) continue;
		queue *q = find_queue(r->owner, r->queue);
		if (q) { push(q, event, params); (*ret)++; }
	}
	pthread_cond_broadcast(&n_cv);
	pthread_mutex_unlock(&n_lock);
	if (!ok) ul_fail(c, SQLE_EVENT_NOT_FOUND, event, NULL);
	free(event); free(params); free(object);
	return ok;
}

/* To a queue of this database; to no one (and no error) when there is none of that name. */
EXPORT BOOL32 ULNativeConnSendNotification(ul_conn *c, const wchar16 *queueName, const wchar16 *eventName, const wchar16 *parameters, int32_t *ret)
{
	ul_ok(c);
	char *qname = w2u(queueName), *event = w2u(eventName), *params = w2u(parameters);
	pthread_mutex_lock(&n_lock);
	*ret = 0;
	for (queue *q = queues; q; q = q->next)
		if (q->owner && strcmp(q->file, c->file) == 0 && strcasecmp(q->name, qname) == 0) { push(q, event, params); (*ret)++; }
	pthread_cond_broadcast(&n_cv);
	pthread_mutex_unlock(&n_lock);
	free(qname); free(event); free(params);
	return 1;
}

/* Waits up to wait_ms (forever when negative) for the queue's next notification. */
EXPORT BOOL32 ULNativeConnGetNotification(ul_conn *c, const wchar16 *queueName, int32_t wait_ms, wchar16 *sb, int32_t capacity)
{
	ul_ok(c);
	char *name = w2u(queueName);
	struct timespec until;
	clock_gettime(CLOCK_REALTIME, &until);
	if (wait_ms > 0) {
		until.tv_sec += wait_ms / 1000;
		until.tv_nsec += (long)(wait_ms % 1000) * 1000000;
		if (until.tv_nsec >= 1000000000) { until.tv_sec++; until.tv_nsec -= 1000000000; }
	}
	pthread_mutex_lock(&n_lock);
	queue *q = find_queue(c, name);
	int ok = 1;
	if (!q) ok = ul_fail(c, SQLE_EVENT_NOTIFICATION_QUEUE_NOT_FOUND, name, NULL);
	else {
		q->waiters++;
		int cancelled = 0, timeout = 0;
		while (!q->head && !timeout) {
			if (q->cancels > 0) { q->cancels--; cancelled = 1; break; }
			if (wait_ms == 0) { timeout = 1; break; }
			int rc = wait_ms < 0 ? pthread_cond_wait(&n_cv, &n_lock) : pthread_cond_timedwait(&n_cv, &n_lock, &until);
			if (rc == ETIMEDOUT) timeout = 1;
		}
		q->waiters--;
		if (!q->owner) {
			ok = ul_fail(c, SQLE_EVENT_NOTIFICATION_QUEUE_NOT_FOUND, name, NULL);
			if (!q->waiters) queue_free(q);
		} else if (q->head && !cancelled) {
			note *n = q->head;
			q->head = n->next;
			if (!q->head) q->tail = NULL;
			note_free(q->last);
			n->next = NULL;
			q->last = n;
			copy_out(n->event, sb, capacity);
		} else if (cancelled) {
			copy_out("", sb, capacity);
		} else ok = ul_fail(c, SQLE_EVENT_NOTIFICATION_QUEUE_TIMEOUT, name, NULL);
	}
	pthread_mutex_unlock(&n_lock);
	free(name);
	return ok;
}

EXPORT BOOL32 ULNativeConnGetNotificationParameter(ul_conn *c, const wchar16 *queueName, const wchar16 *parameterName, wchar16 *sb, int32_t capacity)
{
	ul_ok(c);
	char *name = w2u(queueName), *pname = w2u(parameterName), *v = NULL;
	pthread_mutex_lock(&n_lock);
	queue *q = find_queue(c, name);
	int ok = 1;
	if (!q) ok = ul_fail(c, SQLE_EVENT_NOTIFICATION_QUEUE_NOT_FOUND, name, NULL);
	else if (!q->last || !(v = param_value(q->last->params, pname))) ok = ul_fail(c, SQLE_EVENT_PARAMETER_NOT_FOUND, pname, NULL);
	else copy_out(v, sb, capacity);
	pthread_mutex_unlock(&n_lock);
	free(name); free(pname); free(v);
	return ok;
}

/* Wakes the waits on the database's queues of the name; they return no notification. */
EXPORT BOOL32 ULNativeConnCancelGetNotification(ul_conn *c, const wchar16 *queueName, int32_t *ret)
{
	ul_ok(c);
	char *name = w2u(queueName);
	pthread_mutex_lock(&n_lock);
	int found = 0;
	*ret = 0;
	for (queue *q = queues; q; q = q->next)
		if (q->owner && strcmp(q->file, c->file) == 0 && strcasecmp(q->name, name) == 0) { found = 1; *ret += q->waiters; q->cancels += q->waiters; }
	pthread_cond_broadcast(&n_cv);
	pthread_mutex_unlock(&n_lock);
	if (!found) ul_fail(c, SQLE_EVENT_NOTIFICATION_QUEUE_NOT_FOUND, name, NULL);
	free(name);
	return found;
}

/* ---------- file transfer ---------- */

typedef struct { uint64_t fileSize, bytesReceived, resumedAtSize; int32_t flags; } ul_ft_status;
typedef struct { uint16_t authCode; int16_t authStatus; int64_t authValue; uint16_t transferredFile; int16_t streamErrorCode; int32_t streamErrorSystem; } ul_ft_result;

static int file_exists(const char *f) { struct stat st; return f && stat(f, &st) == 0 && S_ISREG(st.st_mode); }

EXPORT BOOL32 ULNativeFileTransfer(BOOL32 isDownload, const wchar16 *fileName, const wchar16 *localPath, const wchar16 *localFileName,
	int16_t streamType, const wchar16 *streamParms, const wchar16 *userName, const wchar16 *remoteKey, const wchar16 *password,
	const wchar16 *version, BOOL32 enableResume, const wchar16 **authParms, int32_t authParmCount, ul_ft_result *result, ul_callback *callback)
{
	char *file = w2u(fileName), *dir = w2u(localPath), *local = w2u(localFileName), *user = w2u(userName);
	const char *root = getenv("UL_FILE_TRANSFER_ROOT");
	memset(result, 0, sizeof *result);
	char *localFile = xprintf("%s%s%s", dir && *dir ? dir : ".", "/", local && *local ? local : file);
	char *userFile = user && *user && root ? xprintf("%s/%s/%s", root, user, file) : NULL;
	char *rootFile = root ? xprintf("%s/%s", root, file) : NULL;
	const char *remote = isDownload ? (file_exists(userFile) ? userFile : rootFile) : (userFile ? userFile : rootFile);
	const char *from = isDownload ? remote : localFile, *to = isDownload ? localFile : remote;
	BOOL32 ok = 0;
	FILE *in = file && *file && from && file_exists(from) ? fopen(from, "rb") : NULL;
	if (!isDownload && userFile && in) { char *udir = xprintf("%s/%s", root, user); mkdir(udir, 0777); free(udir); }
	FILE *out = in && to ? fopen(to, "wb") : NULL;
	if (!root || !in || !out) {
		result->authStatus = root ? 1 : 0;
		result->streamErrorCode = root ? 0 : 58; /* no server: the socket can't be made */
	} else {
		result->authStatus = 1;
		fseek(in, 0, SEEK_END);
		ul_ft_status st = { (uint64_t)ftell(in), 0, 0, 0 };
		fseek(in, 0, SEEK_SET);
		char buf[65536];
		size_t n;
		int cancel = report(callback, &st, sizeof st, NULL);
		while (!cancel && (n = fread(buf, 1, sizeof buf, in)) > 0) {
			fwrite(buf, 1, n, out);
			st.bytesReceived += n;
			cancel = report(callback, &st, sizeof st, NULL);
		}
		ok = !cancel;
		result->transferredFile = ok;
	}
	if (in) fclose(in);
	if (out) fclose(out);
	if (out && !ok) remove(to);
	finish(callback);
	free(file); free(dir); free(local); free(user); free(localFile); free(userFile); free(rootFile);
	return ok;
}

/* ---------- message window of server-initiated synchronization ---------- */

enum { SS_DONE = -1, SS_ASYNC = -2 };
#define MAX_MESSAGES 64
#define MAX_WINDOWS 16

static pthread_mutex_t w_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t w_cv = PTHREAD_COND_INITIALIZER;
static char *messages[MAX_MESSAGES];
static struct { char *cls; int pending[MAX_MESSAGES]; int npending, done; } windows[MAX_WINDOWS];

/* Registers a message name: the same name gives the same nonzero ID. */
EXPORT int32_t ULNativeSSWAdd(const wchar16 *messageName)
{
	char *name = w2u(messageName);
	int id = 0;
	pthread_mutex_lock(&w_lock);
	for (int i = 0; i < MAX_MESSAGES && !id; i++) {
		if (!messages[i]) messages[i] = strdup(name);
		if (strcmp(messages[i], name) == 0) id = 0xC000 + i;
	}
	pthread_mutex_unlock(&w_lock);
	free(name);
	return id;
}

EXPORT int32_t ULNativeSSWCreateWindow(const wchar16 *className)
{
	int key = 0;
	pthread_mutex_lock(&w_lock);
	for (int i = 0; i < MAX_WINDOWS && !key; i++)
		if (!windows[i].cls) { windows[i].cls = w2u(className); windows[i].npending = 0; windows[i].done = 0; key = i + 1; }
	pthread_mutex_unlock(&w_lock);
	return key;
}

/* Blocks for the window's next message: its ID, SS_ASYNC for the ActiveSync message, or
 * SS_DONE once PostDone is called. */
EXPORT int32_t ULNativeSSWCheckForMsg(int32_t key)
{
	if (key < 1 || key > MAX_WINDOWS) return SS_DONE;
	pthread_mutex_lock(&w_lock);
	while (windows[key - 1].cls && !windows[key - 1].npending && !windows[key - 1].done) pthread_cond_wait(&w_cv, &w_lock);
	int res = SS_DONE;
	if (windows[key - 1].cls && !windows[key - 1].done && windows[key - 1].npending) {
		res = windows[key - 1].pending[0];
		memmove(windows[key - 1].pending, windows[key - 1].pending + 1, --windows[key - 1].npending * sizeof(int));
		if (strcmp(messages[res - 0xC000], "ulcs_active_sync") == 0) res = SS_ASYNC;
	}
	pthread_mutex_unlock(&w_lock);
	return res;
}

EXPORT void ULNativeSSWPostDone(int32_t key)
{
	if (key < 1 || key > MAX_WINDOWS) return;
	pthread_mutex_lock(&w_lock);
	windows[key - 1].done = 1;
	pthread_cond_broadcast(&w_cv);
	pthread_mutex_unlock(&w_lock);
}

EXPORT int32_t ULNativeSSWDestroyWindow(int32_t key, const wchar16 *className)
{
	if (key < 1 || key > MAX_WINDOWS) return 0;
	pthread_mutex_lock(&w_lock);
	free(windows[key - 1].cls);
	windows[key - 1].cls = NULL;
	pthread_cond_broadcast(&w_cv);
	pthread_mutex_unlock(&w_lock);
	return 1;
}

/* The notifier's part (no file of 002 calls it): posts a registered message to the windows of a
 * class; returns how many got it. */
EXPORT int32_t ULNativeSSWPostMessage(const wchar16 *className, const wchar16 *messageName)
{
	char *cls = w2u(className);
	int id = ULNativeSSWAdd(messageName), n = 0;
	pthread_mutex_lock(&w_lock);
	for (int i = 0; i < MAX_WINDOWS; i++)
		if (windows[i].cls && strcmp(windows[i].cls, cls) == 0 && windows[i].npending < MAX_MESSAGES) {
			windows[i].pending[windows[i].npending++] = id;
			n++;
		}
	pthread_cond_broadcast(&w_cv);
	pthread_mutex_unlock(&w_lock);
	free(cls);
	return n;
}
