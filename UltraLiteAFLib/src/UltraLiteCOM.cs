/*
 * Declares four int-backed enums that give names to UltraLite status and type numbers: SQL result
 * codes, column data types, and the context and code of a stream error. There are no methods or
 * state; each enum is plain data that callers convert to and from int. ULSQLCode and ULSQLType set
 * every value explicitly, so their numbers do not depend on member order. ULStreamErrorContext and
 * ULStreamErrorCode take implicit values counted from zero, so their numbers are fixed by position
 * alone.
 */
using System;
using System.Windows.Forms;

namespace UltraLiteAFLib
{
	/// <summary>
	/// Maps each named UltraLite SQL result to a fixed int. Members are listed by name rather than
	/// by value, so neighbours in the list are unrelated numbers; look a code up by name or by
	/// number, never by position. Since every value is explicit, adding, removing or reordering
	/// members changes no other member's number.
	/// </summary>
	[CLSCompliant(true)]
	public enum ULSQLCode{
		/// <summary>
		/// Most codes are negative, a few such as ulSQLE_CANNOT_CONVERT = 103 and ulSQLE_NOTFOUND =
		/// 100 are positive, and ulSQLE_NOERROR is zero. The enum carries no severity, so the test
		/// used decides the grouping: with code &lt; 0, NOTFOUND counts as success, while with code
		/// != 0 it does not.
		/// </summary>
		ulSQLE_AGGREGATES_NOT_ALLOWED = -150,
		ulSQLE_ALIAS_NOT_UNIQUE = -830,
		ulSQLE_ALIAS_NOT_YET_DEFINED = -831,
		ulSQLE_AMBIGUOUS_INDEX_NAME = -678,
		ulSQLE_BAD_ENCRYPTION_KEY = -840,
		ulSQLE_BAD_PARAM_INDEX = -689,
		ulSQLE_CANNOT_ACCESS_FILESYSTEM = -1108,
		ulSQLE_CANNOT_CHANGE_ML_REMOTE_ID = -1118,
		/// <summary>
		/// A positive value with the same magnitude as a negative one is a different member: 111
		/// here against -111 for ulSQLE_INDEX_NAME_NOT_UNIQUE, so any conversion must keep the
		/// sign.
		/// </summary>
		ulSQLE_CANNOT_CONVERT = 103,
		ulSQLE_CANNOT_EXECUTE_STMT = 111,
		ulSQLE_CANNOT_MODIFY = -191,
		ulSQLE_CLIENT_OUT_OF_MEMORY = -876,
		ulSQLE_COLUMN_AMBIGUOUS = -144,
		ulSQLE_COLUMN_CANNOT_BE_NULL = -195,
		ulSQLE_COLUMN_IN_INDEX = -127,
		ulSQLE_COLUMN_NOT_FOUND = -143,
		ulSQLE_COLUMN_NOT_INDEXED = -1101,
		ulSQLE_COLUMN_NOT_STREAMABLE = -1100,
		ulSQLE_COMMUNICATIONS_ERROR = -85,
		ulSQLE_CONNECTION_ALREADY_EXISTS = -955,
		ulSQLE_CONNECTION_NOT_FOUND = -108,
		ulSQLE_CONNECTION_RESTORED = 133,
		ulSQLE_CONSTRAINT_NOT_FOUND = -929,
		ulSQLE_CONVERSION_ERROR = -157,
		ulSQLE_COULD_NOT_FIND_FUNCTION = -621,
		ulSQLE_COULD_NOT_LOAD_LIBRARY = -620,
		ulSQLE_CURSOROP_NOT_ALLOWED = -187,
		ulSQLE_CURSOR_ALREADY_OPEN = -172,
		ulSQLE_CURSOR_NOT_DECLARED = -170,
		ulSQLE_CURSOR_NOT_OPEN = -180,
		ulSQLE_CURSOR_RESTORED = 134,
		ulSQLE_DATABASE_ERROR = -301,
		ulSQLE_DATABASE_NAME_REQUIRED = -87,
		ulSQLE_DATABASE_NOT_CREATED = -645,
		ulSQLE_DATATYPE_NOT_ALLOWED = -624,
		ulSQLE_DBSPACE_FULL = -604,
		ulSQLE_DESCRIBE_NONSELECT = -160,
		ulSQLE_DEVICE_IO_FAILED = -974,
		ulSQLE_DIV_ZERO_ERROR = -628,
		ulSQLE_DOWNLOAD_CONFLICT = -839,
		ulSQLE_DOWNLOAD_RESTART_FAILED = -1102,
		ulSQLE_DROP_DATABASE_FAILED = -651,
		ulSQLE_DUPLICATE_CURSOR_NAME = -683,
		ulSQLE_DUPLICATE_FOREIGN_KEY = -251,
		ulSQLE_DUPLICATE_OPTION = 139,
		ulSQLE_DYNAMIC_MEMORY_EXHAUSTED = -78,
		ulSQLE_ENCRYPTION_INITIALIZATION_FAILED = -984,
		ulSQLE_ENGINE_ALREADY_RUNNING = -96,
		ulSQLE_ERROR = -300,
		ulSQLE_ERROR_CALLING_FUNCTION = -622,
		ulSQLE_ERROR_IN_ASSIGNMENT = -641,
		ulSQLE_EXPRESSION_ERROR = -156,
		ulSQLE_FEATURE_NOT_ENABLED = -1092,
		ulSQLE_FILE_BAD_DB = -1006,
		ulSQLE_FILE_IN_USE = -816,
		ulSQLE_FILE_NOT_DB = -1004,
		ulSQLE_FILE_VOLUME_NOT_FOUND = -1112,
		ulSQLE_FILE_WRONG_VERSION = -1005,
		ulSQLE_FOREIGN_KEY_NAME_NOT_FOUND = -145,
		ulSQLE_IDENTIFIER_TOO_LONG = -250,
		ulSQLE_INCORRECT_VOLUME_ID = -975,
		ulSQLE_INDEX_NAME_NOT_UNIQUE = -111,
		ulSQLE_INDEX_NOT_FOUND = -183,
		ulSQLE_INDEX_NOT_UNIQUE = -196,
		ulSQLE_INTERRUPTED = -299,
		ulSQLE_INVALID_CONSTRAINT_REF = -937,
		ulSQLE_INVALID_DESCRIPTOR_INDEX = -640,
		ulSQLE_INVALID_DESCRIPTOR_NAME = -642,
		ulSQLE_INVALID_DISTINCT_AGGREGATE = -863,
		ulSQLE_INVALID_FOREIGN_KEY = -194,
		ulSQLE_INVALID_FOREIGN_KEY_DEF = -113,
		ulSQLE_INVALID_GROUP_SELECT = -149,
		ulSQLE_INVALID_INDEX_TYPE = -650,
		ulSQLE_INVALID_LOGON = -103,
		ulSQLE_INVALID_OPTION_SETTING = -201,
		ulSQLE_INVALID_OPTION_VALUE = -1053,
		ulSQLE_INVALID_ORDER = -152,
		ulSQLE_INVALID_PARAMETER = -735,
		ulSQLE_INVALID_PARSE_PARAMETER = -95,
		ulSQLE_INVALID_PUBLICATION_MASK = -1105,
		ulSQLE_INVALID_SQL_IDENTIFIER = -760,
		ulSQLE_INVALID_STATEMENT = -130,
		ulSQLE_INVALID_UNION = -153,
		ulSQLE_KEYLESS_ENCRYPTION = -1109,
		ulSQLE_LOCKED = -210,
		ulSQLE_MEMORY_ERROR = -309,
		ulSQLE_METHOD_CANNOT_BE_CALLED = -669,
		ulSQLE_NAME_NOT_UNIQUE = -110,
		/// <summary>
		/// Zero is also the default of any ULSQLCode field or variable, so a code that was never
		/// assigned reads as this member.
		/// </summary>
		ulSQLE_NOERROR = 0,
		ulSQLE_NON_UPDATEABLE_COLUMN = -190,
		ulSQLE_NON_UPDATEABLE_CURSOR = -813,
		ulSQLE_NOTFOUND = 100,
		ulSQLE_NOT_IMPLEMENTED = -134,
		ulSQLE_NOT_SUPPORTED_IN_ULTRALITE = -749,
		ulSQLE_NO_COLUMN_NAME = -163,
		ulSQLE_NO_CURRENT_ROW = -197,
		ulSQLE_NO_INDICATOR = -181,
		ulSQLE_NO_MATCHING_SELECT_ITEM = -812,
		ulSQLE_NO_PRIMARY_KEY = -118,
		ulSQLE_ONLY_ONE_TABLE = -199,
		ulSQLE_OVERFLOW_ERROR = -158,
		ulSQLE_PAGE_SIZE_INVALID = -644,
		ulSQLE_PARTIAL_DOWNLOAD_NOT_FOUND = -1103,
		ulSQLE_PERMISSION_DENIED = -121,
		ulSQLE_PRIMARY_KEY_NOT_UNIQUE = -193,
		ulSQLE_PRIMARY_KEY_TWICE = -126,
		ulSQLE_PRIMARY_KEY_VALUE_REF = -198,
		ulSQLE_PUBLICATION_NOT_FOUND = -280,
		ulSQLE_PUBLICATION_PREDICATE_IGNORED = 138,
		ulSQLE_RESOURCE_GOVERNOR_EXCEEDED = -685,
		ulSQLE_ROW_DELETED_TO_MAINTAIN_REFERENTIAL_INTEGRITY = 137,
		ulSQLE_ROW_EXCEEDS_PAGE_SIZE = -1117,
		ulSQLE_SCHEMA_UPGRADE_NOT_ALLOWED = -953,
		ulSQLE_SERVER_SYNCHRONIZATION_ERROR = -857,
		ulSQLE_START_STOP_DATABASE_DENIED = -75,
		ulSQLE_STATEMENT_ERROR = -132,
		ulSQLE_STRING_RIGHT_TRUNCATION = -638,
		ulSQLE_SUBQUERY_SELECT_LIST = -151,
		ulSQLE_SYNC_INFO_INVALID = -956,
		ulSQLE_SYNC_INFO_REQUIRED = -1111,
		ulSQLE_SYNC_NOT_REENTRANT = -1110,
		ulSQLE_SYNC_STATUS_UNKNOWN = -952,
		ulSQLE_SYNTAX_ERROR = -131,
		ulSQLE_TABLE_ALREADY_INCLUDED = -822,
		ulSQLE_TABLE_IN_USE = -214,
		ulSQLE_TABLE_NOT_FOUND = -141,
		ulSQLE_TOO_MANY_BLOB_REFS = -1107,
		ulSQLE_TOO_MANY_CONNECTIONS = -102,
		ulSQLE_TOO_MANY_PUBLICATIONS = -1106,
		ulSQLE_TOO_MANY_TEMP_TABLES = -817,
		ulSQLE_TOO_MANY_USERS = -1104,
		ulSQLE_ULTRALITE_DATABASE_NOT_FOUND = -954,
		ulSQLE_ULTRALITE_OBJ_CLOSED = -908,
		ulSQLE_ULTRALITE_WRITE_ACCESS_DENIED = -1086,
		ulSQLE_UNABLE_TO_START_DATABASE = -82,
		ulSQLE_UNABLE_TO_START_DATABASE_VER_NEWER = -934,
		ulSQLE_UNCOMMITTED_TRANSACTIONS = -755,
		ulSQLE_UNKNOWN_FUNC = -148,
		ulSQLE_UNKNOWN_OPTION = 120,
		ulSQLE_UNKNOWN_USERID = -140,
		ulSQLE_UNRECOGNIZED_OPTION = -1002,
		ulSQLE_UPLOAD_FAILED_AT_SERVER = -794,
		ulSQLE_VALUE_IS_NULL = -1050,
		ulSQLE_VARIABLE_INVALID = -155,
		ulSQLE_WRONG_NUM_OF_INSERT_COLS = -207,
		/// <summary>
		/// Casting an int that matches no member, such as -1, still yields a ULSQLCode without
		/// error; Enum.IsDefined tells whether the number is one listed here, and ToString on such
		/// a value returns only its digits.
		/// </summary>
		ulSQLE_WRONG_PARAMETER_COUNT = -154
	}

	/// <summary>
	/// Numbers the column types from 0 to 18 with no gaps, so an int v is a member exactly when 0
	/// &lt;= v &lt;= 18, and a value can index an array of 19 per-type entries.
	/// </summary>
	[CLSCompliant(true)]
	public enum ULSQLType{
		/// <summary>
		/// Zero is the default, so a ULSQLType left unset reads as ulTypeLong rather than as an
		/// invalid value.
		/// </summary>
		ulTypeLong = 0,
		ulTypeShort = 1,
		ulTypeUnsignedLong = 2,
		ulTypeUnsignedShort = 3,
		ulTypeBig = 4,
		ulTypeUnsignedBig = 5,
		ulTypeByte = 6,
		ulTypeBit = 7,
		ulTypeDateTime = 8,
		ulTypeDate = 9,
		ulTypeTime = 10,
		ulTypeDouble = 11,
		ulTypeReal = 12,
		ulTypeBinary = 13,
		/// <summary>
		/// Binary and string each have two members, 13/14 and 15/16; a test that matches only one
		/// of a pair leaves out the other.
		/// </summary>
		ulTypeLongBinary = 14,
		ulTypeString = 15,
		ulTypeLongString = 16,
		ulTypeNumeric = 17,
		/// <summary>
		/// This is the highest value; any range check or array sized on 18 as the upper bound must
		/// change if a member is appended.
		/// </summary>
		ulTypeUUID = 18
	}

	/// <summary>
	/// Values are implicit: ulStreamErrorContextUnknown is 0 and each later member is one more than
	/// the one above it, so ulStreamErrorContextRead is 7 and ulStreamErrorContextSoftshutdown is
	/// 13. Inserting or reordering a member renumbers every member after it, which changes the
	/// meaning of any int already stored or passed as a context.
	/// </summary>
	[CLSCompliant(true)]
	public enum ULStreamErrorContext{
		/// <summary>
		/// Zero names the unknown context, which is also what an unassigned ULStreamErrorContext
		/// holds.
		/// </summary>
		ulStreamErrorContextUnknown = 0,
		ulStreamErrorContextRegister,
		ulStreamErrorContextUnregister,
		ulStreamErrorContextCreate,
		ulStreamErrorContextDestroy,
		ulStreamErrorContextOpen,
		ulStreamErrorContextClose,
		ulStreamErrorContextRead,
		ulStreamErrorContextWrite,
		ulStreamErrorContextWriteFlush,
		ulStreamErrorContextEndWrite,
		ulStreamErrorContextEndRead,
		ulStreamErrorContextYield,
		ulStreamErrorContextSoftshutdown
	}

	/// <summary>
	/// No member has an explicit number, so each value is its position counted from zero:
	/// ulStreamErrorCodeWouldBlock is 13, ulStreamErrorCodeSecureHandshake is 53,
	/// ulStreamErrorCodeReadTimeout is 89 and the last, ulStreamErrorCodeInvalidLocalPath, is 131.
	/// Existing numbers stay the same only when new members are appended after the last one;
	/// inserting one in the middle shifts every later value by one.
	/// </summary>
	[CLSCompliant(true)]
	public enum ULStreamErrorCode{
		/// <summary>
		/// Zero means no error and is the default for an unset field, so a non-zero test is enough
		/// to tell that some other code was set.
		/// </summary>
		ulStreamErrorCodeNone = 0,
		ulStreamErrorCodeParameter,
		ulStreamErrorCodeParameterNotUint32,
		ulStreamErrorCodeParameterNotUint32Range,
		ulStreamErrorCodeParameterNotBoolean,
		ulStreamErrorCodeParameterNotHex,
		ulStreamErrorCodeMemoryAllocation,
		ulStreamErrorCodeParse,
		ulStreamErrorCodeRead,
		ulStreamErrorCodeWrite,
		ulStreamErrorCodeEndWrite,
		ulStreamErrorCodeEndRead,
		ulStreamErrorCodeNotImplemented,
		ulStreamErrorCodeWouldBlock,
		ulStreamErrorCodeGenerateRandom,
		ulStreamErrorCodeInitRandom,
		ulStreamErrorCodeSeedRandom,
		ulStreamErrorCodeCreateRandomObject,
		ulStreamErrorCodeShuttingDown,
		ulStreamErrorCodeDequeuingConnection,
		ulStreamErrorCodeSecureCertificateRoot,
		ulStreamErrorCodeSecureCertificateCompanyName,
		/// <summary>
		/// The suffix on this and similar names has no effect on the value; like every member, it
		/// takes the next number in sequence, here 22.
		/// </summary>
		ulStreamErrorCodeSecureCertificateChainLengthXxx,
		ulStreamErrorCodeSecureCertificateRefXxx,
		ulStreamErrorCodeSecureCertificateNotTrusted,
		ulStreamErrorCodeSecureDuplicateContext,
		ulStreamErrorCodeSecureSetIo,
		ulStreamErrorCodeSecureSetIoSemanticsXxx,
		ulStreamErrorCodeSecureCertificateChainFuncXxx,
		ulStreamErrorCodeSecureCertificateChainRefXxx,
		ulStreamErrorCodeSecureEnableNonBlockingXxx,
		ulStreamErrorCodeSecureSetCipherSuitesXxx,
		ulStreamErrorCodeSecureSetChainNumberXxx,
		ulStreamErrorCodeSecureCertificateFileNotFound,
		ulStreamErrorCodeSecureReadCertificate,
		ulStreamErrorCodeSecureReadPrivateKey,
		ulStreamErrorCodeSecureSetPrivateKey,
		ulStreamErrorCodeSecureCertificateExpiryDate,
		ulStreamErrorCodeSecureExportCertificate,
		ulStreamErrorCodeSecureAddCertificate,
		ulStreamErrorCodeSecureTrustedCertificateFileNotFound,
		ulStreamErrorCodeSecureTrustedCertificateRead,
		ulStreamErrorCodeSecureCertificateCount,
		ulStreamErrorCodeSecureCreateCertificate,
		ulStreamErrorCodeSecureImportCertificate,
		ulStreamErrorCodeSecureSetRandomRefXxx,
		ulStreamErrorCodeSecureSetRandomFuncXxx,
		ulStreamErrorCodeSecureSetProtocolSideXxx,
		ulStreamErrorCodeSecureAddTrustedCertificate,
		ulStreamErrorCodeSecureCreatePrivateKeyObject,
		ulStreamErrorCodeSecureCertificateExpired,
		ulStreamErrorCodeSecureCertificateCompanyUnit,
		ulStreamErrorCodeSecureCertificateCommonName,
		ulStreamErrorCodeSecureHandshake,
		ulStreamErrorCodeHttpVersion,
		ulStreamErrorCodeSocketHostNameNotFound,
		ulStreamErrorCodeSocketCreateTcpip,
		ulStreamErrorCodeSocketCreateUdp,
		ulStreamErrorCodeSocketBind,
		ulStreamErrorCodeSocketCleanup,
		ulStreamErrorCodeSocketClose,
		ulStreamErrorCodeSocketConnect,
		ulStreamErrorCodeSocketGetName,
		ulStreamErrorCodeSocketGetOption,
		ulStreamErrorCodeSocketSetOption,
		ulStreamErrorCodeSocketListen,
		ulStreamErrorCodeSocketShutdown,
		ulStreamErrorCodeSocketSelect,
		ulStreamErrorCodeSocketStartup,
		ulStreamErrorCodeSocketLocalhostNameNotFound,
		ulStreamErrorCodeSocketGetHostByAddr,
		ulStreamErrorCodeLoadNetworkLibrary,
		ulStreamErrorCodeSocketPortOutOfRange,
		ulStreamErrorCodeActsyncNoPort,
		ulStreamErrorCodeActsyncNotInstalled,
		ulStreamErrorCodeHttpContentTypeNotSpecified,
		ulStreamErrorCodeHttpClientIdNotSet,
		ulStreamErrorCodeHttpBufferSizeOutOfRange,
		ulStreamErrorCodeHttpExtraDataEndRead,
		ulStreamErrorCodeHttpCrlfEncodedMissing,
		ulStreamErrorCodeHttpCrlfMissing,
		ulStreamErrorCodeHttpNoContdConnection,
		ulStreamErrorCodeHttpChunkLenEncodedMissing,
		ulStreamErrorCodeHttpChunkLenBadCharacter,
		ulStreamErrorCodeHttpBadStatusCode,
		ulStreamErrorCodeHttpUnknownTransferEncoding,
		ulStreamErrorCodeHttpUnableToParseCookie,
		ulStreamErrorCodeHttpExpectedPost,
		ulStreamErrorCodeSocketLivenessOutOfRange,
		/// <summary>
		/// ReadTimeout (89), WriteTimeout (90) and ConnectTimeout (129) lie far apart because
		/// ConnectTimeout was placed near the end; position, not topic, decides each number, so
		/// related codes cannot be checked as one range.
		/// </summary>
		ulStreamErrorCodeReadTimeout,
		ulStreamErrorCodeWriteTimeout,
		ulStreamErrorCodeDunNotSupported,
		ulStreamErrorCodeDunDialFailed,
		ulStreamErrorCodeSecureNoServerCertificate,
		ulStreamErrorCodeSecureNoServerCertificatePassword,
		ulStreamErrorCodeSecureNoTrustedRoots,
		ulStreamErrorCodeSecureRedundantServerCertificatePassword,
		ulStreamErrorCodeHttpAuthenticationRequired,
		ulStreamErrorCodeHttpProxyAuthenticationRequired,
		ulStreamErrorCodeHttpAuthenticationFailed,
		ulStreamErrorCodeHttpProxyAuthenticationFailed,
		ulStreamErrorCodeHttpNoUserid,
		ulStreamErrorCodeHttpNoPassword,
		ulStreamErrorCodeHttpUnsupportedAuthAlgorithm,
		ulStreamErrorCodeHttpHeaderParseError,
		ulStreamErrorCodeHttpServerAuthFailed,
		ulStreamErrorCodeInterrupted,
		ulStreamErrorCodeHttpInvalidCharacter,
		ulStreamErrorCodeInternal,
		ulStreamErrorCodeSecureOpenSystemCertStore,
		ulStreamErrorCodeSecureImportCertFromSystemStore,
		ulStreamErrorCodeSecureNoCertsInSysStore,
		ulStreamErrorCodeLoadLibraryFailure,
		ulStreamErrorCodeLibraryEntryPointNotFound,
		ulStreamErrorCodeInvalidSyncProtocol,
		ulStreamErrorCodeInternalProtocolNotLoaded,
		ulStreamErrorCodeServerError,
		ulStreamErrorCodeMissingParameter,
		ulStreamErrorCodeCouldNotOpenFileForWrite,
		ulStreamErrorCodeProtocolError,
		ulStreamErrorCodeInvalidCompressionType,
		ulStreamErrorCodeValueOutOfRange,
		ulStreamErrorCodeUnexpectedHttpRequestType,
		ulStreamErrorCodeHttpMalformedSessionCookie,
		ulStreamErrorCodeHttpInternalHeaderState,
		ulStreamErrorCodeHttpInternalRequestType,
		ulStreamErrorCodeInternalApi,
		ulStreamErrorCodeNoEccFips,
		ulStreamErrorCodeUnrecognizedTlsType,
		ulStreamErrorCodeConnectTimeout,
		ulStreamErrorCodeInconsistentFips,
		/// <summary>
		/// As the last member this holds the highest value, 131, so the check 0 &lt;= v &lt;= 131
		/// covers every member, and that bound must move whenever members are appended.
		/// </summary>
		ulStreamErrorCodeInvalidLocalPath
	}
}
