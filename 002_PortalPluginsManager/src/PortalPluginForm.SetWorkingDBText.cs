/*
 * Declares a delegate taking an unsigned database group number, nested in the form.
 */
using System.Windows.Forms;

namespace PortalPluginsManager
{
    public partial class PortalPluginForm : Form
    {
        public delegate void SetWorkingDBText(uint nDBGroup);
    }
}
