// Stand-in for the card reader maker's secure-session library (SecureChannel): only the members
// 002_PortalPluginsManager calls. Its envelope is plain (nothing is enciphered) and pairs with the
// reader stand-in (stubs/native/winscard.c), commands of class 80:
//   E1 00 00 08 <host nonce N>   -> <card nonce R> 90 00         (InitAuth)
//   E2 00 00 08 <R>              -> <N> 90 00, the session opens (ContAuth1, checked by ContAuth2)
//   E3 00 00 Lc <card command>   -> <card reply> 90 00           (EncodeSecure / DecodeSecure)
//   E4 00 00 00                  -> <PACS record> 90 00          (GetPacsCommand / GetPacsResponse)
//   E5 00 00 00                  -> 90 00, the session ends      (GetTerminateCommand)
// Lc is one byte, or 00 HH LL for longer commands.
using System;
using System.Security.Cryptography;

namespace PortalPluginsManager.HID
{
    public class SecureChannel
    {
        private readonly byte[] hostNonce = new byte[8];

        public bool secureSessionActive { get; set; }
        public bool debugDisplayEncryptedData { get; set; }

        public void InitAuth(byte[] command, ref int commandLen)
        {
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(hostNonce);
            commandLen = Envelope(0xE1, hostNonce, command);
        }

        public void ContAuth1(byte[] response, int responseLen, byte[] command, ref int commandLen)
        {
            byte[] cardNonce = new byte[responseLen];
            Array.Copy(response, cardNonce, responseLen);
            commandLen = Envelope(0xE2, cardNonce, command);
        }

        /// <summary>
        /// The card has answered with the host nonce: both sides saw the same exchange.
        /// </summary>
        public bool ContAuth2(byte[] response, int responseLen)
        {
            if (responseLen != hostNonce.Length)
                return false;
            for (int i = 0; i < responseLen; i++)
                if (response[i] != hostNonce[i])
                    return false;
            return true;
        }

        public void EncodeSecure(string plainHex, byte[] command, ref int commandLen)
        {
            byte[] plain = new byte[plainHex.Length / 2];
            for (int i = 0; i < plain.Length; i++)
                plain[i] = Convert.ToByte(plainHex.Substring(2 * i, 2), 16);
            commandLen = Envelope(0xE3, plain, command);
        }

        public bool DecodeSecure(byte[] response, int responseLen, byte[] plain, ref int plainLen)
        {
            if (!secureSessionActive || responseLen < 2)
                return false;
            Array.Copy(response, plain, responseLen);
            plainLen = responseLen;
            return true;
        }

        public bool GetPacsCommand(byte[] command, ref int commandLen)
        {
            commandLen = Envelope(0xE4, new byte[0], command);
            return secureSessionActive;
        }

        public void GetPacsResponse(byte[] response, int responseLen, byte[] plain, ref int plainLen)
        {
            Array.Copy(response, plain, responseLen);
            plainLen = responseLen;
        }

        public void GetTerminateCommand(byte[] command, ref int commandLen)
        {
            commandLen = Envelope(0xE5, new byte[0], command);
        }

        public bool CheckTerminateResponse(byte[] response, int responseLen)
        {
            return responseLen == 0 && response[0] == 0x90 && response[1] == 0x00;
        }

        private static int Envelope(byte instruction, byte[] data, byte[] command)
        {
            int n = 0;
            command[n++] = 0x80;
            command[n++] = instruction;
            command[n++] = 0;
            command[n++] = 0;
            if (data.Length > 255)
            {
                command[n++] = 0;
                command[n++] = (byte)(data.Length >> 8);
            }
            command[n++] = (byte)data.Length;
            Array.Copy(data, 0, command, n, data.Length);
            return n + data.Length;
        }
    }
}
