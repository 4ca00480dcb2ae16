/*
 * Holds fixed GUID identifiers, some as compile-time string constants and some as read-only Guid
 * values, with several identifiers given in both forms.
 */
using System;

namespace iAnywhere.VSPackage.SQLAnywhere {
    class GuidList
    {
        /// <summary>
        /// String forms are const so they can be used where constants are required, such as
        /// attribute arguments; Guid cannot be const, so those values are static readonly.
        /// </summary>
        public const string guidStringObjectFactory = "20924FFE-B9CB-4725-8C00-BE0088D7424C";
        //VSPackage1
        public const string guidStringVSPackagePkg = "1f93bf0f-7607-4d92-9b6d-e2ff485d91ca";
        /// <summary>
        /// Alias of the constant above, yielding identical text.
        /// </summary>
        public const string guidVSPackagePkgString = guidStringVSPackagePkg;
        /// <summary>
        /// Parsed from its own literal, not from the string constant, so both texts must be edited
        /// together.
        /// </summary>
        public static readonly Guid guidVSPackagePkg = new Guid("1f93bf0f-7607-4d92-9b6d-e2ff485d91ca");
        //VSPackage1Cmd
        public static readonly Guid guidVSPackageCmdSet = new Guid("762f7330-b67f-45e2-ae25-86f2b90397e2");
        //editor
        public const string guidStringEditorFactory = "fb6eb6a4-673f-4ba4-bfa6-161b1ea35c93";
        public static readonly Guid guidEditorFactory = new Guid("fb6eb6a4-673f-4ba4-bfa6-161b1ea35c93");
        //OptionsPageGeneral
        public static readonly Guid guidOptionsPageGeneral = new Guid("f3f2231d-48c2-4e97-bfa9-32a1ff79ff0c");
        public const string guidStringOptionsPageUltraLite = "6C2935C0-1C83-48E6-AD9B-663F954CC7A5";
        /// <summary>
        /// Same pairing as the editor entry, where both forms must match.
        /// </summary>
        public static readonly Guid guidOptionsPageUltraLite = new Guid("6C2935C0-1C83-48E6-AD9B-663F954CC7A5");
        public const string guidStringToolWindowPersistance = "21bd65e6-36b4-4a04-9cd9-1a0f5bebfed5";
        public static readonly Guid guidToolWindowPersistance = new Guid("21bd65e6-36b4-4a04-9cd9-1a0f5bebfed5");
    }
}
