/*
 * Builds the "08" tag for a fingerprint template given as a hex string. Templates of 170 bytes or
 * fewer are sent as they are. Larger ones go through MorphoKit, which converts them from FMR_V2011
 * to MORPHO_PK_MAT and compresses them to 170 bytes. Conversion errors are not caught here and
 * reach the caller.
 */
using PortalPluginsManager.Utils;
using Sagem.MorphoKit;
using System;
using System.Text;

namespace PortalPluginsManager.biometrics.morpho
{
    public class TAG_BIO_DATA
    {
        public static string GetTAG_BIO_DATA(string TEMPLATE)
        {
            string response = string.Empty;
            byte[] toBeSentTemplate = HexEncoding.stringToBytes(TEMPLATE);

            byte[] FinaltoBeSentTemplate = convertAndCompress(toBeSentTemplate);

            string NFIQTAG = "";
            for (int i = 0; i < FinaltoBeSentTemplate.Length; i++)
            {
                int num = Convert.ToInt32(FinaltoBeSentTemplate[i]);
                string hex = num.ToString("X2");
                NFIQTAG += hex;
            }

            // The outer length counts the nested "02" byte and its two length bytes, hence the +3.
            // A 100-byte template gives "08" + "6700" + "02" + "6400" followed by 200 hex digits.
            response = TAG_BIO_DATA.TAG_BIO_DATA_TLV
                       + TLV.formatLengthLittleEndian(FinaltoBeSentTemplate.Length + 3)
                       + "02"
                       + TLV.formatLengthLittleEndian(FinaltoBeSentTemplate.Length)
                       + NFIQTAG;
            return response;
        }

        private static byte[] convertAndCompress(byte[] TEMPLATE)
        {
            // A template of exactly 170 bytes still passes through unconverted.
            if (TEMPLATE.Length > TAG_BIO_DATA.maxLength)
            {
                byte[] bytesSendToMorpho = new byte[] { };
                Converter converter = new Converter();
                bytesSendToMorpho = converter.Convert(TEMPLATE, TemplateFormat.FMR_V2011, (byte)0, TemplateFormat.MORPHO_PK_MAT);
                byte[] COMPRESSED_TEMPLATE = new byte[TAG_BIO_DATA.maxLength];   //compressed template => >170

                TemplateCompressor compressor = new TemplateCompressor();

                COMPRESSED_TEMPLATE = compressor.Compress(bytesSendToMorpho, TAG_BIO_DATA.maxLength);
                return COMPRESSED_TEMPLATE;
            }
            else return TEMPLATE;
        }

        private static String TAG_BIO_DATA_TLV = "08";
        private static int maxLength = 170;
    }
}
