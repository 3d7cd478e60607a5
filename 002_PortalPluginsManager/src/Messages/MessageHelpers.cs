/*
 * Builds the response objects that are sent back for enrol, print and validation messages, and
 * parses incoming print messages by taking the text that lies between known key markers.
 * GetPrintData flattens PACS card data into a single key=value string. The validation responses
 * carry the file version of the executing assembly.
 */
using PortalPluginsManager.Models;
using System;
using System.Diagnostics;

namespace PortalPluginsManager.Messages
{
    public class MessageHelpers
    {
        public static response GetEnrollData(string enrolltype, string enrolldata)
        {
            response enrollresponse = new response()
            {
                enrollType = enrolltype,
                enrollData = enrolldata
            };
            return enrollresponse;
        }
        public static printResponse GetPrintData(string enrolltype, string status, string masterId, string tagCode, string tagType, string printType, PACSData pacsData)
        {

            // Fields are joined as key=value pairs separated by ':' and the string ends with ';'.
            // Portal_Card_Type is cast to int, so the enum's numeric value is written, while
            // DetectedCardType is written by name.
            String enrolldata = "data=" + pacsData.PACS
                          + ":formatType=" + (int)pacsData.Portal_Card_Type
                          + ":statusMsg=" + pacsData.PACSMessage
                          + ":facilityCode=" + pacsData.CID_FC
                          + ":cardNumber=" + pacsData.CardNumber
                          + ":detectedType=" + pacsData.DetectedCardType.ToString()
                          + ":cardNumberFullParity=" + pacsData.rawPacsDataNumberFullParity
                          + ":rawPacsNumber=" + pacsData.rawPacsDataNumberFullParity
                          + ":rawPacsHex=" + pacsData.rawPacsDataHex
                          + ":rawBits=" + pacsData.rawBits
                          + ":readType=" + pacsData.readType
                          + ":cardType=" + pacsData.cardType
                          + ";";

            printResponse printresponse = new printResponse()
            {
                enrollType = enrolltype,
                masterId = masterId,
                tagCode = tagCode,
                tagType = tagType,
                printType = printType,
                status = status,
                enrollData = enrolldata
            };
            return printresponse;
        }

        public static printResponse GetPrintingData(string message)
        {
            // Each field runs from its key up to the last occurrence of the next key's ",name:"
            // marker. The message is therefore expected in the order enrollType, masterId,
            // tagCode, tagType, status, enrollData, and a key that is missing yields "". printType
            // is not read from the message.
            string enrollType = Between(message, "enrollType:", ",masterId:");
            string masterId = Between(message, "masterId:", ",tagCode:");
            string tagCode = Between(message, "tagCode:", ",tagType:");
            string tagType = Between(message, "tagType:", ",status:");
            // status ends where enrollData begins, when enrollData follows it; enrollData runs to
            // the last '}'. For "…status:ok,enrollData:x}", status is "ok" and enrollData "x".
            string status = Between(message, "status:", message.Contains(",enrollData:") ? ",enrollData:" : "}");
            string enrollData = Between(message, "enrollData:", "}");

            printResponse printresponse = new printResponse()
            {
                enrollType = enrollType,
                status = status,
                masterId = masterId,
                tagCode = tagCode,
                tagType = tagType,
                enrollData = enrollData
            };
            return printresponse;
        }

        /// <summary>
        /// Returns the text after the first occurrence of a and before the last occurrence of b. It
        /// returns "" when either marker is absent or when b does not come after the end of a. For
        /// example, Between("x[ab]y]", "[", "]") gives posA 1, posB 6 and a start of 2, so it
        /// returns "ab]y".
        /// </summary>
        public static string Between(string value, string a, string b)
        {
            int posA = value.IndexOf(a);
            int posB = value.LastIndexOf(b);
            if (posA == -1)
            {
                return "";
            }
            if (posB == -1)
            {
                return "";
            }
            int adjustedPosA = posA + a.Length;
            if (adjustedPosA >= posB)
            {
                return "";
            }
            return value.Substring(adjustedPosA, posB - adjustedPosA);
        }

        public static validateResponse GetJSONValidation(string enrolltype, string validateplugin)
        {
            string version = getAppVersion();
            validateResponse validateresponse = new validateResponse()
            {
                enrollType = enrolltype,
                validatePlugin = validateplugin,
                version = version

            };
            return validateresponse;
        }
        public static validateAllResponse GetJSONValidationAll(string enrolltype, validateResponse[] validatedPlugins)
        {
            var version = getAppVersion();
            validateAllResponse validateresponse = new validateAllResponse()
            {
                enrollType = enrolltype,
                validatedPlugins = validatedPlugins,
                version = version
            };
            return validateresponse;
        }

        /// <summary>
        /// Reads the file version resource from the assembly's file on disk, not the assembly
        /// version, and uses it for both validation responses.
        /// </summary>
        public static string getAppVersion() {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            FileVersionInfo version = FileVersionInfo.GetVersionInfo(assembly.Location);
            return version.FileVersion;
        }
    }

   
    
}
