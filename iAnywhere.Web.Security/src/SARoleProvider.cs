/*
 * Manages ASP.NET roles and user-to-role membership in a SQL Anywhere database by calling stored
 * procedures through a shared SAConnect instance. Initialize must run before any other member,
 * because it creates that connection and sets the application name that every call passes as
 * @ApplicationName. Each public method first checks its arguments with SAProviderUtils and then
 * makes one or more procedure calls. Integer result codes from the procedures are turned into a
 * boolean or a ProviderException. The two bulk methods make one call per user and role pair inside
 * a single transaction.
 */
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Security.Cryptography;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.Web.Security {
    public class SARoleProvider : RoleProvider {

        /// <summary>
        /// Set by InitCommon during Initialize or by the ApplicationName setter, and sent with
        /// every stored procedure call, so roles and memberships are kept separate per application
        /// name.
        /// </summary>
        private string _applicationName;
        private int _schemaVersionCheck;

        /// <summary>
        /// Assigned only by InitCommon in Initialize; every role method uses it without a null
        /// check, so calling one before Initialize fails.
        /// </summary>
        private SAConnect sa;

        //
        // System.Web.Security.SARoleProvider properties.
        //

        public override string ApplicationName {
            get { return _applicationName; }
            set { 
                // The value is passed by ref, so the stored name is whatever ValidateParameter
                // leaves in it, not necessarily the caller's original string.
                SAProviderUtils.ValidateParameter (ref value, true, true, false, 256, "ApplicationName");
                _applicationName = value;
            }
        }

        //
        // System.Configuration.Providers.ProviderBase methods.
        //

        /// <summary>
        /// Initializes the provider.
        /// </summary>
        /// <param name="name">Name of the provider instance.</param>
        /// <param name="config">Initialization parameters from the configuration file.</param>
        public override void Initialize (string name, NameValueCollection config)
        {
            // Both name and config are passed by ref, so base.Initialize below receives the values
            // InitValidate leaves in them.
            SAProviderUtils.InitValidate (ref name, ref config, "SARoleProvider", "SQL Anywhere Role Provider");

            // Call the base class's Initialize method.
            base.Initialize (name, config);

            // Produces both the application name and the connection; the schema check at the end
            // depends on sa being set here.
            SAProviderUtils.InitCommon (config, ref _applicationName, out sa);

            SAProviderUtils.EnsureNoUnrecognizedAttributes (config);

            // Runs last, once the connection exists, and passes this provider and the "Role
            // Manager" label along with the ref field.
            SAConnect.CheckSchemaVersion (this, sa, ref _schemaVersionCheck, "Role Manager");
        }

        //
        // System.Web.Security.RoleProvider methods.
        //

        public override void AddUsersToRoles (string[] usernames, string[] roleNames)
        {
            SAProviderUtils.ValidateParameterArray (ref usernames, true, true, true, 256, "usernames");
            SAProviderUtils.ValidateParameterArray (ref roleNames, true, true, true, 256, "roleNames");
            try
            {
                // All pairs are added in one transaction, so a failure on any pair leaves no
                // memberships from this call.
                sa.StartTransaction();
                // Every user is paired with every role; for example, 2 users and 3 roles give 6
                // procedure calls, and the first failure stops the loop.
                foreach (string username in usernames) {
                    foreach (string roleName in roleNames) {
                        int retval = this.sa.CallStoredProcedure ("aspnet_UsersInRoles_AddUserToRole", new SAParameter[] {
                            sa.NewParameter("@ApplicationName",SADbType.NVarChar,ApplicationName),
                            sa.NewParameter("@UserName",SADbType.NVarChar,username),
                            sa.NewParameter("@RoleName",SADbType.NVarChar,roleName) }, true);
                        // Both ProviderExceptions thrown here are caught by the catch below, which
                        // rolls back every pair added earlier in the loop.
                        if (retval == 1)                // ErrorCode 1: Application/User/Role not found.
                            throw new ProviderException ("Application, User, or Role does not exist in the database.");
                        else if (retval != 0)
                            throw new ProviderException ("Unknown error occured while trying to add users to roles.");
                    }
                }
                sa.CommitTransaction();
            }
            catch {
                sa.RollbackTransaction();
                // A bare throw rethrows the original exception, whether from a procedure call or a
                // bad result code, after the rollback.
                throw;
            }
        }

        public override void CreateRole (string roleName)
        {
            SAProviderUtils.ValidateParameter (ref roleName, true, true, true, 256, "roleName");
            // A single procedure call with no explicit transaction; a code of 0 means the role was
            // created.
            int retval = this.sa.CallStoredProcedure ("aspnet_Roles_CreateRole", new SAParameter[] {
                sa.NewParameter("@ApplicationName",SADbType.NVarChar,ApplicationName),
                sa.NewParameter("@RoleName",SADbType.NVarChar,roleName) }, true);
            if (retval == 1)                // ErrorCode 1: Role already exists.
                throw new ProviderException (string.Format ("The role '{0}' already exists.", roleName));
            else if (retval != 0)
                throw new ProviderException ("Unknown error occured when creating a new role.");
        }

        public override bool DeleteRole (string roleName, bool throwOnPopulatedRole)
        {
            SAProviderUtils.ValidateParameter (ref roleName, true, true, true, 256, "roleName");
            // throwOnPopulatedRole is sent as @DeleteOnlyIfRoleIsEmpty, so only when it is true
            // can the procedure refuse a role that still has users.
            int retval = this.sa.CallStoredProcedure ("aspnet_Roles_DeleteRole", new SAParameter[] {
                sa.NewParameter("@ApplicationName",SADbType.NVarChar,ApplicationName),
                sa.NewParameter("@RoleName",SADbType.NVarChar,roleName),
                sa.NewParameter("@DeleteOnlyIfRoleIsEmpty",SADbType.Bit,throwOnPopulatedRole) }, true);
            if (retval == 2)                // ErrorCode 2: Role cannot be deleted if it contains users.
                throw new ProviderException ("This role cannot be deleted because it contains users.");
            // Codes other than 0 and 2 return false without an exception; for example, a result of
            // 1 gives false.
            return retval == 0;             // ErrorCode 0: Success.
        }

        public override string[] FindUsersInRole (string roleName, string usernameToMatch)
        {
            SAProviderUtils.ValidateParameter (ref roleName, true, true, true, 256, "roleName");
            SAProviderUtils.ValidateParameter (ref usernameToMatch, true, true, false, 256, "usernameToMatch");
            // usernameToMatch is passed unchanged, and the procedure decides how it is matched;
            // the result is one string per row of the single result column.
            return sa.CallSingleColumnResultsStoredProcedure<string> ("aspnet_UsersInRoles_FindUsersInRole",
                sa.NewParameter("@ApplicationName",SADbType.NVarChar,ApplicationName),
                sa.NewParameter("@RoleName",SADbType.NVarChar,roleName),
                sa.NewParameter("@UserNameToMatch",SADbType.NVarChar,usernameToMatch));
        }
        
        public override string[] GetAllRoles ()
        {
            // With both user and role null, the shared GetUsersOrRoles procedure returns role
            // names; GetRolesForUser and GetUsersInRole reuse it by setting one of the two.
            return sa.CallSingleColumnResultsStoredProcedure<string> ("aspnet_UsersInRoles_GetUsersOrRoles",
                sa.NewParameter("@ApplicationName",SADbType.NVarChar,ApplicationName),
                sa.NewParameter("@UserName",SADbType.NVarChar,null),            // null: getting all roles.
                sa.NewParameter("@RoleName",SADbType.NVarChar,null));
        }

        public override string[] GetRolesForUser (string username)
        {
            SAProviderUtils.ValidateParameter (ref username, true, false, true, 256, "username");
            // Setting the user name and leaving the role null makes the procedure return the roles
            // held by this user.
            return sa.CallSingleColumnResultsStoredProcedure<string> ("aspnet_UsersInRoles_GetUsersOrRoles",
                sa.NewParameter("@ApplicationName",SADbType.NVarChar,ApplicationName),
                sa.NewParameter("@UserName",SADbType.NVarChar,username),
                sa.NewParameter("@RoleName",SADbType.NVarChar,null));            // null: getting all roles.
        }

        public override string[] GetUsersInRole (string roleName)
        {
            SAProviderUtils.ValidateParameter (ref roleName, true, true, true, 256, "roleName");
            // Setting the role and leaving the user null makes the procedure return the user names
            // in this role.
            return sa.CallSingleColumnResultsStoredProcedure<string> ("aspnet_UsersInRoles_GetUsersOrRoles",
                sa.NewParameter("@ApplicationName",SADbType.NVarChar,ApplicationName),
                sa.NewParameter("@UserName",SADbType.NVarChar,null),             // null: getting all users.
                sa.NewParameter("@RoleName",SADbType.NVarChar,roleName));
        }

        public override bool IsUserInRole (string username, string roleName)
        {
            SAProviderUtils.ValidateParameter (ref username, true, false, true, 256, "username");
            SAProviderUtils.ValidateParameter (ref roleName, true, true, true, 256, "roleName");
            // Only a result of exactly 1 counts as membership; 0 or any other code returns false
            // rather than throwing.
            return this.sa.CallStoredProcedure ("aspnet_UsersInRoles_IsUserInRole", new SAParameter[] {
                sa.NewParameter("@ApplicationName",SADbType.NVarChar,ApplicationName),
                sa.NewParameter("@UserName",SADbType.NVarChar,username),
                sa.NewParameter("@RoleName",SADbType.NVarChar,roleName) }, true) == 1;
        }

        public override void RemoveUsersFromRoles (string[] usernames, string[] roleNames)
        {
            SAProviderUtils.ValidateParameterArray (ref usernames, true, true, true, 256, "usernames");
            SAProviderUtils.ValidateParameterArray (ref roleNames, true, true, true, 256, "roleNames");
            try
            {
                // Same all-or-nothing pattern as AddUsersToRoles: any failing pair rolls back the
                // removals already made in this call.
                sa.StartTransaction();
                foreach (string username in usernames) {
                    foreach (string roleName in roleNames) {
                        int retval = this.sa.CallStoredProcedure ("aspnet_UsersInRoles_RemoveUserFromRole", new SAParameter[] {
                            sa.NewParameter("@ApplicationName",SADbType.NVarChar,ApplicationName),
                            sa.NewParameter("@UserName",SADbType.NVarChar,username),
                            sa.NewParameter("@RoleName",SADbType.NVarChar,roleName) }, true);
                        // Any nonzero code throws inside the try, so the catch rolls back the
                        // whole batch; 1 gets a specific message and all other codes a general
                        // one.
                        if (retval == 1)                     // ErrorCode 1:  Application/Role/User not found.
                            throw new ProviderException ("Application, User, or Role does not exist in the database.");
                        else if (retval != 0)
                            throw new ProviderException ("Unknown error occured while trying to delete users from roles.");
                    }                    
                }
                sa.CommitTransaction();
            }
            catch {
                sa.RollbackTransaction();
                throw;
            }
        }

        public override bool RoleExists (string roleName)
        {
            SAProviderUtils.ValidateParameter (ref roleName, true, true, true, 256, "roleName");
            // Only a result of 1 means the role exists; any other code returns false.
            return 1 == sa.CallStoredProcedure ("aspnet_Roles_RoleExists", new SAParameter[] {
                sa.NewParameter("@ApplicationName",SADbType.NVarChar,ApplicationName),
                sa.NewParameter("@RoleName",SADbType.NVarChar,roleName) }, true);
        }
        
    }
}
