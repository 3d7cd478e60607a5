using PortalPluginsManager.Utils;
using System;
using PortalPluginsManager.winscard;

namespace PortalPluginsManager.HID {
    class General {
        private const int BUFFER_SIZE = 512; // HID thinline 256 device can only return a total of 256 bytes per full transceive on 2nd command

        // Create a secure channel with card ready for communication
        public static bool SecureTransceive(SecureChannel hsc, SCardWrapper rdr, string dataStr, byte[] receiveBuffer, ref int receiveBufferLen, bool dataForSam) {
            // Make sure we have a secure card session running already
            if (!hsc.secureSessionActive) {
                // Establish secure card session
                hsc.secureSessionActive = InitSecureChannel(hsc, rdr);
                // A failed setup leaves secureSessionActive false, so the next call tries the
                // handshake again.
                if (!hsc.secureSessionActive) {
                    return false;
                }
            }

            // Buffers for transceiving
            byte[] sendReceiveBuffer = new byte[BUFFER_SIZE];
            int sendReceiveBufferLen = sendReceiveBuffer.Length;

            // Display plain data
            HidUtils.DebugPrintString(dataStr, "[PCOM]   ");

            // Encrypt data that needs to be sent
            hsc.EncodeSecure(dataStr, receiveBuffer, ref receiveBufferLen);
            if (hsc.debugDisplayEncryptedData) {
                HidUtils.DebugPrintBuffer(receiveBuffer, receiveBufferLen, "[ECOM]   ");
            }
            // The encoded command must fit in BUFFER_SIZE bytes or this copy throws.
            Array.Copy(receiveBuffer, sendReceiveBuffer, receiveBufferLen);
            sendReceiveBufferLen = receiveBufferLen;

            // Write the response
            receiveBufferLen = receiveBuffer.Length; // Needs to be called after encoding communication as this will overwrite part of the response buffer

            // Send command to the card
            if (dataForSam) {
                // The two branches differ only in the last argument, which carries dataForSam.
                if (!rdr.SendToReader(sendReceiveBuffer, sendReceiveBufferLen, receiveBuffer, ref receiveBufferLen, true)) {
                    return false;
                }
            }else {
                if (!rdr.SendToReader(sendReceiveBuffer, sendReceiveBufferLen, receiveBuffer, ref receiveBufferLen, false)) {
                    return false;
                }
            }

            if (hsc.debugDisplayEncryptedData) {
                HidUtils.DebugPrintBuffer(receiveBuffer, receiveBufferLen, "[ERES]   ");
            }
            // A reply under two bytes, or one whose status word is not 90 00, is an error: it is
            // handed back undeciphered, so the caller sees the status word.
            if (receiveBufferLen < 2 || receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00) {
                return false;
            }
            Array.Copy(receiveBuffer, sendReceiveBuffer, receiveBufferLen);
            // The last two bytes are the status word, so an 18-byte reply yields 16 bytes for
            // DecodeSecure.
            sendReceiveBufferLen = receiveBufferLen - 2; // Remove 9000 from mifare sw response

            // Write the response
            receiveBufferLen = receiveBuffer.Length; // Needs to be called after communication verification as this will overwrite part of the response buffer

            // Decrypt response from card
            if (hsc.DecodeSecure(sendReceiveBuffer, sendReceiveBufferLen, receiveBuffer, ref receiveBufferLen)) {
                HidUtils.DebugPrintBuffer(receiveBuffer, receiveBufferLen, "[PRES]   ");
            } else {
                // A reply that fails decryption or its integrity check gives no data, as a failed
                // send does.
                receiveBufferLen = 0;
                return false;
            }

            // Returns false when the handshake, a reader send, the reply's status or its
            // decryption fails.
            return true;
        }

        /// <summary>
        /// Handshake: InitAuth builds INIT, and the card's reply feeds ContAuth1. ContAuth1's
        /// output is sent as CONT, and ContAuth2 checks the card's answer. Only ContAuth2's result
        /// decides success.
        /// </summary>
        public static bool InitSecureChannel(SecureChannel hsc, SCardWrapper rdr) {
            bool resp;
            byte[] sendReceiveBuffer = new byte[BUFFER_SIZE];
            int sendReceiveBufferLen = sendReceiveBuffer.Length;
            byte[] receiveBuffer = new byte[BUFFER_SIZE];
            int receiveBufferLen = receiveBuffer.Length;

            Console.WriteLine("Setting up secure channel");

            // Initiate secure channel connection
            receiveBufferLen = receiveBuffer.Length;
            hsc.InitAuth(receiveBuffer, ref receiveBufferLen); // Get the INIT command to send to the card
            Array.Copy(receiveBuffer, sendReceiveBuffer, receiveBufferLen);
            sendReceiveBufferLen = receiveBufferLen;
            receiveBufferLen = receiveBuffer.Length;
            HidUtils.DebugPrintBuffer(sendReceiveBuffer, sendReceiveBufferLen, DateTime.Now.ToString() + " - [> INIT] ");
            // The result of this send is not tested directly; resp is replaced by later results.
            resp = rdr.SendToReader(sendReceiveBuffer, sendReceiveBufferLen, receiveBuffer, ref receiveBufferLen, false);
            HidUtils.DebugPrintBuffer(receiveBuffer, receiveBufferLen, DateTime.Now.ToString() + " - [< INIT] ");

            // Write the response
            if (receiveBufferLen > 2) {
                // Continues only when the reply holds data beyond the two-byte status word and
                // that word is 90 00.
                if ((receiveBuffer[receiveBufferLen - 2] == 0x90) && (receiveBuffer[receiveBufferLen - 1] == 0x00)) {
                    // Respond to CONT AUTH1 from card
                    Array.Copy(receiveBuffer, sendReceiveBuffer, receiveBufferLen);
                    // For example, a 34-byte reply passes 32 bytes to ContAuth1.
                    sendReceiveBufferLen = receiveBufferLen - 2; // handle sw removal
                    receiveBufferLen = receiveBuffer.Length;
                    hsc.ContAuth1(sendReceiveBuffer, sendReceiveBufferLen, receiveBuffer, ref receiveBufferLen);

                    // Write the response
                    Array.Copy(receiveBuffer, sendReceiveBuffer, receiveBufferLen);
                    sendReceiveBufferLen = receiveBufferLen;
                    receiveBufferLen = receiveBuffer.Length;
                    HidUtils.DebugPrintBuffer(sendReceiveBuffer, sendReceiveBufferLen, DateTime.Now.ToString() + " - [> CONT] ");
                    resp = rdr.SendToReader(sendReceiveBuffer, sendReceiveBufferLen, receiveBuffer, ref receiveBufferLen, false);
                    HidUtils.DebugPrintBuffer(receiveBuffer, receiveBufferLen, DateTime.Now.ToString() + " - [< CONT] ");

                    // Write the response
                    Array.Copy(receiveBuffer, sendReceiveBuffer, receiveBufferLen);
                    sendReceiveBufferLen = receiveBufferLen - 2; // handle sw removal
                    receiveBufferLen = receiveBuffer.Length;
                    resp = hsc.ContAuth2(sendReceiveBuffer, sendReceiveBufferLen);
                } else {
                    resp = false;
                }
            } else {
                resp = false;
            }
            // On failure, secureSessionActive is left as it was before the call.
            if (resp) {
                hsc.secureSessionActive = true;
                Console.WriteLine("Secure channel established");
                return true;
            } else {
                Console.WriteLine("Error - SECURE CHANNEL FAILED ");
                return false;
            }
        }

        // Clear secure session
        public static bool EndSecureChannel(SecureChannel hsc, SCardWrapper rdr) {
            bool resp;
            byte[] sendReceiveBuffer = new byte[BUFFER_SIZE];
            int sendReceiveBufferLen = sendReceiveBuffer.Length;
            byte[] receiveBuffer = new byte[BUFFER_SIZE];
            int receiveBufferLen = receiveBuffer.Length;

            Console.WriteLine("Clearing secure channel...");

            receiveBufferLen = receiveBuffer.Length;
            // GetTerminateCommand writes the command into receiveBuffer. It is copied to the send
            // buffer before receiveBuffer is reused for the reply.
            hsc.GetTerminateCommand(receiveBuffer, ref receiveBufferLen);
            Array.Copy(receiveBuffer, sendReceiveBuffer, receiveBufferLen);
            sendReceiveBufferLen = receiveBufferLen;
            receiveBufferLen = receiveBuffer.Length;
            HidUtils.DebugPrintBuffer(sendReceiveBuffer, sendReceiveBufferLen, "[>ENDSC] ");
            resp = rdr.SendToReader(sendReceiveBuffer, sendReceiveBufferLen, receiveBuffer, ref receiveBufferLen, false);
            // Write the response
            HidUtils.DebugPrintBuffer(receiveBuffer, receiveBufferLen, "[<ENDSC] ");
            Array.Copy(receiveBuffer, sendReceiveBuffer, receiveBufferLen);
            sendReceiveBufferLen = receiveBufferLen - 2; // handle sw removal
            receiveBufferLen = receiveBuffer.Length;
            // Only CheckTerminateResponse decides the result; the send result held in resp is
            // replaced here.
            resp = hsc.CheckTerminateResponse(sendReceiveBuffer, sendReceiveBufferLen);

            // Check status
            if (resp) {
                Console.WriteLine("Secure session terminated OK...");
                hsc.secureSessionActive = false;
                return true;
            } else {
                Console.WriteLine("Secure session termination error...");
                // A failed termination marks the session as still active, so SecureTransceive will
                // not start a new handshake.
                hsc.secureSessionActive = true;
                return false;
            }
        }
    }
}
