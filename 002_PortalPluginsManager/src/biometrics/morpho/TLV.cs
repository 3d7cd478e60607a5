/*
 * Assembles a full record in entireTLV by joining the tag strings in a fixed order: ID, name, PIN,
 * the two bio-data tags, expiry and card mode. The bio-data tags are built only for the PKS and
 * PIN-then-PK card modes and are empty strings otherwise. formatLengthLittleEndian supplies the
 * two-byte length used by every tag builder, and parseIntLittleEndian reads such lengths back.
 */
using System;
using System.Linq;
using System.Text;

namespace PortalPluginsManager.biometrics.morpho
{
    public class TLV
    {
        public string entireTLV;
        public String StatusMessages = "";

        public TLV(string TAG_ID, string TAG_NAME, string TAG_BIO_DATA1, string TAG_BIO_DATA2, TLV_TAG_CARD_MODE TAG_CARD_MODE, string TAG_EXPIRY_DATE, string TAG_BIO_DURESS
            , String TAG_PIN, String TAG_BIOPIN)
        {
            string NFIQTAG1 = string.Empty;
            string NFIQTAG2 = string.Empty;

            // If building the first tag throws, both stay empty; if only the second throws, the
            // first is still included. Either way the error text goes to StatusMessages and the
            // rest of the record is still built.
            if (TAG_CARD_MODE == TLV_TAG_CARD_MODE.TAG_CARD_MODE_PKS || TAG_CARD_MODE == TLV_TAG_CARD_MODE.TAG_CARD_MODE_PIN_THEN_PK)
            {
                try
                {
                    NFIQTAG1 = TAG_BIO_DATA.GetTAG_BIO_DATA(TAG_BIO_DATA1);
                    NFIQTAG2 = TAG_BIO_DATA.GetTAG_BIO_DATA(TAG_BIO_DATA2);
                }
                catch (Exception)
                {
                    StatusMessages = "Either Morpho Plugin is not installed, or Template is not of an even length.";
                }
            }
            entireTLV = PortalPluginsManager.biometrics.morpho.TAG_ID.GetTAG_ID(TAG_ID) +
                        PortalPluginsManager.biometrics.morpho.TAG_NAME.GetTAG_NAME(TAG_NAME) +
                        PortalPluginsManager.biometrics.morpho.TAG_PIN.GetTAG_PIN(TAG_PIN) +
                        NFIQTAG1 + NFIQTAG2 +
                        PortalPluginsManager.biometrics.morpho.TAG_EXPIRY_DATE.GetTAG_EXPIRY_DATE(TAG_EXPIRY_DATE) +
                        PortalPluginsManager.biometrics.morpho.TAG_CARD_MODE.GetTAG_CARD_MODE(TAG_CARD_MODE);
        }

        /// <summary>
        /// The value is written as four hex digits with the two bytes swapped: 173 gives "00AD" and
        /// then "AD00", and 300 gives "012C" and then "2C01". Above 0xFFFF there are more than four
        /// digits, and only the first four are used.
        /// </summary>
        public static string formatLengthLittleEndian(int Length)
        {
            string hexLen = Length.ToString("X2");
            for (; hexLen.Length < 4; hexLen = "0" + hexLen)
            {
            }
            string toBeSentforLength = hexLen.Substring(2, 2) + hexLen.Substring(0, 2);
            return toBeSentforLength;
        }

        /// <summary>
        /// Reads up to four bytes with the first byte least significant, the inverse of
        /// formatLengthLittleEndian: {0xAD, 0x00} gives 173. Five or more bytes throw.
        /// </summary>
        public static System.Numerics.BigInteger parseIntLittleEndian(byte[] data)
        {
            System.Numerics.BigInteger value = 0x00;
            int length = data.Length;
            if (length > 0) value += data[0] & 0xFF;
            if (length > 1) value += (data[1] << 8) & 0xFFFF;
            if (length > 2) value += (data[2] << 16) & 0xFFFFFF;
            // The uint mask widens the shifted int to long, so a top byte of 0x80 or more still
            // adds a positive amount.
            if (length > 3) value += (data[3] << 24) & 0xFFFFFFFF;
            if (length > 4) throw new Exception("Too big for int value");

            return value;
        }
        /// <summary>
        /// Splits the text into two-character pairs and parses each as hex, so "0A1b" gives {0x0A,
        /// 0x1B}. An empty string gives an empty array, and an odd length throws on the last
        /// Substring.
        /// </summary>
        public static byte[] stringToBytes(string messageIn)
        {
            StringBuilder hex = new StringBuilder();
            for (int i = 0; i < messageIn.Length; i += 2)
            {
                hex.Append(messageIn.Substring(i, 2) + " ");
            }
            string word = hex.ToString().TrimEnd();
            if (word == null || word.Length == 0)
            {
                return new byte[0];
            }
            string[] htemp = word.Split(' ');
            byte[] hexes = new byte[htemp.Length];
            for (int i = 0; i < hexes.Length; i++)
            {
                hexes[i] = (byte)(int.Parse(htemp[i], System.Globalization.NumberStyles.HexNumber));
            }
            return hexes;
        }
    }
}
