using PortalPluginsManager.biometrics.morpho;

namespace PortalPluginsManager.Models
{
    /// <summary>
    /// The card data to program: strings as the portal sends them, the two templates as hex.
    /// </summary>
    public class SagemTemplateTLVData
    {
        public string TAG_ID { get; set; }
        public string TAG_NAME { get; set; }
        public string TAG_PIN { get; set; }
        public string TAG_BIO_DATA1 { get; set; }
        public string TAG_BIO_DATA2 { get; set; }
        public string TAG_EXPIRY_DATE { get; set; }
        public string TAG_BIOPIN { get; set; }
        public string TAG_BIO_DURESS { get; set; }
        public TLV_TAG_CARD_MODE TAG_CARD_MODE { get; set; }
        public TLV_TAG_CARD_MODE_HEX TAG_CARD_MODE_HEX { get; set; }
    }
}
