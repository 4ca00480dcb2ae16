using System;

namespace iAnywhere.MobiLink
{
	/// <summary>
	/// Writes the bridge's own errors to the server's message log (standard error), in its
	/// "E. date [code] text" form.
	/// </summary>
	public class MLPrintStreamWriter
	{
		public static void DNetPrintError(int error_code, params string[] parts)
		{
			Console.Error.WriteLine("E. {0:yyyy-MM-dd HH:mm:ss} [{1}] {2}", DateTime.Now, error_code, String.Join(" ", parts));
		}
	}
}
