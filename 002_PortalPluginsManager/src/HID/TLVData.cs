using PortalPluginsManager.biometrics.morpho;

namespace PortalPluginsManager.HID
{
    /// <summary>
    /// The records of the card's custom data, as written to or decoded from a Mifare card.
    /// </summary>
    public class TLVData
    {
        public TLV_TAG_CARD_MODE CARD_MODE { get; set; }
        public TLV_TAG_CARD_MODE_HEX CARD_MODE_HEX { get; set; }
        public string TAG_ID { get; set; }
        public string NAME { get; set; }
        public string PIN { get; set; }
        public string TAG_EXPIRY_DATE { get; set; }
        public string message { get; set; }
        public byte[] PK1 { get; set; }
        public byte[] PK2 { get; set; }
        public byte[] TAG_BIO_DATA1 { get; set; }
        public byte[] TAG_BIO_DATA2 { get; set; }
        /// <summary>
        /// The raw bytes the card returned; null until a decode has run.
        /// </summary>
        public byte[] fullBuffer { get; set; }
    }

    /// <summary>
    /// Tags of the card's custom data records; the same values the biometrics/morpho TAG_* builders
    /// write.
    /// </summary>
    public enum TLV_TAG
    {
        TAG_BIO_DATA1 = 0x08,
        TAG_EXPIRY_DATE = 0x0A,
        TAG_NAME = 0x20,
        TAG_ID = 0x32,
        TAG_PIN_2 = 0x33,
        TAG_CARD_MODE = 0x35
    }
}
