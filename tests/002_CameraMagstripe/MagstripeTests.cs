using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PortalPlugins.Tests.Support;
using PortalPluginsManager;
using Xunit;

namespace PortalPlugins.Tests.CameraMagstripe
{
    /// <summary>
    /// The magstripe dialog (Diagnostics tab, "Magstripe Read/Write") against the encoder
    /// stand-in, which is plugged in with a card file in front of it.
    /// </summary>
    [Collection("In-process program")]
    public class MagstripeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Ui.Devices, "magstripe");
        private readonly string card;
        private readonly string announcement = Path.Combine(Ui.Devices, "ports", "magstripe");
        private readonly Process encoder;

        public MagstripeTests()
        {
            Directory.CreateDirectory(folder);
            card = Path.Combine(folder, "card");
            encoder = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(ProgramRun.Root, "stubs", "MSR206", "msr206.py") + "\" \"" + Ui.Devices + "\"") { UseShellExecute = false });
            Ui.Wait(() => File.Exists(announcement));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
            Ui.Wait(() => !File.Exists(announcement));
            encoder.Kill();
        }

        /// <summary>Opens the dialog as the test button does and waits for the encoder to be ready.</summary>
        private static Form Open()
        {
            Ui.Run(() => { using (var dialog = new frmMagstripe()) dialog.ShowDialog(); });
            Form form = Ui.OpenForm(f => f is frmMagstripe);
            Status(form, "Ready");
            return form;
        }

        /// <summary>Waits until the status box shows the text and the dialog takes input again.</summary>
        private static void Status(Form form, string text)
        {
            Ui.Wait(() => Ui.On(form, () => Ui.Control<TextBox>(form, "txtCardStatus").Text.Contains(text) && Ui.Control<Panel>(form, "contentPanel").Enabled));
        }

        private static string[] Tracks(Form form)
        {
            return Ui.On(form, () => new[] { "txtTrack1Data", "txtTrack2Data", "txtTrack3Data" }.Select(t => Ui.Control<TextBox>(form, t).Text).ToArray());
        }

        [Fact]
        public void DialogReadsWritesReadsBackErasesAndSwitchesCoercivity()
        {
            File.WriteAllText(card, "B4000001234567899^DOE/JANE^2512\n4000001234567899\n0123456789\n");
            Form form = Open();
            try
            {
                Ui.Click(form, "btnReadCardData");
                Status(form, "Read OK");
                Assert.Equal(new[] { "B4000001234567899^DOE/JANE^2512", "4000001234567899", "0123456789" }, Tracks(form));

                Ui.On(form, () => Ui.Control<TextBox>(form, "txtTrack1Data").Text = "new holder 42");
                Ui.On(form, () => Ui.Control<TextBox>(form, "txtTrack2Data").Text = "5555");
                Ui.On(form, () => Ui.Control<TextBox>(form, "txtTrack3Data").Text = "777");
                Ui.Click(form, "btnWriteCardData");
                Status(form, "Write OK");
                Assert.Equal("NEW HOLDER 42\n5555\n777\n", File.ReadAllText(card));
                Ui.On(form, () => Ui.Control<TextBox>(form, "txtTrack1Data").Text = "");
                Ui.Click(form, "btnReadCardData");
                Status(form, "Read OK");
                Assert.Equal(new[] { "NEW HOLDER 42", "5555", "777" }, Tracks(form));

                Ui.Click(form, "btnTracksErase");
                Status(form, "Erase OK");
                Assert.Equal("\n\n\n", File.ReadAllText(card));

                Ui.On(form, () => Ui.Control<RadioButton>(form, "rbLowCoercivity").Checked = true);
                Status(form, "Low coercivity");
                Ui.On(form, () => Ui.Control<RadioButton>(form, "rbHighCoercivity").Checked = true);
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
            Ui.Install("magstripe");
            Form status = Ui.StatusWindow();
            try
            {
                string port = File.ReadAllLines(announcement)[0];
                Ui.Wait(() => Ui.On(status, () => Ui.Control<Label>(status, "lblMagstripeStatus").Text == "Magstripe (" + port + ")"));
                Ui.Click(status, "btnTestMagstripe");
                Form form = Ui.OpenForm(f => f is frmMagstripe);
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
                form.BeginInvoke((MethodInvoker)(() => Ui.Control<TextBox>(form, "txtTrack2Data").Text = "12A4"));
                Form message = Ui.OpenForm(f => f.GetType().Assembly == typeof(MessageBox).Assembly);
                message.Invoke((MethodInvoker)message.Close);
                Ui.Wait(() => Ui.On(form, () => Ui.Control<TextBox>(form, "txtTrack2Data").Text == ""));
            }
            finally
            {
                form.Invoke((MethodInvoker)form.Close);
            }
        }
    }
}
