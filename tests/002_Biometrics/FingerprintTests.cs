using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using PortalPlugins.Tests.Support;
using Xunit;

namespace PortalPlugins.Tests.Biometrics
{
    /// <summary>
    /// The three fingerprint scanners through the WebSocket, each fed the test's own finger images.
    /// </summary>
    public class FingerprintTests
    {
        /// <summary>
        /// A finger as the scanner stand-ins read it: dark ridges, running across or down, on a
        /// light ground; faint ridges give a low quality.
        /// </summary>
        internal static void PutFinger(string folder, string name, bool across, bool faint = false)
        {
            Directory.CreateDirectory(folder);
            using (var bmp = new Bitmap(48, 60))
            using (Graphics g = Graphics.FromImage(bmp))
            using (var pen = new Pen(faint ? Color.FromArgb(100, 100, 100) : Color.Black, 3))
            {
                g.Clear(faint ? Color.FromArgb(170, 170, 170) : Color.White);
                for (int i = 1; i < 60; i += 6)
                    g.DrawLine(pen, across ? 0 : i, across ? i : 0, across ? 48 : i, across ? i : 60);
                bmp.Save(Path.Combine(folder, name), ImageFormat.Png);
            }
        }

        private static string Data(string reply, int number)
        {
            return Regex.Match(reply, "Number=" + number + ":data=([0-9A-F]+)").Groups[1].Value;
        }

        [Fact]
        public void ValidationAndTheNitgenReplyFollowTheScannersPresence()
        {
            using (var run = new ProgramRun("suprema", "nitgen", "controlid"))
            {
                string any = run.Ask("{\"enrollType\":\"any\",\"validatePlugin\":\"true\"}");
                foreach (string device in new[] { "suprema", "nitgen", "controlid" })
                    Assert.Contains("\"enrollType\":\"" + device + "\",\"validatePlugin\":\"unplugged\"", any);
                // No scanner: the code still answers, nitgen with its ten fingers, none enrolled.
                Assert.Equal(10, Regex.Matches(run.Ask("{\"enrollType\":\"nitgen\"}"), ":data=0:templateQuality=0:").Count);
                Assert.Contains("\"validatePlugin\":\"valid\"", run.Ask("{\"enrollType\":\"suprema\"}", timeoutMs: 10000));

                foreach (string device in new[] { "suprema", "nitgen", "controlid" })
                    Directory.CreateDirectory(Path.Combine(run.Devices, device));
                any = run.Ask("{\"enrollType\":\"any\",\"validatePlugin\":\"true\"}");
                foreach (string device in new[] { "suprema", "nitgen", "controlid" })
                    Assert.Contains("\"enrollType\":\"" + device + "\",\"validatePlugin\":\"valid\"", any);
            }
        }

        [Fact]
        public void SupremaAndNitgenEnrolTheFingersPresented()
        {
            using (var run = new ProgramRun("suprema", "nitgen"))
            {
                string suprema = Path.Combine(run.Devices, "suprema");
                PutFinger(suprema, "a.png", across: true);
                PutFinger(suprema, "b.png", across: false);
                // No finger named: two captures, one finger each.
                string reply = run.Ask("{\"enrollType\":\"suprema\"}");
                Assert.Matches("^\\{\"enrollType\":\"suprema\",\"enrollData\":\"Number=1:data=[0-9A-F]{768}:formatType=UFM_TEMPLATE_TYPE_SUPREMA:templateQuality=100:finger=UNKNOWN_FINGER;Number=2:data=[0-9A-F]{768}:", reply);
                Assert.NotEqual(Data(reply, 1), Data(reply, 2));

                // Finger 7 (left index) and an unnamed finger that takes the first free ID.
                string nitgen = Path.Combine(run.Devices, "nitgen");
                PutFinger(nitgen, "7.png", across: true);
                PutFinger(nitgen, "x.png", across: false);
                reply = run.Ask("{\"enrollType\":\"nitgen\"}");
                Assert.Matches("Number=1:data=[0-9A-F]{20,}:templateQuality=0:finger=RIGHT_THUMB;Number=2:data=0:templateQuality=0:finger=RIGHT_INDEX;", reply);
                Assert.Matches("Number=7:data=[0-9A-F]{20,}:templateQuality=0:finger=LEFT_INDEX;", reply);
                Assert.NotEqual(Data(reply, 1), Data(reply, 7));
                // The same image (a.png, the next in turn) gives the same template on either scanner.
                Assert.Contains(Data(reply, 7).Substring(2), Data(run.Ask("{\"enrollType\":\"suprema\",\"finger\":\"right_index\"}"), 7));
            }
        }
    }
}
