/*
 * Answers device-validation requests with a JSON status string, for one plugin or for all of them.
 * Validation picks a branch by comparing the command string against each command constant. For a
 * single device, it probes only when PluginHelpers.GetPluginValidation returns VALID for that
 * plugin. Each per-device method runs one DeviceChecks probe or one extension round trip, wraps
 * the result with MessageHelpers.GetJSONValidation and serializes it. Any exception becomes a
 * logged NOT_VALID response. The ALL path skips the gate, probes every device and passes the
 * collected responses to MessageHelpers.GetJSONValidationAll. No state is kept between calls.
 */
using PortalPluginsManager.Utils;
using System;
using System.Diagnostics;
using System.Web.Script.Serialization;

namespace PortalPluginsManager.Messages
{
    /// <summary>
    /// Static helpers only; nothing is cached, so each validation response is built anew for the
    /// request that asked for it.
    /// </summary>
    public class ValidationMessages
    {

        /// <summary>
        /// Matches commandEnrollType with C# string ==, an ordinal, case-sensitive comparison, so
        /// constants must match exactly. Example: COMMAND_SUPREMA whose gate reads VALID runs
        /// Parse_Plugin_SUPREMA_Validation, which serializes the DevicesCheckSUPREMA status. If the
        /// gate reads anything else, the same response shape carries NOT_VALID and no probe runs.
        /// parsed_msg is passed on to the chosen parser.
        /// </summary>
        public static string Validation(String commandEnrollType, String parsed_msg)
        {
            String return_value = "";
            // The ALL request bypasses the GetPluginValidation gate used by every other branch;
            // Parse_Plugin_ALL_Validation probes each device directly.
            if (StringConstants.COMMAND_VALIDATE_ALL == commandEnrollType)
            {
                return_value = Parse_Plugin_ALL_Validation(commandEnrollType, parsed_msg);
            }
            else if (StringConstants.COMMAND_MDE == commandEnrollType)
            {
                // Gate: the device is only probed when this plugin's validation value equals
                // VALID; any other value takes the else branch below.
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_MDE) == StringConstants.VALID)
                {
                    return_value = Parse_Plugin_MDE_Validation(commandEnrollType, parsed_msg);
                }
                else
                {
                    // Built without touching the device, so a failed gate yields NOT_VALID
                    // whatever state the hardware is actually in.
                    var RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    // JavaScriptSerializer writes the public fields of the response object as JSON
                    // keys; the single-device branches all return this same shape.
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            else if (StringConstants.COMMAND_MORPHO == commandEnrollType || StringConstants.COMMAND_IDEMIA == commandEnrollType)
            {
                // MORPHO and IDEMIA share one path, and either plugin's gate reading VALID opens
                // it: COMMAND_IDEMIA with only the MORPHO gate VALID is still probed.
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_MORPHO) == StringConstants.VALID || PluginHelpers.GetPluginValidation(StringConstants.COMMAND_IDEMIA) == StringConstants.VALID)
                {
                    // commandEnrollType is passed unchanged, so the response's enrollType echoes
                    // whichever of the two names was requested, while the probe is
                    // DevicesCheckMORPHO in both cases.
                    return_value = Parse_Plugin_MORPHO_Validation(commandEnrollType, parsed_msg);
                }
                else
                {
                    var RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            else if (StringConstants.COMMAND_NITGEN == commandEnrollType)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_NITGEN) == StringConstants.VALID)
                {
                    return_value = Parse_Plugin_NITGEN_Validation(commandEnrollType, parsed_msg);
                }
                else
                {
                    var RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            else if (StringConstants.COMMAND_SUPREMA == commandEnrollType)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_SUPREMA) == StringConstants.VALID)
                {
                    return_value = Parse_Plugin_SUPREMA_Validation(commandEnrollType, parsed_msg);
                }
                else
                {
                    var RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            else if (StringConstants.COMMAND_PRINT == commandEnrollType)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_PRINT) == StringConstants.VALID)
                {
                    // COMMAND_PRINT is gated under its own name but validated by the FARGO printer
                    // probe.
                    return_value = Parse_Plugin_FARGO_Validation(commandEnrollType, parsed_msg);
                }
                else
                {
                    var RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            else if (StringConstants.COMMAND_OMNIKEY == commandEnrollType)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_OMNIKEY) == StringConstants.VALID)
                {
                    return_value = Parse_Plugin_OMNIKEY_Validation(commandEnrollType, parsed_msg);
                }
                else
                {
                    var RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            else if (StringConstants.COMMAND_EXTENSION == commandEnrollType)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_EXTENSION) == StringConstants.VALID)
                {
                    // This branch does not use DeviceChecks; it asks the loaded extension for its
                    // status through Parse_Plugin_EXTENSION_Validation.
                    return_value = Parse_Plugin_EXTENSION_Validation(commandEnrollType, parsed_msg);
                }
                else
                {
                    var RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            else if (StringConstants.COMMAND_CAMERA == commandEnrollType)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_CAMERA) == StringConstants.VALID)
                {
                    return_value = Parse_Plugin_CAMERA_Validation(commandEnrollType, parsed_msg);
                }
                else
                {
                    var RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            else if (StringConstants.COMMAND_ALLAVAN == commandEnrollType)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_ALLAVAN) == StringConstants.VALID)
                {
                    return_value = Parse_Plugin_ALLAVAN_Validation(commandEnrollType, parsed_msg);
                }
                else
                {
                    var RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            else if (StringConstants.COMMAND_CONTROLID == commandEnrollType)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_CONTROLID) == StringConstants.VALID)
                {
                    return_value = Parse_Plugin_CONTROLID_Validation(commandEnrollType, parsed_msg);
                }
                else
                {
                    var RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            // An unmatched command arrives here with return_value unchanged from its initial "",
            // so the caller receives an empty string rather than a JSON object.
            return return_value;
        }

        /// <summary>
        /// Builds one validateResponse per device in a fixed order: MDE, camera, printer, card
        /// reader, MORPHO, SUPREMA, NITGEN, extension, ALLAVAN, CONTROLID. A failing probe is
        /// logged and recorded as NOT_VALID, and the loop moves on to the next device. The output
        /// therefore always has one entry per probed device.
        /// </summary>
        private static String Parse_Plugin_ALL_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            // Index of the next free slot in RSfinal_array. Each device block writes its response
            // at count and then advances it, so slot order equals probe order: MDE at 0, CONTROLID
            // at 9.
            int count = 0;
            
            Models.validateResponse RSfinalMDE = null;      // CrossMatch MDE
            Models.validateResponse RSfinalCAMERA = null;
            Models.validateResponse RSfinalFARGO = null;
            Models.validateResponse RSfinalOMNIKEY = null; 
            Models.validateResponse RSfinalMORPHO = null;
            Models.validateResponse RSfinalSUPREMA = null;
            Models.validateResponse RSfinalNITGEN = null;
            Models.validateResponse RSfinalEXTENSION = null;
            Models.validateResponse RSfinalALLAVAN = null;
            Models.validateResponse RSfinalCONTROLID = null;
            // Sized from StringConstants.ALL_PLUGINS, not from the ten blocks below, so that
            // constant and the number of blocks must stay in step when a device is added or
            // removed.
            Models.validateResponse[] RSfinal_array = new Models.validateResponse[StringConstants.ALL_PLUGINS.Length];
            try
            {
                // Only the first element of the MDE check's result is used as the status string,
                // the same value Parse_Plugin_MDE_Validation reports.
                RSfinalMDE = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_MDE, DeviceChecks.DevicesCheckMDE(false)[0]);
            }
            catch (Exception ex)
            {
                // Logged at Information severity under this method's name; every later catch in
                // this method follows the same pattern.
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 167, "Parse_Plugin_ALL_Validation");
                RSfinalMDE = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_MDE, StringConstants.NOT_VALID);
            }
            RSfinal_array[count] = RSfinalMDE;
            count++;
            try
            {
                // The camera probe returns its status string directly; there is no indexing as
                // with MDE.
                RSfinalCAMERA = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_CAMERA, DeviceChecks.DevicesCheckCamera());
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 181, "Parse_Plugin_ALL_Validation");
                RSfinalCAMERA = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_CAMERA, StringConstants.NOT_VALID);
            }
            RSfinal_array[count] = RSfinalCAMERA;
            count++;
            try
            {
                // The printer entry is labelled COMMAND_PRINT, matching the enrollType the
                // single-device PRINT branch reports.
                RSfinalFARGO = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_PRINT, DeviceChecks.DevicesCheckFARGO());
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 195, "Parse_Plugin_ALL_Validation");
                RSfinalFARGO = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_PRINT, StringConstants.NOT_VALID);
            }
            RSfinal_array[count] = RSfinalFARGO;
            count++;
            try
            {
                RSfinalOMNIKEY = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_OMNIKEY, DeviceChecks.DevicesCheckOMNIKEY());
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 208, "Parse_Plugin_ALL_Validation");
                RSfinalOMNIKEY = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_OMNIKEY, StringConstants.NOT_VALID);
            }
            RSfinal_array[count] = RSfinalOMNIKEY;
            count++;
            try
            {
                // MORPHO goes through Parse_Plugin_MORPHO_ValidationResponse, which already
                // retries the probe once and falls back to NOT_VALID itself. This catch therefore
                // fires only if that fallback step throws.
                RSfinalMORPHO = Parse_Plugin_MORPHO_ValidationResponse(StringConstants.COMMAND_MORPHO, msg);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 221, "Parse_Plugin_ALL_Validation");
                RSfinalMORPHO = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_MORPHO, StringConstants.NOT_VALID);
            }
            RSfinal_array[count] = RSfinalMORPHO;
            count++;
            try
            {
                RSfinalSUPREMA = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_SUPREMA, DeviceChecks.DevicesCheckSUPREMA());
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 234, "Parse_Plugin_ALL_Validation");
                RSfinalSUPREMA = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_SUPREMA, StringConstants.NOT_VALID);
            }
            RSfinal_array[count] = RSfinalSUPREMA;
            count++;
            try
            {
                RSfinalNITGEN = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_NITGEN, DeviceChecks.DevicesCheckNITGEN());
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 247, "Parse_Plugin_ALL_Validation");
                RSfinalNITGEN = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_NITGEN, StringConstants.NOT_VALID);
            }
            RSfinal_array[count] = RSfinalNITGEN;
            count++;
            try
            {
                // Parse_Plugin_EXTENSION_Validation_state catches its own errors and returns
                // NOT_VALID, so this catch guards only the GetJSONValidation call.
                RSfinalEXTENSION = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_EXTENSION, Parse_Plugin_EXTENSION_Validation_state(StringConstants.COMMAND_EXTENSION));
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 263, "Parse_Plugin_ALL_Validation");
                RSfinalEXTENSION = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_EXTENSION, StringConstants.NOT_VALID);
            }
            RSfinal_array[count] = RSfinalEXTENSION;
            count++;
            try
            {
                RSfinalALLAVAN = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_ALLAVAN, DeviceChecks.DevicesCheckALLAVAN());
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 276, "Parse_Plugin_ALL_Validation");
                RSfinalALLAVAN = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_ALLAVAN, StringConstants.NOT_VALID);
            }
            RSfinal_array[count] = RSfinalALLAVAN;
            count++;
            try
            {
                RSfinalCONTROLID = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_CONTROLID, DeviceChecks.DevicesCheckCONTROLID());
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 288, "Parse_Plugin_ALL_Validation");
                RSfinalCONTROLID = MessageHelpers.GetJSONValidation(StringConstants.COMMAND_CONTROLID, StringConstants.NOT_VALID);
            }
            // Final slot, so count is not advanced afterwards.
            RSfinal_array[count] = RSfinalCONTROLID;

            // MessageHelpers.GetJSONValidationAll combines the ALL command name with the
            // per-device array into the object serialized on the next line as one JSON document.
            var RSfinal_all = MessageHelpers.GetJSONValidationAll(commandEnrollType, RSfinal_array);           
            return_value = new JavaScriptSerializer().Serialize(RSfinal_all);
            return return_value;
        }

        /// <summary>
        /// Single attempt at DevicesCheckCamera. An exception from the probe, the response builder
        /// or the serializer is logged and replaced by a NOT_VALID response, because all three
        /// calls sit inside the try.
        /// </summary>
        private static String Parse_Plugin_CAMERA_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            try
            {
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckCamera());
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 311, "Parse_Plugin_CAMERA_Validation");
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            return return_value;
        }
    
        /// <summary>
        /// Reports the first entry of DevicesCheckMDE(false), the same value the ALL report puts in
        /// slot 0, so both paths agree on MDE.
        /// </summary>
        private static String Parse_Plugin_MDE_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            try
            {
                //Validate
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckMDE(false)[0]);
                // Serialization sits inside the try, so a serializer failure also ends in the
                // NOT_VALID fallback.
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 330, "Parse_Plugin_MDE_Validation");
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            return return_value;
        }

        /// <summary>
        /// Unlike the other parsers, a first failure of DevicesCheckMORPHO is swallowed without
        /// logging and the probe runs a second time. Only a failure of that second attempt is
        /// logged and turned into NOT_VALID.
        /// </summary>
        private static String Parse_Plugin_MORPHO_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            try
            {
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckMORPHO());
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            catch
            {
                // Retry: a probe that throws once and then succeeds yields its normal status and
                // leaves no log entry.
                try
                {
                    //Validate
                    var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckMORPHO());
                    return_value = new JavaScriptSerializer().Serialize(RSfinal);
                }
                catch (Exception ex)
                {
                    PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 358, "Parse_Plugin_MORPHO_Validation");
                    // Reached only after two failed attempts. If this call or the serializer
                    // throws, the exception leaves the method.
                    Models.validateResponse RSfinalR = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    return_value = new JavaScriptSerializer().Serialize(RSfinalR);
                }
            }
            return return_value;
        }

        /// <summary>
        /// Same two-attempt logic as Parse_Plugin_MORPHO_Validation, but returns the
        /// validateResponse object unserialized so that Parse_Plugin_ALL_Validation can store it in
        /// its array.
        /// </summary>
        private static Models.validateResponse Parse_Plugin_MORPHO_ValidationResponse(String commandEnrollType, String msg)
        {
            Models.validateResponse return_value;
            try
            {
                return_value = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckMORPHO());
            }
            catch
            {
                try
                {
                    //Validate
                    return_value = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckMORPHO());
                }
                catch (Exception ex)
                {
                    PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 384, "Parse_Plugin_MORPHO_ValidationResponse");
                    // After two failed attempts the object carries NOT_VALID. If this call itself
                    // throws, the exception propagates to the caller.
                    return_value = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                }
            }
            return return_value;
        }

        /// <summary>
        /// One attempt at DevicesCheckNITGEN; an exception from the probe or the serializer becomes
        /// a logged NOT_VALID response.
        /// </summary>
        private static String Parse_Plugin_NITGEN_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            try
            {
                //Validate
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckNITGEN());
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 403, "Parse_Plugin_NITGEN_Validation");
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            return return_value;
        }

        /// <summary>
        /// Same single-attempt pattern for SUPREMA; the catch produces the identical response
        /// shape, with NOT_VALID as the status.
        /// </summary>
        private static String Parse_Plugin_SUPREMA_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            try
            {
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckSUPREMA());
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 422, "Parse_Plugin_SUPREMA_Validation");
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            return return_value;
        }

        /// <summary>
        /// Reached for COMMAND_PRINT, so commandEnrollType carries the PRINT name into the response
        /// while the check itself is DevicesCheckFARGO.
        /// </summary>
        private static String Parse_Plugin_FARGO_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            try
            {
                //Printer validation
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckFARGO());
                
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 441, "Parse_Plugin_FARGO_Validation");
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);

                //salida
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            return return_value;
        }

        /// <summary>
        /// OMNIKEY status from DevicesCheckOMNIKEY under the requested command name, with one
        /// attempt and a logged NOT_VALID on any exception.
        /// </summary>
        private static String Parse_Plugin_OMNIKEY_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            try
            {
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckOMNIKEY());

                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 460, "Parse_Plugin_OMNIKEY_Validation");
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);

                //salida
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            return return_value;
        }

        /// <summary>
        /// Round trip to the extension: builds an extension_command and serializes it to JSON.
        /// PluginHelpers.loadExtensionAndExecute runs it, the JSON reply is parsed into
        /// extension_response, and its validatePlugin value becomes the reported status. Any
        /// exception along that chain ends in a logged NOT_VALID response.
        /// </summary>
        private static String Parse_Plugin_EXTENSION_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            try
            {
                //Asignamos el comando
                Models.extension_command command = new Models.extension_command();
                // The command is tagged as a validation request, with validatePlugin set to TRUE.
                command.type = StringConstants.EXT_VALIDATION_REQUEST;
                command.validatePlugin = StringConstants.TRUE;
                // data comes from the Plugin_Extension_Custom_Enroll_Data setting.
                // Parse_Plugin_EXTENSION_Validation_state builds an identical command, so a change
                // here must be mirrored there.
                command.data = PluginHelpers.setOrGetSettingElseCreateWithDefaults(
                        "Plugin_Extension_Custom_Enroll_Data", false, null);


                string json_command = new JavaScriptSerializer().Serialize(command);
                string json_return = PluginHelpers.loadExtensionAndExecute(json_command);
                // The reply must deserialize into extension_response. A null result or a null
                // validatePlugin throws a NullReferenceException on the next step and takes the
                // NOT_VALID path.
                Models.extension_response extensionResponse = ParseHelpers.ParseSingleJSON<Models.extension_response>(json_return);

                //Validate
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, extensionResponse.validatePlugin.ToString());
                // The status passed above is whatever validatePlugin.ToString() produced, handed
                // to GetJSONValidation as text.
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 489, "Parse_Plugin_EXTENSION_Validation");
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }

            return return_value;
        }

        /// <summary>
        /// Public variant that returns only the extension's status string instead of serialized
        /// JSON; Parse_Plugin_ALL_Validation wraps it in a response itself.
        /// </summary>
        public static String Parse_Plugin_EXTENSION_Validation_state(String commandEnrollType)
        {
            // Preset to NOT_VALID so the catch block need not assign anything; this default is
            // what callers get after any failure.
            String return_value = StringConstants.NOT_VALID;
            try
            {
                //Asignamos el comando
                Models.extension_command command = new Models.extension_command();
                command.type = StringConstants.EXT_VALIDATION_REQUEST;
                command.validatePlugin = StringConstants.TRUE;
                command.data = PluginHelpers.setOrGetSettingElseCreateWithDefaults(
                        "Plugin_Extension_Custom_Enroll_Data", false, null);

                string json_command = new JavaScriptSerializer().Serialize(command);
                string json_return = PluginHelpers.loadExtensionAndExecute(json_command);
                Models.extension_response extensionResponse = ParseHelpers.ParseSingleJSON<Models.extension_response>(json_return);

                // Overwrites the default only when the whole round trip succeeded.
                return_value = extensionResponse.validatePlugin.ToString();
            }
            catch (Exception ex)
            {
                // Logs and does not rethrow, so the method returns the NOT_VALID it started with.
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 515, "Parse_Plugin_EXTENSION_Validation_state");
            }

            return return_value;
        }

        /// <summary>
        /// Reports the ALLAVAN status as JSON. On an exception it logs and reports NOT_VALID.
        /// </summary>
        private static String Parse_Plugin_ALLAVAN_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            try
            {
                //Validate
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckALLAVAN());
                // As in the other parsers, serialization is inside the try and shares its
                // fallback.
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 532, "Parse_Plugin_ALLAVAN_Validation");
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            return return_value;
        }


        /// <summary>
        /// Same single-attempt pattern for CONTROLID. The same probe also fills the last slot of
        /// the ALL report.
        /// </summary>
        private static String Parse_Plugin_CONTROLID_Validation(String commandEnrollType, String msg)
        {
            String return_value = "";
            try
            {
                //Validate
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, DeviceChecks.DevicesCheckCONTROLID());
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            catch (Exception ex)
            {
                
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 550, "Parse_Plugin_CONTROLID_Validation");
                var RSfinal = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                return_value = new JavaScriptSerializer().Serialize(RSfinal);
            }
            return return_value;
        }
    }
}
