/*
 * ATR values for several card technologies, each written as uppercase hexadecimal text with no
 * separators. Lengths differ: HID_Proximity is 40 characters (20 bytes), while
 * ISO_14443_TYPE_B_ICLASS_SEOS is 10 characters (5 bytes).
 */
namespace PortalPluginsManager.winscard {
    public class ATRList {
        public const string HID_Proximity = "3B8F8001804F0CA0000003064000000000000028";
        public const string ISO_15693_ICODE = "3B8F8001804F0CA0000003060B00140000000077";
        public const string ISO_15693_PICOPASS_2KS = "3B8F8001804F0CA0000003060A0018000000007A";
        public const string ISO_15693_ICLASS_16K_CL = "3B8F8001804F0CA0000003060A001C000000007E";
        public const string ISO_15693_ICLASS_PICOPASS_32KS = "3B8F8001804F0CA0000003060A001F000000007D";
        public const string ISO_14443_TYPE_B_ICLASS_SEOS = "3B80800101";
        /// <summary>
        /// Two MIFARE 1K entries differ only in a few bytes, so a card that matches one of them
        /// will not match the other.
        /// </summary>
        public const string ISO_14443_TYPE_A_PHILIPS_MIFARE_1K = "3B8F8001804F0CA000000306030001000000006A";
        public const string ISO_14443_TYPE_A_INFINEON_MIFARE_1K = "3B8F8001804F0CA00000030603FF88000000001C";
        public const string ISO_14443_TYPE_A_MIFARE_4K = "3B8F8001804F0CA0000003060300020000000069";
        public const string ISO_14443_TYPE_A_MIFARE_ULTRALIGHT = "3B8F8001804F0CA0000003060300030000000068";
        public const string FELICA = "3B8F8001804F0CA00000030611003B0000000042";
        /// <summary>
        /// An exact text comparison against these constants needs the same case and no spaces.
        /// </summary>
        public const string ISO_14443_TYPE_A_DESFIRE_NXP_EV1 = "3B8180018080";
        public const string ISO_14443_TYPE_A_MIFARE_FIRST_DIRECT_BANK = "3B8580012063CBB780BB";
    }
}
