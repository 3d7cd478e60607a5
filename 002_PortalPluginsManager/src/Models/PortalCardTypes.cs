namespace PortalPluginsManager.Models
{
    /// <summary>
    /// An enumeration of available card types. Used for card encoding
    /// </summary>
    public enum PortalCardTypes
    {
        /// <summary>
        /// No card type specified
        /// </summary>
        None = 0,

        /// <summary>
        /// MagSwipe card type
        /// </summary>
        SLIM_TAG = 1,

        /// <summary>
        /// Animal card type
        /// </summary>
        ISO_ANIMAL = 2,

        /// <summary>
        /// 2K magnetic stripe card with higher Hi Co
        /// </summary>
        WRITAG_2048 = 3,

        /// <summary>
        /// 128-bit magnetic card
        /// </summary>
        WRITAG_128 = 4,

        /// <summary>
        /// 50-bit magnetic card for BioMag settings with ASCII encoding
        /// </summary>
        ASCII_BIO_MAG = 5,

        /// <summary>
        /// Visitor access PIN number
        /// </summary>
        PIN = 7,

        /// <summary>
        /// Radio frequency tag
        /// </summary>
        RF_INFRARED = 8,

        /// <summary>
        /// MIFARE 1K card
        /// </summary>
        MIFARE_1K = 9,

        /// <summary>
        /// MIFARE 4K card
        /// </summary>
        MIFARE_4K = 9,

        /// <summary>
        /// Latest technology MIFARE card from NXP
        /// </summary>
        DESFIRE_EV1 = 9, 

        /// <summary>
        /// A card by HID
        /// </summary>
        HID_TAG = 10,

        /// <summary>
        /// A vehicle registration
        /// </summary>
        VEHICLE_REG = 11,

        /// <summary>
        /// A pocket Felica card. Hex number 0 is padded to 16 digits
        /// </summary>
        FELICA = 13,

        /// <summary>
        /// Writes to the first 127 bytes
        /// </summary>
        GENERAL_13_56_MHZ = 14,

        /// <summary>
        /// Writes to the entire card
        /// </summary>
        ANY_TAG = 15
    }

    /// <summary>
    /// Card technologies recognised by the readers
    /// </summary>
    public enum CardType
    {
        /// <summary>
        /// These numbers match PortalCardTypes where the technology overlaps: Mifare is 9 and
        /// iClass matches HID_TAG 10, so the two enums can be cast into each other.
        /// </summary>
        None = 0,
        /// <summary>
        /// Seos shares 14 with GENERAL_13_56_MHZ in PortalCardTypes.
        /// </summary>
        Seos = 14,
        Mifare = 9,
        iClass = 10,
        /// <summary>
        /// Prox shares 1 with SLIM_TAG in PortalCardTypes.
        /// </summary>
        Prox = 1
    }

    /// <summary>
    /// A collection of enumerations for the Proximity type of cards
    /// </summary>
    public enum ReadType
    {
        /// <summary>
        /// The default value
        /// </summary>
        None = 0,

        /// <summary>
        /// The formatted output on the card
        /// </summary>
        PACS = 1,

        /// <summary>
        /// The CSN of the card, no matter the protocol
        /// </summary>
        CSN = 2,

        /// <summary>
        /// Physical uniqueness of a card
        /// </summary>
        UID = 3,

        /// <summary>
        /// The tag of the card
        /// </summary>
        TAG = 4
    }

    /// <summary>
    /// Each value is a format code. PASSTHROUGH and ANY share 0x34, so a value of 0x34 cannot be
    /// told apart and its ToString returns either name.
    /// </summary>
    public enum HIDCardTypes
    {
        /// <summary>
        /// 26-bit card format
        /// </summary>
        H10301_26BIT_FC_CN = 0x10,

        /// <summary>
        /// 37-bit card format
        /// </summary>
        H10302_37BIT_CN = 0x23,

        /// <summary>
        /// 37-bit card format
        /// </summary>
        H10304_37BIT_FC_CN = 0x13,

        /// <summary>
        /// 35-bit card format
        /// </summary>
        C1K_35BIT_CC_CN = 0x14,

        /// <summary>
        /// 48-bit card format
        /// </summary>
        C1K_48BIT_CC_CN = 0x17,

        /// <summary>
        /// QR scanner or HID scanner output
        /// </summary>
        PASSTHROUGH = 0x34,

        /// <summary>
        /// Default setting for any format
        /// </summary>
        ANY = 0x34,

        /// <summary>
        /// Default format 48-bit if the setting is wrong, not found
        /// </summary>
        UNKNOWN = 0x05
    }

}
