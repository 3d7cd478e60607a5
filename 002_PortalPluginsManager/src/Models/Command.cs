namespace PortalPluginsManager.Models
{
    /// <summary>
    /// Request model for incoming commands. Every field is a string, including numeric and boolean
    /// values, so callers have to send text such as "35" or "true".
    /// </summary>
    public class command
    {
        public string enrollType;           //"HF_RFID_MIFARE, HF_RFID_DESFIRE, LF_RFID_HID, LF_RFID_EM, HF_RFID_DESFIRE_TEMPLATE";
        /// <summary>
        /// Holds either a device name to validate or a true/false flag, depending on the command.
        /// </summary>
        public string validatePlugin;       // MDE, MORPHO, NITGEN, FIREFOX, CHROME, MICROSOFT EDGE, SUPREMA XPASS //true false
        public string formatType;           //"gifencoded_png"; "byte_array"; "base64_encoded_png"; "wsq";
        public string consolidate;          //Operation mode
        /// <summary>
        /// Parsed as an integer by consumers, even though it arrives as text.
        /// </summary>
        public string qualityThreshold;     //(int) - Usually 35
        public string coderAlgorithm;       //"MINEX", "VERIFINGER", "PRETEST", "WSQ"
        public string juvenileMode;         //"true"
        public string acceptBadQualityEnrollment;           //"true"
        public string compressed;           // "true"
        public string compressedSize;       // 3
        public string finger;               //"LL_GENERIC"
        public string enrollForDeviceType;  //"ALL_MOC"
        public string masterId;             //MASTERID,
        public string tagId;
        public string cardId;               //cardID
        public string printType;            //CARD-PROXIMITY-TAG//SMART-CARD-TAG//PROXIMITY-TAG//WEB-CREDENTIAL//SWIPE-CARD-TAG//MSR230-SWIPE-CARD-TAG
        public string tagCode;              //Printing parameters
        public string tagholderName;        //Printing parameters
        public string tagPin;               //Printing parameters
        public string template1;            //Printing parameters
        public string template2;            //Printing parameters
        public string templateDuress;       //Printing parameters
        public string tagCardMode;          //Printing parameters
        public string expiryDate;           //Printing parameters
        public string writeCardData;        //Printing parameters
        public string tagBioPin;            //Printing parameters
        public string standardWiegand;      //Printing parameters

        //Extension
        public string type;
        public string data;
    }
}
