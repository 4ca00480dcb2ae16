/*
 * Describes one command-line option: its names, argument type, default or parsed value, help text,
 * and whether parsing has already seen it.
 */
using System;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    internal sealed class CmdLineOption
    {
        #region Fields

        public string LongName;
        public string ShortName;
        public CmdLineOptionType Type;
        public bool Mandatory;
        /// <summary>
        /// Holds the default given at construction until Parse replaces it: true for Bool, the
        /// joined arguments for String, or a string array for StringArray.
        /// </summary>
        public object Value;
        public bool InternalUse;
        public string UsageDemo;
        /// <summary>
        /// A resource key that is looked up through Strings when help is shown, not display text
        /// itself.
        /// </summary>
        public string UsageInfo;
        public string Token;
        /// <summary>
        /// Parse sets this after storing the option's value, and a second occurrence of the option
        /// is then reported as a duplicate.
        /// </summary>
        public bool FundInCmdLine = false;

        #endregion

        public CmdLineOption(string longName
                            ,string shortName
                            ,CmdLineOptionType type
                            ,bool mandatory
                            ,object value
                            ,bool internalUse
                            ,string usageDemo
                            ,string usageInfo)
        {
            LongName = longName;
            ShortName = shortName;
            Type = type;
            Mandatory = mandatory;
            Value = value;
            InternalUse = internalUse;
            UsageDemo = usageDemo;
            UsageInfo = usageInfo;
        }

        /// <summary>
        /// Copies only the definition, so the copy starts with Token null and FundInCmdLine false.
        /// </summary>
        public CmdLineOption(CmdLineOption opt)
        {
            LongName = opt.LongName;
            ShortName = opt.ShortName;
            Type = opt.Type;
            Mandatory = opt.Mandatory;
            Value = opt.Value;
            InternalUse = opt.InternalUse;
            UsageDemo = opt.UsageDemo;
            UsageInfo = opt.UsageInfo;
        }
    }
}
