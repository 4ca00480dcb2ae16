/*
 * Exposes native Win32 and COM functions from ole32, user32 and gdi32 as static extern methods for
 * window parenting, window attribute changes, text measurement and running object table access.
 * The one managed method, SetWindowLong, picks between two imports of the same operation by
 * process pointer size.
 */
namespace iAnywhere.VSPackage.UltraLite
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;

    public class PInvokeMethods
    {
        // Methods
        [DllImport("ole32.dll", EntryPoint = "CreateBindCtx")]
        public static extern int CreateBindCtx(uint reserved, 
                                               out UCOMIBindCtx ppbc);
        [DllImport("user32.dll", EntryPoint="GetParent")]
        public static extern IntPtr GetParent(HandleRef hWnd);
        /// <summary>
        /// cbString is the number of characters of lpString to measure; the width and height are
        /// written into lpSize.
        /// </summary>
        [DllImport("Gdi32.dll", EntryPoint = "GetTextExtentPoint", CharSet = CharSet.Auto)]
        public static extern bool GetTextExtentPoint(HandleRef hdc, 
                                                     string lpString, 
                                                     int cbString, 
                                                     ref Size lpSize);
        [DllImport("ole32.dll", EntryPoint = "GetRunningObjectTable")]
        public static extern int GetRunningObjectTable(uint reserved, 
                                                       out UCOMIRunningObjectTable pprot);
        [DllImport("user32.dll", EntryPoint = "GetWindow")]
        public static extern IntPtr GetWindow(HandleRef hWnd, uint uCmd);
        [DllImport("User32", EntryPoint="SetParent")]
        public static extern IntPtr SetParent(HandleRef hWnd, 
                                              HandleRef hWndParent);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLong32(HandleRef hWnd, 
                                                     int nIndex, 
                                                     IntPtr dwNewLong);
        /// <summary>
        /// user32 exports SetWindowLongPtr only on 64-bit Windows, so this import is reached only
        /// from the 64-bit branch below.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLong64(HandleRef hWnd, 
                                                     int nIndex, 
                                                     IntPtr dwNewLong);
        public static IntPtr SetWindowLong(HandleRef hWnd, 
                                           int nIndex, 
                                           IntPtr dwNewLong)
        {
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so 4 falls through to
            // the SetWindowLong export; both return the previous value.
            if(8 == IntPtr.Size)
            {                
                return SetWindowLong64(hWnd, nIndex, dwNewLong);
            }
            else
            {
                return SetWindowLong32(hWnd, nIndex, dwNewLong);
            }
        }         
    }
}
