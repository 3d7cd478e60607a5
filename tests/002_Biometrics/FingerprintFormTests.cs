/*
 * Drives the ControlID and Suprema capture windows and the status window inside the test process,
 * clicking their controls as a person would and checking the replies and templates they return.
 * Each test instance gets its own devices folder under the temp directory, named with a fresh GUID
 * and published through PORTAL_DEVICES, so the finger images put there are what the scanners read.
 * Dispose clears the variable and deletes the folder. A blocking command or helper runs through
 * Run, which hands back a function for its result, so the test can click the window the call opens
 * before it collects the reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PortalPluginsManager;
using PortalPluginsManager.Forms.ControlID;
using PortalPluginsManager.Messages;
using PortalPluginsManager.Models;
using PortalPluginsManager.Utils;
using Xunit;
using static PortalPlugins.Tests.Support.UiThread;

namespace PortalPlugins.Tests.Biometrics
{
    /// <summary>
    /// The capture forms and the status window in this process, with the clicks a person makes.
    /// </summary>
    [Collection("In-process program")]
    public class FingerprintFormTests : IDisposable
    {
        private readonly string devices = Path.Combine(Path.GetTempPath(), "portal-fingers-" + Guid.NewGuid().ToString("N"));

        public FingerprintFormTests()
        {
            // Set before any test body runs, so the program in this process reads scanner input
            // from this instance's folder.
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", devices);
        }

        public void Dispose()
        {
            // Cleared first so a later test does not inherit this folder; the existence check
            // covers a test that never put a finger.
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", null);
            if (Directory.Exists(devices))
                Directory.Delete(devices, true);
        }

        /// <summary>
        /// A faint finger is reported as too low in quality and leaves Done disabled; a clear image
        /// put under the same name is then enrolled, and the reply carries the template in hex with
        /// quality 100 and the finger upper-cased.
        /// </summary>
        [Fact]
        public void ControlIdCommandTakesTheFingerOnceItsQualityIsEnough()
        {
            string folder = Path.Combine(devices, "controlid");
            FingerprintTests.PutFinger(folder, "finger.png", across: true, faint: true);
            // The command waits on its capture window, so the reply is read only after Done is
            // clicked.
            Func<string> reply = Run(() => CommandMessages.Command("controlid", "{\"enrollType\":\"controlid\",\"finger\":\"right_index\"}"));

            Form form = OpenForm(f => f is frmControlIDCapture);
            Click(form, "captureBtn");
            // Waiting for the log line ensures the first capture has finished before Done's state
            // is checked.
            WaitFor(() => Text(form, "captureLog").Contains("Quality is too low"));
            Assert.False(Do(() => Find<Button>(form, "Done").Enabled));

            // Overwrites finger.png, so the second capture reads the clear image.
            FingerprintTests.PutFinger(folder, "finger.png", across: true);
            Click(form, "captureBtn");
            Click(form, "Done");
            // The scanner's template text, hex-encoded by the form.
            Assert.Matches("^\\{\"enrollType\":\"controlid\",\"enrollData\":\"data=([0-9A-F]{2})+:templateQuality=100:finger=RIGHT_INDEX\"\\}$", reply());
        }

        /// <summary>
        /// A faint finger fails the form's default required quality; after the track bar is lowered
        /// to 50, the same image is accepted with a quality from 50 to 79.
        /// </summary>
        [Fact]
        public void SupremaFormTakesAFainterFingerOnceTheRequiredQualityIsLowered()
        {
            FingerprintTests.PutFinger(Path.Combine(devices, "suprema"), "finger.png", across: false, faint: true);
            Func<string> template = Run(() => PluginHelpers.enrollSuprema(2001, BiometricFingerPosition.LEFT_INDEX));

            Form form = OpenForm(f => f is SupremaCaptureForm);
            WaitFor(() => Text(form, "statusLabel") == "Template Quality is too low");
            // No template is kept while the quality check fails.
            Assert.Null(((SupremaCaptureForm)form).SupremaTemplate);
            // The person drags the required quality down to 50.
            Do(() =>
            {
                // Setting Value in code does not raise Scroll, so OnScroll is called to make the
                // form react as it would to a drag.
                var bar = Find<TrackBar>(form, "minQualityTrackBar");
                bar.Value = 50;
                Member(bar, "OnScroll", EventArgs.Empty);
            });
            // 768 hex digits are 384 template bytes.
            Assert.Matches("^Number=4:data=[0-9A-F]{768}:formatType=UFM_TEMPLATE_TYPE_SUPREMA:templateQuality=(5[0-9]|[6-7][0-9]):finger=LEFT_INDEX;$", template());
        }

        /// <summary>
        /// With no scanner input the three test buttons stay off, and a finger in each scanner
        /// folder turns all three on. Each test button then writes its result into DevicesTextBox.
        /// </summary>
        [Fact]
        public void StatusWindowLightsAndTestButtonsFollowTheScanners()
        {
            string program = Path.GetDirectoryName(typeof(PortalPluginForm).Assembly.Location);
            // The suprema and nitgen folders beside the program assembly, nitgen with its own copy
            // of NGStar.dll, are made before the window is built; the finally block deletes them
            // even when an assertion fails.
            Directory.CreateDirectory(Path.Combine(program, "suprema"));
            Directory.CreateDirectory(Path.Combine(program, "nitgen"));
            File.Copy(Path.Combine(program, "NGStar.dll"), Path.Combine(program, "nitgen", "NGStar.dll"), true);
            string[] buttons = { "TestSupremaButton", "TestNitgenButton", "btnTestControlID" };
            try
            {
                Func<string[]> texts = Run(() =>
                {
                    using (var window = new PortalPluginForm())
                    {
                        // Reading Handle creates the window handle without showing the form.
                        IntPtr handle = window.Handle;
                        Func<bool[]> lights = () =>
                        {
                            // Each call reruns the devices check, so the button states match the
                            // folder contents at that moment.
                            Member(window, "DevicesTryCatchChecks");
                            return buttons.Select(b => Find<Button>(window, b).Enabled).ToArray();
                        };
                        Assert.Equal(new[] { false, false, false }, lights());
                        FingerprintTests.PutFinger(Path.Combine(devices, "suprema"), "finger.png", across: true);
                        FingerprintTests.PutFinger(Path.Combine(devices, "nitgen"), "6.png", across: true);
                        FingerprintTests.PutFinger(Path.Combine(devices, "controlid"), "finger.png", across: true);
                        Assert.Equal(new[] { true, true, true }, lights());

                        // The handlers run in order, and each result is read from DevicesTextBox
                        // before the next handler overwrites it.
                        return new[] { "TestSupremaButton_Click", "TestNitgenButton_Click", "btnTestControlID_Click" }.Select(click =>
                        {
                            Member(window, click, null, EventArgs.Empty);
                            return Find<TextBox>(window, "DevicesTextBox").Text;
                        }).ToArray();
                    }
                });
                // The person at the capture window: Enroll, then Confirm.
                Form form = OpenForm(f => f is frmControlIDCapture);
                // btnTestControlID_Click waits on this capture window, so texts() returns only
                // after Done is clicked here.
                Click(form, "captureBtn");
                Click(form, "Done");
                string[] results = texts();
                Assert.Matches("^Suprema Test Device Successful.\r?\nTemplate Data: Number=7:data=[0-9A-F]{768}:formatType=UFM_TEMPLATE_TYPE_SUPREMA:templateQuality=100:finger=RIGHT_INDEX;$", results[0]);
                Assert.Equal("Nitgen Test Device Successful.", results[1]);
                // The ControlID result shows only the first 95 hex digits of the template,
                // followed by three dots.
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
