/*
 * Covers Morpho and Idemia fingerprint enrolment. Fingers draws ring-shaped ridge images into the
 * morpho devices folder, lists the images left there, parses reply JSON and splits enrollData into
 * one dictionary per template. MorphoTests sends JSON commands through ProgramRun's Ask and checks
 * the numbering, fingers, formats, data lengths and which images the capture consumed.
 * MorphoWindowTests works in this process instead. Its constructor puts a morpho plugin folder
 * holding Mso_SpUsb.dll in the test base directory, points PORTAL_DEVICES at a fresh temp folder
 * and sets a 5000 ms capture timeout; it then drives the status window and a cancelled capture.
 */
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
using Xunit;
using static PortalPlugins.Tests.Support.UiThread;

namespace PortalPlugins.Tests.Biometrics
{
    /// <summary>
    /// Finger images for the scanner stand-in, and the templates of an enrolment reply.
    /// </summary>
    internal static class Fingers
    {
        /// <summary>
        /// A ridge pattern: rings around (cx, cy), one ridge every period pixels.
        /// </summary>
        public static void Put(string devices, string name, int cx, int cy, double period)
        {
            // The morpho subfolder is created if it is missing; files are named name + .png, so a
            // later Put with the same name replaces the earlier image.
            string folder = Path.Combine(devices, "morpho");
            Directory.CreateDirectory(folder);
            using (var bitmap = new Bitmap(200, 240))
            {
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        // Gray = 128 + 100·sin(2π·r/period), where r is the distance from (cx,
                        // cy), so values stay within 28..228; at r = period the level is back at
                        // 128. A different centre or period gives a different image, and in these
                        // tests a different template.
                        int g = (int)(128 + 100 * Math.Sin(2 * Math.PI * Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy)) / period));
                        bitmap.SetPixel(x, y, Color.FromArgb(g, g, g));
                    }
                bitmap.Save(Path.Combine(folder, name + ".png"));
            }
        }

        public static string[] Left(string devices)
        {
            // Lists the file names still in the morpho folder, sorted, so tests can see which
            // images a capture consumed; the folder must exist or GetFiles throws.
            return Directory.GetFiles(Path.Combine(devices, "morpho")).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        }

        /// <summary>
        /// "Number=1:data=..:finger=..;Number=2:..." as one dictionary per template.
        /// </summary>
        public static List<Dictionary<string, string>> Templates(string enrollData)
        {
            // Empty pieces from the trailing ';' are dropped. Each template splits on ':' into
            // fields and each field on '=' into key and value, so a repeated key makes
            // ToDictionary throw and a field without '=' fails on f[1].
            return enrollData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => t.Split(':').Select(f => f.Split('=')).ToDictionary(f => f[0], f => f[1])).ToList();
        }

        public static Dictionary<string, object> Reply(string json)
        {
            // Values come back as objects, so callers cast enrollData to string.
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
        }
    }

    public class MorphoTests
    {
        /// <summary>
        /// Two images shown with the default command give templates 1 and 2, with UNKNOWN_FINGER,
        /// DEFAULT and PKCOMPV2, and both images are consumed.
        /// </summary>
        [Fact]
        public void DefaultEnrolmentGivesTheTemplatesOfTheTwoFingersShown()
        {
            using (var run = new ProgramRun("morpho"))
            {
                Fingers.Put(run.Devices, "a", 100, 120, 9);
                Fingers.Put(run.Devices, "b", 60, 90, 7);
                var first = Fingers.Templates((string)Fingers.Reply(run.Ask("{'enrollType':'morpho'}"))["enrollData"]);

                Assert.Equal(new[] { "1", "2" }, first.Select(t => t["Number"]));
                Assert.All(first, t => Assert.Equal("UNKNOWN_FINGER", t["finger"]));
                Assert.All(first, t => Assert.Equal("DEFAULT", t["enrollForDeviceType"]));
                Assert.All(first, t => Assert.Equal("PKCOMPV2", t["formatType"]));
                // ForceCompressionPKCOMPV2 is on by default: 170 bytes each.
                Assert.All(first, t => Assert.Equal(340, t["data"].Length));
                // Different images give different templates, and the empty folder shows that the
                // capture took both files.
                Assert.NotEqual(first[0]["data"], first[1]["data"]);
                Assert.Empty(Fingers.Left(run.Devices));

                // The second finger shown again gives its template again; a new finger another one.
                Fingers.Put(run.Devices, "a", 60, 90, 7);
                Fingers.Put(run.Devices, "b", 30, 150, 8);
                var second = Fingers.Templates((string)Fingers.Reply(run.Ask("{'enrollType':'morpho'}"))["enrollData"]);
                // Image a was redrawn with b's first centre (60, 90) and period 7, so its template
                // equals first[1], while b's new pattern gives a new one.
                Assert.Equal(first[1]["data"], second[0]["data"]);
                Assert.NotEqual(first[0]["data"], second[1]["data"]);
                Assert.NotEqual(first[1]["data"], second[1]["data"]);
            }
        }

        /// <summary>
        /// With forced compression off, validation succeeds once an image exists. A wave_left
        /// enrolment then takes the four left-finger images, ignores other.png, and numbers them 4
        /// down to 1 in index, middle, ring, little order.
        /// </summary>
        [Fact]
        public void IdemiaLeftWaveTakesEachFingerFromItsImage()
        {
            // With ForceCompressionPKCOMPV2=false the reply keeps the format and compressed size
            // asked for in the command.
            using (var run = new ProgramRun("Idemia", "ForceCompressionPKCOMPV2=false"))
            {
                Fingers.Put(run.Devices, "LEFT_INDEX", 100, 120, 9);
                // Validation does not consume the image: LEFT_INDEX is still there for the
                // enrolment below.
                Assert.Equal("valid", Fingers.Reply(run.Ask("{'enrollType':'Idemia','validatePlugin':'true'}"))["validatePlugin"]);
                Fingers.Put(run.Devices, "LEFT_LITTLE", 60, 90, 7);
                Fingers.Put(run.Devices, "LEFT_MIDDLE", 20, 200, 8);
                // LEFT_MIDDLE and LEFT_RING share one pattern, so their templates match and only
                // three distinct templates come back.
                Fingers.Put(run.Devices, "LEFT_RING", 20, 200, 8);
                Fingers.Put(run.Devices, "other", 150, 40, 6);
                // The lower-case wave_left comes back as WAVE_LEFT, and compressedSize 120 gives
                // 240 hex characters per template.
                var reply = Fingers.Reply(run.Ask("{'enrollType':'Idemia','enrollForDeviceType':'wave_left','formatType':'ISO_19794_2_FMR','compressed':'true','compressedSize':'120'}"));
                var templates = Fingers.Templates((string)reply["enrollData"]);

                Assert.Equal("Idemia", reply["enrollType"]);
                Assert.Equal(new[] { "4", "3", "2", "1" }, templates.Select(t => t["Number"]));
                Assert.Equal(new[] { "LEFT_INDEX", "LEFT_MIDDLE", "LEFT_RING", "LEFT_LITTLE" }, templates.Select(t => t["finger"]));
                Assert.All(templates, t => Assert.Equal("WAVE_LEFT", t["enrollForDeviceType"]));
                Assert.All(templates, t => Assert.Equal("ISO_19794_2_FMR", t["formatType"]));
                Assert.All(templates, t => Assert.Equal(240, t["data"].Length));
                Assert.Equal(templates[1]["data"], templates[2]["data"]);
                Assert.Equal(3, templates.Select(t => t["data"]).Distinct().Count());
                // Only the four finger images were taken; other.png, which names no left finger,
                // stays.
                Assert.Equal(new[] { "other.png" }, Fingers.Left(run.Devices));
            }
        }

        /// <summary>
        /// A missing scanner, a finger asked of the wrong device type, a poor image and a timeout
        /// all return the validation reply instead of enrollData.
        /// </summary>
        [Fact]
        public void NoScannerMistakesAndAMissingFingerGiveTheValidationReply()
        {
            // A one-second capture timeout keeps the final no-finger case short.
            using (var run = new ProgramRun("morpho", "FingerCaptureTimeoutInMilliseconds=1000"))
            {
                // Compared as a whole string, so the field order and the version text must match
                // exactly.
                string valid = "{\"enrollType\":\"morpho\",\"validatePlugin\":\"valid\",\"version\":\"1.0.0.0\"}";
                // No morpho folder exists yet, so validation says unplugged and an enrolment gets
                // only the validation reply.
                Assert.Equal("unplugged", Fingers.Reply(run.Ask("{'enrollType':'morpho','validatePlugin':'true'}"))["validatePlugin"]);
                Assert.Equal(valid, run.Ask("{'enrollType':'morpho'}"));
                Fingers.Put(run.Devices, "LEFT_THUMB", 100, 120, 9);
                // Once the folder exists with an image in it, validation answers valid.
                Assert.Equal("valid", Fingers.Reply(run.Ask("{'enrollType':'morpho','validatePlugin':'true'}"))["validatePlugin"]);

                // SINGLE needs a finger, and the default device takes none: no capture runs.
                Assert.Equal(valid, run.Ask("{'enrollType':'morpho','enrollForDeviceType':'single'}"));
                // A finger with the default device type is refused the same way; the thumb image
                // is still in the folder, so no capture ran.
                Assert.Equal(valid, run.Ask("{'enrollType':'morpho','finger':'left_thumb'}"));
                Assert.Equal(new[] { "LEFT_THUMB.png" }, Fingers.Left(run.Devices));

                // Too poor a finger (a blank image) and no finger at all (timeout): data=0.
                File.Delete(Path.Combine(run.Devices, "morpho", "LEFT_THUMB.png"));
                // A new Bitmap is all zero, transparent black; it is consumed by the capture yet
                // yields no template.
                new Bitmap(200, 240).Save(Path.Combine(run.Devices, "morpho", "blank.png"));
                Assert.Equal(valid, run.Ask("{'enrollType':'morpho','finger':'LEFT_THUMB','enrollForDeviceType':'SINGLE'}"));
                Assert.Empty(Fingers.Left(run.Devices));
                // The folder is now empty, so the capture waits out the one-second timeout.
                Assert.Equal(valid, run.Ask("{'enrollType':'morpho','finger':'LEFT_THUMB','enrollForDeviceType':'SINGLE'}"));
            }
        }
    }

    /// <summary>
    /// The status window and a cancelled capture, in this process: the plugin folder beside the
    /// program under test, the scanner's input in a folder of the test's own.
    /// </summary>
    [Collection("In-process program")]
    public class MorphoWindowTests : IDisposable
    {
        /// <summary>
        /// Created in the constructor with a copy of Mso_SpUsb.dll and deleted in Dispose.
        /// </summary>
        private readonly string plugin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "morpho");
        private readonly string devices = Path.Combine(Path.GetTempPath(), "portal-devices-" + Guid.NewGuid().ToString("N"));

        public MorphoWindowTests()
        {
            Directory.CreateDirectory(plugin);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mso_SpUsb.dll"), Path.Combine(plugin, "Mso_SpUsb.dll"), true);
            Directory.CreateDirectory(devices);
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", devices);
            // Sets the capture timeout to 5000 ms; CancelledCaptureGivesTheValidationReply
            // measures its cancel against it.
            PortalPluginsManager.Utils.PluginHelpers.setOrGetSettingElseCreateWithDefaults("FingerCaptureTimeoutInMilliseconds", true, "5000");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", null);
            // No existence checks here: the constructor always creates both folders.
            Directory.Delete(plugin, true);
            Directory.Delete(devices, true);
        }

        /// <summary>
        /// An empty devices folder leaves the Sagem buttons off, and two images turn both on. The
        /// default test enrols two templates in MORPHO_NO_PK_FFD, and the CFV170 test enrols one
        /// SINGLE thumb.
        /// </summary>
        [Fact]
        public void LightAndTestButtonsFollowTheScanner()
        {
            Do(() =>
            {
                using (var form = new PortalPluginForm())
                {
                    // Reading Handle creates the window handle without showing the form.
                    IntPtr handle = form.Handle;
                    var test = (Button)Member(form, "TestSagemButton");
                    var testCfv170 = (Button)Member(form, "btnTestSagemCFV170");
                    var text = (TextBox)Member(form, "DevicesTextBox");

                    // As the window's pass: buttons off, then the check turns them on if it finds the scanner.
                    Member(form, "TestSagemButtonEnable", false);
                    // No images yet, so the check leaves the button off.
                    Member(form, "DevicesCheckMORPHO");
                    Assert.False(test.Enabled);
                    Fingers.Put(devices, "a", 100, 120, 9);
                    Fingers.Put(devices, "b", 60, 90, 7);
                    // With two images in the folder the same check enables both Sagem buttons.
                    Member(form, "DevicesCheckMORPHO");
                    Assert.True(test.Enabled);
                    Assert.True(testCfv170.Enabled);

                    // The buttons pass the SDK's format name, MORPHO_NO_PK_FFD.
                    Member(form, "TestSagemButton_Click", test, EventArgs.Empty);
                    // Cutting from "Number=" drops the success message so only template text is
                    // parsed.
                    var templates = Fingers.Templates(text.Text.Substring(text.Text.IndexOf("Number=")));
                    Assert.StartsWith("Sagem Test Device Successful.", text.Text);
                    Assert.Equal(new[] { "1", "2" }, templates.Select(t => t["Number"]));
                    Assert.All(templates, t => Assert.Equal("MORPHO_NO_PK_FFD", t["formatType"]));
                    Assert.NotEqual(templates[0]["data"], templates[1]["data"]);

                    Fingers.Put(devices, "LEFT_THUMB", 100, 120, 9);
                    Member(form, "btnTestSagemCFV170_Click", testCfv170, EventArgs.Empty);
                    var single = Fingers.Templates(text.Text.Substring(text.Text.IndexOf("Number=")))[0];
                    Assert.Equal("LEFT_THUMB", single["finger"]);
                    Assert.Equal("SINGLE", single["enrollForDeviceType"]);
                    // 340 hex characters are 170 bytes, the same as the compressed default.
                    Assert.Equal(340, single["data"].Length);
                }
            });
        }

        /// <summary>
        /// Cancelling the capture window returns the validation reply well before the timeout.
        /// </summary>
        [Fact]
        public void CancelledCaptureGivesTheValidationReply()
        {
            // The folder exists but holds no image, so the capture waits for a finger that never
            // comes.
            Directory.CreateDirectory(Path.Combine(devices, "morpho"));
            DateTime start = DateTime.Now;
            Func<string> reply = Run(() => CommandMessages.Command("morpho", "{\"enrollType\":\"morpho\"}"));
            Form capture = OpenForm(f => f is MorphoCaptureForm);
            Thread.Sleep(300);
            Click(capture, "btnCancel");

            Assert.Equal("valid", Fingers.Reply(reply())["validatePlugin"]);
            // Well before the capture timeout (5 s).
            Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(4));
        }
    }
}
