/*
 * Builds the replies of development mode without touching hardware. The command JSON is parsed,
 * and sample PACS data from getPacsDevData fills a colon-separated key=value string that ends in a
 * semicolon. MessageHelpers wraps that string as enrolment data before it is serialized to JSON.
 * Morpho and Idemia fingerprint samples come from getMorphoDevData, while print and extension
 * commands build their reply elsewhere and return early.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using PortalPluginsManager.Models;
using PortalPluginsManager.Utils;
using static PortalPluginsManager.Utils.StringConstants;

namespace PortalPluginsManager.Messages
{
    public partial class DevModeMessages
    {
        /// <summary>
        /// Answers a command in development mode with the sample card and template data, in the
        /// shape CommandMessages gives the same command. No device is touched; the extension, which
        /// needs none, runs as usual. An unknown type returns an empty string, as in
        /// CommandMessages.
        /// </summary>
        public static string Command(string commandEnrollType, string parsed_msg)
        {
            // Only the Morpho, Idemia and print branches read cmd.
            command cmd = ParseHelpers.ParseSingleJSON<command>(parsed_msg);
            PACSData pacsData = getPacsDevData();
            // Stays null when no branch matches the type, which gives the empty reply below.
            string enrollData = null;

            if (commandEnrollType == COMMAND_MDE)
            {
                // The card type goes in as its enum number, and formatType is always HIGH_TAG
                // whatever the sample card is.
                enrollData = "Number=" + (int)pacsData.Portal_Card_Type + ":formatType=HIGH_TAG:data=" + pacsData.PACS + ":rawHex=" + pacsData.rawPacsDataHex + ":rawBits=" + pacsData.rawBits + ";";
            }
            else if (commandEnrollType == COMMAND_MORPHO || commandEnrollType == COMMAND_IDEMIA)
            {
                // The name is upper-cased before Enum.Parse, so "wave_right" selects WAVE_RIGHT; a
                // name that is not a member makes Enum.Parse throw ArgumentException, which this
                // method does not catch.
                BioEnrollDevice device = cmd.enrollForDeviceType == null ? BioEnrollDevice.DEFAULT : (BioEnrollDevice)Enum.Parse(typeof(BioEnrollDevice), cmd.enrollForDeviceType.ToUpper());
                // A missing finger becomes UNKNOWN_FINGER, which the SINGLE table lacks, so a
                // SINGLE enrolment then gets the validation reply.
                BiometricFingerPosition finger = cmd.finger == null ? BiometricFingerPosition.UNKNOWN_FINGER : (BiometricFingerPosition)Enum.Parse(typeof(BiometricFingerPosition), cmd.finger.ToUpper());
                enrollData = getMorphoDevData(device, finger);
            }
            else if (commandEnrollType == COMMAND_NITGEN || commandEnrollType == COMMAND_SUPREMA || commandEnrollType == COMMAND_ALLAVAN || commandEnrollType == COMMAND_CONTROLID)
            {
                // These readers always get one right index sample numbered 1 and tagged SINGLE,
                // whatever the command asks for.
                enrollData = "Number=1" + morphoTemplateIndexRight + BioEnrollDevice.SINGLE + ";";
            }
            else if (commandEnrollType == COMMAND_OMNIKEY)
            {
                enrollData = "data=" + pacsData.PACS + ":formatType=" + (int)pacsData.Portal_Card_Type + ":statusMsg=" + pacsData.PACSMessage + ":facilityCode=" + pacsData.CID_FC + ":cardNumber=" + pacsData.CardNumber + ":detectedType=" + pacsData.DetectedCardType + ":cardNumberFullParity=" + pacsData.rawPacsDataNumberFullParity + ":rawPacsNumber=" + pacsData.rawPacsDataNumberFullParity + ":rawPacsHex=" + pacsData.rawPacsDataHex + ":rawBits=" + pacsData.rawBits + ":readType=" + pacsData.readType + ":cardType=" + pacsData.cardType + ":reversedBytes=" + pacsData.reversedBytes + ";";
            }
            else if (commandEnrollType == COMMAND_CAMERA)
            {
                // The image is a bundled resource, so the reply is the same on every call.
                enrollData = "data=" + ImageHelper.ConvertBitmapToJpegBase64(Properties.Resources.portal_png) + ":statusMsg=Success;";
            }
            else if (commandEnrollType == COMMAND_PRINT)
            {
                // Print replies have their own shape and skip the enrolment wrapping below.
                printResponse printData = MessageHelpers.GetPrintData(commandEnrollType, "success", cmd.masterId, pacsData.PACS, ((int)pacsData.Portal_Card_Type).ToString(), cmd.printType, pacsData);
                return new JavaScriptSerializer().Serialize(printData);
            }
            else if (commandEnrollType == COMMAND_EXTENSION)
            {
                return CommandMessages.Command(commandEnrollType, parsed_msg);
            }

            if (enrollData == null)
                return "";
            // As in CommandMessages, an enrolment without data (a single finger not named) gets a
            // validation reply.
            if (enrollData == "")
                return new JavaScriptSerializer().Serialize(MessageHelpers.GetJSONValidation(commandEnrollType, VALID));
            return new JavaScriptSerializer().Serialize(MessageHelpers.GetEnrollData(commandEnrollType, enrollData));
        }

        /// <summary>
        /// The fingers and their numbers as PluginHelpers.enrollMorpho reports them for each device.
        /// </summary>
        private static string getMorphoDevData(BioEnrollDevice device, BiometricFingerPosition finger)
        {
            // Every template is followed by the device name and a semicolon, for example
            // "WAVE_LEFT;", which ends that finger's record.
            string end = device + ";";
            if (device == BioEnrollDevice.SINGLE)
            {
                Dictionary<BiometricFingerPosition, string> templates = new Dictionary<BiometricFingerPosition, string>
                {
                    { BiometricFingerPosition.LEFT_LITTLE, morphoTemplateLittleLeft }, { BiometricFingerPosition.LEFT_RING, morphoTemplateRingLeft },
                    { BiometricFingerPosition.LEFT_MIDDLE, morphoTemplateMiddleLeft }, { BiometricFingerPosition.LEFT_INDEX, morphoTemplateIndexLeft },
                    { BiometricFingerPosition.LEFT_THUMB, morphoTemplateThumbLeft }, { BiometricFingerPosition.RIGHT_THUMB, morphoTemplateThumbRight },
                    { BiometricFingerPosition.RIGHT_INDEX, morphoTemplateIndexRight }, { BiometricFingerPosition.RIGHT_MIDDLE, morphoTemplateMiddleRight },
                    { BiometricFingerPosition.RIGHT_RING, morphoTemplateRingRight }, { BiometricFingerPosition.RIGHT_LITTLE, morphoTemplateLittleRight }
                };
                // Any finger not in the table, UNKNOWN_FINGER included, gives the empty string
                // that Command turns into a validation reply.
                return templates.ContainsKey(finger) ? "Number=1" + templates[finger] + end : "";
            }

            // Fingers are numbered 1 to 10 from left little to right little. The right hand gives
            // 7 to 10 from index to little, and the left gives 4 down to 1 from index to little,
            // so WAVE_BOTH lists 7, 8, 9, 10, 4, 3, 2, 1.
            string right = "Number=7" + morphoTemplateIndexRight + end + "Number=8" + morphoTemplateMiddleRight + end + "Number=9" + morphoTemplateRingRight + end + "Number=10" + morphoTemplateLittleRight + end;
            string left = "Number=4" + morphoTemplateIndexLeft + end + "Number=3" + morphoTemplateMiddleLeft + end + "Number=2" + morphoTemplateRingLeft + end + "Number=1" + morphoTemplateLittleLeft + end;
            if (device == BioEnrollDevice.WAVE_RIGHT)
                return right;
            if (device == BioEnrollDevice.WAVE_LEFT)
                return left;
            if (device == BioEnrollDevice.WAVE_BOTH)
                return right + left;
            // DEFAULT and any other device get both thumbs, with the right numbered 1 and the left
            // numbered 2.
            return "Number=1" + morphoTemplateThumbRight + end + "Number=2" + morphoTemplateThumbLeft + end;
        }
    }
}
