/*
 * Builds the "20" tag from a name. Its bytes from HexEncoding are cut to at most 20, then written
 * as "20", a two-byte little-endian length and upper-case hex digits. A 25-byte name is sent as
 * its first 20 bytes with length "1400".
 */
using System;
using System.Linq;

namespace PortalPluginsManager.biometrics.morpho
{
    public class TAG_NAME
    {
        private static String TAG_NAME_TLV = "20";
        private static int maxLength = 20;

        public static string GetTAG_NAME(String NAME)
        {
            string response = string.Empty;
            byte[] toBeSentName = Utils.HexEncoding.stringToBytes(Utils.HexEncoding.AsciiStringToHexString(NAME));
            if (toBeSentName.Length > maxLength)
            {
                toBeSentName = toBeSentName.Take(maxLength).ToArray();
            }

            string TAGName = "";
            for (int i = 0; i < toBeSentName.Length; i++)
            {
                int num = Convert.ToInt32(toBeSentName[i]);
                string hex = num.ToString("X2");
                TAGName += hex;
            }
            response = TAG_NAME_TLV + TLV.formatLengthLittleEndian(toBeSentName.Length) + TAGName;
            return response;
        }
    }
}
