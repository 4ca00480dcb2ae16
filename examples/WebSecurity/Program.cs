// The host's part: ASP.NET runs in this process over the output folder as a site, loads the
// providers from its web.config, and serves one handler, which does one job per request. The
// web.config registers all five; Mono's ASP.NET has neither Web Parts personalization nor health
// monitoring (no PersonalizationProvider, no WebEventProvider), so those two are never loaded here.
// Usage: WebSecurityExample.exe   (against the database of the README, with 010's SQL loaded)
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Profile;
using System.Web.Security;

namespace WebSecurityExample
{
	public class Host : MarshalByRefObject
	{
		public string Get(string query)
		{
			var output = new StringWriter();
			HttpRuntime.ProcessRequest(new SimpleWorkerRequest("demo.axd", query, output));
			return output.ToString();
		}
	}

	public class DemoHandler : IHttpHandler
	{
		public bool IsReusable => false;

		public void ProcessRequest(HttpContext context)
		{
			context.Response.Write(Do(context.Request["do"]));
		}

		static string Do(string job)
		{
			MembershipCreateStatus status;
			switch (job)
			{
				case "reset":
					return "deleted " + Membership.DeleteUser("alice", true) + " " + Membership.DeleteUser("bob", true);
				case "create":
					Membership.CreateUser("alice", "secret!1", "alice@example.com", null, null, true, out status);
					string first = status.ToString();
					Membership.CreateUser("bob", "secret!2", "bob@example.com", null, null, true, out status);
					return first + ", " + status;
				case "duplicate":
					Membership.CreateUser("alice", "other!1", "alice2@example.com", null, null, true, out status);
					return status.ToString();
				case "validate":
					return "right password " + Membership.ValidateUser("alice", "secret!1") + ", wrong password " + Membership.ValidateUser("alice", "wrong!1");
				case "change":
					return "changed " + Membership.GetUser("alice").ChangePassword("secret!1", "better!1") + ", new one valid " + Membership.ValidateUser("alice", "better!1");
				case "find":
					var names = new List<string>();
					foreach (MembershipUser user in Membership.FindUsersByName("%"))
						names.Add(user.UserName);
					foreach (MembershipUser user in Membership.FindUsersByEmail("bob@%"))
						names.Add("; by e-mail bob@%: " + user.UserName);
					return "by name: " + string.Join(" ", names);
				case "roles":
					if (!Roles.RoleExists("tenants"))
						Roles.CreateRole("tenants");
					Roles.AddUserToRole("alice", "tenants");
					return "alice's roles: " + string.Join(" ", Roles.GetRolesForUser("alice")) + ", in role " + Roles.IsUserInRole("alice", "tenants");
				case "profile":
					var profile = ProfileBase.Create("alice", true);
					profile["City"] = "Lyon";
					profile.Save();
					return "City = " + ProfileBase.Create("alice", true)["City"];
				default:
					return "unknown job " + job;
			}
		}
	}

	static class Program
	{
		static void Main()
		{
			var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", AppDomain.CurrentDomain.BaseDirectory);
			foreach (var job in new[] { "reset", "create", "duplicate", "validate", "change", "find", "roles", "profile" })
				Console.WriteLine(job + ": " + host.Get("do=" + job));
		}
	}
}
