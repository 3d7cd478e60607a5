/*
 * Tests the allavan fingerprint plugin two ways: through a started program, whose JSON replies to
 * enrolment and validation requests are checked, and through its capture and status windows built
 * in this process. A finger is simulated by writing a PGM image of seeded random pixels into the
 * sensor's devices folder, so one seed always gives the same pixels and another seed different
 * ones. Template and Refused reduce an enrolment reply to its one template part or to a refusal.
 * The status-window tests run inside WithStatusWindow, which creates the plugin folder and the
 * devices folder and removes both afterwards.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using PortalPlugins.Tests.Support;
using PortalPluginsManager;
using PortalPluginsManager.Forms.allavan;
using PortalPluginsManager.Models;
using VCOMBiometrics;
using Xunit;
using static PortalPlugins.Tests.Support.UiThread;
using static VCOMWrapper.VCOMWrapper;

namespace PortalPlugins.Tests.Allavan
{
    /// <summary>
    /// The fingerprint sensor behind `allavan` (003/004 over the VCOMExample.dll stand-in): a finger
    /// is a PGM image in devices/allavan/, several images are presented one per capture.
    /// </summary>
    [Collection("In-process program")]
    public class AllavanTests
    {
        /// <summary>
        /// Enrol asks for a right index finger; Validate only asks whether the plugin can be used,
        /// and the tests check the validatePlugin value of its reply: valid, unplugged or notvalid.
        /// </summary>
        private const string Enrol = "{\"enrollType\":\"allavan\",\"finger\":\"right_index\"}";
        private const string Validate = "{\"enrollType\":\"allavan\",\"validatePlugin\":\"true\"}";

        private static void Present(string devices, string name, int seed)
        {
            string dir = Path.Combine(devices, "allavan");
            Directory.CreateDirectory(dir);
            // 352 × 544 = 191488 bytes, one per pixel, which is the width, height and greatest
            // grey value of 255 that the P5 header declares, so the header and the array size must
            // change together.
            byte[] pixels = new byte[352 * 544];
            new Random(seed).NextBytes(pixels);
            // The image is written under a temporary name and then renamed, so the sensor folder
            // never holds a half-written finger; the old file is deleted first because File.Move
            // fails when the target exists.
            File.WriteAllBytes(Path.Combine(dir, "image.part"), Encoding.ASCII.GetBytes("P5\n352 544\n255\n").Concat(pixels).ToArray());
            File.Delete(Path.Combine(dir, name));
            File.Move(Path.Combine(dir, "image.part"), Path.Combine(dir, name));
        }

        /// <summary>
        /// The template part of the enrolment reply: three captures of one image give three equal
        /// 2048-byte parts.
        /// </summary>
        private static string Template(string reply)
        {
            string data = new JavaScriptSerializer().Deserialize<response>(reply).enrollData;
            // 12288 hex digits are 6144 bytes, three parts of 2048 bytes at 4096 digits each; a
            // missing enrollData is matched as an empty string, so the assertion fails and shows
            // at most the reply's first 200 characters instead of throwing.
            Match m = Regex.Match(data ?? "", "^Number=7:data=([0-9A-F]{12288}):formatType=6:templateQuality=10:finger=RIGHT_INDEX:enrollForDeviceType=SINGLE;$");
            Assert.True(m.Success, reply.Substring(0, Math.Min(reply.Length, 200)));
            string first = m.Groups[1].Value.Substring(0, 4096);
            Assert.Equal(first + first + first, m.Groups[1].Value);
            Assert.NotEqual(new string('0', 4096), first);
            return first;
        }

        private static bool Refused(string reply)
        {
            return reply.Contains("\"validatePlugin\":\"valid\"") && !reply.Contains("enrollData");
        }

        [Fact]
        public void EnrolmentReturnsTheTemplateOfThePresentedImage_AnotherImageAnother()
        {
            using (var run = new ProgramRun("allavan", "FingerCaptureTimeoutInMilliseconds=5000"))
            {
                Present(run.Devices, "finger.pgm", 1);
                Assert.Contains("\"validatePlugin\":\"valid\"", run.Ask(Validate));
                string first = Template(run.Ask(Enrol));

                Present(run.Devices, "finger.pgm", 2);
                // Seed 2 replaces the image under the same name, so the same template again would
                // mean the new image was not read.
                Assert.NotEqual(first, Template(run.Ask(Enrol)));
            }
        }

        [Fact]
        public void WithoutTheSensorTheEnrolmentAnswersAtOnce_TwoFingersAreRefusedAtTheStopTimer()
        {
            using (var run = new ProgramRun("allavan", "FingerCaptureTimeoutInMilliseconds=1500"))
            {
                // No sensor: the "no sensors" box is closed, the capture window closes itself.
                Assert.Contains("\"validatePlugin\":\"unplugged\"", run.Ask(Validate));
                Assert.True(Refused(run.Ask(Enrol, timeoutMs: 15000)));

                // The second capture does not match the first: the window says so and stays open
                // until its stop timer (twice the capture timeout) cancels it.
                Present(run.Devices, "1.pgm", 1);
                Present(run.Devices, "2.pgm", 2);
                Stopwatch watch = Stopwatch.StartNew();
                Assert.True(Refused(run.Ask(Enrol, timeoutMs: 15000)));
                // 2 × 1500 = 3000 ms is the earliest the stop timer can cancel the capture, and
                // the 15000 ms reply timeout leaves room beyond it.
                Assert.True(watch.ElapsedMilliseconds >= 3000, watch.ElapsedMilliseconds.ToString());
            }
        }

        [Fact]
        public void WithoutTheSensorLibraryTheEnrolmentAnswersAndTheProgramGoesOn()
        {
            using (var run = new ProgramRun("allavan"))
            {
                Present(run.Devices, "finger.pgm", 1);
                File.Delete(Path.Combine(run.Dir, "VCOMExample.dll"));
                // The image is already present, so the refusal comes from the deleted library
                // alone.
                Assert.True(Refused(run.Ask(Enrol, timeoutMs: 15000)));
                Assert.Contains("\"validatePlugin\":\"notvalid\"", run.Ask(Validate));
            }
        }

        [Fact]
        public void ALandscapeFrameIsShownInsteadOfEndingTheCapture()
        {
            Do(() =>
            {
                using (var form = new frmAllavanCapture(BiometricFingerPosition.RIGHT_INDEX, BioEnrollDevice.SINGLE))
                {
                    form.m_bStayInCapture = true;
                    // The window exists, as while it captures; the frame is shown by the message
                    // the callback posts to it.
                    _ = form.Handle;
                    Assert.Equal(0, form.PDEnrollandVerifyCallback(new byte[400 * 200], 400, 200, 1, 0, VCOM_BIO_STATUS_TYPE.STATUS_COMPOSITE_IMAGE, V100_ACQ_STATUS_TYPE.ACQ_DONE));
                    // DoEvents handles the message that the callback posted, so the frame is in
                    // the picture box before it is measured.
                    Application.DoEvents();
                    var box = (PictureBox)Member(form, "pbEnrollFingerDisplay");
                    // The 400 × 200 frame is twice as wide as it is tall, and the shown image
                    // keeps that ratio at the box's width: a box 300 pixels wide holds a 300 × 150
                    // image.
                    Assert.Equal(new Size(box.Width, box.Width / 2), box.Image.Size);
                }
            });
        }

        // In-process: the status window of this test assembly's folder, with the plugin installed
        // and the sensor's folder given by PORTAL_DEVICES.

        private static void WithStatusWindow(Action<string> test)
        {
            string plugin = Path.Combine(Path.GetDirectoryName(typeof(PortalPluginForm).Assembly.Location), "allavan");
            // The 32-digit N form of a new GUID gives each test its own folder; PORTAL_DEVICES is
            // process-wide, which is also why these tests share one xUnit collection and run one
            // at a time.
            string devices = Path.Combine(Path.GetTempPath(), "portal-allavan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(plugin);
            Directory.CreateDirectory(devices);
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", devices);
            try
            {
                test(devices);
            }
            finally
            {
                // Setting the variable to null removes it, and both folders are deleted
                // recursively even when the test fails.
                Environment.SetEnvironmentVariable("PORTAL_DEVICES", null);
                Directory.Delete(devices, true);
                Directory.Delete(plugin, true);
            }
        }

        private static void Open(Action<PortalPluginForm> use)
        {
            Show(() => new PortalPluginForm(), form =>
            {
                Assert.False(form.IsDisposed, "the status window closed while loading");
                use(form);
            });
        }

        private static Color Pixel(Image image)
        {
            // The centre pixel is enough to tell the blue light from the green one.
            return ((Bitmap)image).GetPixel(image.Width / 2, image.Height / 2);
        }

        [Fact]
        public void StatusWindowLightAndSensorListFollowTheSensor()
        {
            WithStatusWindow(devices =>
            {
                Open(form =>
                {
                    Assert.Equal(Pixel(PortalPluginsManager.Properties.Resources.Status_LED_BLUE_A_16), Pixel(((PictureBox)Member(form, "AllavanStatusPictureBox")).Image));
                    Assert.Empty(((ComboBox)Member(form, "cboAllavanDevices")).Items);
                    Assert.False(((Button)Member(form, "btnTestAllavan")).Enabled);
                });

                Directory.CreateDirectory(Path.Combine(devices, "allavan"));
                File.WriteAllText(Path.Combine(devices, "allavan", "serial"), "4711");
                // A new window is opened after the sensor's folder and serial file are created,
                // and it must show the green light and list the sensor with serial 4711.
                Open(form =>
                {
                    Assert.Equal(Pixel(PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16), Pixel(((PictureBox)Member(form, "AllavanStatusPictureBox")).Image));
                    Assert.Equal(new object[] { _V100_SENSOR_TYPE_STR[3] + " SN 4711(0)" }, ((ComboBox)Member(form, "cboAllavanDevices")).Items.Cast<object>());
                    Assert.True(((Button)Member(form, "btnTestAllavan")).Enabled);
                });
            });
        }

        [Fact]
        public void StatusWindowTestButtonEnrolsThePresentedFinger()
        {
            WithStatusWindow(devices =>
            {
                Present(devices, "finger.pgm", 3);
                // The Diagnostics tab is selected first because PerformClick clicks only a button
                // that can be selected, and a button on a hidden tab page cannot be.
                Open(form =>
                {
                    ((TabControl)Member(form, "PluginStatusTabControl")).SelectedTab = (TabPage)Member(form, "DiagnosticsTabPage");
                    ((Button)Member(form, "btnTestAllavan")).PerformClick();
                    string text = ((TextBox)Member(form, "DevicesTextBox")).Text;
                    // The text shows the template string's first 100 characters, the 14 of
                    // "Number=7:data=" and then 86 hex digits, followed by an ellipsis; the \r is
                    // optional so either line ending passes.
                    Assert.Matches("^Allavan Test Device Successful\\.\r?\nTemplate Data: Number=7:data=[0-9A-F]{86}\\.\\.\\.$", text);
                });
            });
        }
    }
}
