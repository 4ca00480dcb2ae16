/*
 * Defines the exception raised for engine errors. It keeps the native ULSQLCode and builds its
 * message from a "SQLCodes" resource set. That set is loaded once by the static constructor, with
 * culture fallbacks. Constructors pass up to three insert strings, which are formatted into the
 * localized template. The code is also written to and read back from serialization data under the
 * key "Code".
 */
using System.Security.Permissions;
using System;
using System.Reflection;
using System.Globalization;
using System.Resources;
using System.Runtime.Serialization;

namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// The exception that is thrown when UltraLite Database Engine returns an error
    /// </summary>
    [System.Serializable]
    public sealed class ULException : ApplicationException
    {
        /// <summary>
        /// The engine error code; NativeError returns it unchanged.
        /// </summary>
        private ULSQLCode _code;

        internal ULException(ULSQLCode code)
            : base(BuildMessage(code, null, null, null))
        {
            _code = code;
        }

        internal ULException(ULSQLCode code, string s1)
            : base(BuildMessage(code, s1, null, null))
        {
            _code = code;
        }

        internal ULException(ULSQLCode code, string s1, string s2)
            : base(BuildMessage(code, s1, s2, null))
        {
            _code = code;
        }

        internal ULException(ULSQLCode code, string s1, string s2, string s3)
            : base(BuildMessage(code, s1, s2, s3))
        {
            _code = code;
        }

        /// <summary>
        /// Gets the UltraLite Database Engine native error that occurred.
        /// </summary>
        public ULSQLCode NativeError
        {
            get
            {
                return _code;
            }
        }

        /// <summary>
        /// The enum member's name is the resource key. For example, SQLE_ERROR is looked up as
        /// "SQLE_ERROR". If a template is found, null inserts become ULRes._na so all three slots
        /// format. With no resource set, or no entry for that key, the message is the bare code
        /// name.
        /// </summary>
        private static string BuildMessage(ULSQLCode code, string s1, string s2, string s3)
        {
            string message = code.ToString();
            if (_sqlMes != null)
            {
                string messageTemplate = _sqlMes.GetString(message);
                if (messageTemplate != null)
                {
                    if (s1 == null) { s1 = ULRes._na; }
                    if (s2 == null) { s2 = ULRes._na; }
                    if (s3 == null) { s3 = ULRes._na; }
                    return string.Format(messageTemplate, s1, s2, s3);
                }
            }
            return message;
        }

        private static ResourceSet _sqlMes;

        /// <summary>
        /// Tries CurrentUICulture first, then CurrentCulture, then "en"; tryParents lets each
        /// attempt fall back to parent cultures. The "en" attempt runs only when the CurrentCulture
        /// lookup throws. If every attempt fails, _sqlMes stays null.
        /// </summary>
        static ULException()
        {
            ResourceManager resManager = new ResourceManager("SQLCodes", Assembly.GetExecutingAssembly());
            try
            {
                _sqlMes = resManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
            }
            catch (MissingManifestResourceException)
            {
                _sqlMes = null;
            }
            if (_sqlMes == null)
            {
                try
                {
                    _sqlMes = resManager.GetResourceSet(CultureInfo.CurrentCulture, true, true);
                }
                catch (MissingManifestResourceException)
                {
                    try
                    {
                        _sqlMes = resManager.GetResourceSet(new CultureInfo("en"), true, true);
                    }
                    catch (MissingManifestResourceException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Gets the String representation of the SQLCode Exception Message
        /// </summary>
        override public string Source
        {
            get
            {
                return "UltraLite.NET Data Provider";
            }
        }

        /// <summary>
        /// Gets the desired data for serialization of the SQLCode Exception
        /// </summary>
        /// <param name="info">A SerializationInfo that contains the desired serialization data.</param>
        /// <param name="context">A StreamingContext for the serialization data.</param>
        override public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Code", _code);
        }

        /// <summary>
        /// Any failure reading "Code" leaves the exception with SQLE_ERROR instead of failing
        /// deserialization.
        /// </summary>
        private ULException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                _code = (ULSQLCode)info.GetInt32("Code");
            }
            catch (Exception)
            {
                _code = ULSQLCode.SQLE_ERROR;
            }
        }
    }  // class ULException
}  // namespace iAnywhere.Data.UltraLite
