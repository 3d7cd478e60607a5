/*
 * Builds the "33" tag from a PIN. The bytes from HexEncoding are cut to at most 15 and written as
 * "33", a two-byte little-endian length and upper-case hex digits; for example, 15 bytes give
 * length "0F00" followed by 30 hex digits.
 */
using PortalPluginsManager.Utils;
using System;
using System.Linq;

namespace PortalPluginsManager.biometrics.morpho
{
    public class TAG_PIN
    {
        private static String TAG_PIN_TLV = "33";
        private static int maxLength = 15;

        public static string GetTAG_PIN(String PIN)
        {
            string response = string.Empty;
            string HPIN = HexEncoding.AsciiStringToHexString(PIN);
            byte[] toBeSentPIN = HexEncoding.stringToBytes(HPIN);
            if (toBeSentPIN.Length > maxLength)
            {
                toBeSentPIN = toBeSentPIN.Take(maxLength).ToArray();
            }

            string TAGPIN = "";
            for (int i = 0; i < toBeSentPIN.Length; i++)
            {
                int num = Convert.ToInt32(toBeSentPIN[i]);
                string hex = num.ToString("X2");
                TAGPIN += hex;
            }
            response = TAG_PIN_TLV + TLV.formatLengthLittleEndian(toBeSentPIN.Length) + TAGPIN;
            return response;
        }
    }
}
