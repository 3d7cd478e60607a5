/*
 * Starts one program with the example extension for the whole class through the ExtensionRun
 * fixture, and sends it enroll commands over ws or, where marked secure, over wss. Replies are
 * parsed with JavaScriptSerializer, and Validated reduces an "any" reply to each plugin's
 * validation answer. Tests that need other settings or a changed install start their own run, so
 * the shared one stays as started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using PortalPlugins.Tests.Support;
using Xunit;

namespace PortalPlugins.Tests.Core
{
    /// <summary>
    /// The program with the example extension (007) installed and chosen in its settings.
    /// </summary>
    public sealed class ExtensionRun : IDisposable
    {
        /// <summary>
        /// The first entry names the plugin folder and the rest are settings.
        /// AnExtensionWithoutItsLibraryIsNotValid starts a second run from the same list.
        /// </summary>
        public static readonly string[] Extension = { "extension", "Plugin_Extension_Enabled=true", "Plugin_Extension_Name=Example",
            "Plugin_Extension_Assembly_Filename=PortalPluginsExtensionExample", "Plugin_Extension_Assembly_ClassName=Extension",
            "Plugin_Extension_Assembly_Class_MethodName=pluginMessage" };

        /// <summary>
        /// xUnit creates the fixture once for the class, so every test talks to this one running
        /// program until Dispose.
        /// </summary>
        public ProgramRun Run { get; } = new ProgramRun(Extension);

        public void Dispose() { Run.Dispose(); }
    }

    public class StartTests : IClassFixture<ExtensionRun>
    {
        private readonly ProgramRun run;

        public StartTests(ExtensionRun fixture) { run = fixture.Run; }

        private static Dictionary<string, object> Json(string reply)
        {
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(reply);
        }

        /// <summary>
        /// The plugin -> validatePlugin pairs of an "any" reply.
        /// </summary>
        private static Dictionary<string, string> Validated(string reply)
        {
            // JavaScriptSerializer gives JSON arrays as ArrayList and objects as
            // Dictionary<string, object>. ToDictionary throws if two entries share an enrollType.
            return ((ArrayList)Json(reply)["validatedPlugins"]).OfType<Dictionary<string, object>>()
                .ToDictionary(p => (string)p["enrollType"], p => (string)p["validatePlugin"]);
        }

        [Fact]
        public void StartWritesTheDefaultSettings()
        {
            string settings = File.ReadAllText(Path.Combine(run.Dir, "PortalPluginsManager.exe.config"));
            Assert.Contains("<add key=\"IconReloadTime\" value=\"10\" />", settings);
            Assert.Contains("<add key=\"devMode\" value=\"false\" />", settings);
        }

        [Fact]
        public void FeaturesOverWsAndSchemaOverWssAnswerWithTheVersion()
        {
            // The program also accepts single-quoted JSON.
            var features = Json(run.Ask("{'enrollType':'getFeatures'}"));
            Assert.Equal("1.0.0.0", features["version"]);
            Assert.Contains("omnikey", ((ArrayList)features["plugins"]).Cast<string>());
            string schema = run.Ask("{\"enrollType\":\"getSchema\"}", secure: true);
            Assert.Contains("\"tagholderName\":{\"type\":\"string\"}", schema);
            // The schema's version placeholder must be filled in before the schema is sent.
            Assert.DoesNotContain("%appVersion%", schema);
        }

        [Fact]
        public void AnyValidatesEveryPluginByItsInstallOverWsAndWss()
        {
            string reply = run.Ask("{\"enrollType\":\"any\",\"validatePlugin\":\"true\"}");
            Dictionary<string, string> plugins = Validated(reply);
            // Ten plugins are listed. The extension validates because its library is present; the
            // camera does not.
            Assert.Equal(10, plugins.Count);
            Assert.Equal("valid", plugins["extension"]);
            Assert.Equal("notvalid", plugins["camera"]);
            // The wss reply must give the same pairs, and Assert.Equal compares the dictionaries
            // by content.
            Assert.Equal(plugins, Validated(run.Ask("{\"enrollType\":\"any\",\"validatePlugin\":\"true\"}", secure: true)));

            Assert.Contains("\"validatePlugin\":\"notvalid\"", run.Ask("{\"enrollType\":\"print\",\"validatePlugin\":\"true\"}"));
        }

        [Fact]
        public void TheExtensionAnswersValidateAndEnroll()
        {
            Assert.Equal("{\"enrollType\":\"extension\",\"validatePlugin\":\"valid\",\"version\":\"1.0.0.0\"}",
                run.Ask("{'enrollType':'extension','validatePlugin':'true'}"));
            var enroll = Json(run.Ask("{\"enrollType\":\"extension\"}"));
            Assert.Equal("type=finger:data=KJHDVJDSFSJDFOFSOF90847959084343843249:finger=RIGHT_THUMB:templateQuality=45:card=0:pin=0;"
                + "type=card:data=0:finger=UNKNOWN_FINGER:templateQuality=0:card=643764837644:pin=0;"
                + "type=pin:data=0:finger=UNKNOWN_FINGER:templateQuality=0:card=0:pin=1234;", enroll["enrollData"]);

            // Neither a command's tag PIN nor a reply's template reaches the event log.
            run.Ask("{\"enrollType\":\"omnikey\",\"tagPin\":\"86429753\"}");
            string log = ProgramRun.EventLog(run.Dir);
            Assert.DoesNotContain("86429753", log);
            Assert.DoesNotContain("KJHDVJDSFSJDFOFSOF90847959084343843249", log);
        }

        [Fact]
        public void AnUnknownEnrollTypeGetsNoReply()
        {
            // No reply comes, so Ask gives up after 3000 ms with an IOException.
            Assert.ThrowsAny<IOException>(() => run.Ask("{\"enrollType\":\"nothing\"}", timeoutMs: 3000));
        }

        [Fact]
        public void AnExtensionWithoutItsLibraryIsNotValid()
        {
            // A separate run is used so deleting the library leaves the shared run's extension
            // untouched.
            using (var bare = new ProgramRun(ExtensionRun.Extension))
            {
                File.Delete(Path.Combine(bare.Dir, "extension", "PortalPluginsExtensionExample.dll"));
                Assert.Contains("\"validatePlugin\":\"notvalid\"", bare.Ask("{\"enrollType\":\"extension\",\"validatePlugin\":\"true\"}"));
                // Without the library, even a plain enroll answers notvalid.
                Assert.Contains("\"validatePlugin\":\"notvalid\"", bare.Ask("{\"enrollType\":\"extension\"}"));
            }
        }

        [Fact]
        public void DevModeAnswersFromTheSampleData()
        {
            using (var dev = new ProgramRun("devMode=true", "devModeValidationType=unplugged"))
            {
                // In dev mode every plugin answers with the configured validation type.
                Assert.All(Validated(dev.Ask("{\"enrollType\":\"any\",\"validatePlugin\":\"true\"}")).Values, v => Assert.Equal("unplugged", v));
                Assert.Contains("data=11454911064:formatType=14:statusMsg=Success:facilityCode=21848:cardNumber=266840:", dev.Ask("{\"enrollType\":\"omnikey\"}"));
                string wave = (string)Json(dev.Ask("{\"enrollType\":\"morpho\",\"enrollForDeviceType\":\"WAVE_RIGHT\"}"))["enrollData"];
                // Each record starts with "Number=n:". Splitting on ';' and then ':' and cutting
                // off "Number=" leaves n, so "Number=7:..." gives "7".
                Assert.Equal(new[] { "7", "8", "9", "10" }, wave.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split(':')[0].Substring("Number=".Length)));
            }
        }

        [Fact]
        public void ASecondStartReportsThePortsInUseAndExits()
        {
            string dir = Path.Combine(Path.GetTempPath(), "portal-run-" + Guid.NewGuid().ToString("N"));
            // The second start reuses both ports of the running program.
            using (Process second = ProgramRun.Start(dir, "--set PluginManagerWSPort=" + run.WsPort + " --set PluginManagerWSSPort=" + run.WssPort))
            {
                // The user answers the program's message box: its OK button, clicked until the box
                // is gone (the box is placed only just after it appears).
                Process answer = Process.Start(new ProcessStartInfo("bash", "-c \"W=$(xdotool search --sync --name 'Port Error!'); for i in $(seq 20); do xdotool search --name 'Port Error!' >/dev/null || break; " +
                    "eval $(xdotool getwindowgeometry --shell $W); xdotool mousemove $((X+WIDTH/2)) $((Y+HEIGHT-22)) click 1; sleep 0.5; done\"") { UseShellExecute = false });
                // The script must finish within 60 s, and the second program must exit within 30
                // s.
                Assert.True(answer.WaitForExit(60000));
                Assert.True(second.WaitForExit(30000));
                string log = ProgramRun.EventLog(dir);
                // The log names the process holding each port.
                Assert.Contains("Port " + run.WsPort + " is already in use by 'mono", log);
                Assert.Contains("Port " + run.WssPort + " is already in use by 'mono", log);
            }
            // The folder is removed only after the second program has exited.
            Directory.Delete(dir, true);
        }
    }
}
