/*
 * Public string fields describing a card-printing job for a named printer; it carries data only,
 * with even numbers such as timeout stored as text.
 */
namespace PortalPluginsManager.Models
{
    public class cardPrinting
    {
        public string enrollType;    //PRINT_MCU
        public string masterId;      //MASTERID
        public string tagId;
        public string cardId;        //cardID
        public string printerName;   //PrinterName
        public string printerType;   //Zebra//Evolis
        public string timeout;       //5 //Integer
    }
}
