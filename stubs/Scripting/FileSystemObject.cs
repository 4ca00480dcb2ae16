// Stand-in for the COM object Scripting.FileSystemObject (the Windows scripting runtime),
// which Mono can't create. Interaction.CreateObject finds this class by its ProgId in a DLL
// beside the program. Only the members that the programs call; the file work is real.
using System.IO;
using System.Runtime.InteropServices;

namespace Scripting
{
	[ProgId("Scripting.FileSystemObject")]
	public class FileSystemObject
	{
		public bool FileExists(string path)
		{
			return System.IO.File.Exists(path);
		}

		public File GetFile(string path)
		{
			if (!System.IO.File.Exists(path))
				throw new FileNotFoundException("File not found", path);
			return new File(path);
		}

		// A destination that ends with a separator is a folder: the file keeps its name there.
		public void CopyFile(string source, string destination, bool overwrite = true)
		{
			if (destination.EndsWith("/") || destination.EndsWith("\\"))
				destination = Path.Combine(destination, Path.GetFileName(source));
			System.IO.File.Copy(source, destination, overwrite);
		}
	}

	public class File
	{
		private readonly string path;

		public File(string path)
		{
			this.path = path;
		}

		// force also deletes a read-only file.
		public void Delete(bool force = false)
		{
			if (force)
				System.IO.File.SetAttributes(path, FileAttributes.Normal);
			System.IO.File.Delete(path);
		}
	}
}
