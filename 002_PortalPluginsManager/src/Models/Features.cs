using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using PortalPluginsManager.Utils;

namespace PortalPluginsManager.Models
{
    /// <summary>
    /// The replies to getFeatures and getSchema; "%appVersion%" is replaced by the version when
    /// they are sent.
    /// </summary>
    public static class Features
    {
        /// <summary>
        /// The plugins this program can drive and the requests it answers.
        /// </summary>
        public static string features = new JavaScriptSerializer().Serialize(new Dictionary<string, object>
        {
            { "enrollType", StringConstants.EXT_GET_FEATURES_REQUEST },
            { "version", "%appVersion%" },
            { "plugins", StringConstants.ALL_PLUGINS },
            { "requests", new[] { StringConstants.COMMAND_VALIDATE_ALL, StringConstants.EXT_VALIDATION_REQUEST, StringConstants.EXT_ENROLL_REQUEST, StringConstants.EXT_GET_FEATURES_REQUEST, StringConstants.EXT_GET_SCHEMA_REQUEST } }
        });

        /// <summary>
        /// A JSON schema of the command message: every field of the command model is a string.
        /// </summary>
        public static string schema = new JavaScriptSerializer().Serialize(new Dictionary<string, object>
        {
            { "enrollType", StringConstants.EXT_GET_SCHEMA_REQUEST },
            { "version", "%appVersion%" },
            { "schema", new Dictionary<string, object>
                {
                    { "type", "object" },
                    { "required", new[] { "enrollType" } },
                    { "properties", typeof(command).GetFields().ToDictionary(field => field.Name, field => (object)new Dictionary<string, string> { { "type", "string" } }) }
                }
            }
        });
    }
}
