/*
 * Turns one parsed JSON command from the portal into a JSON reply string for the device plugin it
 * names. Command compares the command type with the StringConstants command names and checks that
 * the matching plugin validates. It then hands the raw message to one private handler per device;
 * an unknown type gets an empty string back. Each handler reads its options with
 * ParseHelpers.ParseSingleJSON<command>, fills gaps with defaults or stored settings, calls a
 * PluginHelpers device routine and packs the result as semicolon-ended entries of colon-separated
 * key=value pairs, which MessageHelpers.GetEnrollData wraps before JavaScriptSerializer turns it
 * into JSON. Every handler Command calls catches its own exceptions, logs the message and answers
 * with a MessageHelpers.GetJSONValidation reply instead.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Web.Script.Serialization;
using PortalPluginsManager.biometrics.morpho;
using PortalPluginsManager.HID;
using PortalPluginsManager.language;
using PortalPluginsManager.Models;
using PortalPluginsManager.Utils;

namespace PortalPluginsManager.Messages
{
    /// <summary>
    /// All members are static and the class holds no fields, so each call works only from its
    /// arguments, stored plugin settings and the attached devices; Command is the only public
    /// method.
    /// </summary>
    public class CommandMessages
    {
        /// <summary>
        /// Returns the serialized reply for commandEnrollType and passes parsed_msg on untouched to
        /// the chosen handler. Every branch has the same shape: the handler runs only when
        /// GetPluginValidation for that plugin equals StringConstants.VALID, otherwise the reply is
        /// a validation reply built with StringConstants.NOT_VALID and the requested type.
        /// </summary>
        public static string Command(string commandEnrollType, string parsed_msg)
        {
            // Only the command type is written to the event log: the body can carry a tag PIN or
            // template data.
            PluginHelpers.LogException(Translations.PluginManager, "Command Type: " + commandEnrollType, EventLogEntryType.Information,17,"Command");
            
            // Stays empty when no branch matches. The comparisons below are exact, case-sensitive
            // string equality, so a type differing only in letter case or spacing from every
            // command name returns this empty string.
            string msg = "";

            if (commandEnrollType == StringConstants.COMMAND_MDE)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_MDE) == StringConstants.VALID)
                {
                    msg = Parse_Plugin_MDE_Message(commandEnrollType, parsed_msg);
                }
                else
                {
                    validateResponse res = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    msg = new JavaScriptSerializer().Serialize(res);
                }
            }
            else if (commandEnrollType == StringConstants.COMMAND_MORPHO || commandEnrollType == StringConstants.COMMAND_IDEMIA)
            {
                // MORPHO and IDEMIA requests share one handler, and either plugin passing its
                // check is enough: an IDEMIA request runs even when only the MORPHO plugin
                // validates, and the reverse. The handler still gets the original type string, so
                // its reply carries the type as it was requested.
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_MORPHO) == StringConstants.VALID || PluginHelpers.GetPluginValidation(StringConstants.COMMAND_IDEMIA) == StringConstants.VALID)
                {
                    msg = Parse_Plugin_MORPHO_Message(commandEnrollType, parsed_msg);
                }
                else
                {
                    validateResponse res = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    msg = new JavaScriptSerializer().Serialize(res);
                }
            }
            else if (commandEnrollType == StringConstants.COMMAND_NITGEN)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_NITGEN) == StringConstants.VALID)
                {
                    msg = Parse_Plugin_NITGEN_Message(commandEnrollType, parsed_msg);
                }
                else
                {
                    validateResponse res = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    msg = new JavaScriptSerializer().Serialize(res);
                }
            }
            else if (commandEnrollType == StringConstants.COMMAND_SUPREMA)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_SUPREMA) == StringConstants.VALID)
                {
                    msg = Parse_Plugin_SUPREMA_Message(commandEnrollType, parsed_msg);
                }
                else
                {
                    validateResponse res = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    msg = new JavaScriptSerializer().Serialize(res);
                }
            }
            else if (commandEnrollType == StringConstants.COMMAND_PRINT)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_PRINT) == StringConstants.VALID)
                {
                    msg = Parse_Plugin_PRINT_Message(commandEnrollType, parsed_msg);
                }
                else
                {
                    validateResponse res = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    msg = new JavaScriptSerializer().Serialize(res);
                }
            }
            else if (commandEnrollType == StringConstants.COMMAND_OMNIKEY)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_OMNIKEY) == StringConstants.VALID)
                {
                    msg = Parse_Plugin_OMNIKEY_Message(commandEnrollType, parsed_msg);
                }
                else
                {
                    validateResponse res = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    msg = new JavaScriptSerializer().Serialize(res);
                }
            }
            else if (commandEnrollType == StringConstants.COMMAND_EXTENSION)
            {
                // The extension needs a second gate besides validation, the
                // Plugin_Extension_Enabled setting. Convert.ToBoolean accepts only true or false
                // text in any letter case and turns null into false; any other stored text throws
                // a FormatException here, and since Command has no try block that exception leaves
                // this method.
                bool extensionEnabled = Convert.ToBoolean(PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Enabled", false));
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_EXTENSION) == StringConstants.VALID && extensionEnabled)
                {
                    msg = Parse_Plugin_EXTENSION_Message(commandEnrollType, parsed_msg);
                }
                else
                {
                    validateResponse res = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    msg = new JavaScriptSerializer().Serialize(res);
                }
            }
            else if (commandEnrollType == StringConstants.COMMAND_CAMERA)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_CAMERA) == StringConstants.VALID)
                {
                    msg = Parse_Plugin_CAMERA_Message(commandEnrollType, parsed_msg);
                }
                else
                {
                    validateResponse res = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    msg = new JavaScriptSerializer().Serialize(res);
                }
            }
            else if (commandEnrollType == StringConstants.COMMAND_ALLAVAN)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_ALLAVAN) == StringConstants.VALID)
                {
                    msg = Parse_Plugin_ALLAVAN_Message(commandEnrollType, parsed_msg);
                }
                else
                {
                    validateResponse res = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    msg = new JavaScriptSerializer().Serialize(res);
                }
            }
            else if (commandEnrollType == StringConstants.COMMAND_CONTROLID)
            {
                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_CONTROLID) == StringConstants.VALID)
                {
                    msg = Parse_Plugin_CONTROLID_Message(commandEnrollType, parsed_msg);
                }
                else
                {
                    validateResponse res = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.NOT_VALID);
                    msg = new JavaScriptSerializer().Serialize(res);
                }
            }
            
            // The string goes back exactly as the handler produced it; Command adds no wrapping of
            // its own.
            return msg;
        }

        //PLUGIN CAMERA 
        private static string Parse_Plugin_CAMERA_Message(string commandEnrollType, string msg)
        {
            // Takes no options from msg: the image comes straight from PluginHelpers.captureImage,
            // and its result string becomes the enroll data unchanged. Any exception from the
            // capture or the wrapping is logged and answered with the validation reply built from
            // StringConstants.VALID, the same fallback every handler below uses.
            string returnMessage = "";

            try
            {
                string imageResponse = PluginHelpers.captureImage();

                response resp = MessageHelpers.GetEnrollData(commandEnrollType, imageResponse);

                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }
            catch (Exception ex)
            {
                // Only the current time text and the exception message are logged; the exception
                // type and stack trace are not passed on.
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information,160,"Parse_Plugin_CAMERA_Message");
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }

            return returnMessage;
        }

        //Compiled Plugin EXTENSION 
        private static string Parse_Plugin_EXTENSION_Message(string commandEnrollType, string msg)
        {
            // Builds an extension_command from the request and a stored setting, hands it as JSON
            // to the extension run by PluginHelpers.loadExtensionAndExecute, and reshapes the
            // extension's enrollData list into the same entry string the other handlers produce.
            string returnMessage = "";
            // The Plugin_Extension_Custom_Enroll_Data setting is forwarded unchanged as the data
            // field. The request's type defaults to StringConstants.EXT_ENROLL_REQUEST when
            // missing, and enroll is always StringConstants.TRUE.
            try
            {
                //check for custom message data
                string extensionEnrollData = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Custom_Enroll_Data", false);

                //validate incoming message
                string commandMsgType = ParseHelpers.ParseSingleJSON<command>(msg).type == null ? StringConstants.EXT_ENROLL_REQUEST : ParseHelpers.ParseSingleJSON<command>(msg).type.ToString();

                //create new message for plugin call
                extension_command extCmd = new extension_command()
                {
                    type = commandMsgType,
                    enroll = StringConstants.TRUE,
                    data = extensionEnrollData
                };

                //load the extension dll and execute
                string extRespJson = new JavaScriptSerializer().Serialize(extCmd);
                // The extension receives one JSON string and must answer with JSON that
                // ParseSingleJSON<extension_response> can read. A reply without an enrollData
                // list, or with an entry whose type, data, finger, templateQuality, card or pin is
                // null, throws in the loop or on a ToString call below and ends in the catch.
                String extResponse = PluginHelpers.loadExtensionAndExecute(extRespJson);
                
                //build response
                System.Text.StringBuilder sb = new System.Text.StringBuilder("");
                // check for standard plugin response header of data
                var enrollData = ParseHelpers.ParseSingleJSON<extension_response>(extResponse).enrollData;
                // entryIndex advances in step with the foreach, so enrollData[entryIndex] is
                // always the same element as item; the list type has to support indexing for this
                // to compile.
                var entryIndex = 0;
                foreach (var item in enrollData)
                {
                    var type = enrollData[entryIndex].type.ToString();
                    var data = enrollData[entryIndex].data.ToString();
                    var finger = enrollData[entryIndex].finger.ToString();
                    var templateQuality = enrollData[entryIndex].templateQuality.ToString();
                    var card = enrollData[entryIndex].card.ToString();
                    var pin = enrollData[entryIndex].pin.ToString();

                    // Example: an entry with type FP, data ABC, finger 1, templateQuality 80, card
                    // 123 and pin 0 appends
                    // type=FP:data=ABC:finger=1:templateQuality=80:card=123:pin=0; and the next
                    // entry follows directly. An empty enrollData list passes an empty string to
                    // GetEnrollData.
                    sb.Append("type=" + type + ":data=" + data + ":finger=" + finger + ":templateQuality=" + templateQuality + ":card=" + card + ":pin=" + pin + ";");
                    entryIndex++;
                }

                //populate response from extension into our typical response
                response resp = MessageHelpers.GetEnrollData(commandEnrollType, sb.ToString());
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }
            catch(Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 212, "Parse_Plugin_EXTENSION_Message");
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }

            return returnMessage;
        }

        //Elatec TWN3 and TWN4 MDE capture  beta in dev
        private static string Parse_Plugin_MDE_Message(string commandEnrollType, string msg)
        {
            // Reads one tag from the MDE reader through one of two libraries, chosen by the
            // MDE_Use_SerialCommDll setting, and reports it as LOW_TAG and/or HIGH_TAG entries.
            // Each entry carries the tag type under Number, the tag number under data, and that
            // number's hex and bit texts from HidUtils.
            string returnMessage = "";

            try
            {
                // formatType defaults to HIGH_TAG and is parsed case-sensitively into
                // MDEFormatEnum before any reader is touched. A name outside that enum therefore
                // throws and yields the validation reply, even on the Improx path, which never
                // looks at formatEnum.
                string formatType = ParseHelpers.ParseSingleJSON<command>(msg).formatType == null ? MDEFormatEnum.HIGH_TAG.ToString() : ParseHelpers.ParseSingleJSON<command>(msg).formatType.ToString();
                int formatEnum = (int)Enum.Parse(typeof(MDEFormatEnum), formatType);

                // Convert.ToBoolean on the stored text picks the SerialCommDll path only for true
                // in any letter case. False or null takes the Improx path, and any other text
                // throws into the catch.
                if (Convert.ToBoolean(PluginHelpers.setOrGetSettingElseCreateWithDefaults("MDE_Use_SerialCommDll", false)) == true) //SerialCommDll
                {
                    // The portal path for MDE is set as the DLL search directory first, so
                    // LoadLibrary can resolve SerialCommDll.dll and its dependencies from there.
                    // If this call fails, nothing is read and the reply is the validation reply of
                    // the catch below.
                    bool SetDllDirectoryResult = DLLImportHelper.SetDllDirectory(PluginHelpers.GetPortalPath(StringConstants.COMMAND_MDE));
                    if (SetDllDirectoryResult == true)
                    {
                        IntPtr ptrSerial = DLLImportHelper.LoadLibrary(@"SerialCommDll.dll");
                        // A failed load is logged, and the reply is that validation reply too.
                        if (ptrSerial == IntPtr.Zero)
                        {
                            PluginHelpers.LogException(DateTime.Now.ToString(), "P/Invoke marshal failed with Error - " + System.Runtime.InteropServices.Marshal.GetLastWin32Error().ToString(), EventLogEntryType.Information, 241, "Parse_Plugin_MDE_Message");
                            // The same validation reply as the catch, built here directly because
                            // a failed load raises no exception of its own.
                            returnMessage = new JavaScriptSerializer().Serialize(MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID));
                        }
                        else
                        {
                            // The native read returns a pointer to an ANSI string, which is copied
                            // into val. readtagType with index 0 takes the low-frequency part of
                            // val and index 1 the high-frequency part; returntagNumber and
                            // returntagType then give the number and type for each part.
                            IntPtr ptrString = PluginHelpers.readTagFromMDE();
                            String val = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptrString);

                            string numberLF = PluginHelpers.returntagNumber(PluginHelpers.readtagType(val, 0));
                            string typeLF = PluginHelpers.returntagType(PluginHelpers.readtagType(val, 0));
                            string numberHF = PluginHelpers.returntagNumber(PluginHelpers.readtagType(val, 1));
                            string typeHF = PluginHelpers.returntagType(PluginHelpers.readtagType(val, 1));
                            // For each number, getNumberHexValue gives the hex text and
                            // getNumberHexBits turns that hex into the bit text; the
                            // high-frequency number's results go to typeNumberRawHex and
                            // typeNumberRawBits. All eight values are computed before the format
                            // is checked.
                            string numberRawHex = HidUtils.getNumberHexValue(numberLF);
                            string numberRawBits = HidUtils.getNumberHexBits(numberRawHex);
                            string typeNumberRawHex = HidUtils.getNumberHexValue(numberHF);
                            string typeNumberRawBits = HidUtils.getNumberHexBits(typeNumberRawHex);

                            // DUAL reports both entries in one string, LF first. Example with
                            // typeLF 1, numberLF 100, typeHF 2 and numberHF 200:
                            // Number=1:formatType=LOW_TAG:data=100:rawHex=…:rawBits=…;Number=2:formatType=HIGH_TAG:data=200:rawHex=…:rawBits=…;
                            // with the HidUtils texts in place of the dots. When val is null or
                            // empty, nothing is built and returnMessage stays empty.
                            if (formatEnum == (int)MDEFormatEnum.DUAL) 
                            {
                                if (!string.IsNullOrEmpty(val))
                                {
                                    response resp = MessageHelpers.GetEnrollData(commandEnrollType, "Number=" + typeLF + ":formatType=LOW_TAG:data=" + numberLF + ":rawHex=" + numberRawHex + ":rawBits=" + numberRawBits + ";Number=" + typeHF + ":formatType=HIGH_TAG:data=" + numberHF + ":rawHex=" + typeNumberRawHex + ":rawBits=" + typeNumberRawBits + ";");
                                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                                }
                            }
                            else if (formatEnum == (int)MDEFormatEnum.LOW_TAG)
                            {
                                // LOW_TAG checks only the low-frequency part of val. When that
                                // part is empty the entry is still sent, with data, rawHex and
                                // rawBits set to 0 and Number set to whatever typeLF came out as.
                                if (!string.IsNullOrEmpty(PluginHelpers.readtagType(val, 0)))
                                {
                                    response resp = MessageHelpers.GetEnrollData(commandEnrollType, "Number=" + typeLF + ":formatType=LOW_TAG:data=" + numberLF + ":rawHex=" + numberRawHex + ":rawBits=" + numberRawBits + ";");
                                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                                }
                                else
                                {
                                    response resp = MessageHelpers.GetEnrollData(commandEnrollType, "Number=" + typeLF + ":formatType=LOW_TAG:data=0:rawHex=0:rawBits=0;");
                                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                                }

                            }
                            else if (formatEnum == (int)MDEFormatEnum.HIGH_TAG)
                            {
                                // HIGH_TAG mirrors LOW_TAG with readtagType index 1, so a missing
                                // high-frequency part is reported as data=0:rawHex=0:rawBits=0
                                // rather than as a validation reply. A formatEnum matching none of
                                // the three formats leaves returnMessage empty.
                                if (!string.IsNullOrEmpty(PluginHelpers.readtagType(val, 1)))
                                {
                                    response resp = MessageHelpers.GetEnrollData(commandEnrollType, "Number=" + typeHF + ":formatType=HIGH_TAG:data=" + numberHF + ":rawHex=" + typeNumberRawHex + ":rawBits=" + typeNumberRawBits + ";");
                                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                                }
                                else
                                {
                                    response resp = MessageHelpers.GetEnrollData(commandEnrollType, "Number=" + typeHF + ":formatType=HIGH_TAG:data=0:rawHex=0:rawBits=0;");
                                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when SetDllDirectory returns false. Unlike the failed-load
                        // branch above, nothing is logged before the validation reply.
                        returnMessage = new JavaScriptSerializer().Serialize(MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID));
                    }
                }
                else //Improx DLL
                {
                    // The Improx read returns the tag number with its PortalCardTypes, or null
                    // when it yields no result; null is answered with the validation reply below.
                    Tuple<string, PortalCardTypes> readResults = PluginHelpers.readTagFromMDEImprox();

                    string numberLF = "";
                    string typeLF = "";
                    string numberHF = "";
                    string typeHF = "";
                    string numberRawHex = "";
                    string numberRawBits = "";
                    string typeNumberRawHex = "";
                    string typeNumberRawBits = "";

                    if (readResults != null)
                    {
                        // The card type decides the entry: GENERAL_13_56_MHZ is reported as one
                        // HIGH_TAG entry and every other type as one LOW_TAG entry. This path
                        // never produces DUAL output, whatever formatType asked for.
                        if (readResults.Item2 != PortalCardTypes.GENERAL_13_56_MHZ)
                        {
                            numberLF = readResults.Item1;
                            // Parsing Item2's own name back into PortalCardTypes gives Item2
                            // again, so typeLF is simply the enum's integer value as text, and
                            // that number becomes the Number field.
                            typeLF = ((int)Enum.Parse(typeof(PortalCardTypes), readResults.Item2.ToString())).ToString();
                            numberRawHex = HidUtils.getNumberHexValue(numberLF);
                            numberRawBits = HidUtils.getNumberHexBits(numberRawHex);

                            response resp = MessageHelpers.GetEnrollData(commandEnrollType, "Number=" + typeLF + ":formatType=LOW_TAG:data=" + numberLF + ":rawHex=" + numberRawHex + ":rawBits=" + numberRawBits + ";");
                            returnMessage = new JavaScriptSerializer().Serialize(resp);
                        }
                        else
                        {
                            numberHF = readResults.Item1;
                            typeHF = ((int)Enum.Parse(typeof(PortalCardTypes), readResults.Item2.ToString())).ToString();
                            typeNumberRawHex = HidUtils.getNumberHexValue(numberHF);
                            typeNumberRawBits = HidUtils.getNumberHexBits(typeNumberRawHex);

                            response resp = MessageHelpers.GetEnrollData(commandEnrollType, "Number=" + typeHF + ":formatType=HIGH_TAG:data=" + numberHF + ":rawHex=" + typeNumberRawHex + ":rawBits=" + typeNumberRawBits + ";");
                            returnMessage = new JavaScriptSerializer().Serialize(resp);
                        }
                    }
                    else
                    {
                        validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                        returnMessage = new JavaScriptSerializer().Serialize(resp);
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 361, "Parse_Plugin_MDE_Message");
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }

            return returnMessage;
        }

        //Morpho MBI 
        private static string Parse_Plugin_MORPHO_Message(string commandEnrollType, string msg)
        {
            // Collects the enrollment options from the request, applies the plugin's forced
            // settings on top, and calls PluginHelpers.enrollMorpho at most once. Each option is
            // fetched through a fresh ParseSingleJSON call on msg, and a field missing from the
            // request takes the default beside it.
            string returnMessage = "";

            try
            {
                string enrollResp = "";

                //enroll defaults
                string type = ParseHelpers.ParseSingleJSON<command>(msg).formatType == null ? MorphoFormatEnum.PKCOMPV2.ToString() : ParseHelpers.ParseSingleJSON<command>(msg).formatType.ToString();
                // Defaults when a field is null: formatType PKCOMPV2, consolidate true,
                // qualityThreshold 50, coderAlgorithm V10, juvenileMode false,
                // acceptBadQualityEnrollment false, compressedSize 170. The Convert calls reject
                // text that is not numeric or boolean; for example a qualityThreshold of high
                // throws a FormatException and ends in the catch.
                bool consolidate = ParseHelpers.ParseSingleJSON<command>(msg).consolidate == null ? true : Convert.ToBoolean(ParseHelpers.ParseSingleJSON<command>(msg).consolidate);
                int quality = ParseHelpers.ParseSingleJSON<command>(msg).qualityThreshold == null ? 50 : Convert.ToInt32(ParseHelpers.ParseSingleJSON<command>(msg).qualityThreshold);
                string coderType = ParseHelpers.ParseSingleJSON<command>(msg).coderAlgorithm == null ? "V10" : ParseHelpers.ParseSingleJSON<command>(msg).coderAlgorithm.ToString();
                bool juvenile = ParseHelpers.ParseSingleJSON<command>(msg).juvenileMode == null ? false : Convert.ToBoolean(ParseHelpers.ParseSingleJSON<command>(msg).juvenileMode);
                bool acceptBadQuality = ParseHelpers.ParseSingleJSON<command>(msg).acceptBadQualityEnrollment == null ? false : Convert.ToBoolean(ParseHelpers.ParseSingleJSON<command>(msg).acceptBadQualityEnrollment);
                int size = ParseHelpers.ParseSingleJSON<command>(msg).compressedSize == null ? 170 : Convert.ToInt32(ParseHelpers.ParseSingleJSON<command>(msg).compressedSize);
                
                bool iscompressed = false;
                
                //override is plugin setting with forced compression settings
                if (PluginHelpers.setOrGetSettingElseCreateWithDefaults("ForceCompressionPKCOMPV2", false) == "true")
                {
                    // When ForceCompressionPKCOMPV2 is stored as exactly lower-case true,
                    // compression is switched on and the size comes from
                    // ForcedCompressionPKCOMPV2Size, replacing both the request's compressed flag
                    // and its compressedSize. Example: a request with compressed false and size
                    // 170, plus a stored size of 200, enrolls compressed at 200. A stored size
                    // that is not a number throws into the catch.
                    iscompressed = true;
                    size = Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("ForcedCompressionPKCOMPV2Size", false));
                }
                else
                {
                    // Without the forced setting, compression follows the request and defaults to
                    // off, and size keeps the request's value or 170.
                    iscompressed = ParseHelpers.ParseSingleJSON<command>(msg).compressed == null ? false : Convert.ToBoolean(ParseHelpers.ParseSingleJSON<command>(msg).compressed);
                }
                
                //override consolidate to match plugin consolidation setting
                if (PluginHelpers.setOrGetSettingElseCreateWithDefaults("ForceConsolidationSetting", false) == "1")
                {
                    // ForceConsolidationSetting 1 forces consolidation on and 2 forces it off. Any
                    // other stored value, including an empty one, keeps the request's choice or
                    // the default true. The setting is read a second time when the first
                    // comparison fails.
                    consolidate = true;
                }
                else if (PluginHelpers.setOrGetSettingElseCreateWithDefaults("ForceConsolidationSetting", false) == "2")
                {
                    consolidate = false;
                }

                // finger and enrollForDeviceType are upper-cased before Enum.Parse, so the request
                // may use any letter case. A name outside BiometricFingerPosition or
                // BioEnrollDevice throws and gives the validation reply, and missing values become
                // UNKNOWN_FINGER and DEFAULT.
                BiometricFingerPosition finger = ParseHelpers.ParseSingleJSON<command>(msg).finger == null ? BiometricFingerPosition.UNKNOWN_FINGER : (BiometricFingerPosition)Enum.Parse(typeof(BiometricFingerPosition), ParseHelpers.ParseSingleJSON<command>(msg).finger.ToUpper());
                BioEnrollDevice device = ParseHelpers.ParseSingleJSON<command>(msg).enrollForDeviceType == null ? BioEnrollDevice.DEFAULT : (BioEnrollDevice)Enum.Parse(typeof(BioEnrollDevice), ParseHelpers.ParseSingleJSON<command>(msg).enrollForDeviceType.ToUpper());

                //throw error for capture device and a set of fingercodes
                if(device == BioEnrollDevice.SINGLE && finger == BiometricFingerPosition.UNKNOWN_FINGER)
                {
                    // A SINGLE device needs a known finger. Trace: device SINGLE with no finger
                    // sets this validation reply and leaves enrollResp empty. The empty check
                    // below then builds the same reply again, so the device is never called.
                    validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                }
                else
                {
                    enrollResp = PluginHelpers.enrollMorpho(type, consolidate, quality, coderType, juvenile, acceptBadQuality, iscompressed, size, finger, device);
                }
                
                // empty or null data throw plugin error
                if (string.IsNullOrEmpty(enrollResp) || enrollResp.Contains("data=0:"))
                {
                    // Failure is judged by a plain substring test over the whole response, so
                    // data=0: in any entry, not only the first, rejects the enrollment. An empty
                    // or null response is rejected too.
                    validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                }
                else
                {
                    response resp = MessageHelpers.GetEnrollData(commandEnrollType, enrollResp);
                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                }
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information,462,"Parse_Plugin_MORPHO_Message");
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }

            return returnMessage;
        }

        //NITGEN NBioBSP FullAPI 
        private static string Parse_Plugin_NITGEN_Message(string commandEnrollType, string msg)
        {
            // Enrollment options come only from the plugin's portal path and the Nitgen settings
            // (security level and the enroll, verify and identify quality values), not from the
            // request. A null or empty result is neither logged nor wrapped, and the empty
            // returnMessage is what Command returns.
            string returnMessage = "";
            try
            {
                string enrollResp = PluginHelpers.enrollNitgen(PluginHelpers.GetPortalPath(StringConstants.COMMAND_NITGEN), PluginHelpers.setOrGetSettingElseCreateWithDefaults("NitgenSecurityLevel", false), PluginHelpers.setOrGetSettingElseCreateWithDefaults("NitgenEnrollQuality", false), PluginHelpers.setOrGetSettingElseCreateWithDefaults("NitgenVerifyQuality", false), PluginHelpers.setOrGetSettingElseCreateWithDefaults("NitgenIdentifyQuality", false));

                if (!string.IsNullOrEmpty(enrollResp))
                {
                    // The enrollment is noted in the event log without its template data.
                    PluginHelpers.LogException(Translations.PluginManager, "Nitgen enrollment done", EventLogEntryType.Information, 484, "Parse_Plugin_NITGEN_Message");
                    response resp = MessageHelpers.GetEnrollData(commandEnrollType, enrollResp);
                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                }
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 491, "Parse_Plugin_NITGEN_Message");
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }

            return returnMessage;
        }

        //SUPREMA Hamster4 
        private static string Parse_Plugin_SUPREMA_Message(string commandEnrollType, string msg)
        {
            string returnMessage = "";

            try
            {
                // formatType defaults to UFM_TEMPLATE_TYPE_SUPREMA and reaches enrollSuprema as
                // its integer enum value. Enum.Parse also accepts a numeric string, so a
                // formatType of 5 is passed on as 5. The finger is read the same way as in the
                // Morpho handler.
                string type = ParseHelpers.ParseSingleJSON<command>(msg).formatType == null ? SupremaFormatEnum.UFM_TEMPLATE_TYPE_SUPREMA.ToString() : ParseHelpers.ParseSingleJSON<command>(msg).formatType.ToString();
                int formatType = (int)Enum.Parse(typeof(SupremaFormatEnum), type);
                BiometricFingerPosition finger = ParseHelpers.ParseSingleJSON<command>(msg).finger == null ? BiometricFingerPosition.UNKNOWN_FINGER : (BiometricFingerPosition)Enum.Parse(typeof(BiometricFingerPosition), ParseHelpers.ParseSingleJSON<command>(msg).finger.ToUpper());

                string enrollResp = PluginHelpers.enrollSuprema(formatType, finger);

                // Only the data=0: substring marks a failed capture here. A null enrollResp throws
                // on Contains and ends in the catch, while an empty one is wrapped as enroll data.
                if(enrollResp.Contains("data=0:"))
                {
                    validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                }
                else
                {
                    response resp = MessageHelpers.GetEnrollData(commandEnrollType, enrollResp);
                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                }
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 531, "Parse_Plugin_SUPREMA_Message");
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }

            return returnMessage;
        }

        //Printer
        private static string Parse_Plugin_PRINT_Message(string commandEnrollType, string msg)
        {
            // All print and card-handling work happens in ScanJob. This wrapper only turns its
            // exceptions, such as a missing or unknown printType, into the logged validation
            // reply.
            string returnMessage = "";

            try
            {
                returnMessage = ScanJob(commandEnrollType, msg);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 551, "Parse_Plugin_PRINT_Message");
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }

            return returnMessage;
        }

        //HID Omnikey
        private static string Parse_Plugin_OMNIKEY_Message(string commandEnrollType, string msg)
        {
            // Reads one card through the Omnikey reader, optionally handing it a template record
            // to write, and reports the reader's PACS data as one entry. standardWiegand starts
            // true and is passed to the reader along with the record.
            string returnMessage = "";
            bool standardWiegand = true;

            try
            {
                // create an empty tag if none is provided to know that we should not write any data to the tag
                SagemTemplateTLVData tlvData = null;

                // writeCardData must be exactly the lower-case text true; values such as True or 1
                // leave tlvData null.
                if (ParseHelpers.ParseSingleJSON<command>(msg).writeCardData != null)
                {
                    if (ParseHelpers.ParseSingleJSON<command>(msg).writeCardData == "true")
                    {
                        // The same tagCardMode name, TAG_CARD_MODE_PKS by default, is parsed into
                        // both TLV_TAG_CARD_MODE and TLV_TAG_CARD_MODE_HEX. It must therefore name
                        // a member of both enums, otherwise one of the parses throws.
                        string tagCardMode = ParseHelpers.ParseSingleJSON<command>(msg).tagCardMode == null ? TLV_TAG_CARD_MODE.TAG_CARD_MODE_PKS.ToString() : ParseHelpers.ParseSingleJSON<command>(msg).tagCardMode.ToString();
                        TLV_TAG_CARD_MODE tagCardModeEnum = (TLV_TAG_CARD_MODE)Enum.Parse(typeof(TLV_TAG_CARD_MODE), tagCardMode);
                        TLV_TAG_CARD_MODE_HEX tagCardModeHex = (TLV_TAG_CARD_MODE_HEX)Enum.Parse(typeof(TLV_TAG_CARD_MODE_HEX), tagCardMode);

                        // Each TAG_ field is copied from the matching request field, and
                        // TAG_BIO_DURESS is always empty.
                        tlvData = new SagemTemplateTLVData
                        {
                            TAG_ID = ParseHelpers.ParseSingleJSON<command>(msg).tagCode,
                            TAG_NAME = ParseHelpers.ParseSingleJSON<command>(msg).tagholderName,
                            TAG_PIN = ParseHelpers.ParseSingleJSON<command>(msg).tagPin, //4 byte tag pin
                            TAG_BIO_DATA1 = ParseHelpers.ParseSingleJSON<command>(msg).template1,
                            TAG_BIO_DATA2 = ParseHelpers.ParseSingleJSON<command>(msg).template2,
                            TAG_EXPIRY_DATE = ParseHelpers.ParseSingleJSON<command>(msg).expiryDate,
                            TAG_BIOPIN = ParseHelpers.ParseSingleJSON<command>(msg).tagBioPin,
                            TAG_CARD_MODE = tagCardModeEnum,
                            TAG_CARD_MODE_HEX = tagCardModeHex,
                            TAG_BIO_DURESS = ""
                        };

						// An empty tagholderName drops the whole record, so nothing is written
						// even when the other fields are set. A missing tagholderName leaves
						// TAG_NAME null, Length throws, and the catch replies with validation.
						if (tlvData.TAG_NAME.Length < 1)
						{
							tlvData = null;
						}
                    }
                }

                // Only a present standardWiegand field changes the default: exactly true keeps it,
                // and any other text, such as false or TRUE, sets it to false.
                if (ParseHelpers.ParseSingleJSON<command>(msg).standardWiegand != null)
                {
                    if (ParseHelpers.ParseSingleJSON<command>(msg).standardWiegand == "true")
                    {
                        standardWiegand = true;
                    }
                    else
                    {
                        standardWiegand = false;
                    }
                }

                PACSData pacsData = PluginHelpers.readTagFromOmnikeyDevice(tlvData, standardWiegand);

                // The PACS result becomes one entry. formatType is the integer value of
                // Portal_Card_Type and detectedType is the name of DetectedCardType. Example: PACS
                // 12345 with a card type whose value is 3 begins
                // data=12345:formatType=3:statusMsg= and ends with the reversedBytes field and a
                // semicolon.
                string dataVals = "data=" + pacsData.PACS + ":formatType=" + (int)pacsData.Portal_Card_Type + ":statusMsg=" + pacsData.PACSMessage + ":facilityCode=" + pacsData.CID_FC + ":cardNumber=" + pacsData.CardNumber + ":detectedType=" + pacsData.DetectedCardType.ToString()+":cardNumberFullParity="+pacsData.rawPacsDataNumberFullParity+":rawPacsNumber="+pacsData.rawPacsDataNumberFullParity+":rawPacsHex="+pacsData.rawPacsDataHex+":rawBits="+pacsData.rawBits+":readType="+pacsData.readType+":cardType="+pacsData.cardType+":cardType="+pacsData.cardType+":reversedBytes="+pacsData.reversedBytes+";";

                response resp = MessageHelpers.GetEnrollData(commandEnrollType, dataVals);

                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 623, "Parse_Plugin_OMNIKEY_Message");
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }

            return returnMessage;
        }

        /// <summary>
        /// Runs one printer job chosen by printType and builds a printResponse through
        /// MessageHelpers.GetPrintData. printType is parsed case-sensitively into PrintJobTypeEnum
        /// with no default, so a missing or unknown value throws to the caller. Paths that do not
        /// return early end at the common reply below. responseMessage starts as success and
        /// pacsData as a new PACSData, so paths that never read a card report that empty record.
        /// </summary>
        private static string ScanJob(string commandEnrollType, string msg)
        {
            string returnMessage = "";
            string responseMessage = "success";
            PACSData pacsData = new PACSData();

            //printTypes
            PrintJobTypeEnum printType = (PrintJobTypeEnum)Enum.Parse(typeof(PrintJobTypeEnum), ParseHelpers.ParseSingleJSON<command>(msg).printType);

            // create an empty tag if none is provided to know that we should not write any data to the tag
            SagemTemplateTLVData tlvData = null;

            // PRINT_JOB, SCAN_WAIT,SCAN_ONLY,SCAN_WRITE_WAIT,SCAN_WRITE_ONLY, CANCEL_JOB
            if (ParseHelpers.ParseSingleJSON<command>(msg).writeCardData != null)
            {
                // The optional write record is built exactly as in the Omnikey handler: lower-case
                // true only, one tagCardMode parsed into both enums, and an empty tagholderName
                // clearing it. Only the two SCAN_WRITE types pass tlvData on.
                if (ParseHelpers.ParseSingleJSON<command>(msg).writeCardData == "true")
                {
                    string tagCardMode = ParseHelpers.ParseSingleJSON<command>(msg).tagCardMode == null ? TLV_TAG_CARD_MODE.TAG_CARD_MODE_PKS.ToString() : ParseHelpers.ParseSingleJSON<command>(msg).tagCardMode.ToString();
                    TLV_TAG_CARD_MODE tagCardModeEnum = (TLV_TAG_CARD_MODE)Enum.Parse(typeof(TLV_TAG_CARD_MODE), tagCardMode);
                    TLV_TAG_CARD_MODE_HEX tagCardModeHex = (TLV_TAG_CARD_MODE_HEX)Enum.Parse(typeof(TLV_TAG_CARD_MODE_HEX), tagCardMode);

                    tlvData = new SagemTemplateTLVData
                    {
                        TAG_ID = ParseHelpers.ParseSingleJSON<command>(msg).tagCode,
                        TAG_NAME = ParseHelpers.ParseSingleJSON<command>(msg).tagholderName,
                        TAG_PIN = ParseHelpers.ParseSingleJSON<command>(msg).tagPin, //4 byte tag pin
                        TAG_BIO_DATA1 = ParseHelpers.ParseSingleJSON<command>(msg).template1,
                        TAG_BIO_DATA2 = ParseHelpers.ParseSingleJSON<command>(msg).template2,
                        TAG_EXPIRY_DATE = ParseHelpers.ParseSingleJSON<command>(msg).expiryDate,
                        TAG_BIOPIN = ParseHelpers.ParseSingleJSON<command>(msg).tagBioPin,
                        TAG_CARD_MODE = tagCardModeEnum,
                        TAG_CARD_MODE_HEX = tagCardModeHex,
                        TAG_BIO_DURESS = ""
                    };

					if (tlvData.TAG_NAME.Length < 1)
					{
						tlvData = null;
					}
                }
            }

            //PRINT_JOB : requires masterId and tagId and cardId printerHEXPrintJobUtils.doPrintJob(masterId, tagId, cardId) doesn't write to MIFARE card
            string PRINT_MASTERID = ParseHelpers.ParseSingleJSON<command>(msg).masterId;
            // The three ids may be null. The 0 checks below call Equals on masterId and then
            // cardId, so a missing one throws for PRINT_JOB and SCAN_THEN_PRINT. tagId is never
            // checked and reaches printCard as given.
            string PRINT_CARDID = ParseHelpers.ParseSingleJSON<command>(msg).cardId;
            string PRINT_TAGID = ParseHelpers.ParseSingleJSON<command>(msg).tagId;
            
            
            // PRINT_JOB prints without reading a card. A masterId or cardId of 0 stops it with an
            // error message in the common reply; otherwise printCard's own string is returned as
            // it is, without the printResponse wrapping.
            if (printType == PrintJobTypeEnum.PRINT_JOB)
            {
                if (PRINT_MASTERID.Equals("0"))
                {
                    responseMessage = "Error : Invalid Master id for card print";
                }
                else if (PRINT_CARDID.Equals("0"))
                {
                    responseMessage = "Error : Invalid Card id for card print";
                }
                else
                {
                    string printData = PluginHelpers.printCard(PRINT_MASTERID, PRINT_TAGID, PRINT_CARDID);
                    return printData;
                }
            }
            else if (printType == PrintJobTypeEnum.SCAN_WAIT)
            {
                //SCAN_WAIT : return Data from the read tag then wait for ejection to finish updating printer
                pacsData = PluginHelpers.readTagFromFargoOmnikey(false, null);
                // The Fargo Omnikey read takes a flag and an optional write record. The WAIT types
                // pass false and the ONLY types pass true, and the read's PACSMessage becomes the
                // reply status.
                responseMessage = pacsData.PACSMessage;
            }
            else if (printType == PrintJobTypeEnum.SCAN_ONLY)
            {
                //SCAN_ONLY : return Data from the read tag
                pacsData = PluginHelpers.readTagFromFargoOmnikey(true, null);
                responseMessage = pacsData.PACSMessage;
            }
            else if (printType == PrintJobTypeEnum.SCAN_WRITE_WAIT)
            {
                //SCAN_WRITE_WAIT : write to tag and return Data from the read tag then wait for eject to complete before updating printer
                // create Sagem TemplateTLV for writing data to the Card read

                pacsData = PluginHelpers.readTagFromFargoOmnikey(false, tlvData);
                // tlvData is null here when writeCardData was not true or the name was empty; this
                // call then gets the same arguments as SCAN_WAIT.
                responseMessage = pacsData.PACSMessage;
            }
            else if (printType == PrintJobTypeEnum.SCAN_WRITE_ONLY)
            {
                //SCAN_WRITE_ONLY : write to tag and return Data from the read tag
                // create Sagem TemplateTLV for writing data to the Card read
                pacsData = PluginHelpers.readTagFromFargoOmnikey(true, tlvData);
                // Likewise, a null tlvData makes this call identical to SCAN_ONLY.
                responseMessage = pacsData.PACSMessage;
            }
			else if (printType == PrintJobTypeEnum.SCAN_THEN_PRINT)
            {
                // The ids are checked before the printer is touched, so a masterId or cardId of 0
                // reports an error without reading or ejecting a card.
                if(PRINT_MASTERID.Equals("0"))
                {
                    responseMessage = "Error : Invalid Master id for card print";
                }
                else if (PRINT_CARDID.Equals("0"))
                {
                    responseMessage = "Error : Invalid Card id for card print";
                }
				else
				{
					//SCAN_THEN_PRINT : read the tag, then print the card
					pacsData = PluginHelpers.readTagFromFargoOmnikey(false, null);
					// The read uses the flag false. Its PACS value and integer card type go to
					// printCard together with the three ids.
					responseMessage = pacsData.PACSMessage;

					//if error from read return data back to client and eject card
					if(responseMessage.ToLowerInvariant().Contains("error"))
					{
						// A read message containing error in any letter case ejects the card
						// through the stored PrinterName, and the common reply then carries that
						// read message.
						OmnikeyFargoMovement movements = new OmnikeyFargoMovement();
						movements.EjectAndUpdateStatus(PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterName", false));
					}
					else
					{

						string printData = PluginHelpers.printCard(PRINT_MASTERID, PRINT_TAGID, PRINT_CARDID, pacsData.PACS, ((int)pacsData.Portal_Card_Type).ToString());

						// Only a print result containing "success" returns here. Otherwise the
						// common reply below reports the print result's status, not the read
						// message.
						if(printData.ToLowerInvariant().Contains("success"))
						{
							printResponse res = MessageHelpers.GetPrintData(commandEnrollType, "success", PRINT_MASTERID, pacsData.PACS, ((int)pacsData.Portal_Card_Type).ToString(), ParseHelpers.ParseSingleJSON<command>(msg).printType, pacsData);
							return new JavaScriptSerializer().Serialize(res);
						}
						// printData is parsed as a printResponse, and its status replaces the read
						// message in the common reply.
						responseMessage = ParseHelpers.ParseSingleJSON<printResponse>(printData).status;
					}
				}
			}
			else if (printType == PrintJobTypeEnum.CANCEL_JOB)
            {
                //CANCEL ALL THREADS and eject the card 
                string printerName = PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterName", false);
                // CANCEL_JOB ejects only when a PrinterName is stored, and the setting is read
                // again for the eject call. Either way responseMessage stays success and pacsData
                // stays the empty record.
                if (!string.IsNullOrEmpty(printerName))
                {
                    OmnikeyFargoMovement movements = new OmnikeyFargoMovement();
                    movements.EjectAndUpdateStatus(PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterName", false));
                }
            }

            // printType goes into the reply as the request's text, not the parsed enum, and the
            // card type is sent as its integer text. A PrintJobTypeEnum value that no branch above
            // handles reaches this line unchanged and reports success.
            printResponse rep = MessageHelpers.GetPrintData(commandEnrollType, responseMessage, PRINT_MASTERID, pacsData.PACS, ((int)pacsData.Portal_Card_Type).ToString(),ParseHelpers.ParseSingleJSON<command>(msg).printType ,pacsData);
            returnMessage = new JavaScriptSerializer().Serialize(rep);

            return returnMessage;
        }

        //Print only
        private static string PrintJob(string commandEnrollType, string msg)
        {
            // Prints from the request's masterId, tagId and cardId. printCard's text is passed
            // through unless it contains failed, in which case the validation reply is returned.
            // There is no try block, so a missing id, which makes ToString throw, or an exception
            // from printCard reaches the caller.
            string returnMessage = "";
            string printData = "";

            printData = PluginHelpers.printCard(
                ParseHelpers.ParseSingleJSON<command>(msg).masterId.ToString(),
                ParseHelpers.ParseSingleJSON<command>(msg).tagId.ToString(),
                ParseHelpers.ParseSingleJSON<command>(msg).cardId.ToString());

            if (printData.Contains("failed"))
            {
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }
            else
            {
                returnMessage = printData;
            }

            return returnMessage;
        }

        //Allavan
        private static string Parse_Plugin_ALLAVAN_Message(string commandEnrollType, string msg)
        {
            // The finger is read as in the other fingerprint handlers: upper-cased, parsed into
            // BiometricFingerPosition, and UNKNOWN_FINGER when absent. An unknown name throws into
            // the catch.
            string returnMessage = "";

            try
            {
                BiometricFingerPosition finger = ParseHelpers.ParseSingleJSON<command>(msg).finger == null ? BiometricFingerPosition.UNKNOWN_FINGER : (BiometricFingerPosition)Enum.Parse(typeof(BiometricFingerPosition), ParseHelpers.ParseSingleJSON<command>(msg).finger.ToUpper());
                
                // Allavan always enrolls as a single-finger device and passes the fixed first
                // argument 6.
                string enrollResp = PluginHelpers.enrollAllavan(6, finger, BioEnrollDevice.SINGLE);

                // empty or null data throw plugin error
                if (enrollResp.Contains("data=0:"))
                {
                    // The result is judged only by the data=0: substring. A null result throws on
                    // Contains and reaches the catch, and an empty one is wrapped as enroll data.
                    validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                }
                else
                {
                    response resp = MessageHelpers.GetEnrollData(commandEnrollType, enrollResp);
                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                }
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 837, "Parse_Plugin_ALLAVAN_Message");
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }

            return returnMessage;
        }
        
        /// <summary>
        /// Passes the finger to enrollControlID as the enum member's name text, so an absent finger
        /// arrives as UNKNOWN_FINGER. Results are judged as in the Allavan handler: data=0: means
        /// failure, and a null result throws into the catch.
        /// </summary>
        private static string Parse_Plugin_CONTROLID_Message(string commandEnrollType, string msg)
        {
            string returnMessage = "";

            try
            {
                BiometricFingerPosition finger = ParseHelpers.ParseSingleJSON<command>(msg).finger == null ? BiometricFingerPosition.UNKNOWN_FINGER : (BiometricFingerPosition)Enum.Parse(typeof(BiometricFingerPosition), ParseHelpers.ParseSingleJSON<command>(msg).finger.ToUpper());
                
                string enrollResp = PluginHelpers.enrollControlID(finger.ToString());

                // empty or null data throw plugin error
                if (enrollResp.Contains("data=0:"))
                {
                    validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                }
                else
                {
                    response resp = MessageHelpers.GetEnrollData(commandEnrollType, enrollResp);
                    returnMessage = new JavaScriptSerializer().Serialize(resp);
                }
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 871, "Parse_Plugin_CONTROLID_Message");
                validateResponse resp = MessageHelpers.GetJSONValidation(commandEnrollType, StringConstants.VALID);
                returnMessage = new JavaScriptSerializer().Serialize(resp);
            }

            return returnMessage;
        }
    }
}
