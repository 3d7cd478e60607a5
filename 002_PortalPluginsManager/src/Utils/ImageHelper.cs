using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace PortalPluginsManager.Utils
{
    internal static class ImageHelper
    {

        /// <summary>
        /// there are multiple brand options supported by this code, it will convert brand byte to the resource icon required
        /// it is looking at the resources folder for the portal .png
        /// </summary>
        /// <returns></returns>
        public static Icon convertResourcePngBrandToIcon()
        {
            var bitmap = Properties.Resources.portal_png;
            // Each brand compares against element 0 of its constant array. The first match wins,
            // and no match keeps the portal image.
            if( PluginHelpers.brand == StringConstants.BRAND_CALRARA[0] ) { 
                bitmap = Properties.Resources.omnia;
            }  else if (PluginHelpers.brand == StringConstants.BRAND_HID[0]) {
                bitmap = Properties.Resources.hid;
            } else if (PluginHelpers.brand == StringConstants.BRAND_RENVETEC[0]) {
                bitmap = Properties.Resources.assa;
            } else if (PluginHelpers.brand == StringConstants.BRAND_PRIMO[0]) {
                bitmap = Properties.Resources.primo_png;
            } else if (PluginHelpers.brand == StringConstants.BRAND_PMT[0]) {
                bitmap = Properties.Resources.pmt_png;
            }

            return Icon.FromHandle(bitmap.GetHicon());
        }

        /// <summary>
        /// Returns only the base64 text, without the data/statusMsg wrapper that the capture form
        /// builds.
        /// </summary>
        public static String ConvertBitmapToJpegBase64(Bitmap bitmap)
        {
            using (MemoryStream m = new MemoryStream())
            {
                // JPEG has no alpha channel, so transparent pixels lose their transparency.
                bitmap.Save(m, ImageFormat.Jpeg);
                return Convert.ToBase64String(m.ToArray());
            }
        }
    }
}
