/*
 * Enumerates the error codes a sync stream can report, each a named short constant with a fixed
 * numeric value. The values are not contiguous. They fall in a low band from 0 to 89 and a higher
 * band from 200 to 313, with gaps inside both, so casting a raw short to this type can give a
 * value that no member names. Members are grouped loosely by name prefix, such as SECURE_,
 * SOCKET_, HTTP_, E2EE_ and PEER_VAL_.
 */
using System;

using System.Data.Common;
using System.Resources;

namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// CLSCompliant(false) declares this public enum as not CLS-compliant, so if the assembly is
    /// marked compliant the compiler does not report CLS violations for this type.
    /// </summary>
    [CLSCompliant(false)]
    public enum ULStreamErrorCode : short
    {
        /// <summary>
        /// NONE is 0, which is also default(ULStreamErrorCode), so a field that is unset or zeroed
        /// reads as NONE rather than as an error.
        /// </summary>
        NONE = 0,
        PARAMETER = 1,
        PARAMETER_NOT_UINT32 = 2,
        PARAMETER_NOT_UINT32_RANGE = 3,
        PARAMETER_NOT_BOOLEAN = 4,
        PARAMETER_NOT_HEX = 5,
        MEMORY_ALLOCATION = 6,
        PARSE = 7,
        READ = 8,
        WRITE = 9,
        END_WRITE = 10,
        END_READ = 11,
        NOT_IMPLEMENTED = 12,
        WOULD_BLOCK = 13,
        GENERATE_RANDOM = 14,
        INIT_RANDOM = 15,
        SEED_RANDOM = 16,
        CREATE_RANDOM_OBJECT = 17,
        SHUTTING_DOWN = 18,
        DEQUEUING_CONNECTION = 19,
        SECURE_CERTIFICATE_ROOT = 20,
        SECURE_CERTIFICATE_COMPANY_NAME = 21,
        /// <summary>
        /// The values jump from 21 to 24 here, so 22 and 23 have no member; Enum.IsDefined returns
        /// false for them, and ToString gives the bare number.
        /// </summary>
        SECURE_CERTIFICATE_NOT_TRUSTED = 24,
        SECURE_DUPLICATE_CONTEXT = 25,
        SECURE_SET_IO = 26,
        /// <summary>
        /// The values go from 26 to 33 here, leaving 27 through 32 unnamed.
        /// </summary>
        SECURE_CERTIFICATE_FILE_NOT_FOUND = 33,
        SECURE_READ_CERTIFICATE = 34,
        SECURE_READ_PRIVATE_KEY = 35,
        SECURE_SET_PRIVATE_KEY = 36,
        SECURE_CERTIFICATE_EXPIRY_DATE = 37,
        SECURE_EXPORT_CERTIFICATE = 38,
        SECURE_ADD_CERTIFICATE = 39,
        SECURE_TRUSTED_CERTIFICATE_FILE_NOT_FOUND = 40,
        SECURE_TRUSTED_CERTIFICATE_READ = 41,
        SECURE_CERTIFICATE_COUNT = 42,
        SECURE_CREATE_CERTIFICATE = 43,
        SECURE_IMPORT_CERTIFICATE = 44,
        SECURE_ADD_TRUSTED_CERTIFICATE = 48,
        SECURE_CREATE_PRIVATE_KEY_OBJECT = 49,
        SECURE_CERTIFICATE_EXPIRED = 50,
        SECURE_CERTIFICATE_COMPANY_UNIT = 51,
        SECURE_CERTIFICATE_COMMON_NAME = 52,
        SECURE_HANDSHAKE = 53,
        HTTP_VERSION = 54,
        SOCKET_HOST_NAME_NOT_FOUND = 57,
        SOCKET_CREATE_TCPIP = 58,
        SOCKET_CREATE_UDP = 59,
        SOCKET_BIND = 60,
        SOCKET_CLEANUP = 61,
        SOCKET_CLOSE = 62,
        SOCKET_CONNECT = 63,
        SOCKET_GET_NAME = 64,
        SOCKET_GET_OPTION = 65,
        SOCKET_SET_OPTION = 66,
        SOCKET_LISTEN = 67,
        SOCKET_SHUTDOWN = 68,
        SOCKET_SELECT = 69,
        SOCKET_STARTUP = 70,
        SOCKET_LOCALHOST_NAME_NOT_FOUND = 71,
        SOCKET_GET_HOST_BY_ADDR = 72,
        LOAD_NETWORK_LIBRARY = 73,
        SOCKET_PORT_OUT_OF_RANGE = 74,
        ACTSYNC_NO_PORT = 75,
        ACTSYNC_NOT_INSTALLED = 76,
        HTTP_CONTENT_TYPE_NOT_SPECIFIED = 77,
        HTTP_CLIENT_ID_NOT_SET = 78,
        HTTP_BUFFER_SIZE_OUT_OF_RANGE = 79,
        HTTP_EXTRA_DATA_END_READ = 80,
        HTTP_CRLF_ENCODED_MISSING = 81,
        HTTP_CRLF_MISSING = 82,
        HTTP_NO_CONTD_CONNECTION = 83,
        HTTP_CHUNK_LEN_ENCODED_MISSING = 84,
        HTTP_CHUNK_LEN_BAD_CHARACTER = 85,
        HTTP_BAD_STATUS_CODE = 86,
        HTTP_UNKNOWN_TRANSFER_ENCODING = 87,
        HTTP_UNABLE_TO_PARSE_COOKIE = 88,
        HTTP_EXPECTED_POST = 89,
        /// <summary>
        /// Numbering resumes at 200 after 89, so nothing from 90 to 199 is named; such a value cast
        /// to this enum prints as a number.
        /// </summary>
        SOCKET_LIVENESS_OUT_OF_RANGE = 200,
        READ_TIMEOUT = 201,
        WRITE_TIMEOUT = 202,
        DUN_NOT_SUPPORTED = 203,
        DUN_DIAL_FAILED = 204,
        SECURE_NO_SERVER_CERTIFICATE = 205,
        SECURE_NO_SERVER_CERTIFICATE_PASSWORD = 206,
        SECURE_NO_TRUSTED_ROOTS = 207,
        SECURE_REDUNDANT_SERVER_CERTIFICATE_PASSWORD = 208,
        HTTP_AUTHENTICATION_REQUIRED = 209,
        HTTP_PROXY_AUTHENTICATION_REQUIRED = 210,
        HTTP_AUTHENTICATION_FAILED = 211,
        HTTP_PROXY_AUTHENTICATION_FAILED = 212,
        HTTP_NO_USERID = 213,
        HTTP_NO_PASSWORD = 214,
        HTTP_UNSUPPORTED_AUTH_ALGORITHM = 215,
        HTTP_HEADER_PARSE_ERROR = 216,
        HTTP_SERVER_AUTH_FAILED = 217,
        INTERRUPTED = 218,
        HTTP_INVALID_CHARACTER = 219,
        INTERNAL = 220,
        SECURE_OPEN_SYSTEM_CERT_STORE = 221,
        SECURE_IMPORT_CERT_FROM_SYSTEM_STORE = 222,
        SECURE_NO_CERTS_IN_SYS_STORE = 223,
        LOAD_LIBRARY_FAILURE = 224,
        LIBRARY_ENTRY_POINT_NOT_FOUND = 225,
        INVALID_SYNC_PROTOCOL = 226,
        INTERNAL_PROTOCOL_NOT_LOADED = 227,
        SERVER_ERROR = 228,
        MISSING_PARAMETER = 229,
        COULD_NOT_OPEN_FILE_FOR_WRITE = 230,
        PROTOCOL_ERROR = 231,
        INVALID_COMPRESSION_TYPE = 232,
        VALUE_OUT_OF_RANGE = 233,
        UNEXPECTED_HTTP_REQUEST_TYPE = 234,
        HTTP_MALFORMED_SESSION_COOKIE = 235,
        HTTP_INTERNAL_HEADER_STATE = 236,
        HTTP_INTERNAL_REQUEST_TYPE = 237,
        INTERNAL_API = 238,
        UNRECOGNIZED_TLS_TYPE = 240,
        CONNECT_TIMEOUT = 241,
        INCONSISTENT_FIPS = 242,
        INVALID_LOCAL_PATH = 243,
        HTTP_INVALID_SESSION_KEY = 244,
        INVALID_NETWORK_LIBRARY = 245,
        NETWORK_LIBRARY_VERSION_MISMATCH = 248,
        AUTHENTICATION_FAILED = 249,
        SACI_IMPLEMENTATION_MISMATCH = 250,
        E2EE_UNKNOWN_PUBLIC_KEY_ENC_TYPE = 251,
        E2EE_UNEXPECTED_PUBLIC_KEY_ENC_TYPE = 252,
        E2EE_MISMATCHED_KEYS = 253,
        E2EE_UNEXPECTED_PRIVATE_KEY_TYPE = 254,
        E2EE_READING_PRIVATE_KEY = 255,
        E2EE_NO_PRIVATE_KEY_IN_FILE = 256,
        E2EE_DECODING_PRIVATE_KEY_FILE = 257,
        E2EE_READING_PRIVATE_KEY_FILE = 258,
        E2EE_MISSING_PRIVATE_KEY_PASSWORD = 259,
        E2EE_MISSING_PRIVATE_KEY = 260,
        E2EE_INVALID_TYPE = 261,
        E2EE_PUBLIC_KEY = 263,
        COULD_NOT_OPEN_FILE = 264,
        HTTP_UNKNOWN_SESSION = 265,
        SACI_ERROR = 266,
        /// <summary>
        /// The values jump from 266 to 277, leaving 267 through 276 without members.
        /// </summary>
        HTTP_FAILED_READING_HEADERS = 277,
        HTTP_BAD_REQUEST = 278,
        CONNECTION_ABANDONED = 279,
        TCP_INSTEAD_OF_HTTP = 280,
        ENCRYPTED_INSTEAD_OF_HTTP = 281,
        E2EE_INSTEAD_OF_HTTP = 282,
        TCP_INSTEAD_OF_ENCR = 283,
        HTTP_INSTEAD_OF_ENCR = 284,
        E2EE_INSTEAD_OF_ENCR = 285,
        OUT_OF_ORDER_HTTP_REQUEST = 286,
        BAD_PRIVATE_KEY_PASSWORD = 287,
        HTTP_HEADERS_TOO_BIG = 288,
        HTTP_SESSION_ID_CHANGED = 289,
        PEER_VAL_UNABLE_TO_GET_ISSUER_CERT = 290,
        PEER_VAL_UNABLE_TO_DECRYPT_CERT_SIGNATURE = 291,
        PEER_VAL_UNABLE_TO_DECODE_ISSUER_PUBLIC_KEY = 292,
        PEER_VAL_CERT_SIGNATURE_FAILURE = 293,
        PEER_VAL_CERT_NOT_YET_VALID = 294,
        PEER_VAL_CERT_HAS_EXPIRED = 295,
        PEER_VAL_ERROR_IN_CERT_NOT_BEFORE_FIELD = 296,
        PEER_VAL_ERROR_IN_CERT_NOT_AFTER_FIELD = 297,
        PEER_VAL_DEPTH_ZERO_SELF_SIGNED_CERT = 298,
        PEER_VAL_SELF_SIGNED_CERT_IN_CHAIN = 299,
        PEER_VAL_UNABLE_TO_GET_ISSUER_CERT_LOCALLY = 300,
        PEER_VAL_UNABLE_TO_VERIFY_LEAF_SIGNATURE = 301,
        PEER_VAL_CERT_CHAIN_TOO_LONG = 302,
        PEER_VAL_INVALID_CA = 303,
        PEER_VAL_PATH_LENGTH_EXCEEDED = 304,
        PEER_VAL_INVALID_PURPOSE = 305,
        PEER_VAL_CERT_UNTRUSTED = 306,
        PEER_VAL_CERT_REJECTED = 307,
        PEER_VAL_GENERAL = 308,
        CANNOT_ENABLE_FIPS_MODE = 309,
        /// <summary>
        /// 310 and 311 are skipped, and NETWORK_IO at 313 is the largest value defined.
        /// </summary>
        E2EE_REQUESTED_BUT_MISSING = 312,
        NETWORK_IO = 313
    }
}
