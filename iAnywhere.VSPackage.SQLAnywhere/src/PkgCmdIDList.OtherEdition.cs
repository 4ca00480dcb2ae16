/*
 * Command identifiers for the package's menu entries, toolbar buttons and explorer toolbar, held
 * as unsigned constants.
 */
namespace iAnywhere.VSPackage.SQLAnywhere
{
    internal class PkgCmdIDList
    {
        public const uint cmdidMenuSybaseCentral = 0x100;
        public const uint cmdidMenuSAExplorer = 0x101;
        public const uint cmdidMenuISql = 0x102;
        public const uint cmdidTbSAExplorer = 0x103;
        public const uint cmdidTbSybaseCentral = 0x104;
        public const uint cmdidTbISql = 0x105;
        public const uint cmdidSETbRefresh = 0x106;
        public const uint cmdidSETbAddConn = 0x107;
        /// <summary>
        /// This toolbar ID lies outside the 0x100–0x107 run that the individual commands use.
        /// </summary>
        public const uint cmdidSEToolbar = 0x1024;
    };
}
