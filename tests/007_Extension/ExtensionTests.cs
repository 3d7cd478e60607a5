/*
 * Calls the example extension's static pluginMessage directly with a JSON string and reads its
 * JSON reply as an extension_response. A validation request answers valid; any other type answers
 * with type validatePlugin and notvalid.
 */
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
        public void AValidationWithoutDataAnswersValid()
        {
            Assert.Equal("valid", Ask("{'type':'validatePlugin','validatePlugin':'true'}").validatePlugin);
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
