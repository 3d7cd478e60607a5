/*
 * Tests the magstripe dialog against an encoder script that python3 runs for each test. The script
 * is given the devices folder, announces itself with a file under ports/magstripe whose first line
 * is the port, and keeps the tracks in the card file in the magstripe folder. The constructor
 * waits for that announcement. Dispose deletes the magstripe folder, waits for the announcement to
 * vanish, then kills the process. Open shows the dialog on another thread and waits for Ready.
 * Status waits for a text with the content panel enabled, so each step finishes before the test
 * reads tracks or the card file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PortalPlugins.Tests.Support;
using PortalPluginsManager;
using Xunit;
using static PortalPlugins.Tests.Support.UiThread;

namespace PortalPlugins.Tests.CameraMagstripe
{
    /// <summary>
    /// The magstripe dialog (Diagnostics tab, "Magstripe Read/Write") against the encoder
    /// stand-in, which is plugged in with a card file in front of it.
    /// </summary>
    [Collection("In-process program")]
    public class MagstripeTests : IDisposable
    {
        private readonly string folder = Path.Combine(CameraTests.Devices, "magstripe");
        private readonly string card;
        private readonly string announcement = Path.Combine(CameraTests.Devices, "ports", "magstripe");
        private readonly Process encoder;

        public MagstripeTests()
        {
            Directory.CreateDirectory(folder);
            card = Path.Combine(folder, "card");
            // The script path and the devices folder are both quoted so spaces survive, and
            // UseShellExecute false starts python3 directly.
            encoder = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(ProgramRun.Root, "stubs", "MSR206", "msr206.py") + "\" \"" + CameraTests.Devices + "\"") { UseShellExecute = false });
            // The constructor returns only after the script has written its announcement.
            WaitFor(() => File.Exists(announcement));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
            // The encoder is killed only after it has withdrawn its announcement in response to
            // the folder's removal.
            WaitFor(() => !File.Exists(announcement));
            encoder.Kill();
        }

        /// <summary>
        /// Opens the dialog as the test button does and waits for the encoder to be ready. Its
        /// window is made first: Mono raises Load while it makes a visible window, before the form
        /// knows its thread, so the worker that Load starts would run its first invokes itself.
        /// </summary>
        private static Form Open()
        {
            // ShowDialog blocks that Run call until the dialog closes, after which using disposes
            // it; its result is never read.
            Run(() => { using (var dialog = new frmMagstripe()) { IntPtr window = dialog.Handle; return dialog.ShowDialog(); } });
            Form form = OpenForm(f => f is frmMagstripe);
            Status(form, "Ready");
            return form;
        }

        /// <summary>Waits until the status box shows the text and the dialog takes input again.</summary>
        private static void Status(Form form, string text)
        {
            // Checking Enabled as well means the next click reaches a dialog that takes input.
            WaitFor(() => Find<TextBox>(form, "txtCardStatus").Text.Contains(text) && Find<Panel>(form, "contentPanel").Enabled);
        }

        private static string[] Tracks(Form form)
        {
            return new[] { "txtTrack1Data", "txtTrack2Data", "txtTrack3Data" }.Select(t => Text(form, t)).ToArray();
        }

        [Fact]
        public void DialogReadsWritesReadsBackErasesAndSwitchesCoercivity()
        {
            // Track 2 with its field separator, as cards carry it.
            File.WriteAllText(card, "B4000001234567899^DOE/JANE^2512\n4000001234567899=2512\n0123456789\n");
            // The card file holds one line per track, in track order.
            Form form = Open();
            try
            {
                Click(form, "btnReadCardData");
                Status(form, "Read OK");
                Assert.Equal(new[] { "B4000001234567899^DOE/JANE^2512", "4000001234567899=2512", "0123456789" }, Tracks(form));

                Do(() => Find<TextBox>(form, "txtTrack1Data").Text = "new holder 42");
                Do(() => Find<TextBox>(form, "txtTrack2Data").Text = "5555");
                Do(() => Find<TextBox>(form, "txtTrack3Data").Text = "777");
                Click(form, "btnWriteCardData");
                Status(form, "Write OK");
                // Track 1 is stored upper-cased, and each track ends with a newline.
                Assert.Equal("NEW HOLDER 42\n5555\n777\n", File.ReadAllText(card));
                // Clearing track 1 first proves the read-back comes from the card, not from the
                // box.
                Do(() => Find<TextBox>(form, "txtTrack1Data").Text = "");
                Click(form, "btnReadCardData");
                Status(form, "Read OK");
                Assert.Equal(new[] { "NEW HOLDER 42", "5555", "777" }, Tracks(form));

                Click(form, "btnTracksErase");
                Status(form, "Erase OK");
                // After erasing, the card holds three empty lines.
                Assert.Equal("\n\n\n", File.ReadAllText(card));

                // Each radio change is followed by its own status text, which the test waits for.
                Do(() => Find<RadioButton>(form, "rbLowCoercivity").Checked = true);
                Status(form, "Low coercivity");
                Do(() => Find<RadioButton>(form, "rbHighCoercivity").Checked = true);
                Status(form, "High coercivity");
            }
            finally
            {
                form.Invoke((MethodInvoker)form.Close);
            }
        }

        [Fact]
        public void StatusWindowLightsTheEncoderAndItsButtonOpensTheDialog()
        {
            CameraTests.Install("magstripe");
            Form status = CameraTests.StatusWindow();
            try
            {
                // The first line of the announcement is the port that the status label shows.
                string port = File.ReadAllLines(announcement)[0];
                WaitFor(() => Text(status, "lblMagstripeStatus") == "Magstripe (" + port + ")");
                Click(status, "btnTestMagstripe");
                Form form = OpenForm(f => f is frmMagstripe);
                Status(form, "Ready");
                form.Invoke((MethodInvoker)form.Close);
            }
            finally
            {
                status.Invoke((MethodInvoker)status.Close);
            }
        }

        [Fact]
        public void ANonDigitInTrack2IsRefused()
        {
            Form form = Open();
            try
            {
                // BeginInvoke, because the refusal opens a modal message box that would keep an
                // Invoke from returning.
                form.BeginInvoke((MethodInvoker)(() => Find<TextBox>(form, "txtTrack2Data").Text = "12A4"));
                // The message box is found as the open form whose type belongs to the Windows
                // Forms assembly.
                Form message = OpenForm(f => f.GetType().Assembly == typeof(MessageBox).Assembly);
                message.Invoke((MethodInvoker)message.Close);
                // Once the message is closed, the track 2 box is emptied.
                WaitFor(() => Text(form, "txtTrack2Data") == "");
            }
            finally
            {
                form.Invoke((MethodInvoker)form.Close);
            }
        }
    }
}
