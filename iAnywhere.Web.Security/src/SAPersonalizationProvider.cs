/*
 * Stores and queries ASP.NET Web Parts personalization state in a SQL Anywhere database by mapping
 * each PersonalizationProvider override to an aspnet_Personalization_* stored procedure, called
 * through the SAConnect helper held in sa. Initialize must run first: it validates the
 * configuration, sets the application name and the connection helper, and checks the database
 * schema version for the "Personalization" feature. Every database call passes ApplicationName, so
 * rows are kept apart per application. Query and reset arguments are trimmed and length-checked by
 * the private helpers before they reach the database, and resets that make several calls run
 * inside one transaction that is rolled back and rethrown on any exception.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Web.UI.WebControls.WebParts;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.Web.Security
{
    // Provider schema version must match schema version in database
    // Database schema version is stored in aspnet_SchemaVersion table with the feature name "Personalization"

    public class SAPersonalizationProvider : PersonalizationProvider
    {
        string _applicationName;
        /// <summary>
        /// Passed by reference to SAConnect.CheckSchemaVersion, which may update it.
        /// </summary>
        int _schemaVersionCheck = 0;
        /// <summary>
        /// Connection helper created by InitCommon during Initialize; every other member uses it,
        /// so none of them can work before Initialize has run.
        /// </summary>
        SAConnect sa;

        public override void Initialize(string name, NameValueCollection config)
        {
            // Name and config are passed by reference, so the validated or defaulted values are
            // the ones the base class and later steps see.
            SAProviderUtils.InitValidate(ref name, ref config, "SAPersonalizationProvider", "SQL Anywhere Personalization Provider");

            base.Initialize(name, config);

            // Sets both _applicationName and sa from the configuration, which is why this must
            // come before the schema check.
            SAProviderUtils.InitCommon(config, ref _applicationName, out sa);

            // Make sure we have no un-recognized attributes
            SAProviderUtils.EnsureNoUnrecognizedAttributes(config);

            // Runs last because it needs the connection helper that InitCommon has just created.
            SAConnect.CheckSchemaVersion(this, sa, ref _schemaVersionCheck, new string[] { "Personalization" });
        }

        public override string ApplicationName
        {
            get { return _applicationName; }
            set
            {
                // Uses the same 256-character limit that CheckAndTrimString applies to paths and
                // user names.
                SAProviderUtils.ValidateParameter(ref value, true, true, false, 256, "ApplicationName");
                _applicationName = value;
            }
        }

        // Personalization Provider methods

        public override PersonalizationStateInfoCollection FindState(PersonalizationScope scope, 
                PersonalizationStateQuery query, int pageIndex, int pageSize, out int totalRecords)
        {
            // Any scope other than User or Shared throws ArgumentOutOfRangeException before any
            // database work.
            CheckPersonalizationScope(scope);

            int lower, upper;
            
            // Paging is done here in code: the procedure returns every matching row, and only the
            // rows from lower to upper are copied out.
            SAProviderUtils.GetPageBounds(pageIndex, pageSize, out lower, out upper);


            // Shared scope sends no user name or inactivity date, only the optional path filter.
            if (scope == PersonalizationScope.Shared)
            {
                string pathToMatch = null;

                if (query != null)
                {
                    pathToMatch = CheckAndTrimString(query.PathToMatch, "query.PathToMatch");
                }
                
                object[][] results = sa.CallResultsSetStoredProcedure("aspnet_Personalization_FindState",
                    sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                    sa.NewParameter("@AllUsersScope", SADbType.Bit, true),
                    sa.NewParameter("@Path", SADbType.VarChar, pathToMatch),
                    sa.NewParameter("@UserName", SADbType.VarChar, null),
                    sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, null)
                );
                // totalRecords is the full match count, not the size of the returned page.
                totalRecords = results.Length;
                PersonalizationStateInfoCollection infoCol = new PersonalizationStateInfoCollection();
                // The upper bound is clamped to the last row; for example, with lower 20, upper 29
                // and 25 results, rows 20 to 24 are returned, and a lower bound past the end
                // yields an empty collection.
                for (int i = lower; i <= (Math.Min(results.Length - 1, upper)); ++i)
                {
                    // Column 0 is the path and column 1 the last-modified time; a null time
                    // becomes DateTime.MinValue, and SpecifyKind labels the stored value as UTC
                    // without shifting it.
                    DateTime lmd = (results[i][1] == null) ? DateTime.MinValue :  DateTime.SpecifyKind((DateTime)results[i][1], DateTimeKind.Utc);
                    // Columns 2 to 4 are counts; a null count becomes 0.
                    int sic = (results[i][2] == null) ? 0 : Convert.ToInt32(results[i][2]);
                    int usc = (results[i][3] == null) ? 0 : Convert.ToInt32(results[i][3]);
                    int dsc = (results[i][4] == null) ? 0 : Convert.ToInt32(results[i][4]);

                    infoCol.Add(new SharedPersonalizationStateInfo((string)results[i][0], lmd, sic, usc, dsc));
                }

                return infoCol;
            }
            else
            {
                // User scope
                string pathToMatch = null;
                string usernameToMatch = null;
                // Without a query the inactivity filter is DateTime.MaxValue.
                DateTime userInactiveSinceDate = DateTime.MaxValue;

                if (query != null)
                {
                    pathToMatch = CheckAndTrimString(query.PathToMatch, "query.PathToMatch");
                    usernameToMatch = CheckAndTrimString(query.UsernameToMatch, "query.UsernameToMatch");
                    // The caller's date is converted to UTC so it compares with the UTC times the
                    // provider writes.
                    userInactiveSinceDate = query.UserInactiveSinceDate.ToUniversalTime();
                }

                object[][] results = sa.CallResultsSetStoredProcedure("aspnet_Personalization_FindState",
                    sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                    sa.NewParameter("@AllUsersScope", SADbType.Bit, false),
                    sa.NewParameter("@Path", SADbType.VarChar, pathToMatch),
                    sa.NewParameter("@UserName", SADbType.VarChar, usernameToMatch),
                    sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, userInactiveSinceDate)
                );
                totalRecords = results.Length;
                PersonalizationStateInfoCollection infoCol = new PersonalizationStateInfoCollection();
                for (int i = lower; i <= (Math.Min(results.Length - 1, upper)); ++i)
                {
                    // User-scope rows carry path, last-updated time, size, user name and
                    // last-activity time in columns 0 to 4, and both times are labelled UTC.
                    DateTime lmd = DateTime.SpecifyKind((DateTime)results[i][1], DateTimeKind.Utc);
                    DateTime lad = DateTime.SpecifyKind((DateTime)results[i][4], DateTimeKind.Utc);
                    infoCol.Add(new UserPersonalizationStateInfo((string)results[i][0], lmd, Convert.ToInt32(results[i][2]), (string)results[i][3], lad));
                }

                return infoCol;
            }
        }

        public override int GetCountOfState(PersonalizationScope scope, PersonalizationStateQuery query)
        {
            CheckPersonalizationScope(scope);

            // Builds the same filters as FindState, but the procedure returns the count directly,
            // so no paging is involved.
            if (scope == PersonalizationScope.Shared)
            {
                string pathToMatch = null;

                if (query != null)
                {
                    pathToMatch = CheckAndTrimString(query.PathToMatch, "query.PathToMatch");
                }

                return sa.CallStoredProcedure("aspnet_Personalization_GetCountOfState",
                    new SAParameter[] {
                        sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                        sa.NewParameter("@AllUsersScope", SADbType.Bit, true),
                        sa.NewParameter("@Path", SADbType.VarChar, pathToMatch),
                        sa.NewParameter("@UserName", SADbType.VarChar, null),
                        sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, null)
                    },
                    true
                );
            }
            else
            {
                // User scope
                string pathToMatch = null;
                DateTime userInactiveSinceDate = DateTime.MaxValue;
                string usernameToMatch = null;

                if (query != null)
                {
                    pathToMatch = CheckAndTrimString(query.PathToMatch, "query.PathToMatch");
                    // Converted to UTC for the same reason as in FindState.
                    userInactiveSinceDate = query.UserInactiveSinceDate.ToUniversalTime();
                    usernameToMatch = CheckAndTrimString(query.UsernameToMatch, "query.UsernameToMatch");
                }

                return sa.CallStoredProcedure("aspnet_Personalization_GetCountOfState",
                    new SAParameter[] {
                        sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                        sa.NewParameter("@AllUsersScope", SADbType.Bit, false),
                        sa.NewParameter("@Path", SADbType.VarChar, pathToMatch),
                        sa.NewParameter("@UserName", SADbType.VarChar, usernameToMatch),
                        sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, userInactiveSinceDate)
                    },
                    true
                );
            }
        }

        protected override void LoadPersonalizationBlobs(WebPartManager webPartManager,
            string path, string userName, ref byte[] sharedDataBlob, ref byte[] userDataBlob)
        {
            // The shared blob is always loaded, using a null user name.
            sharedDataBlob = LoadPersonalizationBlob(path, null);

            // The user blob is only read for a non-empty user name; otherwise userDataBlob keeps
            // the value it came in with.
            if (!String.IsNullOrEmpty(userName))
            {
                userDataBlob = LoadPersonalizationBlob(path, userName);
            }
        }

        protected override void ResetPersonalizationBlob(WebPartManager webPartManager, string path, string userName)
        {
            // The current UTC time is sent along with the user name, path and application name.
            sa.CallStoredProcedure("aspnet_Personalization_ResetPageSettings",
                sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                sa.NewParameter("@UserName", SADbType.VarChar, userName),
                sa.NewParameter("@Path", SADbType.VarChar, path),
                sa.NewParameter("@CurrentTimeUtc", SADbType.DateTime, DateTime.UtcNow)
            );
        }

        /// <summary>
        /// Reset the personalization state for the specified scope.
        /// </summary>
        /// <param name="scope">The scope for which to reset state.</param>
        /// <param name="paths">To reset all state for the specified scope, pass null.</param>
        /// <param name="usernames">To stop the reset at the path level, pass null.</param>
        /// <returns>The number of rows modified</returns>
        public override int ResetState(PersonalizationScope scope, string[] paths, string[] usernames)
        {
            // Scope is validated before the arrays, so a bad scope fails first.
            CheckPersonalizationScope(scope);
            // Only usernames are checked for commas; paths may contain them. Trimmed values are
            // written back into the caller's own array objects.
            CheckAndTrimStringsInArray(ref paths, false, "paths");
            CheckAndTrimStringsInArray(ref usernames, true, "usernames");

            if (scope == PersonalizationScope.Shared)
            {
                // A non-empty usernames array is rejected for shared scope, but an empty one is
                // allowed.
                if (usernames != null && usernames.Length > 0)
                {
                    throw new ArgumentException("Input parameter 'usernames' cannot be provided when 'scope' is set to '" +
                        PersonalizationScope.Shared.ToString() + "'.");
                }

                // Only a null paths array resets all shared state; an empty but non-null array
                // runs the loop zero times and returns 0.
                if (paths == null)
                {
                    // Reset all shared state for this application
                    return ResetAllState(PersonalizationScope.Shared);
                }
                else
                {
                    // Reset shared state for the specified paths for this application

                    int numRowsAffected = 0;

                    // All per-path calls share one transaction, so a failure on any path undoes
                    // the earlier ones and the exception is rethrown.
                    try
                    {
                        sa.StartTransaction();

                        foreach (string path in paths)
                        {
                            // The count is the sum of the values returned by each per-path call.
                            numRowsAffected += sa.CallStoredProcedure("aspnet_Personalization_ResetSharedState",
                                new SAParameter[] {
                                    sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                                    sa.NewParameter("@Path", SADbType.VarChar, path)
                                },
                                true
                            );
                        }
                        sa.CommitTransaction();
                    }
                    catch
                    {
                        sa.RollbackTransaction();
                        throw;
                    }

                    return numRowsAffected;
                }
            }
            else
            {
                // USER SCOPE

                SADbType DbTypeVarChar = SADbType.VarChar;

                // Unlike the shared branch, an empty array here counts the same as null.
                bool havePaths = (paths != null && paths.Length > 0);
                bool haveUsernames = (usernames != null && usernames.Length > 0);

                // When user names are given, at most one path may be given, because that single
                // path is applied to every user name.
                if (haveUsernames && paths != null && paths.Length > 1)
                {
                    throw new ArgumentException("Input parameter 'paths' cannot contain more than one entry when 'usernames' contains entries.");
                }

                // With neither paths nor user names, all user-scope state for the application is
                // deleted.
                if (!havePaths && !haveUsernames)
                {
                    // Reset all user state for this application
                    return ResetAllState(PersonalizationScope.User);
                }

                // Paths only: one call per path with a null user name and no inactivity date.
                if (!haveUsernames)
                {
                    // Reset user state for all usernames for the specified paths for this application
                    // Do not specify an usernameInactiveSinceDate

                    int numRowsAffected = 0;

                    try
                    {
                        sa.StartTransaction();

                        foreach (string path in paths)
                        {
                            numRowsAffected += sa.CallStoredProcedure("aspnet_Personalization_ResetUserState",
                                new SAParameter[] {
                                    sa.NewParameter("@ApplicationName", DbTypeVarChar, ApplicationName),
                                    sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, null),
                                    sa.NewParameter("@UserName", DbTypeVarChar, null),
                                    sa.NewParameter("@Path", DbTypeVarChar, path)
                                },
                                true
                            );
                        }
                        sa.CommitTransaction();
                    }
                    catch
                    {
                        sa.RollbackTransaction();
                        throw;
                    }

                    return numRowsAffected;
                }
                else
                {
                    // Reset user state for the specified usernames and paths for this application
                    // Do not specify an usernameInactiveSinceDate

                    int numRowsAffected = 0;

                    try
                    {
                        sa.StartTransaction();

                        // One call per user name, each with the single path, or with a null path
                        // when none was given; for example, usernames {"a","b"} with paths {"/x"}
                        // makes two calls, both for "/x", and returns their summed counts.
                        foreach (string username in usernames)
                        {
                            numRowsAffected += sa.CallStoredProcedure("aspnet_Personalization_ResetUserState",
                                new SAParameter[] {
                                    sa.NewParameter("@ApplicationName", DbTypeVarChar, ApplicationName),
                                    sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, null),
                                    sa.NewParameter("@UserName", DbTypeVarChar, username),
                                    sa.NewParameter("@Path", DbTypeVarChar, havePaths ? paths[0] : null)
                                },
                                true
                            );
                        }

                        sa.CommitTransaction();
                    }
                    catch
                    {
                        sa.RollbackTransaction();
                        throw;
                    }

                    return numRowsAffected;
                }
            }
        }

        /// <summary>
        /// Reset the user state for the specified path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="userInactiveSinceDate"></param>
        /// <returns>The number of rows modified.</returns>
        public override int ResetUserState(string path, DateTime userInactiveSinceDate)
        {
            // A null path stays null and is passed through; an empty or over-long path throws.
            path = CheckAndTrimString(path, "path");

            int numRowsAffected = 0;
            // The inactivity date is converted to UTC and no user name is sent, so this call
            // covers every user on the path.
            numRowsAffected += sa.CallStoredProcedure("aspnet_Personalization_ResetUserState",
                new SAParameter[] {
                    sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                    sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, userInactiveSinceDate.ToUniversalTime()),
                    sa.NewParameter("@UserName", SADbType.VarChar, null),    // Do not specify a username
                    sa.NewParameter("@Path", SADbType.VarChar, path)
                },
                true
            );

            return numRowsAffected;
        }

        protected override void SavePersonalizationBlob(WebPartManager webPartManager,
            string path, string userName, byte[] dataBlob)
        {
            // Only a null path is rejected here; the path is not trimmed. The user name is passed
            // on as given, and loading reads the shared blob with a null user name.
            if (path == null)
                throw new ArgumentNullException ("path");

            // The blob is sent as LongBinary together with the current UTC time.
            sa.CallStoredProcedure("aspnet_Personalization_SetPageSettings",
                sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                sa.NewParameter("@UserName", SADbType.VarChar, userName),
                sa.NewParameter("@Path", SADbType.VarChar, path),
                sa.NewParameter("@PageSettings", SADbType.LongBinary, dataBlob),
                sa.NewParameter("@CurrentTimeUtc", SADbType.DateTime, DateTime.UtcNow)
            );
        }

        // Custom provider helper method

        private void CheckPersonalizationScope(PersonalizationScope scope)
        {
            // Only the two defined scope values are accepted; any other value, such as a cast
            // integer, throws.
            if (scope != PersonalizationScope.User &&
                scope != PersonalizationScope.Shared)
            {
                throw new ArgumentOutOfRangeException("scope");
            }
        }

        private string CheckAndTrimString(string paramValue, string paramName)
        {
            // Null is allowed and returned as is, so callers treat null as "no filter".
            if (paramValue == null)
            {
                return null;
            }

            paramValue = paramValue.Trim();
            // Checks the trimmed length, so a whitespace-only value becomes empty and throws; for
            // example, "  /page.aspx " is returned as "/page.aspx", and a 257-character value
            // throws.
            if (paramValue.Length == 0 || paramValue.Length > 256)
            {
                throw new ArgumentException("'" + paramName + "' is empty or too long.");
            }

            return paramValue;
        }

        private void CheckAndTrimStringsInArray(ref string[] array, bool checkCommas, string parameterArrayName)
        {
            // A null array is left alone, which callers read as "not provided".
            if (array == null)
            {
                return;
            }

            for (int i = 0; i < array.Length; ++i)
            {
                // The indexed name, such as "usernames[2]", is what appears in the exception
                // message.
                string paramVal = CheckAndTrimString(array[i], parameterArrayName + "[" + i.ToString() + "]");

                // CheckAndTrimString allows null, but null entries inside an array are rejected
                // here.
                if (paramVal == null)
                {
                    throw new ArgumentNullException(parameterArrayName + "[" + i.ToString() + "]");
                }
                // Applied after trimming, so a comma anywhere in the value fails.
                if (checkCommas && (paramVal.Contains(",")))
                {
                    throw new ArgumentException(parameterArrayName + "[" + i.ToString() + "] cannot contain commas.");
                }

                // Writes the trimmed value back into the caller's array so later code uses the
                // cleaned strings.
                array[i] = paramVal;
            }
        }

        // Deletes all state for a specified scope for the Application
        private int ResetAllState(PersonalizationScope scope)
        {
            // Deletes every row for one scope: @AllUsersScope is true for Shared and false for
            // User.
            return sa.CallStoredProcedure("aspnet_Personalization_DeleteAllState",
                new SAParameter[] {
                    sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                    sa.NewParameter("@AllUsersScope", SADbType.Bit, (scope == PersonalizationScope.Shared))
                },
                true
            );
        }

        private byte[] LoadPersonalizationBlob(string path, string userName)
        {
            // The list collects the procedure's output; capacity 1 because at most the first value
            // is used.
            ArrayList array = new ArrayList(1);
            sa.CallStoredProcedure("aspnet_Personalization_GetPageSettings",
                new SAParameter[] {
                    sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                    sa.NewParameter("@UserName", SADbType.VarChar, userName),
                    sa.NewParameter("@Path", SADbType.VarChar, path),
                    sa.NewParameter("@CurrentTimeUtc", SADbType.DateTime, DateTime.UtcNow)
                },
                true,
                array
            );

            // When no value came back, null is returned, meaning no stored blob for that path and
            // user.
            if (array.Count >= 1)
            {
                return (byte[])array[0];
            }
            else
            {
                return null;
            }
        }
    }
}
