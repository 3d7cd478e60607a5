using System.Web.Script.Serialization;
using PortalPluginsExtensionExample;
using Xunit;

namespace PortalPlugins.Tests.ExtensionTests
{
    public class ExtensionTests
    {
        private static extension_response Ask(string json)
        {
            return new JavaScriptSerializer().Deserialize<extension_response>(Extension.pluginMessage(json));
        }

        [Fact]
        public void ValidateAnswersValid()
        {
            var r = Ask("{'type':'validatePlugin','validatePlugin':'true','data':''}");
            Assert.Equal("validatePlugin", r.type);
            Assert.Equal("valid", r.validatePlugin);
        }

        [Fact]
        public void EnrollAnswersFingerCardAndPin()
        {
            var r = Ask("{'type':'enroll','data':''}");
            Assert.Equal("enroll", r.type);
            Assert.Null(r.validatePlugin);
            Assert.Equal(new[] { "finger", "card", "pin" }, System.Array.ConvertAll(r.enrollData, d => d.type));
            Assert.Equal("RIGHT_THUMB", r.enrollData[0].finger);
            Assert.Equal("643764837644", r.enrollData[1].card);
            Assert.Equal("1234", r.enrollData[2].pin);
        }

        [Fact]
        public void AnotherTypeAnswersNotValid()
        {
            var r = Ask("{'type':'something','data':''}");
            Assert.Equal("validatePlugin", r.type);
            Assert.Equal("notvalid", r.validatePlugin);
        }
    }
}
