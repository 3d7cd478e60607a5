/*
 * Turns raw card bytes into a Wiegand bit string and splits it into facility code and card number
 * fields by card format. GetWiegandCardBits expands each byte to eight bits and drops the unused
 * trailing bits. It then picks the layout from cardBitLen cast to CardBitLengthCheckEnum and
 * returns the pieces in a WiegandBitData. Both fields stay strings of '0' and '1' characters. A
 * format with no layout here returns all bits as the card number and an empty facility code.
 */
using System;
using System.Linq;
using PortalPluginsManager.HID;

namespace PortalPluginsManager
{
    public static class WiegandBits
    {
        public static WiegandBitData GetWiegandCardBits(byte[] cardBytes, int cardBitLen, int unusedBits)
        {
            WiegandBitData rst = new WiegandBitData();
            rst.CID_FC = "";
            rst.Card_Number = "";
            rst.DetectedCardType = CardBitLengthCheckEnum.UNKNOWN;

            // Each byte becomes 8 characters, most significant bit first: bytes 0x0A,0x81 give
            // "0000101010000001".
            string cardBits = string.Join("", cardBytes.Select(x => Convert.ToString(x, 2).PadLeft(8, '0')));

            // For a 26-bit card sent in 4 bytes, the 32 bits less 6 unused bits leave 26. An
            // unusedBits value larger than the bit count makes Remove throw.
            cardBits = cardBits.Remove(cardBits.Length - unusedBits, unusedBits);//this will remove the appended bits which are not part of the returned card bits
            Utils.PluginHelpers.LogException(System.DateTime.Now.ToString(), "GetWiegandCardBits (Omnikey), removed unused bits:" + cardBits.ToString(), System.Diagnostics.EventLogEntryType.Information, 43, "GetWiegandCardBits");

            CardBitLengthCheckEnum bitLength = (CardBitLengthCheckEnum)cardBitLen;

            Utils.PluginHelpers.LogException(System.DateTime.Now.ToString(), "GetWiegandCardBits (Omnikey), card bit type:" + bitLength.ToString(), System.Diagnostics.EventLogEntryType.Information, 48, "GetWiegandCardBits");
            if (bitLength == CardBitLengthCheckEnum.UNKNOWN)
            {
                rst.CID_FC = "";
                rst.Card_Number = cardBits;
                rst.DetectedCardType = CardBitLengthCheckEnum.UNKNOWN;
            }
            else if (bitLength == CardBitLengthCheckEnum.H10301_26BIT)        //H10301 26 bit format  
            {
                // Bits 0 and 25 are left out: bits 1 to 8 give the 8-bit facility code and bits 9
                // to 24 the 16-bit number.
                rst.CID_FC = cardBits.Substring(1, 8);
                rst.Card_Number = cardBits.Substring(9, 16);
                rst.DetectedCardType = CardBitLengthCheckEnum.H10301_26BIT;
            }
            else if (bitLength == CardBitLengthCheckEnum.H10302_37BIT || bitLength == CardBitLengthCheckEnum.H10302_H10304_37BIT) //H10302/H10304 37 bit format
            {
                // A string of fewer than 36 bits makes Substring throw. The catch then keeps all
                // bits except the first and last as the card number.
                try
                {
                    rst.CID_FC = cardBits.Substring(1, 16);
                    rst.Card_Number = cardBits.Substring(17, 19);
                    rst.DetectedCardType = CardBitLengthCheckEnum.H10302_H10304_37BIT;
                }
                catch
                {
                    rst.CID_FC = "";
                    rst.Card_Number = cardBits.Substring(1, cardBits.Length - 2);
                    rst.DetectedCardType = CardBitLengthCheckEnum.H10302_37BIT;
                }


            }
            else if (bitLength == CardBitLengthCheckEnum.C1K_35BIT)		//Corporate 1000, 35 bit format
            {
                // Bits 0 and 1 are skipped; bits 2-13 give the 12-bit facility code and bits 14-33
                // the 20-bit number, leaving bit 34 out.
                rst.CID_FC = cardBits.Substring(2, 12);
                rst.Card_Number = cardBits.Substring(14, 20);
                rst.DetectedCardType = CardBitLengthCheckEnum.C1K_35BIT;
            }  

            else if (bitLength == CardBitLengthCheckEnum.C1K_48BIT)        //Corporate 1000, 48 bit format
            {
                // Bits 2-23 give the 22-bit facility code and bits 24-46 the 23-bit number, with
                // bits 0, 1 and 47 left out.
                rst.CID_FC = cardBits.Substring(2, 22);
                rst.Card_Number = cardBits.Substring(24, 23);
                rst.DetectedCardType = CardBitLengthCheckEnum.C1K_48BIT;
            }

            else       //Other type format
            {
                rst.CID_FC = "";
                rst.Card_Number = cardBits;
                rst.DetectedCardType = CardBitLengthCheckEnum.UNKNOWN;
            }



            return rst;
        }

        public static string ReverseString(string s)
        {
            char[] array = s.ToCharArray();
            Array.Reverse(array);
            return new string(array);
        }
    }

    public class WiegandBitData
    {
        private string _facilityCode;
        private string _cardNumber;
        private CardBitLengthCheckEnum _detectedType;

        public string CID_FC { get { return _facilityCode; } set { _facilityCode = value; } }
        public string Card_Number { get { return _cardNumber; } set { _cardNumber = value; } }
        public CardBitLengthCheckEnum DetectedCardType { get { return _detectedType; } set { _detectedType = value; } }
    }
}
