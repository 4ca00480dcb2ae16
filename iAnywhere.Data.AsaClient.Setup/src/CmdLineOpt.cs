/*
 * Pairs one option's display text with its description for the help screen.
 */
namespace iAnywhere.Data.AsaClient.Setup
{
	internal sealed class CmdLineOpt
	{
		private string _opt;
		private string _desc;

		public CmdLineOpt(string opt, string desc)
		{
			_opt = opt;
			_desc = desc;
		}

		public string Option { 
			get { return _opt; } 
		}

		public string Desc { 
			get { return _desc; } 
		}

	}
}
