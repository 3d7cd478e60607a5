namespace PortalPluginsManager.includes
{
    /// <summary>
    /// Tags of the legacy template records (the "C1/C2" values) on Mifare cards; the decoder reads
    /// templates under these two tags as PK1 and PK2.
    /// </summary>
    public enum VCOM_TAGS
    {
        TAG_BIO1 = 2,
        TAG_CMOC_ENCRYPTED_ENROL = 129
    }
}
