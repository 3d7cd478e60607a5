/*
 * Builds the "35" tag from a one-byte length "0100" and the card mode's numeric value as two
 * decimal digits, so value 3 gives "35010003".
 */
using System;

namespace PortalPluginsManager.biometrics.morpho
{
    public class TAG_CARD_MODE
    {
        private static String TAG_CARD_MODE_TLV = "35";

        public static string GetTAG_CARD_MODE(TLV_TAG_CARD_MODE CARD_MODE)
        {
            string response = TAG_CARD_MODE_TLV + TLV.formatLengthLittleEndian(1)
                        + ((int)CARD_MODE).ToString("00");
            return response;
        }
    }
}
