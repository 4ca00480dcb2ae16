using System;
using System.IO;
using Xunit;

// The programs share process-wide state (the registry, environment variables).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
	// Mono keeps the registry in files under MONO_REGISTRY_PATH; each test run gets its own.
	static class TestEnvironment
	{
		// The database of the README, which .ci/run creates.
		public const string ConnectionString = "UID=dba;PWD=sql;DBN=backend;Host=localhost";

		static readonly string root = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));

		public static void UsePrivateRegistry()
		{
			if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
				Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
		}

		public static string NewFolder()
		{
			var dir = Path.Combine(root, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
