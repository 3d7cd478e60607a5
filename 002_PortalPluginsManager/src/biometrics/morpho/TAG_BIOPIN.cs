/*
 * Builds the "34" tag from a text value. HexEncoding turns the text into bytes, any beyond the
 * first 15 are dropped, and the result is written as the tag, a two-byte little-endian length and
 * the bytes in upper-case hex.
 */
using PortalPluginsManager.Utils;
using System;
using System.Linq;

namespace PortalPluginsManager.biometrics.morpho
{
    public class TAG_BIOPIN
    {
        private static String TAG_BIOPIN_TLV = "34";
        private static int maxLength = 15;

        public static string GetTAG_BIOPIN(String BioPIN)
        {
            string response = string.Empty;
            string HBioPIN = HexEncoding.AsciiStringToHexString(BioPIN);
            byte[] toBeSentBioPIN = HexEncoding.stringToBytes(HBioPIN);
            if (toBeSentBioPIN.Length > maxLength)
            {
                toBeSentBioPIN = toBeSentBioPIN.Take(maxLength).ToArray();
            }

            string TAGBioPIN = "";
            for (int i = 0; i < toBeSentBioPIN.Length; i++)
            {
                int num = Convert.ToInt32(toBeSentBioPIN[i]);
                string hex = num.ToString("X2");
                TAGBioPIN += hex;
            }
            // For bytes {0x31, 0x32} this gives "34" + "0200" + "3132".
            response = TAG_BIOPIN_TLV + TLV.formatLengthLittleEndian(toBeSentBioPIN.Length) + TAGBioPIN;
            return response;
        }
    }
}
