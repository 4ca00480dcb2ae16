/*
 * Command IDs that SAPackage.Initialize registers under guidVSPackageCmdSet, with each TS/TBB pair
 * sharing one handler; menuSAExpTBSA is the explorer tool window's toolbar ID.
 */
namespace iAnywhere.VSPackage.SQLAnywhere
{
    static class PkgCmdIDList
    {
        public const int mnuCmdTSIsql = 0x102;
        public const int mnuCmdTSSaExp = 0x101;
        public const int mnuCmdTSSyCntl = 0x100;
        public const int mnuCmdTBBIsql = 0x105;
        public const int mnuCmdTBBSaExp = 0x103;
        public const int mnuCmdTBBSyCntl = 0x104;

        public const int menuSAExpTBSA = 0x1024;
        public const int menuSAExpTBBAddCnn = 0x107;
        public const int menuSAExpTBBRF = 0x106;
    };
}
