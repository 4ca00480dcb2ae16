using System;
namespace iAnywhere.VSPackage.SQLAnywhere
{
	static class GuidList
	{
		// Guid of this package
		public const string guidVSPackagePkgString  = "1f93bf0f-7607-4d92-9b6d-e2ff485d91ca";

        // Guid in PackageOptions to save/restore options
        public const string guidOptionsString       = "1f93bf0f-7607-4d92-9b6d-e2ff485d91ca";

		// Guid of Logical View (LOGVIEWID_TextView in VSConstants.cs in VSSDK)
		public const string guidLogicalTextView	    = "7651a703-06e5-11d1-8ebd-00a0c90f26ea";

		// Guids of property pages
		public const string guidPropertyPageString = "ABE4451F-7C51-4229-8479-19E88AF24629";
		public const string guidCSPropertyPageString = "F9C065C4-E9EC-4fb1-84C6-25E54F4B2C56";
		public const string guidVBPropertyPageString = "F7D5E1A8-382B-46be-A2AC-80B3270F7F1F";
        /// <summary>
        /// This is the same value as guidPropertyPageString, so both guids compare equal.
        /// </summary>
        public const string guidOptionsPageGeneralString = "ABE4451F-7C51-4229-8479-19E88AF24629";
        public const string guidOptionsPageUltraLiteString = "39D1C380-AAC7-49ea-B2AC-53A51767BFD9";

		// Guid of Editor Factory
		public const string guidEditorFactoryString = "{8C2F9FF7-4090-4ef0-ADFC-B4BA8C31746E}";

		// Guid of the command set 
		// These guids must be referred in .vsct file in order for the menu handler be called
		public const string guidVSPackageCmdSetString           = "4dec05ff-4b7c-426a-99f8-a571b58621f5";
		public const string guidVSPackageToolBarCmdSetString    = "8d8769ec-b2ac-43be-83a4-ff56e8c35000";

		// These Guids should match those found in the .vsct file.
		public static readonly Guid guidVSPackagePkg = new Guid(guidVSPackagePkgString);
		public static readonly Guid guidLogicalView = new Guid(guidLogicalTextView);
		public static readonly Guid guidPropertyPage = new Guid(guidPropertyPageString);
		public static readonly Guid guidCSPropertyPage = new Guid(guidCSPropertyPageString);
		public static readonly Guid guidVBPropertyPage = new Guid(guidVBPropertyPageString);
		public static readonly Guid guidEditorFactory = new Guid(GuidList.guidEditorFactoryString);
		public static readonly Guid guidVSPackageCmdSet = new Guid(guidVSPackageCmdSetString);
		public static readonly Guid guidVSPackageToolBarCmdSet = new Guid(guidVSPackageToolBarCmdSetString);
        public static readonly Guid guidOptions = new Guid(guidOptionsString);
        public static readonly Guid guidOptionsPageGeneral = new Guid(guidOptionsPageGeneralString);
        public static readonly Guid guidOptionsPageUltraLite = new Guid(guidOptionsPageUltraLiteString);
	};
}
