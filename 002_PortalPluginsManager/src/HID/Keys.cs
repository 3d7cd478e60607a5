/*
 * Sends key management commands through General.SecureTransceive on a SecureChannel and reader,
 * and logs each step to the console. Each method builds a hex command string from a fixed prefix
 * and its arguments and sends it. Most methods then read the status word from the end of the
 * reply, held in one static buffer that all methods share. UpdateCardKey runs SelectPage, then
 * Authenticate with the old key, then the change command, and stops at the first step that reports
 * failure. RollCardKey selects the page before its authenticate command, and results come back
 * only as bool.
 */
using PortalPluginsManager.Utils;
using PortalPluginsManager.winscard;
using System;

namespace PortalPluginsManager.HID
{
    class Keys
    {
        private const int BUFFER_SIZE = 300;
        /// <summary>
        /// Every method and every call uses this one reply buffer, so each send overwrites the
        /// previous reply. Read any result you need before the next call.
        /// </summary>
        private static byte[] receiveBuffer = new byte[BUFFER_SIZE];
        /// <summary>
        /// Starts at the buffer capacity of 300 and is passed by ref to each send. The methods then
        /// read it as the reply length when they locate the status word.
        /// </summary>
        private static int receiveBufferLen = receiveBuffer.Length;

        public static bool LoadNewReaderKey_API(SecureChannel hsc, SCardWrapper rdr, string keyValue, string keyOid)
        {
            Console.WriteLine("Loading new reader key (API): {0}", keyOid);
            // keyOid and keyValue are spliced in as hex text after their tags. The template with
            // its LL and TT markers is then passed by ref to HidUtils.ProcessStringLengths, which
            // may rewrite it, before it is sent.
            String readerKeyMasterCommand = "A0LLA5LLA5LL80TT0181TT" + keyOid + "82TT" + keyValue;
            HidUtils.ProcessStringLengths(ref readerKeyMasterCommand);
            General.SecureTransceive(hsc, rdr, readerKeyMasterCommand, receiveBuffer, ref receiveBufferLen, false);
            return true;
        }

        public static bool LoadNewReaderKey_PCSC(SecureChannel hsc, SCardWrapper rdr, string keyValue, string keyLoc)
        {
            Console.WriteLine("Loading new reader key (PCSC): {0}", keyLoc);
            // Unlike the API variant, this command is plain concatenation with no
            // ProcessStringLengths step. Nothing adjusts the fixed prefix to the lengths of keyLoc
            // or keyValue.
            String readerKeyMasterCommand = "A011A50F830DFF8220";
            String keyObj = keyLoc;
            String tlv = "08";
            String keyOidValue = keyValue;

            String command = readerKeyMasterCommand + keyObj + tlv + keyOidValue;

            bool success = General.SecureTransceive(hsc, rdr, command, receiveBuffer, ref receiveBufferLen, false);

            // The last two reply bytes hold the outer status word, for example 0x90,0x00 gives
            // 0x9000. A reply under 2 bytes has none and reads as 0.
            int sw1 = receiveBufferLen >= 2 ? receiveBuffer[receiveBufferLen - 2] * 256 + receiveBuffer[receiveBufferLen - 1] : 0;
            // The two bytes before that hold an inner status word, so this needs at least 4 reply
            // bytes, else it reads as 0.
            int sw2 = receiveBufferLen >= 4 ? receiveBuffer[receiveBufferLen - 4] * 256 + receiveBuffer[receiveBufferLen - 3] : 0;
            
            // Success needs the transport call to succeed and both status words to be 0x9000. A
            // reply that is too short reads as 0 and fails.
            if (sw1 == 0x9000 && (sw2 == 0x9000) && success)
            {
                Console.WriteLine("Load new reader key (PCSC): {0} OK", keyLoc);
                return true;
            }
            else
            {
                Console.WriteLine("ERROR: Load new reader key (PCSC) fail: sw1={0:X4} sw2={1:X4}", sw1, sw2);
                return false;
            }
        }

        public static bool RollCardKey(SecureChannel hsc, SCardWrapper rdr, String book, String page, String currentKeyPos, String previousKeyPos)
        {
            Console.WriteLine("Rolling card key: current: {0} previous:{1} ...", currentKeyPos, previousKeyPos);

            if (!SelectPage(hsc, rdr, book, page))
            {
                Console.WriteLine("ERROR: RollCardKey: page select fail");
                return false;
            }

            // The key positions are appended as the caller's hex text with no length processing.
            // Only the final status word and the transport result decide success; for example, a
            // reply ending 0x69,0x82 gives sw 0x6982 and false.
            String mutualAuthenticate = "A013A511A00FA40D800101";
            String currentKeyPosition = "8103" + currentKeyPos;
            String previousKeyPosition = "8203" + previousKeyPos;
            String command = mutualAuthenticate + currentKeyPosition + previousKeyPosition;
            bool success = General.SecureTransceive(hsc, rdr, command, receiveBuffer, ref receiveBufferLen, false);
            int sw = receiveBufferLen >= 2 ? receiveBuffer[receiveBufferLen - 2] * 256 + receiveBuffer[receiveBufferLen - 1] : 0;
            if (sw == 0x9000 && success)
            {
                Console.WriteLine("Roll keys successful. Current key active.");
                return true;
            }
            else
            {
                Console.WriteLine("ERROR: Mutualauthenticate fail: sw = {0:X4}", sw);
                return false;
            }
        }

        public static bool UpdateCardKey(SecureChannel hsc, SCardWrapper rdr, String book, String page, String oldKeyPos, String newKeyPos)
        {
            Console.WriteLine("Updating card key ...");

            if (!SelectPage(hsc, rdr, book, page))
            {
                Console.WriteLine("ERROR: UpdateCardKey: page select fail");
                return false;
            }

            // The change command is sent only after the old key position authenticates. On failure
            // Authenticate has already logged its own status word.
            if (!Authenticate(hsc, rdr, oldKeyPos))
            {
                Console.WriteLine("ERROR: UpdateCardKey: authenticate fail");
                return false;
            }
            else
            {
                Console.WriteLine("UpdateCardKey: old key authentication OK");
            }

            Console.WriteLine("UpdateCardKey: sending change key command ...");
            
            // Same layout as RollCardKey's command apart from the fixed prefix, with oldKeyPos and
            // newKeyPos in the two position slots.
            String changeKey = "A013A511A00FA60D800101";
            String oldKeyPosition = "8103" + oldKeyPos;
            String newKeyPosition = "8203" + newKeyPos;

            String command = changeKey + oldKeyPosition + newKeyPosition;

            bool success = General.SecureTransceive(hsc, rdr, command, receiveBuffer, ref receiveBufferLen, false);
            int sw = receiveBufferLen >= 2 ? receiveBuffer[receiveBufferLen - 2] * 256 + receiveBuffer[receiveBufferLen - 1] : 0;
            if (sw == 0x9000 && success)
            {
                Console.WriteLine("Update card key successful");
                return true;
            }
            else
            {
                Console.WriteLine("ERROR: update card key fail: sw = {0:X4}", sw);
                return false;
            }
        }

        /// <summary>
        /// Builds one select command from bk and pg, each appended after its fixed prefix, and
        /// sends it. RollCardKey and UpdateCardKey call it before their key commands.
        /// </summary>
        public static bool SelectPage(SecureChannel hsc, SCardWrapper rdr, String bk, String pg)
        {
            Console.WriteLine("SelectPage: {0} Book: {1}", pg, bk);
            String pageSelect = "A00CA50AA008A006";
            String book = "8001" + bk;
            String page = "8101" + pg;
            String pageSelectString = pageSelect + book + page;

            General.SecureTransceive(hsc, rdr, pageSelectString, receiveBuffer, ref receiveBufferLen, false);

            return true;
        }

        public static bool Authenticate(SecureChannel hsc, SCardWrapper rdr, String keyPos)
        {
            Console.WriteLine("Authenticate with key: {0}", keyPos);
            String authenticate = "A00EA50CA00AA408800101";
            String authKeyPosition = "8103" + keyPos;
            String command = authenticate + authKeyPosition;

            bool success = General.SecureTransceive(hsc, rdr, command, receiveBuffer, ref receiveBufferLen, false);
            // A reply under 2 bytes reads as 0, so it fails like any status word other than
            // 0x9000.
            int sw = receiveBufferLen >= 2 ? receiveBuffer[receiveBufferLen - 2] * 256 + receiveBuffer[receiveBufferLen - 1] : 0;
            if (sw == 0x9000 && success)
            {
                return true;
            }
            else
            {
                Console.WriteLine("ERROR: Authenticate fail: sw = {0:X4}", sw);
                return false;
            }
        }
    }
}
