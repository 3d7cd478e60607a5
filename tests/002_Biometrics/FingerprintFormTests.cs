using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PortalPluginsManager;
using PortalPluginsManager.Forms.ControlID;
using PortalPluginsManager.Messages;
using PortalPluginsManager.Models;
using PortalPluginsManager.Utils;
using PortalPlugins.Tests.Support;
using Xunit;

namespace PortalPlugins.Tests.Biometrics
{
    /// <summary>
    /// The capture forms and the status window in this process, with the clicks a person makes.
    /// </summary>
    public class FingerprintFormTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly string devices = Path.Combine(Path.GetTempPath(), "portal-fingers-" + Guid.NewGuid().ToString("N"));

        public FingerprintFormTests()
        {
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", devices);
        }

        public void Dispose()
        {
            if (Directory.Exists(devices))
                Directory.Delete(devices, true);
        }

        private static T WaitFor<T>(Func<T> found)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            T value;
            while (Equals(value = found(), default(T)))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(100);
            }
            return value;
        }

        private static Control Find(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        private static string TextOf(Form form, string name)
        {
            return (string)form.Invoke((Func<string>)(() => Find(form, name).Text));
        }

        private static void Click(Form form, string button)
        {
            WaitFor(() => (bool)form.Invoke((Func<bool>)(() => Find(form, button).Enabled)));
            form.Invoke((MethodInvoker)(() => ((Button)Find(form, button)).PerformClick()));
        }

        [Fact]
        public void ControlIdCommandTakesTheFingerOnceItsQualityIsEnough()
        {
            string folder = Path.Combine(devices, "controlid");
            FingerprintTests.PutFinger(folder, "finger.png", across: true, faint: true);
            Func<string> reply = UiThread.Run(() => CommandMessages.Command("controlid", "{\"enrollType\":\"controlid\",\"finger\":\"right_index\"}"));

            Form form = WaitFor(() => Application.OpenForms.OfType<frmControlIDCapture>().FirstOrDefault());
            Click(form, "captureBtn");
            WaitFor(() => TextOf(form, "captureLog").Contains("Quality is too low"));
            Assert.False((bool)form.Invoke((Func<bool>)(() => Find(form, "Done").Enabled)));

            FingerprintTests.PutFinger(folder, "finger.png", across: true);
            Click(form, "captureBtn");
            Click(form, "Done");
            // The scanner's template text, hex-encoded by the form.
            Assert.Matches("^\\{\"enrollType\":\"controlid\",\"enrollData\":\"data=([0-9A-F]{2})+:templateQuality=100:finger=RIGHT_INDEX\"\\}$", reply());
        }

        [Fact]
        public void SupremaFormTakesAFainterFingerOnceTheRequiredQualityIsLowered()
        {
            FingerprintTests.PutFinger(Path.Combine(devices, "suprema"), "finger.png", across: false, faint: true);
            Func<string> template = UiThread.Run(() => PluginHelpers.enrollSuprema(2001, BiometricFingerPosition.LEFT_INDEX));

            Form form = WaitFor(() => Application.OpenForms.OfType<SupremaCaptureForm>().FirstOrDefault());
            WaitFor(() => TextOf(form, "statusLabel") == "Template Quality is too low");
            Assert.Null(((SupremaCaptureForm)form).SupremaTemplate);
            // The person drags the required quality down to 50.
            form.Invoke((MethodInvoker)(() =>
            {
                var bar = (TrackBar)Find(form, "minQualityTrackBar");
                bar.Value = 50;
                typeof(TrackBar).GetMethod("OnScroll", Private).Invoke(bar, new object[] { EventArgs.Empty });
            }));
            Assert.Matches("^Number=4:data=[0-9A-F]{768}:formatType=UFM_TEMPLATE_TYPE_SUPREMA:templateQuality=(5[0-9]|[6-7][0-9]):finger=LEFT_INDEX;$", template());
        }

        [Fact]
        public void StatusWindowLightsAndTestButtonsFollowTheScanners()
        {
            string program = Path.GetDirectoryName(typeof(PortalPluginForm).Assembly.Location);
            Directory.CreateDirectory(Path.Combine(program, "suprema"));
            Directory.CreateDirectory(Path.Combine(program, "nitgen"));
            File.Copy(Path.Combine(program, "NGStar.dll"), Path.Combine(program, "nitgen", "NGStar.dll"), true);
            string[] buttons = { "TestSupremaButton", "TestNitgenButton", "btnTestControlID" };
            try
            {
                Func<string[]> texts = UiThread.Run(() =>
                {
                    using (var window = new PortalPluginForm())
                    {
                        IntPtr handle = window.Handle;
                        Func<bool[]> lights = () =>
                        {
                            typeof(PortalPluginForm).GetMethod("DevicesTryCatchChecks", Private).Invoke(window, null);
                            return buttons.Select(b => Find(window, b).Enabled).ToArray();
                        };
                        Assert.Equal(new[] { false, false, false }, lights());
                        FingerprintTests.PutFinger(Path.Combine(devices, "suprema"), "finger.png", across: true);
                        FingerprintTests.PutFinger(Path.Combine(devices, "nitgen"), "6.png", across: true);
                        FingerprintTests.PutFinger(Path.Combine(devices, "controlid"), "finger.png", across: true);
                        Assert.Equal(new[] { true, true, true }, lights());

                        return new[] { "TestSupremaButton_Click", "TestNitgenButton_Click", "btnTestControlID_Click" }.Select(click =>
                        {
                            typeof(PortalPluginForm).GetMethod(click, Private).Invoke(window, new object[] { null, EventArgs.Empty });
                            return Find(window, "DevicesTextBox").Text;
                        }).ToArray();
                    }
                });
                // The person at the capture window: Enroll, then Confirm.
                Form form = WaitFor(() => Application.OpenForms.OfType<frmControlIDCapture>().FirstOrDefault());
                Click(form, "captureBtn");
                Click(form, "Done");
                string[] results = texts();
                Assert.Matches("^Suprema Test Device Successful.\r?\nTemplate Data: Number=7:data=[0-9A-F]{768}:formatType=UFM_TEMPLATE_TYPE_SUPREMA:templateQuality=100:finger=RIGHT_INDEX;$", results[0]);
                Assert.Equal("Nitgen Test Device Successful.", results[1]);
                Assert.Matches("^ControlID Test Device Successful.\r?\nTemplate Data: data=[0-9A-F]{95}\\.\\.\\.$", results[2]);
            }
            finally
            {
                Directory.Delete(Path.Combine(program, "suprema"), true);
                Directory.Delete(Path.Combine(program, "nitgen"), true);
            }
        }
    }
}
