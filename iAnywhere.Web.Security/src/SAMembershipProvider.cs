/*
 * Implements the ASP.NET membership provider contract on a SQL Anywhere database by turning its
 * operations into stored procedure calls made through the SAConnect object held in sa. Initialize
 * must run first: it reads settings from the configuration collection, checks that they agree with
 * each other, creates the connection and checks the schema version. Password checks flow through
 * CheckPassword, which fetches the stored password, format and salt via GetPasswordWithFormat,
 * re-encodes the attempt with EncodePassword and reports the outcome back to the database. A
 * user's password and password answer share the salt and format stored with that user, and answers
 * are lower-cased before encoding. User lookups turn output parameters or result-set rows into
 * MembershipUser objects, converting dates from UTC to local time.
 */
namespace iAnywhere.Web.Security {
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Configuration.Provider;
    using System.Text;
    using System.Web;
    using System.Web.Security;
    using System.Web.Configuration;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;
    using System.Data;
    using System.Globalization;
    using System.Web.Management;
    using iAnywhere.Data.SQLAnywhere;

    /// <summary>
    /// SAMemberShipProvider provides a provider-based implementation of the 
    /// Membership API using a SQL Anywhere database.
    /// </summary>

    public class SAMembershipProvider : MembershipProvider
    {

        /// <summary>
        /// These are the defaults used when the configuration omits a setting. Initialize reads
        /// each one from the config collection by reference through SAProviderUtils.GetAttribute or
        /// GetPositiveAttribute. The matching properties have no setters, so the values stay fixed
        /// after that.
        /// </summary>
        private bool _enablePasswordReset = true;
        private string _applicationName;
        private int _maxInvalidPasswordAttempts = 5;
        private int _minRequiredNonAlphanumericCharacters = 1;
        private int _minRequiredPasswordLength = 7;
        private int _passwordAttemptWindow = 10;
        /// <summary>
        /// Hashed is the default format, and Initialize rejects it when enablePasswordRetrieval is
        /// true. This configured format only applies to new users in CreateUser; every other
        /// operation reuses the format stored with each user.
        /// </summary>
        private MembershipPasswordFormat _passwordFormat = MembershipPasswordFormat.Hashed;
        /// <summary>
        /// An empty pattern means none is set: ValidatePassword skips the regular-expression test
        /// while the length is zero.
        /// </summary>
        private string _passwordStrengthRegularExpression = string.Empty;
        private bool _requiresQuestionAndAnswer = true;
        private bool _requiresUniqueEmail = true;
        private bool _enablePasswordRetrieval = false;
        /// <summary>
        /// Passed by reference to SAConnect.CheckSchemaVersion during Initialize, which may read or
        /// change it; nothing else in the class uses it.
        /// </summary>
        private int _schemaVersionCheck;

        /// <summary>
        /// Connection helper assigned by SAProviderUtils.InitCommon in Initialize. Every database
        /// call in the class goes through it, so it stays null, and database-backed members cannot
        /// work, until Initialize has run.
        /// </summary>
        private SAConnect sa;

        //
        // Overrides for base class properties.
        //

        /// <summary>
        /// Provider's application name.
        /// </summary>

        public override string ApplicationName
        {
            get { return _applicationName; }
            set
            {
                // The value passes through ValidateParameter with a limit of 256 before it is
                // stored. Every stored procedure call in this class sends ApplicationName as
                // @ApplicationName.
                SAProviderUtils.ValidateParameter(ref value, true, true, false, 256, "ApplicationName");
                _applicationName = value;
            }
        }

        /// <summary>
        /// Indicates whether a user may reset his or her own password.
        /// </summary>

        public override bool EnablePasswordReset
        {
            get { return _enablePasswordReset; }
        }

        /// <summary>
        /// Indicates whether a user may retrieve his or her own password.
        /// </summary>

        public override bool EnablePasswordRetrieval
        {
            get { return _enablePasswordRetrieval; }
        }

        /// <summary>
        /// Maximum number of invalid password or password-question-answer
        /// attempts before the account is locked.
        /// </summary>

        public override int MaxInvalidPasswordAttempts
        {
            get { return _maxInvalidPasswordAttempts; }
        }

        /// <summary>
        /// Minimum number of non-alphanumeric characters.
        /// </summary>

        public override int MinRequiredNonAlphanumericCharacters
        {
            get { return _minRequiredNonAlphanumericCharacters; }
        }

        /// <summary>
        /// Minimum length for a password.
        /// </summary>

        public override int MinRequiredPasswordLength
        {
            get { return _minRequiredPasswordLength; }
        }

        /// <summary>
        /// Specifies the number of minutes during which the MaxInvalidPasswordAttempts
        /// number of failures can occur. Exceeding this results in the account being locked.
        /// </summary>

        public override int PasswordAttemptWindow
        {
            get { return _passwordAttemptWindow; }
        }

        /// <summary>
        /// Indicates how passwords and password answer hashes are stored.
        /// </summary>

        public override MembershipPasswordFormat PasswordFormat
        {
            get { return _passwordFormat; }
        }

        /// <summary>
        /// Specifies the regular expression used to test password complexity.
        /// </summary>

        public override string PasswordStrengthRegularExpression
        {
            get { return _passwordStrengthRegularExpression; }
        }

        /// <summary>
        /// Indicates whether a password question and answer are required.
        /// </summary>

        public override bool RequiresQuestionAndAnswer
        {
            get { return _requiresQuestionAndAnswer; }
        }

        /// <summary>
        /// Indicates whether unique e-mails are required.
        /// </summary>

        public override bool RequiresUniqueEmail
        {
            get { return _requiresUniqueEmail; }
        }

        //
        // Members overriding base class base implementation.
        //

        /// <summary>
        /// Provider initialization code.
        /// </summary>

        public override void Initialize(string name, NameValueCollection config)
        {
            // InitValidate receives name and config by reference and runs before base.Initialize,
            // so the base class sees whatever InitValidate leaves in them.
            SAProviderUtils.InitValidate(ref name, ref config, "SAMembershipProvider", "SQL Anywhere Membership Provider");
            base.Initialize(name, config);
            
            // Fills _applicationName and creates the sa connection object from the same config;
            // every later database call depends on this.
            SAProviderUtils.InitCommon(config, ref _applicationName, out sa);

            // The reads below update the fields by reference, and the field initializers supply
            // the starting values. Integer settings go through GetPositiveAttribute; booleans, the
            // format enum and the pattern string use GetAttribute overloads.
            SAProviderUtils.GetAttribute(config, "enablePasswordReset", ref _enablePasswordReset);
            SAProviderUtils.GetAttribute(config, "enablePasswordRetrieval", ref _enablePasswordRetrieval);
            SAProviderUtils.GetPositiveAttribute(config, "maxInvalidPasswordAttempts", ref _maxInvalidPasswordAttempts);
            SAProviderUtils.GetPositiveAttribute(config, "minRequiredNonalphanumericCharacters", ref _minRequiredNonAlphanumericCharacters);
            SAProviderUtils.GetPositiveAttribute(config, "minRequiredPasswordLength", ref _minRequiredPasswordLength);
            SAProviderUtils.GetPositiveAttribute(config, "passwordAttemptWindow", ref _passwordAttemptWindow);
            SAProviderUtils.GetAttribute(config, "passwordFormat", ref _passwordFormat);
            SAProviderUtils.GetAttribute(config, "requiresQuestionAndAnswer", ref _requiresQuestionAndAnswer);
            SAProviderUtils.GetAttribute(config, "requiresUniqueEmail", ref _requiresUniqueEmail);
            SAProviderUtils.GetAttribute(config, "passwordStrengthRegularExpression", ref _passwordStrengthRegularExpression);
            // Keep any new attribute read above this call so that it happens before the check for
            // unread attributes.
            SAProviderUtils.EnsureNoUnrecognizedAttributes(config);

            // A whitespace-only pattern trims to empty and disables the regex test. A non-empty
            // pattern is compiled once here only to test its syntax. A bad pattern's
            // ArgumentException is rethrown as a ProviderException with the original as its inner
            // exception, so the misconfiguration shows up at startup instead of at the first
            // password check.
            if (!String.IsNullOrEmpty(_passwordStrengthRegularExpression))
            {
                _passwordStrengthRegularExpression = _passwordStrengthRegularExpression.Trim();
                if (_passwordStrengthRegularExpression.Length > 0)
                {
                    try
                    {
                        new Regex(_passwordStrengthRegularExpression);
                    }
                    catch (ArgumentException e)
                    {
                        throw new ProviderException(e.Message, e);
                    }
                }
            }

            // The two limits must agree. With minRequiredPasswordLength set to 7, a
            // non-alphanumeric minimum of 8 throws, while 7 is accepted. ResetPassword also relies
            // on this when it calls GeneratePassword.
            if (_minRequiredNonAlphanumericCharacters > _minRequiredPasswordLength)
            {
                throw new ProviderException("Minimum number of non-alphanumeric characters cannot be larger than the password length.");
            }

            // A hash cannot be turned back into the password, and GetPassword throws for hashed
            // passwords. Initialize therefore refuses this combination up front.
            if (_passwordFormat == MembershipPasswordFormat.Hashed && EnablePasswordRetrieval)
            {
                throw new ProviderException("Invalid settings: Hashed passwords cannot be retrieved.");
            }

            // Runs last, after the connection exists, and passes the feature names Common and
            // Membership to the schema check.
            SAConnect.CheckSchemaVersion(this, sa, ref _schemaVersionCheck,
                                         new string[] { "Common",
                                                        "Membership" });
        }

        /// <summary>
        /// Changes a password.
        /// </summary>

        public override bool ChangePassword(string username, string oldPassword,
                                            string newPassword)
        {
            // The overloads that take a parameter name are called without using any result. This
            // differs from the bool-returning overloads used in CreateUser and ValidateUser.
            SAProviderUtils.ValidateParameter(ref username, true, true, true, 256, "username");
            SAProviderUtils.ValidateParameter(ref oldPassword, true, true, false, 128, "oldPassword");
            SAProviderUtils.ValidateParameter(ref newPassword, true, true, false, 128, "newPassword");
            string salt;
            int passwordFormat;
            // The old password is verified without updating login dates and without rejecting
            // unapproved users, and a wrong password returns false instead of throwing. The salt
            // and format that come back belong to the stored user and are reused below. As a
            // result, the new password keeps the user's existing format even if the configured
            // PasswordFormat has since changed.
            if (!CheckPassword(username, oldPassword, false, false, out salt, out passwordFormat))
            {
                return false;
            }

            // Strength rules apply to the clear new password. Failing them throws, unlike a wrong
            // old password, which only returns false.
            if (!ValidatePassword(newPassword))
            {
                throw new ArgumentException("The new password does not meet strength requirements.");
            }

            // The password is encoded with the stored salt, and the 128 limit applies to the
            // encoded text. In Hashed or Encrypted format this is a Base64 string whose length
            // differs from the password's; in Clear format it is simply the password length.
            string encodedPassword = EncodePassword(newPassword, (MembershipPasswordFormat)passwordFormat, salt);
            if (encodedPassword.Length > 128)
            {
                throw new ArgumentException("The new password is too long.");
            }

            // The ValidatingPassword event runs after the built-in checks, and false marks an
            // existing user. A handler that sets Cancel stops the change, and its
            // FailureInformation exception is thrown as is when present.
            ValidatePasswordEventArgs e = new ValidatePasswordEventArgs(username, newPassword, false);
            OnValidatingPassword(e);

            if (e.Cancel)
            {
                if (e.FailureInformation != null)
                {
                    throw e.FailureInformation;
                }
                else
                {
                    throw new ArgumentException("New password validation failed.");
                }
            }

            // The procedure's status is not read: once this call returns without an exception, the
            // method reports true.
            sa.CallStoredProcedure("aspnet_Membership_SetPassword",
                                   new SAParameter[] {
                                   sa.NewParameter("@ApplicationName",  SADbType.NVarChar, ApplicationName),
                                   sa.NewParameter("@UserName",         SADbType.NVarChar, username),
                                   sa.NewParameter("@NewPassword",      SADbType.NVarChar, encodedPassword),
                                   sa.NewParameter("@PasswordSalt",     SADbType.NVarChar, salt),
                                   sa.NewParameter("@PasswordFormat",   SADbType.Integer,  passwordFormat),
                                   sa.NewParameter("@CurrentTimeUtc",   SADbType.DateTime, DateTime.UtcNow) });
            return true;
        }

        /// <summary>
        /// Changes a password question and answer for the specified member user.
        /// </summary>

        public override bool ChangePasswordQuestionAndAnswer(
                                string username, string password, string newPasswordQuestion,
                                string newPasswordAnswer)
        {
            SAProviderUtils.ValidateParameter(ref username, true, true, true, 256, "username");
            SAProviderUtils.ValidateParameter(ref password, true, true, false, 128, "password");
            string salt;
            int passwordFormat;
            if (!CheckPassword(username, password, false, false, out salt, out passwordFormat))
            {
                return false;
            }

            // The new question and answer are checked only after the password succeeds.
            // RequiresQuestionAndAnswer fills the first two flags of each check, so the rules on
            // them follow that setting.
            SAProviderUtils.ValidateParameter(ref newPasswordQuestion, RequiresQuestionAndAnswer, RequiresQuestionAndAnswer, false, 256, "newPasswordQuestion");
            SAProviderUtils.ValidateParameter(ref newPasswordAnswer, RequiresQuestionAndAnswer, RequiresQuestionAndAnswer, false, 128, "newPasswordAnswer");

            string encodedPasswordAnswer;
            // The answer is lower-cased with the invariant culture and encoded with the user's
            // salt and format, the same way CreateUser, ResetPassword and GetEncodedPasswordAnswer
            // encode answers, so the comparison ignores case. A null or empty answer is passed
            // through unencoded.
            if (!String.IsNullOrEmpty(newPasswordAnswer))
            {
                encodedPasswordAnswer = EncodePassword(newPasswordAnswer.ToLower(CultureInfo.InvariantCulture),
                                                       (MembershipPasswordFormat)passwordFormat, salt);
            }
            else {
                encodedPasswordAnswer = newPasswordAnswer;
            }
            // The encoded answer is checked separately from the raw one, since encryption can push
            // it past 128 characters even when the raw answer fits.
            SAProviderUtils.ValidateEncodedValue(encodedPasswordAnswer, RequiresQuestionAndAnswer, 128, "encodedPasswordAnswer");

            int status = sa.CallStoredProcedure(
                                "aspnet_Membership_ChangePasswordQuestionAndAnswer",
                                new SAParameter[] {
                                sa.NewParameter("@ApplicationName", SADbType.NVarChar, ApplicationName),
                                sa.NewParameter("@UserName",        SADbType.NVarChar, username),
                                sa.NewParameter("@NewPasswordQuestion",SADbType.NVarChar, newPasswordQuestion),
                                sa.NewParameter("@NewPasswordAnswer",  SADbType.NVarChar, encodedPasswordAnswer) },
                                true);
            // A status of 0 from the procedure means success; any other status returns false.
            return (status == 0);
        }

        /// <summary>
        /// Creates a user.
        /// </summary>

        public override MembershipUser CreateUser(string username, string password,
                                                  string email,
                                                  string passwordQuestion,
                                                  string passwordAnswer, bool isApproved,
                                                  object providerUserKey,
                                                  out MembershipCreateStatus status)
        {
            // Each failed check sets the out status and returns null instead of throwing. The
            // checks run in a fixed order, so input with several problems reports the first one
            // reached: user name, password, encoded length, strength, the event, email, question,
            // answer, then the key.
            if (!SAProviderUtils.ValidateParameter(ref username, true, true, true, 256))
            {
                status = MembershipCreateStatus.InvalidUserName;
                return null;
            }
            if (!SAProviderUtils.ValidateParameter(ref password, true, true, false, 128))
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }

            // One fresh salt serves both the password and the answer below. It is stored with the
            // user so that later calls can re-encode attempts the same way.
            string salt = SAProviderUtils.GenerateSalt();
            // New users take the configured PasswordFormat, which is also sent to the procedure as
            // an integer.
            string encodedPassword = EncodePassword(password, PasswordFormat, salt);
            if (encodedPassword.Length > 128)
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }

            if (!ValidatePassword(password))
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }

            // True marks a new user. A cancelling handler yields InvalidPassword here, and its
            // FailureInformation is not thrown, unlike in ChangePassword.
            ValidatePasswordEventArgs e = new ValidatePasswordEventArgs(username, password, true);
            OnValidatingPassword(e);
            if (e.Cancel)
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }

            // Both of the first two flags follow RequiresUniqueEmail.
            if (!SAProviderUtils.ValidateParameter(ref email, RequiresUniqueEmail, RequiresUniqueEmail, false, 256))
            {
                status = MembershipCreateStatus.InvalidEmail;
                return null;
            }

            // The first flag follows RequiresQuestionAndAnswer, while the second is passed as true
            // regardless.
            if (!SAProviderUtils.ValidateParameter(ref passwordQuestion, RequiresQuestionAndAnswer, true, false, 256))
            {
                status = MembershipCreateStatus.InvalidQuestion;
                return null;
            }

            string pwdAnswer;
            // The raw answer is encoded only if it passes this check; otherwise it is kept as
            // given. The next check on pwdAnswer, with its first flag following
            // RequiresQuestionAndAnswer, then decides whether that value is acceptable. When the
            // answer was encoded, the 128 limit applies to the Base64 text.
            if (SAProviderUtils.ValidateParameter(ref passwordAnswer, true, true, false, 128))
            {
                pwdAnswer = EncodePassword(passwordAnswer.ToLower(CultureInfo.InvariantCulture), PasswordFormat, salt);
            }
            else {
                pwdAnswer = passwordAnswer;
            }

            if (!SAProviderUtils.ValidateParameter(ref pwdAnswer, RequiresQuestionAndAnswer, true, false, 128))
            {
                status = MembershipCreateStatus.InvalidAnswer;
                return null;
            }

            // Only null or a boxed Guid passes this check. A key of any other type, such as a
            // string holding a GUID, gives InvalidProviderUserKey.
            if (providerUserKey != null && !(providerUserKey is Guid))
            {
                status = MembershipCreateStatus.InvalidProviderUserKey;
                return null;
            }

            DateTime dt = DateTime.UtcNow;
            // Output parameters come back keyed by name, and the new user's id is read from the
            // @UserId entry after the call.
            Hashtable outputParameters = new Hashtable(1);
            int iStatus = this.sa.CallStoredProcedure(
                                  "aspnet_Membership_CreateUser",
                                  new SAParameter[] {
                                  sa.NewParameter("@ApplicationName",     SADbType.NVarChar, ApplicationName),
                                  sa.NewParameter("@UserName",            SADbType.NVarChar, username),
                                  sa.NewParameter("@Password",            SADbType.NVarChar, encodedPassword),
                                  sa.NewParameter("@PasswordSalt",        SADbType.NVarChar, salt),
                                  sa.NewParameter("@Email",               SADbType.NVarChar, email),
                                  sa.NewParameter("@PasswordQuestion",    SADbType.NVarChar, passwordQuestion),
                                  sa.NewParameter("@PasswordAnswer",      SADbType.NVarChar, pwdAnswer),
                                  sa.NewParameter("@IsApproved",          SADbType.Bit,      isApproved),
                                  sa.NewParameter("@CurrentTimeUtc",      SADbType.DateTime, dt),
                                  sa.NewParameter("@UniqueEmail",         SADbType.Bit,      RequiresUniqueEmail),
                                  sa.NewParameter("@PasswordFormat",      SADbType.Integer,  (int)PasswordFormat),
                                  sa.NewParameter("@UserId",              SADbType.UniqueIdentifier, ParameterDirection.Output) },
                                  true, outputParameters);
            {
                // The procedure's integer result is cast straight to MembershipCreateStatus, whose
                // members run from Success at 0 to ProviderError at 11. Any value outside that
                // range, such as -1 or 42, is mapped to 11 so that the cast always yields a
                // defined member.
                if (iStatus < 0 || iStatus > 11)
                {
                    iStatus = 11;
                }
                status = (MembershipCreateStatus)iStatus;
                if (iStatus != 0)
                {
                    return null;
                }
                // Reached only on status 0. The Guid returned in @UserId, parsed from its string
                // form, becomes the provider user key of the returned object.
                providerUserKey = new Guid(outputParameters["@UserId"].ToString());
                // The UTC timestamp sent to the database is converted to local time and used for
                // creation, last login, last activity and last password change, so the returned
                // object is built without reading the row back.
                dt = dt.ToLocalTime();
                return new MembershipUser(this.Name, username, providerUserKey,
                                          email, passwordQuestion, null, isApproved, false,
                                          dt, dt, dt, dt, new DateTime(1754, 1, 1));
            }
        }

        /// <summary>
        /// Deletes a user.
        /// </summary>

        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            SAProviderUtils.ValidateParameter(ref username, true, true, true, 256, "username");
            // deleteAllRelatedData selects 15 or 1 as @TablesToDeleteFrom. A positive result
            // counts as success, whereas UnlockUser treats 0 as success.
            int res = sa.CallStoredProcedure(
                                "aspnet_Users_DeleteUser",
                                new SAParameter[] {
                                sa.NewParameter("@ApplicationName",   SADbType.NVarChar, ApplicationName),
                                sa.NewParameter("@UserName",          SADbType.NVarChar, username),
                                sa.NewParameter("@TablesToDeleteFrom",SADbType.Integer,
                                                deleteAllRelatedData ? 15 : 1) },
                                true);

            return (res > 0);
        }

        /// <summary>
        /// Returns users matching an e-mail address.
        /// </summary>

        public override MembershipUserCollection
                        FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize,
                                         out int totalRecords)
        {
            // All three flags are false here, while FindUsersByName passes true for the first two.
            // Both search through GetMembershipUserCollection with the other criterion set to
            // null.
            SAProviderUtils.ValidateParameter(ref emailToMatch, false, false, false, 256, "emailToMatch");
            return GetMembershipUserCollection(pageIndex, pageSize, null, emailToMatch, out totalRecords);
        }

        /// <summary>
        /// Returns users matching a username.
        /// </summary>

        public override MembershipUserCollection
                        FindUsersByName(string usernameToMatch, int pageIndex, int pageSize,
                                        out int totalRecords)
        {
            SAProviderUtils.ValidateParameter(ref usernameToMatch, true, true, false, 256, "usernameToMatch");
            return GetMembershipUserCollection(pageIndex, pageSize, usernameToMatch, null,
                                               out totalRecords);
        }

        /// <summary>
        /// Gets users in the database
        /// </summary>

        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            int iPageIndexBegin, iPageIndexEnd;
            // The loop below treats the two bounds as inclusive row indices.
            SAProviderUtils.GetPageBounds(pageIndex, pageSize, out iPageIndexBegin, out iPageIndexEnd);

            // The whole result set for the application is fetched and paged in memory, so
            // totalRecords is the number of rows returned, not the page size.
            object[][] rows = sa.CallResultsSetStoredProcedure(
                                  "aspnet_Membership_GetAllUsers",
                                  new SAParameter[] {
                                  sa.NewParameter("@ApplicationName", SADbType.NVarChar, ApplicationName) });
            totalRecords = rows.Length;
            MembershipUserCollection users = new MembershipUserCollection();

            // The upper bound is clipped to the last row. With bounds 10 and 19 and 15 rows, rows
            // 10 to 14 are returned. If the begin index is past the end, the collection is empty
            // while totalRecords still reports every row.
            for (int i = iPageIndexBegin; i <= Math.Min(rows.Length - 1, iPageIndexEnd); i++)
            {
                // Columns are read by position, 0 to 11, and must match the procedure's column
                // order. Dates are converted with ToLocalTime, matching UpdateUser's conversion
                // back to UTC.
                string username = (string)rows[i][0];
                string email = (string)rows[i][1];
                string passwordQuestion = (string)rows[i][2];
                string comment = (string)rows[i][3];
                bool isApproved = (bool)rows[i][4];
                DateTime creationDate = ((DateTime)rows[i][5]).ToLocalTime();
                DateTime lastLoginDate = ((DateTime)rows[i][6]).ToLocalTime();
                DateTime lastActivityDate = ((DateTime)rows[i][7]).ToLocalTime();
                DateTime lastPasswordChangedDate = ((DateTime)rows[i][8]).ToLocalTime();
                Guid userId = (Guid)rows[i][9];
                bool isLockedOut = (bool)rows[i][10];
                DateTime lastLockedOutDate = ((DateTime)rows[i][11]).ToLocalTime();

                users.Add(new MembershipUser(this.Name, username, userId, email,
                                             passwordQuestion, comment, isApproved, isLockedOut,
                                             creationDate, lastLoginDate, lastActivityDate,
                                             lastPasswordChangedDate, lastLockedOutDate));
            }
            return users;
        }

        /// <summary>
        /// Indicates the number of users currently online.
        /// </summary>

        public override int GetNumberOfUsersOnline()
        {
            // The integer the procedure call returns is itself the count. The window comes from
            // the site-wide Membership.UserIsOnlineTimeWindow, in minutes, not from this
            // provider's configuration.
            return sa.CallStoredProcedure(
                         "aspnet_Membership_GetNumberOfUsersOnline",
                         new SAParameter[] {
                         sa.NewParameter("@ApplicationName",        SADbType.NVarChar, ApplicationName),
                         sa.NewParameter("@MinutesSinceLastInActive",SADbType.Integer,  System.Web.Security.Membership.UserIsOnlineTimeWindow),
                         sa.NewParameter("@CurrentTimeUtc",         SADbType.DateTime, DateTime.UtcNow) },
                         true);
        }

        /// <summary>
        /// Returns the password for the user.
        /// </summary>

        public override string GetPassword(string username, string answer)
        {
            // This is checked before any validation or database work, so while retrieval is
            // disabled every call throws NotSupportedException.
            if (!EnablePasswordRetrieval)
            {
                throw new NotSupportedException("Password retrieval is not supported.");
            }
            SAProviderUtils.ValidateParameter(ref username, true, true, true, 256, "username");
            // The answer is encoded with the user's own salt and format, fetched by a separate
            // GetPasswordWithFormat call. When the answer passes its check and that lookup fails,
            // a ProviderException is thrown before the procedure below runs.
            string encodedPasswordAnswer = GetEncodedPasswordAnswer(username, answer);
            SAProviderUtils.ValidateEncodedValue(encodedPasswordAnswer, RequiresQuestionAndAnswer, 128, "encodedPasswordAnswer");

            int passwordFormat;
            ArrayList outputParams = new ArrayList(2);
            int status = this.sa.CallStoredProcedure(
                                    "aspnet_Membership_GetPassword",
                                    new SAParameter[] {
                                    sa.NewParameter("@ApplicationName",                 SADbType.NVarChar, ApplicationName),
                                    sa.NewParameter("@UserName",                        SADbType.NVarChar, username),
                                    sa.NewParameter("@MaxInvalidPasswordAttempts",      SADbType.Integer,  MaxInvalidPasswordAttempts),
                                    sa.NewParameter("@PasswordAttemptWindow",           SADbType.Integer,  PasswordAttemptWindow),
                                    sa.NewParameter("@CurrentTimeUtc",                  SADbType.DateTime, DateTime.UtcNow),
                                    sa.NewParameter("@PasswordAnswer",                  SADbType.NVarChar, encodedPasswordAnswer) },
                                    true, outputParams);

            string password = null;
            // The outputs are positional: index 0 is the stored password text and index 1 its
            // format. Fewer than two outputs leaves password null, which throws below with the
            // procedure status in the message.
            if (outputParams.Count >= 2)
            {
                password = (string)outputParams[0];
                passwordFormat = (int)outputParams[1];
            }
            else {
                passwordFormat = 0;
            }

            if (password == null)
            {
                throw new ProviderException("Failed to fetch the password. (Status: " + status + ")");
            }

            // Stored format values map to MembershipPasswordFormat as Clear 0, Hashed 1 and
            // Encrypted 2. Any other value falls to the default branch and returns the stored text
            // unchanged.
            switch ((MembershipPasswordFormat)passwordFormat)
            {
                case MembershipPasswordFormat.Hashed:
                    throw new ProviderException("Cannot retrieve a hashed password.");
                case MembershipPasswordFormat.Encrypted:
                    // EncodePassword stores salt bytes followed by the UTF-16 password. After
                    // DecryptPassword, the first 16 bytes are therefore skipped and the rest
                    // decoded as UTF-16, which matches a salt that decodes to 16 bytes. A null
                    // result from decryption returns null.
                    Byte[] bytes = DecryptPassword(Convert.FromBase64String(password));
                    if (bytes == null) return null;
                    return Encoding.Unicode.GetString(bytes, 16, bytes.Length - 16);
                case MembershipPasswordFormat.Clear:
                default:
                    return password;
            }
        }

        /// <summary>
        /// Returns the user based on the username.
        /// </summary>

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            SAProviderUtils.ValidateParameter(ref username, true, true, true, 256, "username");
            // Eleven positional outputs describe a user. Fewer than eleven means no user came
            // back, and the method returns null instead of throwing.
            ArrayList outputParams = new ArrayList(11);
            this.sa.CallStoredProcedure("aspnet_Membership_GetUserByName",
                                        new SAParameter[] {
                                        sa.NewParameter("@ApplicationName", SADbType.NVarChar, ApplicationName),
                                        sa.NewParameter("@UserName",        SADbType.NVarChar, username),
                                        sa.NewParameter("@UpdateLastActivity",SADbType.Bit,    userIsOnline),
                                        sa.NewParameter("@CurrentTimeUtc",  SADbType.DateTime, DateTime.UtcNow) },
                                        true, outputParams);
            if (outputParams.Count >= 11)
            {
                // The first three outputs go through GetNullableString, since email, question and
                // comment may be empty in the database. Index 8 holds the user id here, whereas
                // the by-key overload reads the user name from the same slot.
                string email              = SAConnect.GetNullableString(outputParams[0]);
                string passwordQuestion   = SAConnect.GetNullableString(outputParams[1]);
                string comment            = SAConnect.GetNullableString(outputParams[2]);
                bool isApproved           = (bool)outputParams[3];
                DateTime creationDate     = ((DateTime)outputParams[4]).ToLocalTime();
                DateTime lastLoginDate    = ((DateTime)outputParams[5]).ToLocalTime();
                DateTime lastActivityDate = ((DateTime)outputParams[6]).ToLocalTime();
                DateTime lastPasswordChangedDate = ((DateTime)outputParams[7]).ToLocalTime();
                Guid userId               = (Guid)outputParams[8];
                bool isLockedOut          = (bool)outputParams[9];
                DateTime lastLockedOutDate = ((DateTime)outputParams[10]).ToLocalTime();
                return new MembershipUser(this.Name, username, userId, email, passwordQuestion,
                                          comment, isApproved, isLockedOut,
                                          creationDate, lastLoginDate,lastActivityDate,
                                          lastPasswordChangedDate, lastLockedOutDate);
            }
            return null;
        }

        /// <summary>
        /// Returns the user based on the user Id.
        /// </summary>

        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
        {
            // A null key throws ArgumentNullException and a non-Guid key throws ArgumentException,
            // unlike CreateUser, which reports a bad key through its status.
            if (providerUserKey == null)
            {
                throw new ArgumentNullException("providerUserKey");
            }
            if (!(providerUserKey is Guid))
            {
                throw new ArgumentException("The providerUserKey is invalid.");
            }
            ArrayList outputParams = new ArrayList();
            this.sa.CallStoredProcedure("aspnet_Membership_GetUserByUserId",
                                        new SAParameter[] {
                                        sa.NewParameter("@UserId",            SADbType.UniqueIdentifier, providerUserKey),
                                        sa.NewParameter("@UpdateLastActivity",SADbType.Bit,              userIsOnline),
                                        sa.NewParameter("@CurrentTimeUtc",    SADbType.DateTime,         DateTime.UtcNow) },
                                        true, outputParams);
            if (outputParams.Count >= 11)
            {
                string email              = SAConnect.GetNullableString(outputParams[0]);
                string passwordQuestion   = SAConnect.GetNullableString(outputParams[1]);
                string comment            = SAConnect.GetNullableString(outputParams[2]);
                bool isApproved           = (bool)outputParams[3];
                DateTime creationDate     = ((DateTime)outputParams[4]).ToLocalTime();
                DateTime lastLoginDate    = ((DateTime)outputParams[5]).ToLocalTime();
                DateTime lastActivityDate = ((DateTime)outputParams[6]).ToLocalTime();
                DateTime lastPasswordChangedDate = ((DateTime)outputParams[7]).ToLocalTime();
                String username           = (string)outputParams[8];
                bool isLockedOut          = (bool)outputParams[9];
                DateTime lastLockedOutDate = ((DateTime)outputParams[10]).ToLocalTime();
                return new MembershipUser(this.Name, username, providerUserKey, email,
                                          passwordQuestion, comment, isApproved, isLockedOut,
                                          creationDate, lastLoginDate,lastActivityDate,
                                          lastPasswordChangedDate, lastLockedOutDate);
            }
            return null;
        }

        /// <summary>
        /// Returns the username of the given e-mail address.
        /// </summary>

        public override string GetUserNameByEmail(string email)
        {
            // The email is checked with all three flags false, as in FindUsersByEmail, and
            // RequiresUniqueEmail is also passed to the procedure.
            SAProviderUtils.ValidateParameter(ref email, false, false, false, 256, "email");
            ArrayList outputParams = new ArrayList(1);

            int status =this.sa.CallStoredProcedure(
                                    "aspnet_Membership_GetUserByEmail",
                                    new SAParameter[] {
                                    sa.NewParameter("@ApplicationName", SADbType.NVarChar, ApplicationName),
                                    sa.NewParameter("@Email",           SADbType.NVarChar, email),
                                    sa.NewParameter("@UniqueEmail",     SADbType.Bit,      RequiresUniqueEmail) },
                                    true, outputParams);
            // A status of 7 is treated as more than one matching user and throws. Otherwise the
            // first output is the user name, and no output means no match, which returns null.
            if (status == 7)
            {
                throw new ProviderException("More than one user was found with the specified email.");
            }
            if (outputParams.Count >= 1)
            {
                return (string)outputParams[0];
            }
            return null;
        }

        /// <summary>
        /// Resets a password to a new, random value.
        /// </summary>

        public override string ResetPassword(string username, string answer)
        {

            // When reset is disabled it is refused outright, before any lookup.
            if (!EnablePasswordReset)
            {
                throw new NotSupportedException("Password reset is not supported.");
            }
            SAProviderUtils.ValidateParameter(ref username, true, true, true, 256, "username");

            string salt;
            string password;
            int status;
            int passwordFormat;
            int failedPasswordAttemptCount;
            int failedPasswordAnswerAttemptCount;
            bool isApproved;
            DateTime dtLastLogin, dtLastActivity;

            // This looks up the stored format and salt without touching login dates; any nonzero
            // status throws ArgumentException.
            GetPasswordWithFormat(username, false,
                                  out status, out password,
                                  out passwordFormat, out salt,
                                  out failedPasswordAttemptCount,
                                  out failedPasswordAnswerAttemptCount,
                                  out isApproved, out dtLastLogin, out dtLastActivity);

            if (status != 0)
            {
                throw new ArgumentException("Password reset failed.");
            }

            // The answer is trimmed before the empty test, so a whitespace-only answer is sent
            // unencoded as an empty string. A non-empty answer is lower-cased and encoded with the
            // user's salt and format, as in the other answer paths.
            if (answer != null)
            {
                answer = answer.Trim();
            }

            string encodedPasswordAnswer;
            if (!String.IsNullOrEmpty(answer))
            {
                encodedPasswordAnswer = EncodePassword(answer.ToLower(CultureInfo.InvariantCulture),(MembershipPasswordFormat)passwordFormat, salt);
            }
            else {
                encodedPasswordAnswer = answer;
            }

            SAProviderUtils.ValidateEncodedValue(encodedPasswordAnswer, RequiresQuestionAndAnswer, 128, "encodedPasswordAnswer");

            // The length is MinRequiredPasswordLength with a floor of 10: a minimum of 7 gives 10
            // characters, and a minimum of 14 gives 14. Initialize keeps the non-alphanumeric
            // count no larger than the minimum length, so the second argument never exceeds the
            // first.
            string newPassword = System.Web.Security.Membership.GeneratePassword( 
                                     (MinRequiredPasswordLength < 10 ? 10 : MinRequiredPasswordLength),
                                       MinRequiredNonAlphanumericCharacters);

            // The generated password goes through the ValidatingPassword event but not through
            // ValidatePassword. If a handler cancels, its FailureInformation or a generic
            // ArgumentException is thrown and nothing is written.
            ValidatePasswordEventArgs e = new ValidatePasswordEventArgs(username, newPassword, false);
            OnValidatingPassword(e);
            if (e.Cancel)
            {
                if (e.FailureInformation != null)
                {
                    throw e.FailureInformation;
                }
                else
                {
                    throw new ArgumentException("Password reset failed.");
                }
            }

            // The new password is encoded with the user's stored format and salt. The procedure
            // also receives the encoded answer and the attempt limits, and the caller gets the
            // clear generated password back.
            sa.CallStoredProcedure(
                                "aspnet_Membership_ResetPassword",
                                     new SAParameter[] {
                                     sa.NewParameter("@ApplicationName",           SADbType.NVarChar, ApplicationName),
                                     sa.NewParameter("@UserName",                  SADbType.NVarChar, username),
                                     sa.NewParameter("@NewPassword",               SADbType.NVarChar, EncodePassword(newPassword, (MembershipPasswordFormat)passwordFormat, salt)),
                                     sa.NewParameter("@MaxInvalidPasswordAttempts",SADbType.Integer,  MaxInvalidPasswordAttempts),
                                     sa.NewParameter("@PasswordAttemptWindow",     SADbType.Integer,  PasswordAttemptWindow),
                                     sa.NewParameter("@PasswordSalt",              SADbType.NVarChar, salt),
                                     sa.NewParameter("@CurrentTimeUtc",            SADbType.DateTime, DateTime.UtcNow),
                                     sa.NewParameter("@PasswordFormat",            SADbType.Integer,  passwordFormat),
                                     sa.NewParameter("@PasswordAnswer",            SADbType.NVarChar, encodedPasswordAnswer) });
            return newPassword;
        }

        /// <summary>
        /// Unlocks a user in the database.
        /// </summary>

        public override bool UnlockUser(string userName)
        {
            SAProviderUtils.ValidateParameter(ref userName, true, true, true, 265, "userName");
            // A status of 0 from the procedure counts as unlocked; any other value returns false.
            int res = sa.CallStoredProcedure(
                            "aspnet_Membership_UnlockUser",
                            new SAParameter[] {
                            sa.NewParameter("@ApplicationName", SADbType.NVarChar, ApplicationName),
                            sa.NewParameter("@UserName",        SADbType.NVarChar, userName) },
                            true);
            return (res == 0);
        }

        /// <summary>
        /// Updates a user.
        /// </summary>

        public override void UpdateUser(MembershipUser user)
        {
            // A null user throws before any validation.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            // ValidateParameter takes its value by reference, so the name and then the email are
            // copied into a local before checking. The user object's properties are left
            // untouched, and they are what the procedure receives.
            String username = user.UserName;
            SAProviderUtils.ValidateParameter(ref username, true, true, true, 256, "UserName");
            username = user.Email;
            // As in CreateUser, the first two flags for the email follow RequiresUniqueEmail.
            SAProviderUtils.ValidateParameter(ref username, RequiresUniqueEmail, RequiresUniqueEmail, false, 256, "Email");
            // Last login and activity dates are converted to UTC before storage, reversing the
            // ToLocalTime applied when users are read. Approval and the unique-email setting are
            // sent as 1 or 0.
            sa.CallStoredProcedure(
                    "aspnet_Membership_UpdateUser", 
                    new SAParameter[] {
                    sa.NewParameter("@ApplicationName",   SADbType.NVarChar, ApplicationName),
                    sa.NewParameter("@UserName",          SADbType.NVarChar, user.UserName),
                    sa.NewParameter("@Email",             SADbType.NVarChar, user.Email),
                    sa.NewParameter("@Comment",           SADbType.NText,    user.Comment),
                    sa.NewParameter("@IsApproved",        SADbType.Bit,      user.IsApproved?1:0),
                    sa.NewParameter("@LastLoginDate",     SADbType.DateTime, user.LastLoginDate.ToUniversalTime()),
                    sa.NewParameter("@LastActivityDate",  SADbType.DateTime, user.LastActivityDate.ToUniversalTime()),
                    sa.NewParameter("@UniqueEmail",       SADbType.Integer,  RequiresUniqueEmail?1:0) });
        }

        /// <summary>
        /// Validates the user based on their username and password
        /// </summary>

        public override bool ValidateUser(string username, string password)
        {
            // Invalid input returns false instead of throwing. CheckPassword is told to update
            // login and activity dates and to reject unapproved users, so a correct password on an
            // unapproved account still fails.
            if (!SAProviderUtils.ValidateParameter(ref username, true, true, true, 256)) return false;
            if (!SAProviderUtils.ValidateParameter(ref password, true, true, false, 128)) return false;

            string salt;
            int passwordFormat;
            if (!CheckPassword(username, password, true, true, out salt, out passwordFormat))
            {
                return false;
            }
            return true;
        }

        //
        // Private methods.
        //

        /// <summary>
        /// Test whether a password is strong enough.
        /// </summary>

        private bool ValidatePassword(string password)
        {
            // The checks run in order: length, then the count of characters that are neither
            // letters nor digits, then the optional pattern. With the defaults 7 and 1, abc!1234
            // has length 8 and one such character and passes, while abcd1234 has none and fails.
            if (password.Length < MinRequiredPasswordLength) return false;
            int count = 0;
            for (int i = 0; i < password.Length; i++)
            {
                if (!Char.IsLetterOrDigit(password, i)) count++;
            }
            if (count < MinRequiredNonAlphanumericCharacters) return false;
            if (PasswordStrengthRegularExpression.Length > 0)
            {
                // Regex.IsMatch searches anywhere in the password, so an unanchored pattern only
                // needs one matching substring.
                if (!Regex.IsMatch(password, PasswordStrengthRegularExpression)) return false;
            }
            return true;
        }

        /// <summary>
        /// Encode a password using the provider's password format.
        /// </summary>

        private string EncodePassword(string password, MembershipPasswordFormat passwordFormat, string salt)
        {
            // Clear format returns the password as is, and the salt plays no part.
            if (passwordFormat == MembershipPasswordFormat.Clear)
                return password;

            // The buffer holds the salt bytes first, then the password as UTF-16 little-endian.
            // With a salt that decodes to 16 bytes and the password abc, it holds 16 + 6 = 22
            // bytes. GetPassword relies on this order when it strips the prefix after decryption.
            byte[] bPassword = Encoding.Unicode.GetBytes(password);
            byte[] bSalt = Convert.FromBase64String(salt);
            byte[] bAll = new byte[bSalt.Length + bPassword.Length];
            byte[] bRet = null;

            Buffer.BlockCopy(bSalt, 0, bAll, 0, bSalt.Length);
            Buffer.BlockCopy(bPassword, 0, bAll, bSalt.Length, bPassword.Length);

            if (passwordFormat == MembershipPasswordFormat.Hashed)
            {
                // The hash algorithm is the one named by Membership.HashAlgorithmType, so
                // switching that setting to another algorithm makes hashes stored earlier stop
                // matching. A 20-byte digest becomes 28 Base64 characters, well inside the 128
                // limit that callers check.
                HashAlgorithm hm = HashAlgorithm.Create(
                                       System.Web.Security.Membership.HashAlgorithmType);
                bRet = hm.ComputeHash(bAll);
            } else {
                // Any format other than Clear and Hashed is encrypted with the base class
                // EncryptPassword over the same salt-plus-password buffer.
                bRet = EncryptPassword(bAll);
            }

            // Base64 turns the bytes into text that fits the NVarChar columns, and CheckPassword
            // compares these strings directly.
            return Convert.ToBase64String(bRet);
        }

        /// <summary>
        /// Retrieves and encodes an answer to a password question.
        /// </summary>

        private string GetEncodedPasswordAnswer(string username, string answer)
        {
            // The check is given 0 as its limit. If it reports false, the answer is returned
            // unencoded; otherwise the user's salt and format are fetched so the answer is encoded
            // the way it was stored.
            if (!SAProviderUtils.ValidateParameter(ref answer, true, true, false, 0))
            {
                return answer;
            }
            int status, passwordFormat, failedPasswordAttemptCount, failedPasswordAnswerAttemptCount;
            string password, salt;
            bool isApproved;
            DateTime lastLoginDate, lastActivityDate;

            GetPasswordWithFormat(username, false,
                                  out status, out password,
                                  out passwordFormat, out salt,
                                  out failedPasswordAttemptCount,
                                  out failedPasswordAnswerAttemptCount,
                                  out isApproved, out lastLoginDate, out lastActivityDate);
            // A nonzero status throws ProviderException here, so a failed lookup stops GetPassword
            // before its own procedure call.
            if (status != 0)
            {
                throw new ProviderException("Unable to get the password salt from the database.");
            }
            return EncodePassword(answer.ToLower(CultureInfo.InvariantCulture),
                                  (MembershipPasswordFormat)passwordFormat, salt);
        }

        /// <summary>
        /// Shared by ValidateUser, ChangePassword and ChangePasswordQuestionAndAnswer. It fetches
        /// the stored record, re-encodes the attempt with the stored salt and format, and hands
        /// that salt and format back to the caller for reuse. A failed lookup returns false without
        /// any further database call.
        /// </summary>
        private bool CheckPassword(string username, string password,
                                   bool updateLastLoginActivityDate, bool failIfNotApproved,
                                   out string salt, out int passwordFormat)
        {
            string pwd;
            int status;
            int failedPasswordAttemptCount, failedPasswordAnswerAttemptCount;
            bool isApproved, bCorrect;
            DateTime lastLoginDate, lastActivityDate;

            GetPasswordWithFormat(username,
                                  updateLastLoginActivityDate,
                                  out status, out pwd,
                                  out passwordFormat, out salt,
                                  out failedPasswordAttemptCount,
                                  out failedPasswordAnswerAttemptCount,
                                  out isApproved, out lastLoginDate, out lastActivityDate);

            if (status != 0)
            {
                return false;
            }

            // An unapproved user fails here only when failIfNotApproved is true. ChangePassword
            // and ChangePasswordQuestionAndAnswer pass false, so for them the check continues.
            if (!isApproved)
            {
                if (failIfNotApproved)
                {
                    return false;
                }
            }

            string AttemptPasswordEncoded = EncodePassword(password,
                                                    (MembershipPasswordFormat)passwordFormat,
                                                    salt);
            // This is an exact, case-sensitive comparison of the encoded forms; in Clear format it
            // compares the passwords themselves.
            bCorrect = pwd.Equals(AttemptPasswordEncoded);

            if (bCorrect)
            {
                // A correct password with both failure counters at zero returns at once without
                // writing. Any other case, a wrong password or a correct one while a counter is
                // nonzero, goes on to UpdateUserInfo so the database can record the outcome.
                if (failedPasswordAnswerAttemptCount == 0 &&
                    failedPasswordAttemptCount == 0)
                {
                    return true;
                }
            }

            DateTime dt = DateTime.UtcNow;
            // On success the login and activity dates sent are the current time; on failure the
            // stored values are sent back, exactly as GetPasswordWithFormat returned them and
            // without time-zone conversion. The procedure also receives the attempt limits.
            sa.CallStoredProcedure(
                        "aspnet_Membership_UpdateUserInfo",
                        new SAParameter[] {
                        sa.NewParameter("@ApplicationName",           SADbType.NVarChar, ApplicationName),
                        sa.NewParameter("@UserName",                  SADbType.NVarChar, username),
                        sa.NewParameter("@IsPasswordCorrect",         SADbType.Bit,      bCorrect),
                        sa.NewParameter("@UpdateLastLoginActivityDate",SADbType.Bit,     updateLastLoginActivityDate),
                        sa.NewParameter("@MaxInvalidPasswordAttempts",SADbType.Integer,  MaxInvalidPasswordAttempts),
                        sa.NewParameter("@PasswordAttemptWindow",     SADbType.Integer,  PasswordAttemptWindow),
                        sa.NewParameter("@CurrentTimeUtc",            SADbType.DateTime, dt),
                        sa.NewParameter("@LastLoginDate",             SADbType.DateTime, bCorrect?dt:lastLoginDate),
                        sa.NewParameter("@LastActivityDate",          SADbType.DateTime, bCorrect?dt:lastActivityDate) });
            return bCorrect;
        }

        /// <summary>
        /// Calls the procedure once and unpacks eight positional outputs: password, format, salt,
        /// the two failure counters, approval and the two dates. The status is returned separately.
        /// </summary>
        private void
            GetPasswordWithFormat(
                    string username, bool updateLastLoginActivityDate,
                    out int status, out string password, out int passwordFormat,
                    out string passwordSalt, out int failedPasswordAttemptCount,
                    out int failedPasswordAnswerAttemptCount,
                    out bool isApproved,
                    out DateTime lastLoginDate, out DateTime lastActivityDate)
        {
            ArrayList outputParams = new ArrayList(8);
            status = sa.CallStoredProcedure(
                                "aspnet_Membership_GetPasswordWithFormat",
                                new SAParameter[] {
                                sa.NewParameter("@ApplicationName", SADbType.NVarChar, ApplicationName),
                                sa.NewParameter("@UserName",        SADbType.NVarChar, username),
                                sa.NewParameter("@UpdateLastLoginActivityDate", SADbType.Bit, updateLastLoginActivityDate),
                                sa.NewParameter("@CurrentTimeUtc",  SADbType.DateTime, DateTime.UtcNow) },
                                true, outputParams);
            // With fewer than eight outputs, every value falls back to a default: null password
            // and salt, format 0 (Clear), zero counters, not approved, and the current UTC time
            // for both dates. Each caller checks status before using these.
            if (outputParams.Count >= 8)
            {
                password = (string)outputParams[0];
                passwordFormat = (int)outputParams[1];
                passwordSalt = (string)outputParams[2];
                failedPasswordAttemptCount = (int)outputParams[3];
                failedPasswordAnswerAttemptCount = (int)outputParams[4];
                isApproved = (bool)outputParams[5];
                lastLoginDate = (DateTime)outputParams[6];
                lastActivityDate = (DateTime)outputParams[7];
            }
            else 
            {
                password = null;
                passwordFormat = 0;
                passwordSalt = null;
                failedPasswordAttemptCount = 0;
                failedPasswordAnswerAttemptCount = 0;
                isApproved = false;
                DateTime dt = DateTime.UtcNow;
                lastLoginDate = dt;
                lastActivityDate = dt;
            }
        }

        /// <summary>
        /// Search helper behind FindUsersByName and FindUsersByEmail; each of those passes null for
        /// the criterion it does not use. Paging and column mapping follow GetAllUsers: all
        /// matching rows are fetched, totalRecords counts them, and only rows inside the inclusive
        /// page bounds become MembershipUser objects with local-time dates.
        /// </summary>
        private MembershipUserCollection
                    GetMembershipUserCollection(int pageIndex, int pageSize,
                                                string userNameToMatch, string emailToMatch,
                                                out int totalRecords)
        {
            int iPageIndexBegin, iPageIndexEnd;
            SAProviderUtils.GetPageBounds(pageIndex, pageSize, out iPageIndexBegin, out iPageIndexEnd);

            object[][] rows = this.sa.CallResultsSetStoredProcedure(
                                  "aspnet_Membership_FindUsers",
                                  new SAParameter[] {
                                  sa.NewParameter("@ApplicationName", SADbType.NVarChar, ApplicationName),
                                  sa.NewParameter("@UserNameToMatch", SADbType.NVarChar, userNameToMatch),
                                  sa.NewParameter("@EmailToMatch",    SADbType.NVarChar, emailToMatch) });
            totalRecords = rows.Length;
            MembershipUserCollection users = new MembershipUserCollection();

            for (int i = iPageIndexBegin; i <= Math.Min(rows.Length - 1, iPageIndexEnd); i++)
            {
                string username = (string)rows[i][0];
                string email = (string)rows[i][1];
                string passwordQuestion = (string)rows[i][2];
                string comment = (string)rows[i][3];
                bool isApproved = (bool)rows[i][4];
                DateTime creationDate = ((DateTime)rows[i][5]).ToLocalTime();
                DateTime lastLoginDate = ((DateTime)rows[i][6]).ToLocalTime();
                DateTime lastActivityDate = ((DateTime)rows[i][7]).ToLocalTime();
                DateTime lastPasswordChangedDate = ((DateTime)rows[i][8]).ToLocalTime();
                Guid userId = (Guid)rows[i][9];
                bool isLockedOut = (bool)rows[i][10];
                DateTime lastLockedOutDate = ((DateTime)rows[i][11]).ToLocalTime();

                users.Add(new MembershipUser(this.Name, username, userId, email,
                                             passwordQuestion, comment, isApproved, isLockedOut,
                                             creationDate, lastLoginDate, lastActivityDate,
                                             lastPasswordChangedDate, lastLockedOutDate));
            }
            return users;
        }
    }
}
