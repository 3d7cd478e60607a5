/*
 * Exercises the camera plugin in this process. Capture installs the camera plugin folder and saves
 * an image as face.png in the camera devices folder. It then sends the camera command, waits until
 * the capture window shows a picture, clicks the chosen button and returns enrollData from the
 * JSON reply. Saved photos are checked as JPEG against the colours of four random quadrants, and
 * cancelling must give a fixed error string. StatusWindow opens the status window on its
 * Diagnostics tab for the Take Photo test. The magstripe tests reuse Install and StatusWindow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using PortalPluginsManager;
using PortalPluginsManager.Messages;
using PortalPluginsManager.Utils;
using PortalPlugins.Tests.Support;
using Xunit;
using static PortalPlugins.Tests.Support.UiThread;

namespace PortalPlugins.Tests.CameraMagstripe
{
    /// <summary>
    /// The camera command and the status window's photo test in this process: the test finds the
    /// open capture window and clicks its buttons as a person would.
    /// </summary>
    [Collection("In-process program")]
    public class CameraTests
    {
        /// <summary>The stand-in devices folder the program's stand-ins use in this process.</summary>
        public static readonly string Devices = Environment.GetEnvironmentVariable("PORTAL_DEVICES") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices");

        /// <summary>Installs a plugin beside the program (the plugin folder gate).</summary>
        internal static void Install(string plugin)
        {
            // Creates the folder beside the assembly holding PluginHelpers; an existing folder is
            // left as it is.
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(typeof(PluginHelpers).Assembly.Location), plugin));
        }

        /// <summary>Opens the status window on its Diagnostics tab.</summary>
        internal static Form StatusWindow()
        {
            // The window is built and shown inside Do, and callers later close it through Invoke
            // on its own thread.
            return Do(() =>
            {
                var status = new PortalPluginForm();
                status.Show();
                Find<TabControl>(status, "PluginStatusTabControl").SelectedTab = Find<TabPage>(status, "DiagnosticsTabPage");
                return status;
            });
        }

        /// <summary>
        /// Presents the image to the camera, sends the camera command as the WebSocket server
        /// hands it on, and answers the capture window with the button; returns the enrollData.
        /// </summary>
        private static string Capture(Bitmap image, string button)
        {
            Install("camera");
            string camera = Path.Combine(Devices, "camera");
            Directory.CreateDirectory(camera);
            // The image is in place before the command runs, so the window has a frame to show.
            image.Save(Path.Combine(camera, "face.png"));
            try
            {
                Func<string> reply = Run(() => CommandMessages.Command("camera", "{\"enrollType\":\"camera\"}"));
                Form form = OpenForm(f => f is frmWebCamCapture);
                // Waits for a frame in pbImage so the button acts on the shown image.
                WaitFor(() => Find<PictureBox>(form, "pbImage").Image != null);
                Click(form, button);
                var response = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(reply());
                Assert.Equal("camera", response["enrollType"]);
                return response["enrollData"];
            }
            finally
            {
                // Removed even when an assertion fails, so the next test starts without a camera
                // folder.
                Directory.Delete(camera, true);
            }
        }

        /// <summary>
        /// Four 80×60 rectangles of random colour fill 160×120: q%2*80 gives x = 0 or 80 and q/2*60
        /// gives y = 0 or 60, so q = 3 lands at (80, 60).
        /// </summary>
        private static Bitmap Quadrants(Random random)
        {
            var image = new Bitmap(160, 120);
            using (Graphics g = Graphics.FromImage(image))
                for (int q = 0; q < 4; q++)
                    using (var brush = new SolidBrush(Color.FromArgb(random.Next(256), random.Next(256), random.Next(256))))
                        g.FillRectangle(brush, q % 2 * 80, q / 2 * 60, 80, 60);
            return image;
        }

        [Fact]
        public void CameraCommandSavesAJpegOfThePresentedImage()
        {
            using (Bitmap image = Quadrants(new Random()))
            {
                string data = Capture(image, "btnSave");
                Assert.EndsWith(":statusMsg=Success;", data);
                // enrollData reads data=<base64>:statusMsg=Success;, so the base64 runs from index
                // 5 to the first colon, which base64 never contains.
                byte[] jpeg = Convert.FromBase64String(data.Substring(5, data.IndexOf(':') - 5));
                // 0xFF 0xD8 is the JPEG start-of-image marker.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
                using (var photo = new Bitmap(new MemoryStream(jpeg)))
                {
                    Assert.Equal(image.Size, photo.Size);
                    // The points are the quadrant centres, away from edges where JPEG blends
                    // colours, and an RGB difference summed under 30 allows for lossy compression.
                    foreach (Point p in new[] { new Point(40, 30), new Point(120, 30), new Point(40, 90), new Point(120, 90) })
                    {
                        Color want = image.GetPixel(p.X, p.Y), got = photo.GetPixel(p.X, p.Y);
                        Assert.True(Math.Abs(want.R - got.R) + Math.Abs(want.G - got.G) + Math.Abs(want.B - got.B) < 30, want + " vs " + got);
                    }
                }
            }
        }

        [Fact]
        public void CancelAnswersTheCancelledError()
        {
            using (Bitmap image = Quadrants(new Random()))
                Assert.Equal("data=0:statusMsg=Error - Image capture cancelled;", Capture(image, "btnCancel"));
        }

        [Fact]
        public void TakePhotoButtonReportsTheCapture()
        {
            Install("camera");
            string camera = Path.Combine(Devices, "camera");
            Directory.CreateDirectory(camera);
            Form status = StatusWindow();
            try
            {
                // The image is saved only after the status window reports the camera online.
                WaitFor(() => Text(status, "lblCameraStatus") == "Camera Online");
                using (Bitmap image = Quadrants(new Random()))
                    image.Save(Path.Combine(camera, "face.png"));
                Click(status, "btnTakePhoto");
                Form form = OpenForm(f => f is frmWebCamCapture);
                WaitFor(() => Find<PictureBox>(form, "pbImage").Image != null);
                Click(form, "btnSave");
                WaitFor(() => Text(status, "DevicesTextBox") == "Image capture successful");
            }
            finally
            {
                // Close runs on the window's own thread through Invoke.
                status.Invoke((MethodInvoker)status.Close);
                Directory.Delete(camera, true);
            }
        }

        [Fact]
        public void CameraValidationIsValidWithACameraAndUnpluggedWithout()
        {
            using (var run = new ProgramRun("camera"))
            {
                // The run starts with no camera folder, which gives unplugged; creating the folder
                // gives valid.
                Assert.Contains("\"validatePlugin\":\"unplugged\"", run.Ask("{\"enrollType\":\"camera\",\"validatePlugin\":\"true\"}"));
                Directory.CreateDirectory(Path.Combine(run.Devices, "camera"));
                Assert.Contains("\"validatePlugin\":\"valid\"", run.Ask("{\"enrollType\":\"camera\",\"validatePlugin\":\"true\"}"));
            }
        }
    }
}
