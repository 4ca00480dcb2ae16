/* Stand-in for the native database engine of 002 (ulnetclient16.dll): users and the database
 * key, and the features of a sync-enabled engine that this one lacks so far. Those answer as
 * an engine without the feature would: synchronization can't reach a server, there are no
 * notification queues, no file transfer and no message window. */
#define _GNU_SOURCE
#include "ulengine.h"
#include <stdlib.h>
#include <string.h>

EXPORT BOOL32 ULNativeConnGrantConnectTo(ul_conn *c, const wchar16 *uid, const wchar16 *pwd)
{
	ul_ok(c);
	char *u = w2u(uid), *p = w2u(pwd);
	sqlite3_stmt *st;
	int ok = conn_begin_write(c) && sqlite3_prepare_v2(c->db, "INSERT OR REPLACE INTO ulmeta_users VALUES (?, ?)", -1, &st, NULL) == SQLITE_OK;
	if (ok) {
		sqlite3_bind_text(st, 1, u, -1, SQLITE_TRANSIENT);
		sqlite3_bind_text(st, 2, p ? p : "", -1, SQLITE_TRANSIENT);
		int rc = sqlite3_step(st);
		sqlite3_finalize(st);
		ok = rc == SQLITE_DONE ? (c->sqlcount++, 1) : ul_fail_sqlite(c, rc);
	}
	free(u); free(p);
	return ok;
}

EXPORT BOOL32 ULNativeConnRevokeConnectFrom(ul_conn *c, const wchar16 *uid)
{
	ul_ok(c);
	char *u = w2u(uid);
	sqlite3_stmt *st;
	int ok = conn_begin_write(c) && sqlite3_prepare_v2(c->db, "DELETE FROM ulmeta_users WHERE name = ?", -1, &st, NULL) == SQLITE_OK;
	if (ok) {
		sqlite3_bind_text(st, 1, u, -1, SQLITE_TRANSIENT);
		sqlite3_step(st);
		sqlite3_finalize(st);
		ok = sqlite3_changes(c->db) ? (c->sqlcount++, 1) : ul_fail(c, SQLE_UNKNOWN_USERID, u, NULL);
	}
	free(u);
	return ok;
}

/* The key that later connections must give (dbkey); an empty key removes it. */
EXPORT BOOL32 ULNativeConnChangeEncryptionKey(ul_conn *c, const wchar16 *newKey)
{
	ul_ok(c);
	char *k = w2u(newKey);
	int ok = conn_begin_write(c) && option_set(c, "ulmeta_key", k && *k ? k : NULL);
	if (ok) {
		sqlite3_exec(c->db, "DELETE FROM ulmeta_options WHERE name = 'ulmeta_key' AND value IS NULL", NULL, NULL, NULL);
		c->sqlcount++;
	}
	free(k);
	return ok;
}

static BOOL32 no_server(ul_conn *c) { return ul_fail(c, SQLE_MOBILINK_COMMUNICATIONS_ERROR, "", NULL); }
static BOOL32 unsupported(ul_conn *c) { return ul_fail(c, SQLE_NOT_SUPPORTED_IN_ULTRALITE, NULL, NULL); }

EXPORT BOOL32 ULNativeConnSynchronize(ul_conn *c, const wchar16 *syncParms, void *data) { return no_server(c); }
EXPORT BOOL32 ULNativeConnGetSyncResult(ul_conn *c, int16_t *authStatus, int64_t *authValue, uint8_t *ignoredRows, uint8_t *partial,
	int16_t *streamErrorCode, wchar16 *streamErrorParameters, int32_t *streamErrorSystem, ul_datetime *timestamp, uint8_t *uploadOK)
{
	*authStatus = 0; *authValue = 0; *ignoredRows = 0; *partial = 0; *streamErrorCode = 0;
	if (streamErrorParameters) streamErrorParameters[0] = 0;
	*streamErrorSystem = 0;
	memset(timestamp, 0, sizeof *timestamp);
	timestamp->year = 1900; timestamp->month = 1; timestamp->day = 1;
	*uploadOK = 0;
	return 1;
}
EXPORT BOOL32 ULNativeConnSetSyncListener(ul_conn *c, void *callback, BOOL32 isNull) { return 1; }
EXPORT void ULNativeConnTerminateSyncListener(ul_conn *c, void *callback) { }
EXPORT BOOL32 ULNativeConnCountUploadRows(ul_conn *c, const wchar16 *pubs, uint32_t threshold, uint32_t *count) { *count = 0; return unsupported(c); }
EXPORT BOOL32 ULNativeConnGetLastDownloadTime(ul_conn *c, const wchar16 *pubs, ul_datetime *ret) { return unsupported(c); }
EXPORT BOOL32 ULNativeConnResetLastDownloadTime(ul_conn *c, const wchar16 *pubs) { return unsupported(c); }
EXPORT BOOL32 ULNativeConnRollbackPartialDownload(ul_conn *c) { return unsupported(c); }
EXPORT BOOL32 ULNativeConnStartSynchronizationDelete(ul_conn *c) { return unsupported(c); }
EXPORT BOOL32 ULNativeConnStopSynchronizationDelete(ul_conn *c) { return unsupported(c); }

EXPORT BOOL32 ULNativeConnCreateNotificationQueue(ul_conn *c, const wchar16 *q, const wchar16 *p) { return unsupported(c); }
EXPORT BOOL32 ULNativeConnDestroyNotificationQueue(ul_conn *c, const wchar16 *q) { return unsupported(c); }
EXPORT BOOL32 ULNativeConnDeclareEvent(ul_conn *c, const wchar16 *e) { return unsupported(c); }
EXPORT BOOL32 ULNativeConnRegisterForEvent(ul_conn *c, const wchar16 *e, const wchar16 *o, const wchar16 *q, BOOL32 reg) { return unsupported(c); }
EXPORT BOOL32 ULNativeConnSendNotification(ul_conn *c, const wchar16 *q, const wchar16 *e, const wchar16 *p, int32_t *ret) { *ret = 0; return unsupported(c); }
EXPORT BOOL32 ULNativeConnTriggerEvent(ul_conn *c, const wchar16 *e, const wchar16 *p, int32_t *ret) { *ret = 0; return unsupported(c); }
EXPORT BOOL32 ULNativeConnGetNotification(ul_conn *c, const wchar16 *q, int32_t wait_ms, wchar16 *sb, int32_t capacity) { return unsupported(c); }
EXPORT BOOL32 ULNativeConnGetNotificationParameter(ul_conn *c, const wchar16 *q, const wchar16 *n, wchar16 *sb, int32_t capacity) { return unsupported(c); }
EXPORT BOOL32 ULNativeConnCancelGetNotification(ul_conn *c, const wchar16 *q, int32_t *ret) { *ret = 0; return unsupported(c); }

static char callback_token;
EXPORT void *ULNativeCallbackCreate(void) { return &callback_token; }
EXPORT void ULNativeCallbackDestroy(void *obj) { }
EXPORT BOOL32 ULNativeSyncCallback(void *obj, void *status, wchar16 *tableName, int32_t capacity) { return 0; }
EXPORT void ULNativeSyncCallbackDone(void *obj, BOOL32 cancel) { }
EXPORT BOOL32 ULNativeFileTransferCallback(void *obj, void *status) { return 0; }
EXPORT void ULNativeFileTransferCallbackDone(void *obj, BOOL32 cancel) { }
EXPORT BOOL32 ULNativeFileTransfer(BOOL32 isDownload, const wchar16 *fileName, const wchar16 *localPath, const wchar16 *localFileName,
	int16_t streamType, const wchar16 *streamParms, const wchar16 *userName, const wchar16 *remoteKey, const wchar16 *password,
	const wchar16 *version, BOOL32 enableResume, const wchar16 **authParms, int32_t authParmCount, void *result, void *callback) { return 0; }

EXPORT int32_t ULNativeSSWAdd(const wchar16 *messageName) { return 0; }
EXPORT int32_t ULNativeSSWCreateWindow(const wchar16 *className) { return 0; }
EXPORT int32_t ULNativeSSWCheckForMsg(int32_t key) { return 0; }
EXPORT int32_t ULNativeSSWDestroyWindow(int32_t key, const wchar16 *className) { return 0; }
EXPORT void ULNativeSSWPostDone(int32_t key) { }
