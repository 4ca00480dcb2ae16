namespace iAnywhere.VSPackage.UltraLite
{
    using System.Windows.Forms;
    
    public class DataGridComboBox : System.Windows.Forms.ComboBox
    {
        /// <summary>
        /// Win32 WM_KEYUP (0x0101). These messages never reach the base combo box, but key-down and
        /// character messages still do.
        /// </summary>
        private const int WM_KEYUP = 257;

        protected override void WndProc(ref Message msg)
        {
            if (msg.Msg == WM_KEYUP)
            {
                // filter keyup seems to trigger an ignored closure of parent control. 
                return;
            }
            base.WndProc(ref msg);
        }
    }
}
