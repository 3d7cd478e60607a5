using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;

namespace PortalPluginsManager.Utils
{
    /// <summary>
    /// Conversions between bytes, hex text, binary text and decimal text. Hex output is upper-case
    /// with no separators.
    /// </summary>
    public static class HexEncoding
    {
        public static bool IsOdd(int value)
        {
            return value % 2 != 0;
        }

        /// <summary>
        /// Two hex digits, e.g. 10 gives "0A".
        /// </summary>
        public static string BytesToHexString(byte value)
        {
            return value.ToString("X2");
        }

        public static string BytesToHexString(byte[] bytes)
        {
            return BytesToHexString(bytes, 0, bytes.Length);
        }

        public static string BytesToHexString(byte[] bytes, int offset, int length)
        {
            StringBuilder hex = new StringBuilder(length * 2);
            for (int i = offset; i < offset + length; i++)
                hex.Append(bytes[i].ToString("X2"));
            return hex.ToString();
        }

        public static string ByteArrayToString(byte[] bytes)
        {
            return BytesToHexString(bytes);
        }

        /// <summary>
        /// The first two hex digits of the text as a byte, e.g. "1F" gives 31.
        /// </summary>
        public static byte stringToByte(string hex)
        {
            return byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        }

        /// <summary>
        /// Each pair of hex digits becomes one byte; a trailing single digit is ignored.
        /// </summary>
        public static byte[] stringToBytes(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            return bytes;
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            return stringToBytes(hex);
        }

        /// <summary>
        /// The ASCII code of each character as two hex digits, e.g. "AB" gives "4142".
        /// </summary>
        public static string AsciiStringToHexString(string text)
        {
            return BytesToHexString(Encoding.ASCII.GetBytes(text));
        }

        /// <summary>
        /// Shifts the whole array, read as one big-endian number, right by the given number of
        /// bits. The result has the same length; bits carry from each byte into the next one.
        /// </summary>
        public static byte[] ShiftByteArrayRight(byte[] bytes, int bits)
        {
            byte[] result = new byte[bytes.Length];
            int byteShift = bits / 8;
            int bitShift = bits % 8;
            for (int i = bytes.Length - 1; i >= byteShift; i--)
            {
                int source = i - byteShift;
                int value = bytes[source] >> bitShift;
                if (bitShift > 0 && source > 0)
                    value |= bytes[source - 1] << (8 - bitShift);
                result[i] = (byte)value;
            }
            return result;
        }

        /// <summary>
        /// A string of '0' and '1' as a decimal number, e.g. "1111011" gives "123"; empty text gives "0".
        /// </summary>
        public static string BinaryToDecimal(string bits)
        {
            BigInteger value = BigInteger.Zero;
            foreach (char bit in bits)
                value = value * 2 + (bit == '1' ? 1 : 0);
            return value.ToString();
        }

        /// <summary>
        /// A decimal number as hex without leading zeros, e.g. "4567" gives "11D7".
        /// </summary>
        public static string DecimalStringToHexString(string value)
        {
            string hex = BigInteger.Parse(value).ToString("X").TrimStart('0');
            return hex.Length == 0 ? "0" : hex;
        }
    }
}
