/*
 * Implements the ASP.NET profile provider contract on top of SQL Anywhere stored procedures.
 * Initialize must run first: it reads the configuration through SAProviderUtils, creates the
 * SAConnect kept in sa, and checks the schema, and every later call goes through sa.
 * SetPropertyValues uses PrepareDataForSaving to pack property values into a colon-separated name
 * list, one string of text values and one byte buffer. GetPropertyValues reads that same layout
 * back through GetPropertyValuesFromDatabase. The four search methods only build parameter arrays
 * and hand them to GetProfiles, which runs the query and cuts the requested page out of the rows
 * in memory.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Web;
using System.Web.Hosting;
using System.Web.Profile;
using System.Web.Security;
using System.Web.Management;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Globalization;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.Web.Security {
    public class SAProfileProvider : ProfileProvider {
        #region Private Fields
        string _applicationName;
        int _schemaVersionCheck;
        /// <summary>
        /// Connection wrapper created by InitCommon during Initialize and used by every data
        /// method, so none of them can work before Initialize has run.
        /// </summary>
        private SAConnect sa;
        #endregion

        #region Properties

        public override string ApplicationName {
            get { return _applicationName; }
            set {
                // Trims the value in place, so " /app " is stored as "/app".
                SAProviderUtils.ValidateParameter(ref value, true, true, false, 256);
                _applicationName = value;
            }
        }
        #endregion

        /// <summary>
        /// The order matters: InitValidate supplies the default name and description, InitCommon
        /// removes each key it reads, and only after that can EnsureNoUnrecognizedAttributes treat
        /// any key still left as an unknown attribute.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config) {
            SAProviderUtils.InitValidate(ref name, ref config, "SAProfileProvider", "SQL Anywhere Profile Provider");

            // Initialize base provider class
            base.Initialize(name, config);

            // Initialize Common properties
            SAProviderUtils.InitCommon(config, ref _applicationName, out sa);

            // Make sure we don't have any leftover configuration attributes that we haven't handled
            SAProviderUtils.EnsureNoUnrecognizedAttributes(config);

            // Uses sa, so it has to follow InitCommon.
            SAConnect.CheckSchemaVersion(this, sa, ref _schemaVersionCheck, new string[] { "Profile" });
        }

        public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) {
            // The cut-off date is converted to UTC, matching the UTC @CurrentTimeUtc values that
            // the read and write methods send.
            return sa.CallStoredProcedure("aspnet_Profile_DeleteInactiveProfiles",
                                          new SAParameter[] {
                                          sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                                          sa.NewParameter("@ProfileAuthOptions", SADbType.Int, (int)authenticationOption),
                                          sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, userInactiveSinceDate.ToUniversalTime()) },
                                          true);
        }

        public override int DeleteProfiles(string[] usernames) {
            // Trims every name and throws ArgumentException for a null, empty, comma-containing,
            // over-256-character or duplicate entry before any database work starts.
            SAProviderUtils.ValidateParameterArray(ref usernames, true, true, true, 256, "usernames");

            int userCount = 0;
            try {
                // All deletions share one transaction, so a failure on any name also undoes the
                // names already deleted.
                sa.StartTransaction();
                
                int iRes;
                foreach (string uid in usernames) {
                    iRes = sa.CallStoredProcedure("aspnet_Users_DeleteUser",
                                                  new SAParameter[] {
                                                  sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                                                  sa.NewParameter("@UserName", SADbType.VarChar, uid),
                                                  sa.NewParameter("@TablesToDeleteFrom", SADbType.Int, 4) },
                                                  true);
                    // Only a result of 1 is counted, so deleting ["a", "missing"] where only "a"
                    // exists returns 1.
                    if (iRes == 1) {
                        userCount++;
                    }
                }
                
                sa.CommitTransaction();
            }
            catch {
                // Undoes every deletion from this call, then rethrows the original exception to
                // the caller.
                sa.RollbackTransaction();
                throw;
            }

            return userCount;
        }

        public override int DeleteProfiles(ProfileInfoCollection profiles) {
            if (profiles == null) {
                throw new ArgumentNullException("profiles");
            }
            
            // Copies the user names in collection order; the array then goes through the same
            // validation, so two entries with one name throw ArgumentException.
            string[] usernames = new string[profiles.Count];
            int iCount = 0;
            foreach (ProfileInfo p in profiles) {
                usernames[iCount] = p.UserName;
                iCount++;
            }
            
            return DeleteProfiles(usernames);
        }

        public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) {
            // The four finders differ only in whether @UserNameToMatch and @InactiveSinceDate
            // carry a value or are passed as null.
            SAParameter[] parameters = {sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                                 sa.NewParameter("@ProfileAuthOptions", SADbType.Int, (int)authenticationOption),
                                        sa.NewParameter("@UserNameToMatch", SADbType.VarChar, usernameToMatch),
                                        sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, userInactiveSinceDate.ToUniversalTime())};
            // Paging and the total count are handled in GetProfiles.
            return GetProfiles(parameters, pageIndex, pageSize, out totalRecords);
        }

        public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) {
            SAParameter[] parameters = {sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                                 sa.NewParameter("@ProfileAuthOptions", SADbType.Int, (int)authenticationOption),
                                        sa.NewParameter("@UserNameToMatch", SADbType.VarChar, usernameToMatch),
                                        sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, null)};
            return GetProfiles(parameters, pageIndex, pageSize, out totalRecords);
        }

        public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) {
            SAParameter[] parameters = {sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                                 sa.NewParameter("@ProfileAuthOptions", SADbType.Int, (int)authenticationOption),
                                        sa.NewParameter("@UserNameToMatch", SADbType.VarChar, null),
                                        sa.NewParameter( "@InactiveSinceDate", SADbType.DateTime, userInactiveSinceDate.ToUniversalTime())};
            return GetProfiles(parameters, pageIndex, pageSize, out totalRecords);
        }

        public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords) {
            SAParameter[] parameters = {sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                                 sa.NewParameter("@ProfileAuthOptions", SADbType.Int, (int)authenticationOption),
                                        sa.NewParameter("@UserNameToMatch", SADbType.VarChar, null),
                                        sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, null)};
            return GetProfiles(parameters, pageIndex, pageSize, out totalRecords);
        }

        public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) {
            return sa.CallStoredProcedure("aspnet_Profile_GetNumberOfInactiveProfiles",
                                          new SAParameter[] {
                                          sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                                          sa.NewParameter("@ProfileAuthOptions", SADbType.Int, (int)authenticationOption),
                                          sa.NewParameter("@InactiveSinceDate", SADbType.DateTime, userInactiveSinceDate.ToUniversalTime()) },
                                          true);
        }

        /// <summary>
        /// Every requested property gets a SettingsPropertyValue, so a property the database does
        /// not hold keeps its default value.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties) {
            SettingsPropertyValueCollection svc = new SettingsPropertyValueCollection();

            // An empty request returns an empty collection without reading the context.
            if (properties.Count < 1) {
                return svc;
            }

            string username = (string)context["UserName"];

            foreach (SettingsProperty prop in properties) {
                // Changes the shared SettingsProperty in place: primitive and string types become
                // String and all other types become Xml, so the value serializes as text.
                if (prop.SerializeAs == SettingsSerializeAs.ProviderSpecific) {
                    if (prop.PropertyType.IsPrimitive || prop.PropertyType == typeof(string)) {
                        prop.SerializeAs = SettingsSerializeAs.String;
                    } else {
                        prop.SerializeAs = SettingsSerializeAs.Xml;
                    }
                }

                svc.Add(new SettingsPropertyValue(prop));
            }

            // Without a user name the database is not read and every value stays at its default.
            if (!String.IsNullOrEmpty(username)) {
                GetPropertyValuesFromDatabase(username, svc);
            }

            return svc;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection properties) {
            string username = (string)context["UserName"];
            // The cast needs a bool stored under "IsAuthenticated"; a missing key throws here,
            // before the early return below.
            bool userIsAuthenticated = (bool)context["IsAuthenticated"];

            if (String.IsNullOrEmpty(username) || (properties.Count < 1)) {
                return;
            }

            string names = String.Empty;
            string values = String.Empty;
            byte[] buf = null;
            
            // names stays empty when PrepareDataForSaving finds nothing this user may store.
            PrepareDataForSaving(ref names, ref values, ref buf, properties, userIsAuthenticated);

            // When 0 are set as dirty, the string is empty
            if (names.Length == 0) {
                return;
            }

            // Sends the three packed blocks in one call; the anonymous flag is the inverse of
            // IsAuthenticated and the timestamp is UTC.
            sa.CallStoredProcedure("aspnet_Profile_SetProperties",
                                   new SAParameter[] {
                                   sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                                   sa.NewParameter("@UserName", SADbType.VarChar, username),
                                   sa.NewParameter("@PropertyNames", SADbType.LongVarChar, names),
                                   sa.NewParameter("@PropertyValuesString", SADbType.LongVarChar, values),
                                   sa.NewParameter("@PropertyValuesBinary", SADbType.LongBinary, buf),
                                   sa.NewParameter("@IsUserAnonymous", SADbType.Bit, !userIsAuthenticated),
                                   sa.NewParameter("@CurrentTimeUtc", SADbType.DateTime, DateTime.UtcNow) });
        }


        #region Database interaction
        /// <summary>
        /// Each stored property adds "Name:flag:start:size:" to allNames. The flag is S for text,
        /// with start as an offset into allValues, or B for bytes, with start as an offset into
        /// buf. A null value gets size -1. For example, Age="42" followed by a 512-byte Photo gives
        /// "Age:S:0:2:Photo:B:0:512:", allValues "42" and a 512-byte buf. The outputs are left
        /// unchanged when nothing is dirty.
        /// </summary>
        private static void PrepareDataForSaving(ref string allNames, ref string allValues, ref byte[] buf, SettingsPropertyValueCollection properties, bool userIsAuthenticated) {
            StringBuilder names = new StringBuilder();
            StringBuilder values = new StringBuilder();

            // Determine if there are any dirty properties
            bool anyDirty = false;
            // A first pass looks for a dirty property this user may store; anonymous users may
            // only store properties whose AllowAnonymous attribute is true, and the cast needs
            // that attribute to be a bool.
            foreach (SettingsPropertyValue pp in properties) {
                if (pp.IsDirty) {
                    if (userIsAuthenticated || (bool)pp.Property.Attributes["AllowAnonymous"]) {
                        anyDirty = true;
                        break;
                    }
                }
            }

            if (!anyDirty) {
                return;
            }

            try {
                using (MemoryStream ms = new MemoryStream()) {
                    int startPos;
                    int size;
                    string propValue;
                    object serializedValue;
                    byte[] binarySerializedValue;
                    foreach (SettingsPropertyValue pp in properties) {
                        if (userIsAuthenticated ||
                            (bool)pp.Property.Attributes["AllowAnonymous"]) {
                            // Once anything is dirty, every eligible property that is dirty or not
                            // at its default is written, not only the changed ones.
                            if (pp.IsDirty || !pp.UsingDefaultValue) /* Not Using Default Value */
                            {
                                startPos = 0;
                                size = 0;
                                propValue = null;
                                // A property deserialized to null, or one whose serialized value
                                // is null, is stored with start 0 and size -1.
                                if (pp.Deserialized && pp.PropertyValue == null) {
                                    size = -1;
                                } else {
                                    serializedValue = pp.SerializedValue;
                                    if (serializedValue == null) {
                                        size = -1;
                                    } else if (serializedValue is string) {
                                        propValue = (string)serializedValue;
                                        size = propValue.Length;
                                        // The offset is the text length before this value is
                                        // appended.
                                        startPos = values.Length;
                                    } else {
                                        // Any non-string serialized value must be a byte array;
                                        // any other type makes this cast throw.
                                        binarySerializedValue = (byte[])serializedValue;

                                        // For binary values the offset is the stream position
                                        // before the write.
                                        startPos = (int)ms.Position;
                                        ms.Write(binarySerializedValue, 0, binarySerializedValue.Length);
                                        ms.Position = startPos + binarySerializedValue.Length;
                                        size = binarySerializedValue.Length;
                                    }
                                }

                                // Invariant culture keeps the numbers as plain digits, which the
                                // reader parses back with the same culture; null values carry the
                                // B flag with size -1.
                                names.Append(pp.Name + ":" + (propValue != null ? "S" : "B") + ":" + startPos.ToString(CultureInfo.InvariantCulture) + ":" + size.ToString(CultureInfo.InvariantCulture) + ":");

                                if (propValue != null) {
                                    values.Append(propValue);
                                }
                            }
                        }
                    }

                    // Holds only the bytes written, so it is an empty array when there are no
                    // binary values.
                    buf = ms.ToArray();
                    allNames = names.ToString();
                    allValues = values.ToString();
                }
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Reverses PrepareDataForSaving and sets SerializedValue on matching entries from the
        /// outputs of aspnet_Profile_GetProperties.
        /// </summary>
        private void GetPropertyValuesFromDatabase(string username, SettingsPropertyValueCollection properties) {
            HttpContext ctx = HttpContext.Current;

            if (ctx != null) {
                if (ctx.Request.IsAuthenticated == false) {
                    string lUserName = ctx.Request.AnonymousID;
                } else {
                    string lUserName = ctx.User.Identity.Name;
                }
            }

            // Create variables to hold output parameter values
            string[] pnames = null;
            string values = null;
            byte[] buf = null;
            ArrayList rs = new ArrayList();

            sa.CallStoredProcedure("aspnet_Profile_GetProperties", 
                                   new SAParameter[] {
                                   sa.NewParameter("@ApplicationName", SADbType.VarChar, ApplicationName),
                                   sa.NewParameter("@UserName", SADbType.VarChar, username),
                                   sa.NewParameter("@CurrentTimeUtc", SADbType.DateTime, DateTime.UtcNow) },
                                   true,
                                   rs);
            // Expects the name list, the text block and the byte buffer in that order; with fewer
            // than three results the method returns and the defaults stay.
            if (rs.Count >= 3) {
                // Process resultset #1
                String s = (string)rs[0];
                // Splitting "Age:S:0:2:Photo:B:0:512:" gives 9 pieces, the last one empty; the
                // loop runs Length / 4 = 2 times, so the empty tail is ignored.
                pnames = s.Split(new char[] { ':' });
                // Process resultset #2
                values = (string)rs[1];
                // Process resultset #3
                buf = (Byte[])rs[2];
            }

            if (pnames == null || values == null || buf == null || properties == null) {
                return;
            }

            try {
                string propName;
                SettingsPropertyValue pp;
                Int32 startPos;
                Int32 propValueLength;
                byte[] binaryBuffer;

                // Iterate through the SettingsPropertyValueCollection and populate SettingsPropertyValue objects.
                for (int i = 0; i < pnames.Length / 4; i++) {
                    propName = pnames[i * 4];
                    // Stored names that are not in the requested collection are skipped.
                    pp = properties[propName];

                    if (pp == null) /* property missing */ {
                        continue;
                    }

                    startPos = int.Parse(pnames[i * 4 + 2], CultureInfo.InvariantCulture);
                    propValueLength = int.Parse(pnames[i * 4 + 3], CultureInfo.InvariantCulture);

                    // value types cannot be null
                    if (propValueLength == -1 && !(pp.Property.PropertyType.IsValueType)) {
                        // Size -1 marks a stored null, which only reference types take; value
                        // types keep their default.
                        pp.PropertyValue = null;
                        pp.IsDirty = false;
                        pp.Deserialized = true;
                    }

                    // Null entries and zero-length values stop here, so an empty stored string
                    // leaves the default in place.
                    if (startPos < 0 || propValueLength <= 0) {
                        continue;
                    }
                    // Depending on the type flag, propertyValue will either be a string or binary serialized object.
                    if (pnames[i * 4 + 1] == "S" && values.Length >= startPos + propValueLength) {
                        pp.SerializedValue = values.Substring(startPos, propValueLength);
                    } else if (pnames[i * 4 + 1] == "B" && buf.Length >= startPos + propValueLength) {
                        // Copies only this property's slice, for example bytes 0 to 511 for
                        // Photo:B:0:512.
                        binaryBuffer = new byte[propValueLength];

                        Buffer.BlockCopy(buf, startPos, binaryBuffer, 0, propValueLength);
                        pp.SerializedValue = binaryBuffer;
                    }
                }
            } catch {}
        }

        /// <summary>
        /// Loads the whole result set and keeps one page: pageIndex 2 and pageSize 10 give rows 20
        /// to 29, so with 25 rows, rows 20 to 24 are returned and totalRecords is 25.
        /// </summary>
        ProfileInfoCollection GetProfiles(SAParameter[] parameters, int pageIndex, int pageSize, out int totalRecords)
        {
            int pageLowerBound;
            int pageUpperBound;
            SAProviderUtils.GetPageBounds(pageIndex, pageSize, out pageLowerBound, out pageUpperBound);
            object[][] rs = sa.CallResultsSetStoredProcedure("aspnet_Profile_GetProfiles", parameters);

            ProfileInfoCollection profiles = new ProfileInfoCollection();
            // Math.Min stops at the last row, so a page past the end yields an empty collection.
            for (int iRes = pageLowerBound; iRes <= Math.Min(rs.Length - 1, pageUpperBound); iRes++)
            {
                // Expects the columns in this order; DataSize goes through Convert.ToInt32, so any
                // numeric column type is accepted.
                profiles.Add(new ProfileInfo((string)rs[iRes][0],       // UserName
                                             (bool)rs[iRes][1],       // IsAnonymous
                                             (DateTime)rs[iRes][2],   // LastActivityDate
                                             (DateTime)rs[iRes][3],   // LastUpdatedDate
                                             Convert.ToInt32(rs[iRes][4])));    // DataSize
            }

            totalRecords = rs.Length;

            return profiles;
        }
        #endregion
    }
}
