// Stand-in for the setup program SetupVSPackage.exe that 019 runs; it isn't in the tree. It
// prints the arguments it was started with and appends them to SetupVSPackage.log beside itself.
using System;
using System.IO;

static class SetupVSPackage
{
	static int Main(string[] args)
	{
		string line = "SetupVSPackage " + string.Join(" ", args);
		Console.WriteLine(line);
		// The program may be started by a path with backslashes: they separate folders here too.
		string dir = Path.GetDirectoryName(typeof(SetupVSPackage).Assembly.Location.Replace('\\', '/'));
		File.AppendAllText(Path.Combine(dir, "SetupVSPackage.log"), line + Environment.NewLine);
		return 0;
	}
}
