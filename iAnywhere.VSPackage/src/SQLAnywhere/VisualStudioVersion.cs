/*
 * Plain record of settings for one target version: a name, a ProgId, four registry key strings and
 * five flags, stored exactly as passed with no validation or defaults.
 */
namespace iAnywhere.VSPackage.SQLAnywhere {
    internal class VisualStudioVersion
    {

        public string Name;
        public string ProgId;
        public string RegKeyCU32;
        public string RegKeyCUWow6432;
        public string RegKeyLM32;
        public string RegKeyLMWow6432;
        public bool ConfigToolbox;
        public bool HasExpRegHive;
        public bool EnableSAExplorer;
        public bool NoSetupVSTemplates;
        public bool CopySSDLToSA;

        /// <summary>
        /// Arguments map one-to-one onto fields in declaration order. The five flags are all bool,
        /// so two swapped flags still compile, and callers must keep the order configToolbox,
        /// hasExpRegHive, enableSAExplorer, nosetupvstemplates, copySSDLToSA.
        /// </summary>
        public VisualStudioVersion(string name, string progId, string regKeyCU32, string regKeyCUWow6432,
                                    string regKeyLM32, string regKeyLMWow6432, bool configToolbox,
                                    bool hasExpRegHive, bool enableSAExplorer, bool nosetupvstemplates,
                                    bool copySSDLToSA)
        {
            this.Name = name;
            this.ProgId = progId;
            this.RegKeyCU32 = regKeyCU32;
            this.RegKeyCUWow6432 = regKeyCUWow6432;
            this.RegKeyLM32 = regKeyLM32;
            this.RegKeyLMWow6432 = regKeyLMWow6432;
            this.ConfigToolbox = configToolbox;
            this.HasExpRegHive = hasExpRegHive;
            this.EnableSAExplorer = enableSAExplorer;
            this.NoSetupVSTemplates = nosetupvstemplates;
            this.CopySSDLToSA = copySSDLToSA;
        }
    }
}
