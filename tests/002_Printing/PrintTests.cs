/*
 * Drives the print plugin end to end through the tray program running under Mono. Cups makes a
 * print queue with a unique name through stubs/cups and runs command-line tools. PrintRun starts a
 * ProgramRun with the print and omnikey plugins pointed at that queue and returns WebSocket
 * replies as dictionaries. Cards are plain files: a test drops a file into a printer folder under
 * the run's devices folder, and Ejected reads back what landed in the out folder. xUnit shares one
 * PrintRun across the class, so the out folder keeps every card that earlier tests ejected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using PortalPlugins.Tests.Support;
using Xunit;

namespace PortalPlugins.Tests.Printing
{
    /// <summary>
    /// This machine's print system (stubs/cups): a print queue of its own for each test fixture.
    /// </summary>
    public static class Cups
    {
        public static string NewQueue(string driver = "Card Printer")
        {
            // Eight hex digits from a fresh GUID keep queues made by different fixtures apart,
            // giving a name such as PortalTest3f9a0c1b.
            string queue = "PortalTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The script path and the driver are quoted because either may hold spaces, as the
            // default driver name does.
            Run("bash", "\"" + Path.Combine(ProgramRun.Root, "stubs", "cups") + "\" " + queue + " \"" + driver + "\"");
            return queue;
        }

        /// <summary>
        /// Runs file with args and returns its whole standard output; standard error is not
        /// captured.
        /// </summary>
        public static string Run(string file, string args, string input = null)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true };
            using (Process p = Process.Start(info))
            {
                // Closing standard input after writing tells the child that its input is over, so
                // a tool that reads it, like lp, stops waiting.
                p.StandardInput.Write(input ?? "");
                p.StandardInput.Close();
                // All output is read before WaitForExit, so a child whose output pipe is full is
                // not left blocked while this waits for it to exit.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }

    /// <summary>
    /// The program run with the print plugin, the stand-in printer on its own queue, and the
    /// card-printing stand-in on a free port.
    /// </summary>
    public sealed class PrintRun : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the queue already exists when its
        /// name goes into the settings.
        /// </summary>
        public readonly string Queue = Cups.NewQueue();
        public readonly ProgramRun Run;

        public PrintRun()
        {
            // Arguments holding '=' become settings and the rest become plugins; the card-printing
            // app gets a free port, and the retry and capture waits are set to 2 and 5 seconds.
            Run = new ProgramRun("print", "omnikey", "PrinterName=" + Queue, "OmnikeyName=OMNIKEY Card Reader 0", "PrintingPort=" + ProgramRun.FreePort(),
                "PrintJobRetryInMilliseconds=2000", "CardCaptureTimeoutInMilliseconds=5000");
        }

        /// <summary>
        /// Returns the full path of the named folder under devices/printer and creates it if it is
        /// missing: hopper holds cards to print and out collects ejected ones.
        /// </summary>
        public string Printer(string folder) { return Directory.CreateDirectory(Path.Combine(Run.Devices, "printer", folder)).FullName; }

        public Dictionary<string, object> Ask(string json) { return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Run.Ask(json)); }

        /// <summary>
        /// Each ejected card is the text of one file in out; tests check with Contains because
        /// cards from earlier tests stay there.
        /// </summary>
        public string[] Ejected() { return Directory.GetFiles(Printer("out")).Select(File.ReadAllText).ToArray(); }

        public void Dispose()
        {
            // The program is stopped before its queue is removed.
            Run.Dispose();
            Cups.Run("lpadmin", "-x " + Queue);
        }
    }

    public class PrintTests : IClassFixture<PrintRun>
    {
        private readonly PrintRun print;

        public PrintTests(PrintRun print) { this.print = print; }

        [Fact]
        public void PrintJobPrintsTheHopperCardThroughTheCardPrintingApp()
        {
            // The hopper holds one card file; the first job uses it, which is why the second job
            // below finds the printer empty.
            File.WriteAllText(Path.Combine(print.Printer("hopper"), "a"), "card A");
            var reply = print.Ask("{'enrollType':'print','printType':'PRINT_JOB','masterId':'M42','tagId':'T7','cardId':'C9'}");
            Assert.Equal("success", reply["status"]);
            Assert.Equal("M42", reply["masterId"]);
            Assert.Equal("C9", reply["cardId"]);
            Assert.Equal("0", reply["tagCode"]);
            Assert.Equal("0", reply["tagType"]);
            // The job id is the queue name, a dash and a number, which is how CUPS names jobs.
            Assert.StartsWith(print.Queue + "-", (string)reply["job"]);
            Assert.Contains("card A", print.Ejected());

            // The same request with a new master id; the reply still echoes that id alongside the
            // error.
            reply = print.Ask("{'enrollType':'print','printType':'PRINT_JOB','masterId':'M43','tagId':'T7','cardId':'C9'}");
            Assert.Equal("error - no card in the printer", reply["status"]);
            Assert.Equal("M43", reply["masterId"]);
        }

        [Fact]
        public void CancelJobEjectsTheDockedCard()
        {
            File.WriteAllText(Path.Combine(print.Printer("Station1"), "card"), "card B");
            Assert.Equal("success", print.Ask("{'enrollType':'print','printType':'CANCEL_JOB'}")["status"]);
            Assert.False(File.Exists(Path.Combine(print.Printer("Station1"), "card")));
            Assert.Contains("card B", print.Ejected());
        }

        [Fact]
        public void PrinterIsValidOnlineAndUnpluggedOffline()
        {
            const string validate = "{'enrollType':'print','validatePlugin':'true'}";
            Assert.Equal("valid", print.Ask(validate)["validatePlugin"]);
            // Disabling the queue is what makes the plugin report unplugged.
            Cups.Run("cupsdisable", print.Queue);
            try
            {
                Assert.Equal("unplugged", print.Ask(validate)["validatePlugin"]);
            }
            finally
            {
                // The queue is re-enabled in finally because the class's other tests share it.
                Cups.Run("cupsenable", print.Queue);
            }
        }

        [Fact]
        public void MistakesGetTheErrorReplies()
        {
            // An unknown printType gets only the validation answer, with no status key.
            var reply = print.Ask("{'enrollType':'print','printType':'PRINT_EVERYTHING','masterId':'M1','cardId':'C1'}");
            Assert.Equal("valid", reply["validatePlugin"]);
            Assert.False(reply.ContainsKey("status"));

            // A master id of 0 is refused with its own error status.
            reply = print.Ask("{'enrollType':'print','printType':'PRINT_JOB','masterId':'0','tagId':'T','cardId':'C1'}");
            Assert.Equal("Error : Invalid Master id for card print", reply["status"]);
        }
    }
}
