using System;
using System.Net;
using System.Web.Script.Serialization;
using PortalPlugins.Tests.Support;
using Xunit;

namespace PortalPlugins.Tests.Core
{
    public class StartTests
    {
        [Fact]
        public void FeaturesAndSchemaAnswerWithTheVersion()
        {
            using (var run = new ProgramRun())
            {
                var features = new JavaScriptSerializer().Deserialize<System.Collections.Generic.Dictionary<string, object>>(run.Ask("{'enrollType':'getFeatures'}"));
                Assert.Equal("1.0.0.0", features["version"]);
                Assert.Contains("omnikey", (System.Collections.ArrayList)features["plugins"] as System.Collections.IEnumerable as object[] ?? ((System.Collections.ArrayList)features["plugins"]).ToArray());
                string schema = run.Ask("{\"enrollType\":\"getSchema\"}", secure: true);
                Assert.Contains("\"tagholderName\":{\"type\":\"string\"}", schema);
            }
        }
    }
}
