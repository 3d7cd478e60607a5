using System.Windows.Forms;
using PortalPluginsManager.Models;

namespace PortalPluginsManager
{
    /// <summary>
    /// Reads, writes or clears the card on the Omnikey reader or the printer's encoder. Written by
    /// the card reader issue.
    /// </summary>
    public class frmFargoHIDCapture : Form
    {
        public frmFargoHIDCapture(bool methodIsOmnikey, bool isDebug, bool cardCaptureModeIs13_56, bool cardCaptureModeIs125, bool CardCaptureModeIsWrite, bool CardCaptureModeIsRead, bool CardCaptureModeIsClear, bool CardCaptureModeIsAuto, bool isReset)
        {
            Name = "frmFargoHIDCapture";
        }

        public SagemTemplateTLVData CardDataToWrite { get; set; }

        public PACSData pacsData { get; private set; } = new PACSData();
    }
}
