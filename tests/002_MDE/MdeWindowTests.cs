/*
 * Runs the program's MDE code inside the test process against a python reader process, shared by
 * the class through the InProcessReader fixture. The fixture installs the mde plugin folder with
 * its serial library, points PORTAL_DEVICES at a private devices folder and sets a 3000 ms capture
 * timeout. Plug then places a tag written as "type code". Tests read tags through the status
 * window, the context menu, PluginHelpers and the mde command.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using PortalPlugins.Tests.Support;
using PortalPluginsManager;
using PortalPluginsManager.Messages;
using PortalPluginsManager.Models;
using PortalPluginsManager.Utils;
using Xunit;
using static PortalPlugins.Tests.Support.UiThread;

namespace PortalPlugins.Tests.Mde
{
    /// <summary>
    /// The program's MDE code in this process: the mde plugin installed beside the program
    /// assembly, and the stand-in reader serving the tag file of a devices folder of its own.
    /// </summary>
    public sealed class InProcessReader : IDisposable
    {
        private readonly Process reader;
        private readonly string plugin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mde");

        public string Devices { get; } = Path.Combine(Path.GetTempPath(), "portal-mde-" + Guid.NewGuid().ToString("N"));

        public InProcessReader()
        {
            Directory.CreateDirectory(plugin);
            // Copies SerialCommDll.dll from the test output into the plugin folder, overwriting
            // any copy already there.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SerialCommDll.dll"), Path.Combine(plugin, "SerialCommDll.dll"), true);
            Directory.CreateDirectory(Devices);
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", Devices);
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("CardCaptureTimeoutInMilliseconds", true, "3000");
            // The reader script is given the devices folder and serves the mde tag file in it.
            reader = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(ProgramRun.Root, "stubs", "mde", "reader.py") + "\" \"" + Devices + "\"") { UseShellExecute = false });
        }

        /// <summary>
        /// Returns the port that MdeTests.Plug gives for the devices folder, then writes the tag as
        /// one line.
        /// </summary>
        public string Plug(string tag)
        {
            string port = MdeTests.Plug(Devices);
            File.WriteAllText(Path.Combine(Devices, "mde", "tag"), tag + "\n");
            return port;
        }

        public void Dispose()
        {
            // Waiting for exit after the kill means the folders are deleted only once the process
            // is gone.
            reader.Kill();
            reader.WaitForExit();
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", null);
            Directory.Delete(plugin, true);
            Directory.Delete(Devices, true);
        }
    }

    [Collection("In-process program")]
    public class MdeWindowTests : IClassFixture<InProcessReader>
    {
        private readonly InProcessReader reader;

        public MdeWindowTests(InProcessReader reader)
        {
            this.reader = reader;
        }

        private static void Call(object target, string handler)
        {
            Member(target, handler, null, EventArgs.Empty);
        }

        [Fact]
        public void StatusWindowShowsTheReaderAndItsTags()
        {
            Do(() =>
            {
                using (var form = new PortalPluginForm())
                {
                    IntPtr handle = form.Handle;
                    // Each tag is a decimal card type and a hex code; the first code has odd
                    // length, the second even.
                    foreach (string tag in new[] { "10 2ABCDEF", "9 1A2B3C4D" })
                    {
                        string port = reader.Plug(tag);
                        string[] parts = tag.Split(' ');
                        string number = MdeTests.Number(parts[1]);

                        Member(form, "DevicesCheckMDE");
                        // The label must show the port that Plug returned.
                        Assert.Equal("MDE (" + port + ")", Text(form, "MDELabel"));
                        Assert.True(Find<Button>(form, "btnMDETestImprox").Enabled);

                        Call(form, "TestMDEButton_Click");
                        // The test button returns "type:number;0:0", for example 10 with the
                        // number of 2ABCDEF.
                        Assert.Equal("Tag Test Device Successful - Return Value: '" + parts[0] + ":" + number + ";0:0'", Text(form, "DevicesTextBox"));

                        Call(form, "btnMDETestImprox_Click");
                        string typeName = ((PortalCardTypes)int.Parse(parts[0])).ToString();
                        // The type is shown in hex and by its PortalCardTypes name, so 10 shows as
                        // A and 9 as 9.
                        Assert.Contains("Tag Type - " + int.Parse(parts[0]).ToString("X") + ", " + typeName, Text(form, "DevicesTextBox"));
                        // Odd-length codes are shown with a leading zero: 2ABCDEF (7 characters)
                        // shows as 02ABCDEF, while 1A2B3C4D stays as it is.
                        Assert.Contains("Tag Number - " + (parts[1].Length % 2 == 1 ? "0" : "") + parts[1] + ", " + number, Text(form, "DevicesTextBox"));
                    }
                    // The signals file must end with the long beep and green LED line.
                    Assert.EndsWith("long beep, green LED\n", File.ReadAllText(Path.Combine(reader.Devices, "mde", "signals")));

                    File.Delete(Path.Combine(reader.Devices, "mde", "tag"));
                    Call(form, "TestMDEButton_Click");
                    // With the tag file removed, the test button reports that no tag is available.
                    Assert.Equal("No Tag available to read!", Text(form, "DevicesTextBox"));
                }
            });
        }

        [Fact]
        public void ConfigureMdeConfiguresTheReader()
        {
            reader.Plug("10 2ABCDEF");
            string configured = Path.Combine(reader.Devices, "mde", "configured");
            File.Delete(configured);
            // The configured file is deleted first, so only this click can have written it. The
            // context menu is built and clicked on the UI thread.
            Do(() => Call(new ContextMenus(), "configMDE_Click"));
            Assert.Contains("LFtype:LFnumber;HFtype:HFnumber", File.ReadAllText(configured));
        }

        /// <summary>
        /// Codes of other types and lengths, odd ones included, come back as their value both ways.
        /// </summary>
        [Theory]
        [InlineData("5", "1ABCDEF012345")]
        [InlineData("2", "0123456789AB")]
        [InlineData("14", "ABC")]
        public void TheReplyOfEachCardTypeIsParsed(string type, string code)
        {
            reader.Plug(type + " " + code);
            string number = MdeTests.Number(code);

            // The direct read returns the number and the card type.
            Tuple<string, PortalCardTypes> read = PluginHelpers.readTagFromMDEImprox();
            Assert.Equal(number, read.Item1);
            Assert.Equal(int.Parse(type), (int)read.Item2);

            // The setting is turned on before the command and is not reset afterwards.
            PluginHelpers.setOrGetSettingElseCreateWithDefaults("MDE_Use_SerialCommDll", true, "true");
            string both = CommandMessages.Command("mde", "{'enrollType':'mde','formatType':'DUAL'}");
            Assert.Contains(MdeTests.Record(type + " " + code, type == "14" ? "HIGH_TAG" : "LOW_TAG"), both);
            // A DUAL reply holds a low and a high record. Type 14 fills HIGH_TAG and leaves the
            // low record zero; every other type fills LOW_TAG and leaves the high record zero.
            Assert.Contains(type == "14" ? "Number=0:formatType=LOW_TAG:data=0:" : "Number=0:formatType=HIGH_TAG:data=0:", both);
        }

        /// <summary>
        /// A reader that does not answer: the read gives up after the capture timeout, counted in
        /// milliseconds.
        /// </summary>
        [Fact]
        public void ASilentReaderTimesOutInMilliseconds()
        {
            reader.Plug("10 2ABCDEF");
            string silent = Path.Combine(reader.Devices, "ports", "silent");
            // A copy of the mde port is kept under the name silent, so a port still exists but no
            // reader answers on it.
            File.Copy(Path.Combine(reader.Devices, "ports", "mde"), silent);
            try
            {
                Directory.Delete(Path.Combine(reader.Devices, "mde"), true);
                // Deleting the mde folder takes the mde port away, and the wait ensures it is gone
                // before the read.
                WaitFor(() => !File.Exists(Path.Combine(reader.Devices, "ports", "mde")));
                PluginHelpers.setOrGetSettingElseCreateWithDefaults("CardCaptureTimeoutInMilliseconds", true, "1000");

                var watch = Stopwatch.StartNew();
                Assert.Null(PluginHelpers.readTagFromMDEImprox());
                // The lower bound shows the read waited about the 1000 ms timeout, and the upper
                // bound shows it did not take 1000 as seconds.
                Assert.InRange(watch.ElapsedMilliseconds, 900, 5000);
            }
            finally
            {
                // Restores the fixture's 3000 ms timeout for the tests that follow and removes the
                // copied port.
                PluginHelpers.setOrGetSettingElseCreateWithDefaults("CardCaptureTimeoutInMilliseconds", true, "3000");
                File.Delete(silent);
            }
        }
    }
}
