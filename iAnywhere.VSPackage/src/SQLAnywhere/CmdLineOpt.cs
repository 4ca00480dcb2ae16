/*
 * Holds one command-line option string paired with its description text. Both are fixed when the
 * object is constructed and are exposed only through read-only properties.
 */
using System.Security.Cryptography;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    //*****************************************************************************
    // class CmdLineOpt
    //
    // Command line options
    //*****************************************************************************
    #region class CmdLineOpt
    internal sealed class CmdLineOpt
    {
        //*************************************************************************
        // Constructor(s)
        //
        //*************************************************************************
        #region Constructor(s)
        public CmdLineOpt(string opt, string desc)
        {
            // Both values are stored exactly as given, with no check for null or empty text.
            _opt = opt;
            _desc = desc;
        }
        #endregion

        //*************************************************************************
        // Public Properties
        //
        // Access command line options
        //*************************************************************************
		#region Public Members
        // Option
		public string Option
		{
			get
			{
			    // Returns the option text passed to the constructor.
			    return _opt;
			}
		}

        // Description
		public string Desc
		{
			get
			{
			    // Returns the description text passed to the constructor.
			    return _desc;
			}
		}
		#endregion

        //*************************************************************************
        // Private member variables
        //
        //*************************************************************************
		// Option
		private string _opt;

		// Description
        private string _desc;
    }
    #endregion
}
