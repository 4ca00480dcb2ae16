/*
 * Holds one help-table row, an option's display text and its description, both fixed at
 * construction.
 */
namespace iAnywhere.VSPackage.AsaClient
{
    internal sealed class CmdLineOpt
    {
        private string _opt;
        private string _desc;

        public CmdLineOpt(string opt, string desc)
        {
            _opt     = opt;
            _desc    = desc;
        }

        public string Option
        {
            get { return _opt; }
        }

        public string Desc
        {
            get { return _desc; }
        }
    }
}
