using System.Linq;

namespace PortalPluginsManager.Utils
{
    public class HidUtils
    {

        /// <summary>
        /// Compares the first comparisonLength bytes of two arrays; either array that is too short
        /// throws IndexOutOfRange.
        /// </summary>
        public static bool Compare(byte[] array1, byte[] array2, int comparisonLength)
        {
            return HidUtils.Compare(array1, 0, array2, 0, comparisonLength);
        }
        public static bool Compare(byte[] array1, int offset1, byte[] array2, int offset2, int comparisonLength)
        {
            for (int i = 0; i < comparisonLength; i++)
            {
                if (array1[i + offset1] != array2[i + offset2])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rounds val up to a multiple of n. This holds only when n is a power of two: RoundUpN(8,
        /// 13) gives 16, and RoundUpN(8, 16) stays 16.
        /// </summary>
        public static int RoundUpN(int n, int val)
        {
            return ((val) + ((n) - 1)) & ~((n) - 1);
        }

        static public void DebugPrintBuffer(byte[] buffer, int length, string strText)
        {
            int i = 0;

            if (strText != "")
            {
                System.Console.Write(strText);
            }

            while (length-- > 0)
            {
                // Width is 3 characters and leading zeros are present.
                System.Console.Write("{0:X2} ", buffer[i++]);

                // Break at 32 bytes.
                if (i % 32 == 0)
                {
                    System.Console.WriteLine();

                    // Indent 9 spaces so the output lines up with interpreted data.
                    System.Console.Write("         ");
                }
            }
            System.Console.WriteLine();
        }

        /// <summary>
        /// Converts buffer to a hexadecimal string
        /// </summary>
        /// <param name="buffer">Data in buffer</param>
        /// <param name="length">Buffer length</param>
        /// <param name="strText">Text to prefix string with</param>
        /// <returns></returns>
        static public string BytesToHexStringBuffer(byte[] buffer, int length, string strText)
        {
            System.Text.StringBuilder Builder = new System.Text.StringBuilder();

            int i = 0;

            if (strText != "")
            {
                Builder.Append(strText);
            }

            while (length-- > 0)
            {
                Builder.Append(buffer[i++].ToString("X2"));
            }

            return Builder.ToString();
        }

        /// <summary>
        /// Converts buffer to a hexadecimal string
        /// </summary>
        /// <param name="buffer">Data in buffer</param>
        /// <param name="length">Buffer length</param>
        /// <param name="strText">Text to prefix string with</param>
        /// <returns></returns>
        static public string BytesToStringBuffer(byte[] buffer, int length, string strText)
        {
            System.Text.StringBuilder Builder = new System.Text.StringBuilder();

            int i = 0;

            if (strText != "")
            {
                Builder.Append(strText);
            }

            while (length-- > 0)
            {
                Builder.Append(buffer[i++].ToString("X2"));
            }

            return Builder.ToString();
        }

        static public void DebugPrintString(string str, string strText)
        {
            byte[] buffer = HexEncoding.stringToBytes(str);
            int length = buffer.Length;

            int i = 0;

            if (strText != "")
            {
                System.Console.Write(strText);
            }

            while (length-- > 0)
            {
                // Width is 3 characters and leading zeros are present.
                System.Console.Write("{0:X2} ", buffer[i++]);

                // Break at 32 bytes.
                if (i % 32 == 0)
                {
                    System.Console.WriteLine();

                    // Indent 9 spaces so the output lines up with interpreted data.
                    System.Console.Write("         ");
                }
            }
            System.Console.WriteLine();
        }


        /// <summary>
        /// Walks the hex string right to left, one byte (two characters) at a time. Each "LL" is
        /// replaced by the count of bytes after it, and each "TT" by the count of bytes since the
        /// previous TT or the end.
        /// </summary>
        public static bool ProcessStringLengths(ref string str)
        {
            // Process message string
            string newStr = "";
            int lenCnt = 0;
            int LEN = 0;
            bool LWasDouble = false;
            int tintCounter = 0;
            // An odd-length string leaves its first character unprocessed and drops it from the
            // result.
            for (int x = (str.Length) - 2; x >= 0; )
            {
                string char1 = str.Substring(x, 2);
                string prevChar = "";
                if (x >= 2)
                    prevChar = str.Substring(x - 2, 2);

                x = x - 2;
                if (char1 == "LL")
                {
                    // "LLLL" is a two-byte length. The right LL gets the low byte and the left LL
                    // the high byte. For 300 following bytes, that gives 01 and 2C.
                    if (prevChar == "LL")
                    {
                        LWasDouble = true;
                        LEN = lenCnt / 2 / 256;
                        int byte_size = (lenCnt / 2) - (256 * LEN);
                        char1 = HexEncoding.BytesToHexString((byte)(byte_size));
                    }
                    else
                    {
                        if (LWasDouble)
                        {
                            char1 = HexEncoding.BytesToHexString((byte)(LEN));
                            LWasDouble = false;
                        }
                        else
                            char1 = HexEncoding.BytesToHexString((byte)(lenCnt / 2));
                    }
                }

                if (char1 == "TT")
                {
                    char1 = HexEncoding.BytesToHexString((byte)(tintCounter / 2));
                    // It is set to -2 because the += 2 below is skipped for TT, and the next byte
                    // then counts from zero.
                    tintCounter = -2;
                }
                else
                {
                    tintCounter += 2;
                }

                newStr = char1 + newStr;
                lenCnt += 2;
            }
            str = newStr;

            return true;
        }



        /// <summary>
        /// In mask, 'X' matches any character; mask must be at least as long as response, or
        /// indexing throws.
        /// </summary>
        public static bool responseCheckHex(string response, string mask)
        {
            for (int i = 0; i < response.Length; i++)
            {
                if (mask[i] != 'X')
                {
                    if (response[i] != mask[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Treats null, whitespace and "0" (after trimming) alike, as no value.
        /// </summary>
        public static bool ifStringIsNullZeroOrEmptyReturnTrue(string value)
        {
            if (value != null)
            {
                if (string.IsNullOrEmpty(value.Trim()) || value.Trim() == "0")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the value of the parameter as a hex number. Example: "255" will be return "FF" etc.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string getNumberHexValue(string value)
        {
            string val = (!(HidUtils.ifStringIsNullZeroOrEmptyReturnTrue(value))) ? HexEncoding.DecimalStringToHexString(value) : "";

            if ((!HidUtils.ifStringIsNullZeroOrEmptyReturnTrue(val.Trim())) && (HexEncoding.IsOdd(val.Length) == true))
            {
                // The result is padded to an even length so it forms whole bytes. For example,
                // "4095" gives "FFF", which becomes "0FFF".
                return "0" + val;
            }
            else
            {
                return val;
            }
        }

        /// <summary>
        /// Gets the number of bits in the binary form of a hex value. Example: "FF" will return "8".
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string getNumberHexBits(string value)
        {
            //Convert hex to Binary String (16C66DD → 0001011011000110011011011101)
            string val = "";
            // value.Trim() throws on null even though the helper would accept it.
            if (!HidUtils.ifStringIsNullZeroOrEmptyReturnTrue(value.Trim()))
            {
                byte[] bytes = HexEncoding.HexStringToByteArray(value);
                string bin = string.Join("", bytes.Select(x => System.Convert.ToString(x, 2).PadLeft(8, '0')));
                if (bin.Length > 0)
                {
                    val = bin.Length.ToString();
                }
                else
                {
                    val = "0";
                }
            }
            else
                val = "0";

            return val;
        }

    }
}
