/*
 * Runs the application as a single instance. A named mutex built from the assembly's Guid
 * attribute makes a second launch show a message, log it and return. The first launch runs a
 * formless message loop that hosts a ProcessIcon. When the process exits, a shutdown entry is
 * logged and the tray area is refreshed.
 */
using PortalPluginsManager.Utils;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace PortalPluginsManager
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // This is registered before the instance check, so the shutdown entry is logged even
            // when a second instance returns early.
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;

            // Reads the first GuidAttribute on the executing assembly; GetValue(0) throws if the
            // assembly declares none.
            string appGuid = ((System.Runtime.InteropServices.GuidAttribute) System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false).GetValue(0)).Value.ToString();
            // The "Global\" prefix places the name in the machine-wide namespace, and the doubled
            // braces wrap the GUID in literal braces.
            using (Mutex mutex = new Mutex(false, string.Format("Global\\{{{0}}}", appGuid)))
            {
                // A zero timeout makes this a non-blocking test: false means another process
                // already owns the mutex.
                if (!mutex.WaitOne(0, false))
                {
                    MessageBox.Show("An instance of Plugin Manager is already running");
                    PluginHelpers.LogException(language.Translations.PluginManager, "Plugin Manager already running, closing this thread.", EventLogEntryType.Information, 33, "Main");
                    return;
                }
                GC.Collect();
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                using (ProcessIcon pi = new ProcessIcon())
                {
                    Application.ThreadException += pi.UnhandledThreadExceptionHandler;
                    // With no main form, the loop keeps running until Application.Exit is called;
                    // the using block then disposes the tray icon.
                    Application.Run();
                }
            }

        }

        private static void OnProcessExit(object sender, EventArgs e)
        {
            PluginHelpers.LogException(language.Translations.PluginManager, "Plugin Manager was shutdown.", EventLogEntryType.Information, 53, "OnProcessExit");
            TrayHelper.RefreshTrayArea();
        }
    }
}
