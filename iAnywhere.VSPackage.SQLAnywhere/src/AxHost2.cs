/*
 * Subclasses AxHost only to reach its protected GetIPictureDispFromPicture and returns the image
 * as stdole.IPictureDisp; the private constructor blocks outside instantiation.
 */
using System.Windows.Forms;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    class AxHost2 : AxHost
    {
        private AxHost2() : base(null) { }
        public static stdole.IPictureDisp GetIPictureDispFromPicture(System.Drawing.Image image)
        {
            return (stdole.IPictureDisp)AxHost.GetIPictureDispFromPicture(image);
        }
    }    
}
