/*
 * Decodes one ILV record from a byte array: a 1-byte identifier, a 2-byte little-endian length and
 * that many value bytes. parseILV copies the three fields into a DecodedILV. decodeValue then
 * attaches a printable dump as its message when the identifier is 0x02, and records with any other
 * identifier keep a null message.
 */
using PortalPluginsManager.biometrics.morpho;
using PortalPluginsManager.Utils;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text;

namespace PortalPluginsManager.biometrics
{
    public class CommandParser
    {
        /// <summary>
        /// The only identifier that decodeValue and getCommandName recognise.
        /// </summary>
        static int TEMPLATE = 0x02;
        /// <summary>
        /// The dump has a separator line, the identifier's name, the length as a decimal number and
        /// the value as hex, each ended by a newline.
        /// </summary>
        private static void parseTemplateILV(DecodedILV ilv)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("----------|\n");
            builder.Append(getCommandName(ilv.identifier[0]) + "\n");
            builder.Append(" L  : " + TLV.parseIntLittleEndian(ilv.length) + "\n");
            builder.Append(" Vb : " + HexEncoding.ByteArrayToString(ilv.value) + "\n");
            ilv.setMessage(builder.ToString());
        }

        private static string getCommandName(int identifier)
        {
            if (TEMPLATE == identifier)
            {

                return "TEMPLATE 0x02";
            }
            else
            {

                return "Unknown Identifier " + identifier;
            }
        }

        /// <summary>
        /// Example: {0x02, 0x03, 0x00, 0xAA, 0xBB, 0xCC} gives identifier 0x02, length bytes {0x03,
        /// 0x00} read as 3, and value {0xAA, 0xBB, 0xCC}. Bytes after the value are ignored, and
        /// input shorter than three bytes makes the first copies throw.
        /// </summary>
        public static DecodedILV parseILV(byte[] input)
        {
            int offset = 0;
            BigInteger valueLengthShouldBe = 0x00;

            valueLengthShouldBe = 1;
            byte[] shouldBeIdentifier = new byte[(int)valueLengthShouldBe];
            Buffer.BlockCopy(input, offset, shouldBeIdentifier, 0, (int)valueLengthShouldBe);
            offset += (int)valueLengthShouldBe;

            valueLengthShouldBe = 2;
            byte[] length = new byte[(int)valueLengthShouldBe];
            Buffer.BlockCopy(input, offset, length, 0, (int)valueLengthShouldBe);
            offset += (int)valueLengthShouldBe;

            // The first length byte is read as the least significant, matching
            // TLV.formatLengthLittleEndian.
            valueLengthShouldBe = TLV.parseIntLittleEndian(length);
            // A length larger than the remaining bytes is only written to the console; the
            // BlockCopy below then throws ArgumentException because the source is too short.
            if (valueLengthShouldBe > (input.Length - offset))
            {

                Console.WriteLine("Trying to read more characters than available : " + (input.Length - offset));
            }
            byte[] value = new byte[(int)valueLengthShouldBe];
            Console.WriteLine("valueLengthShouldBe " + valueLengthShouldBe);
            Buffer.BlockCopy(input, offset, value, 0, (int)valueLengthShouldBe);
            offset += (int)valueLengthShouldBe;


            DecodedILV ilv = new DecodedILV(shouldBeIdentifier, length, value);
            decodeValue(ilv);
            return ilv;
        }

        private static void decodeValue(DecodedILV ilv)
        {
            if (TEMPLATE == ilv.identifier[0])
            {
                //DATA
                parseTemplateILV(ilv);
            }
        }
    }

    /// <summary>
    /// Keeps the fields exactly as read, so length holds the two raw bytes, not the decoded number.
    /// parseILV never sets subILV, so it stays null unless a caller supplies a list.
    /// </summary>
    public class DecodedILV
    {
        public byte[] identifier;
        public byte[] length;
        public byte[] value;
        private List<DecodedILV> subILV;
        private String message;

        public DecodedILV(byte[] identifier, byte[] length, byte[] value)
        {
            this.identifier = identifier;
            this.length = length;
            this.value = value;
        }

        public List<DecodedILV> getSubILV()
        {
            return subILV;
        }

        public void setSubILV(List<DecodedILV> subILV)
        {
            this.subILV = subILV;
        }

        public string getMessage()
        {
            return message;
        }

        public void setMessage(string message)
        {
            this.message = message;
        }
    }
}
