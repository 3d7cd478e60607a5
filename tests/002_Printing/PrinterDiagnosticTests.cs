/*
 * Tests the printer part of the status window and the socket helper inside the test process rather
 * than through a separate program run. InstalledPrinter lays out everything beside the assembly of
 * PortalPluginForm: a copy of the built Card Printing.exe under print/bin with a config that names
 * a free port, the same port, queue and retry time written into the program's settings, and card
 * files under devices. Tests then build PortalPluginForm, reach its controls and click handlers
 * through Member, and read cards back from devices/printer/out. Dispose removes the queue and
 * every file and folder the fixture created.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using PortalPlugins.Tests.Support;
using PortalPluginsManager;
using PortalPluginsManager.Printing;
using PortalPluginsManager.Utils;
using Xunit;
using static PortalPlugins.Tests.Support.UiThread;

namespace PortalPlugins.Tests.Printing
{
    /// <summary>
    /// The status window's printer part, in this process: the print plugin installed beside the
    /// program's assembly (with the card-printing stand-in), a queue of its own and the stand-in
    /// printer in the devices folder there.
    /// </summary>
    public sealed class InstalledPrinter : IDisposable
    {
        public readonly string Queue = Cups.NewQueue();
        /// <summary>
        /// The directory the program's assembly was loaded from; the print plugin files and the
        /// devices folder are laid out there.
        /// </summary>
        public readonly string Folder = Path.GetDirectoryName(typeof(PortalPluginForm).Assembly.Location);

        public InstalledPrinter()
        {
            // CreateDirectory makes print and print/bin in one call and returns the folder if it
            // already exists.
            string bin = Directory.CreateDirectory(Path.Combine(Folder, "print", "bin")).FullName;
            // Overwrite is true, so a copy left by an earlier run is replaced.
            File.Copy(Path.Combine(ProgramRun.Root, "stubs", "CardPrinting", "bin", "Debug", "Card Printing.exe"), Path.Combine(bin, "Card Printing.exe"), true);
            int port = ProgramRun.FreePort();
            // The app's config and the program's PrintingPort setting carry the same port, so the
            // program and the app use the same one.
            File.WriteAllText(Path.Combine(bin, "Card Printing.exe.config"), "<configuration><appSettings><add key=\"PrintingPort\" value=\"" + port + "\" /></appSettings></configuration>");
            // Passing true with a value writes the setting; the one-argument form used in other
            // tests reads it back.
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrintingPort", true, port.ToString());
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterName", true, Queue);
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrintJobRetryInMilliseconds", true, "2000");
            // The static retry wait in seconds is set directly to match the 2000 ms setting.
            PluginHelpers.printJobRetryWaitInSeconds = 2;
        }

        public string Printer(string folder) { return Directory.CreateDirectory(Path.Combine(Folder, "devices", "printer", folder)).FullName; }

        /// <summary>The card file at the encoder station: the reader stand-in's card.</summary>
        public string Encoder() { return Path.Combine(Directory.CreateDirectory(Path.Combine(Folder, "devices", "omnikey")).FullName, "card"); }

        public string[] Ejected() { return Directory.GetFiles(Printer("out")).Select(File.ReadAllText).ToArray(); }

        public void Dispose()
        {
            Cups.Run("lpadmin", "-x " + Queue);
            Directory.Delete(Path.Combine(Folder, "print"), true);
            // Printer("") is the devices/printer folder itself, so hopper and out are deleted with
            // it.
            Directory.Delete(Printer(""), true);
            // Encoder() recreates devices/omnikey if needed and then returns the card file path
            // that is deleted.
            File.Delete(Encoder());
        }
    }

    /// <summary>
    /// Test classes in the same xUnit collection never run at the same time, so two tests never use
    /// the in-process settings and forms at once.
    /// </summary>
    [Collection("In-process program")]
    public class PrinterDiagnosticTests : IClassFixture<InstalledPrinter>
    {
        private readonly InstalledPrinter printer;

        public PrinterDiagnosticTests(InstalledPrinter printer) { this.printer = printer; }

        [Fact]
        public void WindowListsThePrintersAndLightsTheConfiguredOne()
        {
            Show(() => new PortalPluginForm(), form =>
            {
                // The combo lists the queues and shows the configured PrinterName as its text.
                var printers = (ComboBox)Member(form, "cboPrinters");
                Assert.Contains(printer.Queue, printers.Items.Cast<string>());
                Assert.Equal(printer.Queue, printers.Text);
                Assert.True(((Button)Member(form, "btnPrinterDebugOnly")).Enabled);
                Assert.True(((Button)Member(form, "btnEjectCard")).Enabled);
            });
        }

        [Fact]
        public void PrintTestPrintsATestCardAndEjectEjectsTheDockedCard()
        {
            // Card A waits in the hopper for the test print, and card B sits in the encoder as the
            // docked card.
            File.WriteAllText(Path.Combine(printer.Printer("hopper"), "a"), "card A");
            File.WriteAllText(printer.Encoder(), "card B");
            Do(() =>
            {
                using (var form = new PortalPluginForm())
                {
                    // Reading Handle creates the window handle without showing the form, before
                    // the click handlers run.
                    IntPtr handle = form.Handle;
                    // Handlers are called directly with a null sender and empty event arguments.
                    Member(form, "btnEjectCard_Click", null, EventArgs.Empty);
                    Assert.Contains("card B", printer.Ejected());

                    Member(form, "btnPrinterDebugOnly_Click", null, EventArgs.Empty);
                    string result = ((TextBox)Member(form, "txtCardScanResult")).Text;
                    // The result box holds the reply, written with single quotes.
                    Assert.Contains("'enrollType':'printDebug'", result);
                    Assert.Contains("'status':'success'", result);
                    Assert.Contains("card A", printer.Ejected());
                }
            });
        }

        [Fact]
        public void SocketReceiveGivesUpWhenThePrintAppClosesWithoutAnswer()
        {
            // Port 0 lets the system pick a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
            {
                // The server side is accepted and closed at once, so the client is left connected
                // to a peer that never sends anything.
                listener.AcceptTcpClient().Close();
                listener.Stop();
                // Receive runs on a pool thread, so a hang shows up as the 10-second wait below
                // running out.
                Task receive = Task.Run(() => SocketHelper.Receive(client.Client, new byte[1024], 0, 1024, 1));
                // WaitAny returns 0 when the task has ended, or -1 after 10 seconds.
                Assert.Equal(0, Task.WaitAny(new[] { receive }, 10000));
                // A task that threw wraps the exception in an AggregateException, hence
                // InnerException.
                Assert.Equal("Timeout.", receive.Exception.InnerException.Message);
            }
        }
    }
}
