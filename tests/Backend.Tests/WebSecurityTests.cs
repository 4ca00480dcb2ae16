/*
 * Runs the membership, role and profile providers against the test database and checks what they
 * do. Each provider is built the way ASP.NET builds one from web.config: it gets a name plus a
 * settings collection, then Initialize. The membership tests create their own users first,
 * deleting any left from earlier runs. The role test relies on those users existing.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Linq;
using System.Web.Security;
using iAnywhere.Web.Security;
using Xunit;

namespace Backend.Tests
{
	// The providers as ASP.NET makes them from web.config: Initialize with the entry's attributes.
	// (Mono's ASP.NET has no personalization or web-event provider base, so those two can't load here.)
	public class WebSecurityTests
	{
		/// <summary>
		/// Attributes are read as name, value pairs laid over the two defaults, so a pair can
		/// replace the connection string or application name. The type's name becomes the provider
		/// name.
		/// </summary>
		static T Provider<T>(params string[] attributes) where T : ProviderBase, new()
		{
			var config = new NameValueCollection { { "connectionString", TestEnvironment.ConnectionString }, { "applicationName", "/tests" } };
			for (int i = 0; i < attributes.Length; i += 2)
				config[attributes[i]] = attributes[i + 1];
			var provider = new T();
			provider.Initialize(typeof(T).Name, config);
			return provider;
		}

		static SAMembershipProvider NewMembership(params string[] names)
		{
			// requiresUniqueEmail makes a reused address fail with DuplicateEmail.
			// maxInvalidPasswordAttempts of 2 is what the lockout test counts against.
			var membership = Provider<SAMembershipProvider>("passwordFormat", "Clear", "minRequiredNonalphanumericCharacters", "0",
				"requiresQuestionAndAnswer", "false", "requiresUniqueEmail", "true", "maxInvalidPasswordAttempts", "2");
			foreach (var name in names)
			{
				// Deleting first lets reruns against the same database recreate each user from a
				// clean state.
				membership.DeleteUser(name, true);
				membership.CreateUser(name, "secret-" + name, name + "@example.com", null, null, true, null, out var status);
				Assert.Equal(MembershipCreateStatus.Success, status);
			}
			return membership;
		}

		[Fact]
		public void MembershipCreatesValidatesChangesAndFindsUsers()
		{
			var membership = NewMembership("ann", "ben");
			membership.CreateUser("ann", "secret-x", "other@example.com", null, null, true, null, out var status);
			Assert.Equal(MembershipCreateStatus.DuplicateUserName, status);
			membership.CreateUser("cal", "secret-x", "ben@example.com", null, null, true, null, out status);
			Assert.Equal(MembershipCreateStatus.DuplicateEmail, status);

			Assert.True(membership.ValidateUser("ann", "secret-ann"));
			Assert.True(membership.ChangePassword("ann", "secret-ann", "better-ann"));
			Assert.False(membership.ValidateUser("ann", "secret-ann"));
			Assert.True(membership.ValidateUser("ann", "better-ann"));

			// "%n" matches names ending in n, so both users come back, ordered, on page 0 with
			// room for 10.
			Assert.Equal(new[] { "ann", "ben" }, membership.FindUsersByName("%n", 0, 10, out int total).Cast<MembershipUser>().Select(u => u.UserName));
			Assert.Equal(2, total);
			Assert.Equal("ben", membership.GetUserNameByEmail("ben@example.com"));
			var ben = membership.GetUser("ben", false);
			// Looking up by ProviderUserKey has to reach the same user as looking up by name.
			Assert.Equal(ben.UserName, membership.GetUser(ben.ProviderUserKey, false).UserName);
		}

		[Fact]
		public void WrongPasswordsCountUntilTheUserIsLockedOut()
		{
			var membership = NewMembership("dee");
			// With a limit of 2, the first wrong password leaves the user unlocked and the second
			// locks them. After that even the right password is refused until UnlockUser.
			Assert.False(membership.ValidateUser("dee", "wrong"));
			Assert.False(membership.GetUser("dee", false).IsLockedOut);
			Assert.False(membership.ValidateUser("dee", "wrong"));
			Assert.True(membership.GetUser("dee", false).IsLockedOut);
			Assert.False(membership.ValidateUser("dee", "secret-dee"));

			Assert.True(membership.UnlockUser("dee"));
			Assert.True(membership.ValidateUser("dee", "secret-dee"));
		}

		[Fact]
		public void BadConfigurationIsRefused()
		{
			// Initialize refuses an unknown attribute, hashed passwords combined with password
			// retrieval, and a connection string name that has no entry.
			Assert.Throws<ProviderException>(() => Provider<SARoleProvider>("colour", "blue"));
			Assert.Throws<ProviderException>(() => Provider<SAMembershipProvider>("passwordFormat", "Hashed", "enablePasswordRetrieval", "true"));
			Assert.Throws<ProviderException>(() => Provider<SAProfileProvider>("connectionStringName", "Missing"));
		}

		[Fact]
		public void RolesHoldUsers()
		{
			NewMembership("eve");
			var roles = Provider<SARoleProvider>();
			// This removes a role left by an earlier run, since CreateRole throws on a duplicate.
			if (roles.RoleExists("owners"))
				roles.DeleteRole("owners", false);
			roles.CreateRole("owners");
			Assert.Throws<ProviderException>(() => roles.CreateRole("owners"));
			roles.AddUsersToRoles(new[] { "eve" }, new[] { "owners" });
			Assert.Equal(new[] { "owners" }, roles.GetRolesForUser("eve"));
			Assert.Equal(new[] { "eve" }, roles.GetUsersInRole("owners"));
			Assert.True(roles.IsUserInRole("eve", "owners"));
			// With throwOnPopulatedRole true, deleting fails while eve is still a member. It
			// succeeds once she is removed.
			Assert.Throws<ProviderException>(() => roles.DeleteRole("owners", true));
			roles.RemoveUsersFromRoles(new[] { "eve" }, new[] { "owners" });
			Assert.True(roles.DeleteRole("owners", true));
			Assert.Throws<ProviderException>(() => roles.AddUsersToRoles(new[] { "eve" }, new[] { "owners" }));
		}

		[Fact]
		public void ProfileSavesAndReadsProperties()
		{
			var profiles = Provider<SAProfileProvider>();
			// The empty DefaultValue is what is read back once the profile is deleted.
			var city = new SettingsProperty("City") { PropertyType = typeof(string), SerializeAs = SettingsSerializeAs.String, DefaultValue = "" };
			var context = new SettingsContext { ["UserName"] = "fay", ["IsAuthenticated"] = true };
			var values = new SettingsPropertyValueCollection { new SettingsPropertyValue(city) { PropertyValue = "Lyon" } };
			profiles.SetPropertyValues(context, values);

			var read = profiles.GetPropertyValues(context, new SettingsPropertyCollection { city });
			Assert.Equal("Lyon", read["City"].PropertyValue);
			// DeleteProfiles returns how many profiles it removed, here the one saved for fay.
			Assert.Equal(1, profiles.DeleteProfiles(new[] { "fay" }));
			Assert.Equal("", profiles.GetPropertyValues(context, new SettingsPropertyCollection { city })["City"].PropertyValue);
		}
	}
}
