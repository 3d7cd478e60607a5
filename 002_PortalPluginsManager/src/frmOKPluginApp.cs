using System.Windows.Forms;

namespace PortalPluginsManager
{
    /// <summary>
    /// The tray window of the brands that do not show the full status window. Written by the
    /// status window issue.
    /// </summary>
    public class frmOKPluginApp : Form
    {
        public frmOKPluginApp()
        {
            Name = "frmOKPluginApp";
        }
    }
}
