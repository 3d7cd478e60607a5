using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PortalPlugins.Tests.Support;
using PortalPluginsManager;
using PortalPluginsManager.Utils;
using Xunit;

namespace PortalPlugins.Tests.Window
{
    /// <summary>
    /// The tray menu and the status window, run in this process as the tray runs them.
    /// </summary>
    [Collection("In-process program")]
    public class StatusWindowTests
    {
        private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        private static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        private static Color Light(Form form, string pictureBox)
        {
            Color color = Color.Empty;
            form.Invoke((MethodInvoker)delegate { color = ((Bitmap)Control<PictureBox>(form, pictureBox).Image).GetPixel(8, 8); });
            return color;
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>
        /// Runs the tray's "Plugin Status" item on the UI thread; while the window it opens is up,
        /// whileOpen runs here, then the window is closed as a user closes it.
        /// </summary>
        private static void FromTray(string formName, Action<Form> whileOpen)
        {
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            Func<int> closed = UiThread.Run(() => { Call(new ContextMenus(), "Status_Click", null, EventArgs.Empty); return 0; });
            Form form = null;
            try
            {
                WaitFor(() => (form = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.Name == formName && !before.Contains(f))) != null && form.Visible);
                whileOpen(form);
            }
            finally
            {
                if (form != null)
                    form.Invoke((MethodInvoker)form.Close);
            }
            closed();
        }

        [Fact]
        public void TheTrayOpensTheStatusWindowWhoseLightsFollowThePlugins()
        {
            string camera = Path.Combine(Base, "camera");
            string devices = Path.Combine(Path.GetTempPath(), "portal-window-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", devices);
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("PluginManagerStatusCheck", true, "500");
            if (Directory.Exists(camera))
                Directory.Delete(camera, true);
            try
            {
                FromTray("PortalPluginForm", form =>
                {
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
            string brand = PluginHelpers.brand;
            try
            {
                foreach (string[] b in new[] { StringConstants.BRAND_HID, StringConstants.BRAND_RENVETEC })
                {
                    PluginHelpers.brand = b[0];
                    FromTray("frmOKPluginApp", form => Assert.Contains("App Version: 1.0.0.0", Control<Label>(form, "lblRunning").Text));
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
            using (var form = new PortalPluginForm())
            {
                form.Show();
                Control<TextBox>(form, "StatusTimerCheckTextBox").Text = "4321";
                Control<TextBox>(form, "txtPrintJobRetry").Text = "7000";
                Control<CheckBox>(form, "reversemifarebox").Checked = true;
                Call(form, "saveSettings", "BtnSaveSettings");

                Call(form, "DevicesTryCatchChecks");
                Assert.Equal("4321", Control<TextBox>(form, "StatusTimerCheckTextBox").Text);
            }
            using (var restarted = new PortalPluginForm())
            {
                restarted.Show();
                Assert.Equal("4321", Control<TextBox>(restarted, "StatusTimerCheckTextBox").Text);
                Assert.Equal("7000", Control<TextBox>(restarted, "txtPrintJobRetry").Text);
                Assert.Equal("true", PluginHelpers.setOrGetSettingElseCreateWithDefaults("ReverseMifareCsn"));
            }
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("PluginManagerStatusCheck", true, "30000");
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrintJobRetryInMilliseconds", true, "5000");
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("ReverseMifareCsn", true, "false");
        }

        [Fact]
        public void TheExtensionIsChosenByReflectionSavedAndAnswers()
        {
            string extension = Path.Combine(Base, "extension");
            Directory.CreateDirectory(extension);
            File.Copy(Path.Combine(Base, "PortalPluginsExtensionExample.dll"), Path.Combine(extension, "PortalPluginsExtensionExample.dll"), true);
            try
            {
                using (var form = new PortalPluginForm())
                {
                    form.Show();
                    Control<CheckBox>(form, "chkEnableExtension").Checked = true;
                    Assert.True(Control<ComboBox>(form, "cbSelectExtension").Enabled);
                    Control<TextBox>(form, "txtExtensionName").Text = "Example";
                    Control<ComboBox>(form, "cbSelectExtension").SelectedItem = "PortalPluginsExtensionExample";
                    Control<ComboBox>(form, "cbExtensionClassNames").SelectedItem = "Extension";
                    Control<ComboBox>(form, "cbMethodName").SelectedItem = "pluginMessage";
                    Call(form, "saveSettings", "BtnSaveSettings");

                    Call(form, "BtnExtensionValidate_Click", null, EventArgs.Empty);
                    Assert.Contains("\"validatePlugin\":\"valid\"", Control<TextBox>(form, "txtExtensionResults").Text);
                    Call(form, "BtnExtensionEnroll_Click", null, EventArgs.Empty);
                    Assert.Contains("\"pin\":\"1234\"", Control<TextBox>(form, "txtExtensionResults").Text);
                }
                Assert.Equal("true", PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Enabled"));
                Assert.Equal("pluginMessage", PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_Class_MethodName"));
                using (var again = new PortalPluginForm())
                {
                    again.Show();
                    Assert.True(Control<CheckBox>(again, "chkEnableExtension").Checked);
                    Assert.Equal("Extension", Control<ComboBox>(again, "cbExtensionClassNames").Text);
                }
            }
            finally
            {
                PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Enabled", true, "false");
                Directory.Delete(extension, true);
            }
        }
    }
}
