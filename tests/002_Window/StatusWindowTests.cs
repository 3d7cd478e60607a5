/*
 * Runs the tray menu and the status window in this process on the UI thread from UiThread, and
 * checks them as a user would see them. FromTray clicks the tray's status item, finds the window
 * it opened, hands it to the test and closes it again. Light samples one pixel of a status picture
 * box to tell its color. The tests change real program settings, an environment variable and
 * folders beside the test assembly, and each sets them back to fixed values afterwards so later
 * tests start from the same state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PortalPluginsManager;
using PortalPluginsManager.Utils;
using Xunit;
using static PortalPlugins.Tests.Support.UiThread;

namespace PortalPlugins.Tests.Window
{
    /// <summary>
    /// The tray menu and the status window, run in this process as the tray runs them.
    /// </summary>
    [Collection("In-process program")]
    public class StatusWindowTests
    {
        /// <summary>
        /// The camera and extension folders are made here, beside the assemblies.
        /// </summary>
        private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Reads pixel (8, 8) of the box's image on the UI thread, where the controls were made;
        /// callers compare single channels, not exact colors.
        /// </summary>
        private static Color Light(Form form, string pictureBox)
        {
            return Do(() => ((Bitmap)Find<PictureBox>(form, pictureBox).Image).GetPixel(8, 8));
        }

        /// <summary>
        /// Runs the tray's "Plugin Status" item on the UI thread; while the window it opens is up,
        /// whileOpen runs here, then the window is closed as a user closes it.
        /// </summary>
        private static void FromTray(string formName, Action<Form> whileOpen)
        {
            // Forms already open before the click are recorded, so an older window with the same
            // name is not mistaken for the new one.
            Form[] before = Do(() => Application.OpenForms.Cast<Form>().ToArray());
            // Run starts Status_Click on the UI thread without waiting; the function it returns is
            // called at the end, after the window is closed.
            Func<object> closed = Run(() => Member(new ContextMenus(), "Status_Click", null, EventArgs.Empty));
            Form form = null;
            try
            {
                // OpenForm waits for a visible window with the given name that was not in the
                // snapshot.
                form = OpenForm(f => f.Name == formName && !before.Contains(f) && f.Visible);
                whileOpen(form);
            }
            finally
            {
                // Close goes through Invoke because the form lives on the UI thread; it sits in
                // finally so that a failing check still closes the window.
                if (form != null)
                    form.Invoke((MethodInvoker)form.Close);
            }
            // Called only once the window has been closed.
            closed();
        }

        [Fact]
        public void TheTrayOpensTheStatusWindowWhoseLightsFollowThePlugins()
        {
            // The camera folder beside the assemblies and the camera folder under PORTAL_DEVICES
            // are created one after the other to move the light through three colors.
            string camera = Path.Combine(Base, "camera");
            string devices = Path.Combine(Path.GetTempPath(), "portal-window-" + Guid.NewGuid().ToString("N"));
            // This test's devices folder is set through PORTAL_DEVICES to a fresh temporary path.
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", devices);
            // A 500 ms status check lets the light change within the waits; finally sets it back
            // to 30000.
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("PluginManagerStatusCheck", true, "500");
            // Any camera folder left over is removed first, so the light starts from the state
            // with no plugin.
            if (Directory.Exists(camera))
                Directory.Delete(camera, true);
            try
            {
                FromTray("PortalPluginForm", form =>
                {
                    // The light is red with neither folder, blue once the plugin folder exists,
                    // then green once the device folder exists too; a channel above 0x80 counts as
                    // lit.
                    WaitFor(() => Light(form, "pbCameraStatus").R > 0x80);
                    Directory.CreateDirectory(camera);
                    WaitFor(() => Light(form, "pbCameraStatus").B > 0x80);
                    Directory.CreateDirectory(Path.Combine(devices, "camera"));
                    WaitFor(() => Light(form, "pbCameraStatus").G > 0x80);
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("PORTAL_DEVICES", null);
                if (Directory.Exists(camera))
                    Directory.Delete(camera, true);
                if (Directory.Exists(devices))
                    Directory.Delete(devices, true);
                PluginHelpers.setOrGetSettingElseCreateWithDefaults("PluginManagerStatusCheck", true, "30000");
            }
        }

        [Fact]
        public void TheTrayOpensTheRunningWindowForItsBrands()
        {
            // The brand is static, so it is saved here and restored in finally.
            string brand = PluginHelpers.brand;
            try
            {
                // Each brand constant is a string array; its first item is the brand value used
                // here.
                foreach (string[] b in new[] { StringConstants.BRAND_HID, StringConstants.BRAND_RENVETEC })
                {
                    PluginHelpers.brand = b[0];
                    // Both brands open the running window, whose label shows the app version.
                    FromTray("frmOKPluginApp", form => Assert.Contains("App Version: 1.0.0.0", Text(form, "lblRunning")));
                }
            }
            finally
            {
                PluginHelpers.brand = brand;
            }
        }

        [Fact]
        public void SettingsSavedInTheWindowStayAfterTheNextTickAndARestart()
        {
            Show(() => new PortalPluginForm(), form =>
            {
                // Typed values are kept only after saveSettings runs, called here with the
                // button's name as its argument.
                Find<TextBox>(form, "StatusTimerCheckTextBox").Text = "4321";
                Find<TextBox>(form, "txtPrintJobRetry").Text = "7000";
                Find<CheckBox>(form, "reversemifarebox").Checked = true;
                Member(form, "saveSettings", "BtnSaveSettings");

                // Running DevicesTryCatchChecks once shows that a tick does not put the old
                // interval back into the box.
                Member(form, "DevicesTryCatchChecks");
                Assert.Equal("4321", Find<TextBox>(form, "StatusTimerCheckTextBox").Text);
            });
            // A second form acts as the restart and must load the saved values.
            Show(() => new PortalPluginForm(), restarted =>
            {
                Assert.Equal("4321", Find<TextBox>(restarted, "StatusTimerCheckTextBox").Text);
                Assert.Equal("7000", Find<TextBox>(restarted, "txtPrintJobRetry").Text);
                // The checked reverse box is stored as the text true under ReverseMifareCsn.
                Assert.Equal("true", PluginHelpers.setOrGetSettingElseCreateWithDefaults("ReverseMifareCsn"));
            });
            // Settings are put back to fixed values so other tests see the usual ones.
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("PluginManagerStatusCheck", true, "30000");
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrintJobRetryInMilliseconds", true, "5000");
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("ReverseMifareCsn", true, "false");
        }

        [Fact]
        public void TheExtensionIsChosenByReflectionSavedAndAnswers()
        {
            string extension = Path.Combine(Base, "extension");
            Directory.CreateDirectory(extension);
            // The example extension's DLL is copied into the extension folder beside the
            // assemblies, where the window can offer it.
            File.Copy(Path.Combine(Base, "PortalPluginsExtensionExample.dll"), Path.Combine(extension, "PortalPluginsExtensionExample.dll"), true);
            try
            {
                Show(() => new PortalPluginForm(), form =>
                {
                    Find<CheckBox>(form, "chkEnableExtension").Checked = true;
                    // The checkbox takes effect on the next check, which enables the assembly
                    // combo.
                    Member(form, "DevicesTryCatchChecks");
                    Assert.True(Find<ComboBox>(form, "cbSelectExtension").Enabled);
                    Find<TextBox>(form, "txtExtensionName").Text = "Example";
                    // The assembly, class and method names are picked from their combos before
                    // saving.
                    Find<ComboBox>(form, "cbSelectExtension").SelectedItem = "PortalPluginsExtensionExample";
                    Find<ComboBox>(form, "cbExtensionClassNames").SelectedItem = "Extension";
                    Find<ComboBox>(form, "cbMethodName").SelectedItem = "pluginMessage";
                    Member(form, "saveSettings", "BtnSaveSettings");

                    // Validate and enroll call the chosen method, and their JSON replies appear in
                    // txtExtensionResults.
                    Member(form, "BtnExtensionValidate_Click", null, EventArgs.Empty);
                    Assert.Contains("\"validatePlugin\":\"valid\"", Find<TextBox>(form, "txtExtensionResults").Text);
                    Member(form, "BtnExtensionEnroll_Click", null, EventArgs.Empty);
                    Assert.Contains("\"pin\":\"1234\"", Find<TextBox>(form, "txtExtensionResults").Text);
                });
                // The choice is in the stored settings after the window closes, and a new window
                // shows it again.
                Assert.Equal("true", PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Enabled"));
                Assert.Equal("pluginMessage", PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_Class_MethodName"));
                Show(() => new PortalPluginForm(), again =>
                {
                    Assert.True(Find<CheckBox>(again, "chkEnableExtension").Checked);
                    Assert.Equal("Extension", Find<ComboBox>(again, "cbExtensionClassNames").Text);
                });
            }
            finally
            {
                // The extension is disabled and its folder deleted even when a check fails.
                PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Enabled", true, "false");
                Directory.Delete(extension, true);
            }
        }
    }
}
