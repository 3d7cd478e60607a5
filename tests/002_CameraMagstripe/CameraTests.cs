using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using PortalPlugins.Tests.Support;
using PortalPluginsManager;
using PortalPluginsManager.Messages;
using PortalPluginsManager.Utils;
using Xunit;

namespace PortalPlugins.Tests.CameraMagstripe
{
    /// <summary>
    /// The program's forms run in this process on a thread of their own, as the program shows
    /// them; the test finds the open form and clicks its buttons as a user would.
    /// </summary>
    internal static class Ui
    {
        /// <summary>The stand-in devices folder the program's stand-ins use in this process.</summary>
        public static readonly string Devices = Environment.GetEnvironmentVariable("PORTAL_DEVICES") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices");

        /// <summary>Installs a plugin beside the program (the plugin folder gate).</summary>
        public static void Install(string plugin)
        {
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(typeof(PluginHelpers).Assembly.Location), plugin));
        }

        public static Thread Run(Action action)
        {
            var thread = new Thread(() => action()) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        public static T Wait<T>(Func<T> found, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            for (; ; Thread.Sleep(100))
            {
                T value = default(T);
                try { value = found(); } catch (InvalidOperationException) { }
                if (value != null && !value.Equals(false))
                    return value;
                Assert.True(DateTime.Now < end, "timed out waiting");
            }
        }

        public static Form OpenForm(Func<Form, bool> which)
        {
            return Wait(() => Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.IsHandleCreated && which(f)));
        }

        /// <summary>Opens the status window as the tray does, on its Diagnostics tab.</summary>
        public static Form StatusWindow()
        {
            Run(() => Application.Run(new PortalPluginForm()));
            Form status = OpenForm(f => f is PortalPluginForm && f.Visible);
            On(status, () => Control<TabControl>(status, "PluginStatusTabControl").SelectedTab = Control<TabPage>(status, "DiagnosticsTabPage"));
            return status;
        }

        public static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Runs on the form's thread; a click is PerformClick there.</summary>
        public static T On<T>(Form form, Func<T> action)
        {
            return (T)form.Invoke(action);
        }

        public static void Click(Form form, string button)
        {
            form.BeginInvoke((MethodInvoker)(() => Control<Button>(form, button).PerformClick()));
        }
    }

    [Collection("In-process program")]
    public class CameraTests
    {
        /// <summary>
        /// Presents the image to the camera, sends the camera command as the WebSocket server
        /// hands it on, and answers the capture window with the button; returns the enrollData.
        /// </summary>
        private static string Capture(Bitmap image, string button)
        {
            Ui.Install("camera");
            string camera = Path.Combine(Ui.Devices, "camera");
            Directory.CreateDirectory(camera);
            image.Save(Path.Combine(camera, "face.png"));
            try
            {
                string reply = null;
                Thread command = Ui.Run(() => reply = CommandMessages.Command("camera", "{\"enrollType\":\"camera\"}"));
                Form form = Ui.OpenForm(f => f is frmWebCamCapture);
                Ui.Wait(() => Ui.On(form, () => Ui.Control<PictureBox>(form, "pbImage").Image != null));
                Ui.Click(form, button);
                Assert.True(command.Join(20000));
                var response = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(reply);
                Assert.Equal("camera", response["enrollType"]);
                return response["enrollData"];
            }
            finally
            {
                Directory.Delete(camera, true);
            }
        }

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
                byte[] jpeg = Convert.FromBase64String(data.Substring(5, data.IndexOf(':') - 5));
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
                using (var photo = new Bitmap(new MemoryStream(jpeg)))
                {
                    Assert.Equal(image.Size, photo.Size);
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
            Ui.Install("camera");
            string camera = Path.Combine(Ui.Devices, "camera");
            Directory.CreateDirectory(camera);
            Form status = Ui.StatusWindow();
            try
            {
                Ui.Wait(() => Ui.On(status, () => Ui.Control<Label>(status, "lblCameraStatus").Text == "Camera Online"));
                using (Bitmap image = Quadrants(new Random()))
                    image.Save(Path.Combine(camera, "face.png"));
                Ui.Click(status, "btnTakePhoto");
                Form form = Ui.OpenForm(f => f is frmWebCamCapture);
                Ui.Wait(() => Ui.On(form, () => Ui.Control<PictureBox>(form, "pbImage").Image != null));
                Ui.Click(form, "btnSave");
                Ui.Wait(() => Ui.On(status, () => Ui.Control<TextBox>(status, "DevicesTextBox").Text == "Image capture successful"));
            }
            finally
            {
                status.Invoke((MethodInvoker)status.Close);
                Directory.Delete(camera, true);
            }
        }

        [Fact]
        public void CameraValidationIsValidWithACameraAndUnpluggedWithout()
        {
            using (var run = new ProgramRun("camera"))
            {
                Assert.Contains("\"validatePlugin\":\"unplugged\"", run.Ask("{\"enrollType\":\"camera\",\"validatePlugin\":\"true\"}"));
                Directory.CreateDirectory(Path.Combine(run.Devices, "camera"));
                Assert.Contains("\"validatePlugin\":\"valid\"", run.Ask("{\"enrollType\":\"camera\",\"validatePlugin\":\"true\"}"));
            }
        }
    }
}
