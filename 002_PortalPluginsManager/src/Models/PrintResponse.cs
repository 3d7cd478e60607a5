/*
 * Holds the result of a print operation as public string fields with no behavior of its own; any
 * JSON produced from it takes its keys from these field names.
 */
namespace PortalPluginsManager.Models
{
    public class printResponse
    {
        public string enrollType;     //PRINT
        public string masterId;       //MasterID
        public string tagCode;        //cardID
        public string tagType;        //SMART-CARD-TAG//PROXIMITY-TAG//WEB-CREDENTIAL//SWIPE-CARD-TAG//MSR230-SWIPE-CARD-TAG
        public string printType;      //CARD-PROXIMITY-TAG//SMART-CARD-TAG//PROXIMITY-TAG//WEB-CREDENTIAL//SWIPE-CARD-TAG//MSR230-SWIPE-CARD-TAG
        public string status;         //success//error
        public string enrollData;
    }
}
