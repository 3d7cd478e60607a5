namespace PortalPluginsManager.biometrics.morpho
{
    /// <summary>
    /// Encapsulates the TLV card tags that comprise a compact format biometric template
    /// </summary>
    public enum TLV_TAG_CARD_MODE
    {
        /// <summary>
        /// Only ID and templates are written to the card.
        /// </summary>
        TAG_CARD_MODE_ID_ONLY = 0x01,

        /// <summary>
        /// ID, templates, and primary keys are written to the card.
        /// </summary>
        TAG_CARD_MODE_PKS = 0x02,

        /// <summary>
        /// ID, templates, and PIN are written to the card.
        /// </summary>
        TAG_CARD_MODE_PIN = 0x0A,

        /// <summary>
        /// ID, templates, PIN, and primary keys are written to the card.
        /// </summary>
        TAG_CARD_MODE_PIN_THEN_PK = 0x0C
    }

    /// <summary>
    /// Encapsulates the TLV card tags that comprise a compact format biometric template
    /// </summary>
    public enum TLV_TAG_CARD_MODE_HEX
    {
        /// <summary>
        /// Only ID and templates are written to the card.
        /// </summary>
        TAG_CARD_MODE_ID_ONLY = 0x01,

        /// <summary>
        /// ID, templates, and primary keys are written to the card.
        /// </summary>
        TAG_CARD_MODE_PKS = 0x02,

        /// <summary>
        /// ID, templates, and PIN are written to the card.
        /// </summary>
        TAG_CARD_MODE_PIN = 0x10,

        /// <summary>
        /// ID, templates, PIN, and primary keys are written to the card.
        /// </summary>
        TAG_CARD_MODE_PIN_THEN_PK = 0x12
    }
}
