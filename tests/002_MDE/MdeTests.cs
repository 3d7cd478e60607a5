using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using PortalPlugins.Tests.Support;
using Xunit;

namespace PortalPlugins.Tests.Mde
{
    /// <summary>
    /// The tag reader through the started program: the stand-in reader (stubs/mde/reader.py,
    /// started by stubs/run with the mde plugin) reads the tag file devices/mde/tag.
    /// </summary>
    public class MdeTests
    {
        private const string LowTag = "10 2ABCDEF";
        private const string HighTag = "14 04A1B2C3D4E5F6";

        /// <summary>
        /// Plugs the reader in (its folder) and waits until it announces its serial port; returns
        /// the port.
        /// </summary>
        internal static string Plug(string devices)
        {
            Directory.CreateDirectory(Path.Combine(devices, "mde"));
            string announcement = Path.Combine(devices, "ports", "mde");
            UiThread.WaitFor(() => File.Exists(announcement));
            return File.ReadAllLines(announcement)[0];
        }

        internal static string Number(string hexCode)
        {
            return BigInteger.Parse("0" + hexCode, NumberStyles.HexNumber).ToString();
        }

        /// <summary>
        /// The start of the record the program gives for a tag line "type hexcode".
        /// </summary>
        internal static string Record(string tag, string formatType)
        {
            string[] parts = tag.Split(' ');
            return "Number=" + parts[0] + ":formatType=" + formatType + ":data=" + Number(parts[1]) + ":";
        }

        [Theory]
        [InlineData("true")]
        [InlineData("false")]
        public void MdeReadsTheTagInFrontOfTheReader(string useSerialCommDll)
        {
            using (var run = new ProgramRun("mde", "MDE_Use_SerialCommDll=" + useSerialCommDll, "CardCaptureTimeoutInMilliseconds=3000"))
            {
                Plug(run.Devices);
                string tagFile = Path.Combine(run.Devices, "mde", "tag");

                File.WriteAllText(tagFile, LowTag + "\n");
                Assert.Contains(Record(LowTag, "LOW_TAG"), run.Ask("{\"enrollType\":\"mde\",\"formatType\":\"LOW_TAG\"}"));

                File.WriteAllText(tagFile, HighTag + "\n");
                Assert.Contains(Record(HighTag, "HIGH_TAG"), run.Ask("{\"enrollType\":\"mde\"}"));

                // No tag: the library reports an empty record, the serial reader a validation reply.
                File.Delete(tagFile);
                string noTag = run.Ask("{\"enrollType\":\"mde\"}");
                Assert.Contains(useSerialCommDll == "true" ? "Number=0:formatType=HIGH_TAG:data=0:" : "\"validatePlugin\":\"valid\"", noTag);
            }
        }

        [Fact]
        public void MdeValidationNeedsTheReader()
        {
            using (var run = new ProgramRun("mde"))
            {
                // No reader: the check runs the driver installer of the plugin folder once.
                Assert.Contains("\"validatePlugin\":\"unplugged\"", run.Ask("{\"enrollType\":\"mde\",\"validatePlugin\":\"true\"}"));
                Assert.Contains("/q /sw /se /lm", File.ReadAllText(Path.Combine(run.Dir, "mde", "DPINST.LOG")));
                // Once the installer has run, the missing reader is still told as unplugged.
                Assert.Contains("\"validatePlugin\":\"unplugged\"", run.Ask("{\"enrollType\":\"mde\",\"validatePlugin\":\"true\"}"));

                Plug(run.Devices);
                Assert.Contains("\"validatePlugin\":\"valid\"", run.Ask("{\"enrollType\":\"mde\",\"validatePlugin\":\"true\"}"));
            }
        }
    }
}
