using System;
using System.Linq;

namespace PortalPluginsManager.biometrics.morpho
{
    public class TAG_NAME
    {
        private static String TAG_NAME_TLV = "20";
        private static int maxLength = 20;

        /// <summary>
        /// Tag 20 carries the converted name, cut to 20 bytes without notice. A longer name is
        /// written with length "1400".
        /// </summary>
        public static string GetTAG_NAME(String NAME)
        {
            string response = string.Empty;
            byte[] toBeSentTAGID = Utils.HexEncoding.stringToBytes(Utils.HexEncoding.AsciiStringToHexString(NAME));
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
            response = TAG_NAME_TLV + TLV.formatLengthLittleEndian(toBeSentTAGID.Length) + TAGID;
            return response;
        }
    }
}
