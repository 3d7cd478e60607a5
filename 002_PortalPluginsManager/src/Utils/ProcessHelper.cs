/*
 * Starts a program elevated through the shell "runas" verb. A Win32Exception with native code 1223
 * shows a message naming the app; any other Win32 error is rethrown.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace PortalPluginsManager.Utils
{
    public class ProcessHelper
    {
        public static void RunAsAdmin(string path, string app)
        {
            ProcessStartInfo info = new ProcessStartInfo(path);
            // The Verb only takes effect when UseShellExecute is true.
            info.UseShellExecute = true;
            info.Verb = "runas";
            try
            {
                Process.Start(info);
            }
            catch (Win32Exception ex)
            {
                if (ex.NativeErrorCode == 1223)
                    MessageBox.Show(null, "Admin privileges are required to run " + app + "!", "Plugin Manager");
                else throw;
            }
        }
    }
}
