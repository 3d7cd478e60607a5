/*
 * Serializes dev-mode validation results to a JSON string, either for one requested command or,
 * for the validate-all command, for a fixed list of plugins. Each per-plugin result comes from
 * MessageHelpers.GetJSONValidation called with isDevModeValidationType. The all-plugins case then
 * combines those results with MessageHelpers.GetJSONValidationAll before JavaScriptSerializer
 * turns them into text.
 */
using PortalPluginsManager.Models;
using PortalPluginsManager.Utils;
using System.Web.Script.Serialization;
using static PortalPluginsManager.Utils.PluginHelpers;
using static PortalPluginsManager.Utils.StringConstants;

namespace PortalPluginsManager.Messages
{
    public partial class DevModeMessages
    {
        public static string Validation(string commandEnrollType, string parsed_msg)
        {
            // Only an exact match on the validate-all command takes the aggregate path. Any other
            // value, including null or an unrecognized command, goes unchanged to
            // GetJSONValidation in the else branch.
            if(commandEnrollType == COMMAND_VALIDATE_ALL)
            {
                int i = 0;
                // The array is sized from ALL_PLUGINS but filled by the ten fixed calls below, at
                // indices 0 through 9 in this order. If ALL_PLUGINS is longer than ten, the later
                // slots stay null.
                validateResponse[] validateResponses = new validateResponse[ALL_PLUGINS.Length];
                validateResponse mdeResponse = MessageHelpers.GetJSONValidation(COMMAND_MDE, isDevModeValidationType);
                validateResponses[i] = mdeResponse; i++;

                validateResponse cameraResponse = MessageHelpers.GetJSONValidation(COMMAND_CAMERA, isDevModeValidationType);
                validateResponses[i] = cameraResponse; i++;

                validateResponse printResponse = MessageHelpers.GetJSONValidation(COMMAND_PRINT, isDevModeValidationType);
                validateResponses[i] = printResponse; i++;

                validateResponse omnikeyResponse = MessageHelpers.GetJSONValidation(COMMAND_OMNIKEY, isDevModeValidationType);
                validateResponses[i] = omnikeyResponse; i++;

                validateResponse morphoResponse = MessageHelpers.GetJSONValidation(COMMAND_MORPHO, isDevModeValidationType);
                validateResponses[i] = morphoResponse; i++;

                validateResponse supremaResponse = MessageHelpers.GetJSONValidation(COMMAND_SUPREMA, isDevModeValidationType);
                validateResponses[i] = supremaResponse; i++;

                validateResponse nitgenResponse = MessageHelpers.GetJSONValidation(COMMAND_NITGEN, isDevModeValidationType);
                validateResponses[i] = nitgenResponse; i++;

                validateResponse extensionResponse = MessageHelpers.GetJSONValidation(COMMAND_EXTENSION, isDevModeValidationType);
                validateResponses[i] = extensionResponse; i++;

                validateResponse allavanResponse = MessageHelpers.GetJSONValidation(COMMAND_ALLAVAN, isDevModeValidationType);
                validateResponses[i] = allavanResponse; i++;

                validateResponse controlIdResponse = MessageHelpers.GetJSONValidation(COMMAND_CONTROLID, isDevModeValidationType);
                // This fills the last slot, index 9, so the counter is not advanced again.
                validateResponses[i] = controlIdResponse;

                // The validate-all command string is passed together with the filled array so that
                // GetJSONValidationAll builds a single combined object.
                return new JavaScriptSerializer().Serialize(MessageHelpers.GetJSONValidationAll(commandEnrollType, validateResponses));
            }
            else
            {
                return new JavaScriptSerializer().Serialize(MessageHelpers.GetJSONValidation(commandEnrollType, isDevModeValidationType));
            }
        }
    }
}
