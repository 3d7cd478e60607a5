using System;
using System.Web.Script.Serialization;

//THIS EXAMPLE IS JUST AN EXTENSION FOR VISA PORTAL SDK

namespace PortalPluginsExtensionExample
{
    public static class Extension
    {
        private static JavaScriptSerializer serializer;

        private static string enrollRequest = "enroll"; //ONLY WHEN THIS REQUEST IS RECEIVED, THE PLUGIN CAN SEND THE USER DATA
        private static string validationRequest = "validatePlugin"; //PORTAL APP WILL SEND THIS REQUEST TO PLUGIN WHEN USER CLICKS ON "VALIDATE" BUTTON
        private static string valid = "valid"; //PLUGIN ANSWER TO VALIDATION REQUEST. THE "validatePlugin" MUST BE SET TO "valid"
        private static string notvalid = "notvalid"; //default
        private static string unplugged = "unplugged";
        
        public static string pluginMessage(string json)
        {
            // Any command type other than validatePlugin or enroll gets this default: a validation
            // answer set to notvalid.
            extension_response extensionData = new extension_response() { type = validationRequest, validatePlugin = notvalid}; //prepare the response for a command
     
            // The command must carry "type"; if it is missing, ToString throws a
            // NullReferenceException. "data" may be left out, as a validation request does.
            String commandType = ParseSingleJSON<extension_command>(json).type.ToString();
            String commandData = ParseSingleJSON<extension_command>(json).data?.ToString();

            if (commandType == validationRequest)
            {
                // Convert.ToBoolean accepts only "true" or "false", in any case. Any other text
                // throws a FormatException, so only an explicit true turns the answer to valid.
                if ((ParseSingleJSON<extension_command>(json).validatePlugin != null) && (Convert.ToBoolean(ParseSingleJSON<extension_command>(json).validatePlugin))) //validation request is valid
                {
                    // This echoes the incoming type, which at this point always equals
                    // validatePlugin.
                    extensionData = new extension_response() { type = ParseSingleJSON<extension_command>(json).type.ToString(), validatePlugin = valid }; //plugin answers to validation request
                }
            }
            else if (commandType == enrollRequest) //IF ENROLL REQUEST IS RECEIVED, PLUGIN CAN SEND THE USER DATA ON THE PORTAL APP
            {
                    enrollDataTypes dataTypes = new enrollDataTypes();
                    BiometricFingerPositions biometricFingerPositions = new BiometricFingerPositions();

                    // Each entry carries one real credential and sets the other fields to "0".
                    // Here the template goes in data, together with its finger position and
                    // quality.
                    extension_response_enroll_data enrollData1 = new extension_response_enroll_data { type = dataTypes.FINGER, data = "KJHDVJDSFSJDFOFSOF90847959084343843249", finger = biometricFingerPositions.RIGHT_THUMB, templateQuality = "45", card = "0", pin = "0" };
                    extension_response_enroll_data enrollData2 = new extension_response_enroll_data { type = dataTypes.CARD, data = "0", finger = biometricFingerPositions.UNKNOWN_FINGER, templateQuality = "0", card = "643764837644", pin = "0" };
                    extension_response_enroll_data enrollData3 = new extension_response_enroll_data { type = dataTypes.PIN, data = "0", finger = biometricFingerPositions.UNKNOWN_FINGER, templateQuality = "0", card = "0", pin = "1234" };
                    // Three entries are sent, in this order: finger, card, PIN.
                    extension_response_enroll_data[] enrollNewUserData = { enrollData1, enrollData2, enrollData3 };
                    // validatePlugin is left null here, so the serialized enroll answer carries no
                    // validation result.
                    extensionData = new extension_response() { type = ParseSingleJSON<extension_command>(json).type.ToString(), enrollData = enrollNewUserData };
            }       
            return new JavaScriptSerializer().Serialize(extensionData);
        }

        /// <summary>
        /// The serializer is created on first use and then reused.
        /// </summary>
        private static JavaScriptSerializer JSON { get { return serializer ?? (serializer = new JavaScriptSerializer()); } }

        /// <summary>
        /// An extension method on string. A null input throws at Trim. Surrounding whitespace is
        /// removed before parsing.
        /// </summary>
        public static T ParseSingleJSON<T>(this String @this) where T : class
        {
            return JSON.Deserialize<T>(@this.Trim());
        }
    }

    /// <summary>
    /// Property names match the keys of the JSON command sent by the portal.
    /// </summary>
    public class extension_command
    {
        public string type { get; set; } //request type - like validationRequest or enrollRequest
        public string validatePlugin { get; set; } //if validation request - validation result
        public string enroll { get; set; }
        public string data { get; set; }
    }

    public class extension_response
    {
        public string type { get; set; }
        public string validatePlugin { get; set; } //if validation was run - send it back
        public extension_response_enroll_data[] enrollData { get; set; }
    }

    public class extension_response_enroll_data
    {
        public string type { get; set; }
        public string data { get; set; }
        public string finger { get; set; }
        public string templateQuality { get; set; }
        public string card { get; set; }
        public string pin { get; set; }
    }

    /// <summary>
    /// These values are instance fields, not constants, so an object must be created to read them.
    /// </summary>
    public class enrollDataTypes
    {
        public string FACE = "face";
        public string FINGER = "finger";
        public string PALM = "palm";
        public string CARD = "card";
        public string PIN = "pin";
    }

    public class BiometricFingerPositions
    {
        public string UNKNOWN_FINGER = "UNKNOWN_FINGER";
        public string RIGHT_THUMB = "RIGHT_THUMB";
        public string RIGHT_INDEX = "RIGHT_INDEX";
        public string RIGHT_MIDDLE = "RIGHT_MIDDLE";
        public string RIGHT_RING = "RIGHT_RING";
        public string RIGHT_LITTLE = "RIGHT_LITTLE";
        public string LEFT_THUMB = "LEFT_THUMB";
        public string LEFT_INDEX = "LEFT_INDEX";
        public string LEFT_MIDDLE = "LEFT_MIDDLE";
        public string LEFT_RING = "LEFT_RING";
        public string LEFT_LITTLE = "LEFT_LITTLE";
    }
}
