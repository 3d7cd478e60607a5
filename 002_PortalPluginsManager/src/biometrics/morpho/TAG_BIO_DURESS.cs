/*
 * Builds the "38" tag with the same nested layout as the "08" bio-data tag: an outer length of
 * data plus 3, then "02", an inner length and the data in hex. Unlike that tag, a template over
 * 170 bytes is not converted or compressed but simply cut to its first 170 bytes.
 */
using System;
using System.Linq;

namespace PortalPluginsManager.biometrics.morpho
{
    public class TAG_BIO_DURESS
    {
        private static String TAG_BIO_DATA_DURESS_TLV = "38";
        private static int maxLength = 170;

        public static string GetTAG_BIO_DATA_DURESS(string TEMPLATE)
        {
            string response = string.Empty;
            byte[] toBeSentTemplate = Utils.HexEncoding.stringToBytes(TEMPLATE);

            if (toBeSentTemplate.Length > maxLength)
            {
                toBeSentTemplate = toBeSentTemplate.Take(maxLength).ToArray();
            }

            string NFIQTAG = "";
            for (int i = 0; i < toBeSentTemplate.Length; i++)
            {
                int num = Convert.ToInt32(toBeSentTemplate[i]);
                string hex = num.ToString("X2");
                NFIQTAG += hex;
            }
            response = TAG_BIO_DATA_DURESS_TLV
                       + TLV.formatLengthLittleEndian(toBeSentTemplate.Length + 3)
                       + "02"
                       + TLV.formatLengthLittleEndian(toBeSentTemplate.Length)
                       + NFIQTAG;

            return response;
        }
    }
}
