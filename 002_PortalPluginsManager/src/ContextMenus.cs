/*
 * Builds the tray context menu and handles its clicks. Create fills a new ContextMenuStrip with a
 * status entry, a Configure MDE entry for every brand other than the two named ones, a separator
 * and an exit entry, and Dispose later releases that same strip. The status handler shares the
 * PluginHelpers.isStatusLoaded flag, so only one status form is shown modally and a second click
 * raises it instead. The configure handler loads a native library from the portal's path before
 * handing off to PluginHelpers.configureMDE.
 */
using PortalPluginsManager.language;
using PortalPluginsManager.Properties;
using PortalPluginsManager.Utils;
using System;
using System.Windows.Forms;

namespace PortalPluginsManager
{
    class ContextMenus : IDisposable
    {
        private bool isConfigMDELoaded = false;
        private ContextMenuStrip menu;
        private IntPtr serialCommDllHandle;

        private bool disposed;

        /// <summary>
        /// Each call builds a fresh strip and stores it in menu, replacing any earlier one; Dispose
        /// releases only the strip stored last.
        /// </summary>
        public ContextMenuStrip Create()
        {
            menu = new ContextMenuStrip();

            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = Translations.PluginStatus;
            item.Click += new EventHandler(Status_Click);
            item.Image = Resources.Status_LED_GREEN_A_16;
            menu.Items.Add(item);

            // The same two-brand test picks the form in Status_Click, so brands that lack this
            // entry also get frmOKPluginApp for status.
            if (PluginHelpers.brand != StringConstants.BRAND_RENVETEC[0] && PluginHelpers.brand != StringConstants.BRAND_HID[0])
            {
                item = new ToolStripMenuItem();
                item.Text = Translations.ConfigureMDE;
                item.Click += new EventHandler(configMDE_Click);
                item.Image = Resources.Configure;
                menu.Items.Add(item);
            }

            ToolStripSeparator sp = new ToolStripSeparator();
            menu.Items.Add(sp);

            item = new ToolStripMenuItem();
            item.Text = Translations.Exit;
            item.Click += new EventHandler(Exit_Click);
            item.Image = Resources.Cancel_B;
            menu.Items.Add(item);

            return menu;
        }

        /// <summary>
        /// ShowDialog blocks until the form closes, so the flag stays true while the form is open
        /// and is cleared only afterwards; a click in that time takes the else branch.
        /// </summary>
        void Status_Click(object sender, EventArgs e)
        {
            if (!PluginHelpers.isStatusLoaded)
            {
                PluginHelpers.isStatusLoaded = true;
                if (PluginHelpers.brand != StringConstants.BRAND_RENVETEC[0] && PluginHelpers.brand != StringConstants.BRAND_HID[0])
                {
                    new PortalPluginForm().ShowDialog();
                }
                else
                {
                    new frmOKPluginApp().ShowDialog();
                }
                PluginHelpers.isStatusLoaded = false;
            }
            else
            {
                // The form is found in Application.OpenForms by its Name, which must match the
                // string used here.
                if (PluginHelpers.brand != StringConstants.BRAND_RENVETEC[0] && PluginHelpers.brand != StringConstants.BRAND_HID[0])
                {
                    Application.OpenForms["PortalPluginForm"].BringToFront();
                }
                else
                {
                    Application.OpenForms["frmOKPluginApp"].BringToFront();
                }
            }
        }

        /// <summary>
        /// isConfigMDELoaded stops a click that arrives while configuration runs from starting it
        /// again; every path through the method clears it.
        /// </summary>
        void configMDE_Click(object sender, EventArgs e)
        {
            if (isConfigMDELoaded == false)
            {
                isConfigMDELoaded = true;

                // If setting the directory fails, nothing is loaded or logged and configureMDE is
                // not called.
                bool result = DLLImportHelper.SetDllDirectory(PluginHelpers.GetPortalPath(StringConstants.COMMAND_MDE));
                if (result)
                {
                    // The bare file name is meant to be found in the directory set above;
                    // configureMDE runs only if the load returns a non-zero handle, and a zero
                    // handle is logged with the Win32 error code instead.
                    serialCommDllHandle = DLLImportHelper.LoadLibrary("SerialCommDll.dll");
                    if (serialCommDllHandle == IntPtr.Zero)
                    {
                        PluginHelpers.LogException(DateTime.Now.ToString(), "P/Invoke marshal failed on SerialCommDll with Error - " + System.Runtime.InteropServices.Marshal.GetLastWin32Error()
                            , System.Diagnostics.EventLogEntryType.Information, 105, "configMDE_Click");
                    }
                    else
                    {
                        PluginHelpers.configureMDE();
                    }
                }
                isConfigMDELoaded = false;
            }
        }

        void Exit_Click(object sender, EventArgs e)
        {
            ProcessIcon.CleanupAndExit();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (!this.disposed)
                {
                    if (disposing)
                    {
                        // Dispose managed resources.
                        menu.Dispose();
                    }

                    // There are no unmanaged resources to release, but
                    // if we add them, they need to be released here.
                }
                disposed = true;
            }
            else this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Use SupressFinalize in case a subclass
            // of this type implements a finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Passes false so the finalizer does not touch menu, which may already have been
        /// finalized.
        /// </summary>
        ~ContextMenus()
        {
            Dispose(false);
        }
    }
}
