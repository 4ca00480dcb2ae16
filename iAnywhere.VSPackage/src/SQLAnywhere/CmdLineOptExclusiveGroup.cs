/*
 * Resolves a list of option names into the matching CmdLineOption objects. CommandLineParser
 * counts these after parsing and rejects a group that has more than one option present, or none
 * when Mandatory is set.
 */
using System;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    internal sealed class CmdLineOptExclusiveGroup
    {
        #region Fields

        public bool Mandatory;
        public CmdLineOption[] CmdLineOptions;

        #endregion

        /// <summary>
        /// Names match long or short names, ignoring case. Slot i follows optNames[i], and if
        /// several options match one name, the last one in opts wins.
        /// </summary>
        public CmdLineOptExclusiveGroup(CmdLineOption[] opts, bool mandatory, params string[] optNames)
        {
            this.Mandatory = mandatory;
            this.CmdLineOptions = new CmdLineOption[optNames.Length];
            for(int i = 0; i < optNames.Length; i++)
            {
                for(int j = 0; j < opts.Length; j++)
                {
                    if(0 == String.Compare(opts[j].LongName, optNames[i], true) ||
                       0 == String.Compare(opts[j].ShortName, optNames[i], true)
                      )
                    {
                        CmdLineOptions[i] = opts[j];
                    }
                }
            }
        }
    }
}
