/*
 * Builds the "32" tag. The text's bytes from HexEncoding are cut to at most 24 and written as
 * "32", a two-byte little-endian length and upper-case hex, so {0x41} gives "32" + "0100" + "41".
 */
using System;
using System.Linq;

namespace PortalPluginsManager.biometrics.morpho
{
    public class TAG_ID
    {
        private static String TAG_ID_TLV = "32";
        private static int maxLength = 24;

        public static string GetTAG_ID(String tagCodeID)
        {
            string response = string.Empty;
            string STAGCODEID = Utils.HexEncoding.AsciiStringToHexString(tagCodeID);
            byte[] toBeSentTAGID = Utils.HexEncoding.stringToBytes(STAGCODEID);
            if (toBeSentTAGID.Length > maxLength)
            {
                toBeSentTAGID = toBeSentTAGID.Take(maxLength).ToArray();
            }

            string TAGID = "";
            for (int i = 0; i < toBeSentTAGID.Length; i++)
            {
                int num = Convert.ToInt32(toBeSentTAGID[i]);
                string hex = num.ToString("X2");
                TAGID += hex;
            }
            response = TAG_ID_TLV + TLV.formatLengthLittleEndian(toBeSentTAGID.Length) + TAGID;
            return response;
        }
    }
}
