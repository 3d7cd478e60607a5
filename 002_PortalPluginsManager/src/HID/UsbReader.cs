/*
 * Talks to a smart card reader through the Windows PC/SC API in WinScard.dll, using the T=1
 * protocol in shared mode. ConnectShare opens the card connection and logs its ATR. It keeps a
 * connected flag so that later calls reuse the open handle unless a reconnect is forced. SendData
 * passes a command to SCardTransmit, or in escape mode to SCardControl with a code built by
 * CTL_CODE, and sets the reply length on return. DisconnectCard powers the card down and clears
 * the flag, which ResetSAM relies on to force a fresh connect.
 */
using PortalPluginsManager.Utils;
using PortalPluginsManager.winscard;
using System;
using System.Runtime.InteropServices;
using System.Threading;


namespace PortalPluginsManager.HID
{
    internal class UsbReader
    {
        private const int BUFFER_SIZE = 300;
        private IntPtr hContext;
        private SCARD_IO_REQUEST sioreq = new SCARD_IO_REQUEST();
        private SCARD_IO_REQUEST rioreq = new SCARD_IO_REQUEST();
        /// <summary>
        /// Scope passed to PC/SC context creation.
        /// </summary>
        private uint dwscope = (uint)SCardContextScope.System;
        private uint pcchReaders = 0;
        private string readerName = null;
        private int nullindex = -1;
        private Char nullchar = (Char)0;
        IntPtr hCard = IntPtr.Zero;
        IntPtr protocol = IntPtr.Zero;  //Active Protocol
        uint retval;
        byte[] sendBuffer = null;
        byte[] receiveBuffer = null;
        int sendBufferLen;
        int receiveBufferLen;
        /// <summary>
        /// True from a successful ConnectShare until the next DisconnectCard. ConnectShare returns
        /// early on it unless a reconnect is asked for.
        /// </summary>
        bool readerConnected;

        [DllImport("WinScard.dll")]
        public static extern int SCardTransmit
                           (IntPtr hCard,
                            ref SCARD_IO_REQUEST pioSendRequest,
                            ref byte SendBuff,
                            int SendBuffLen,
                            ref SCARD_IO_REQUEST pioRecvRequest,
                            ref byte RecvBuff,
                            ref int RecvBuffLen);

        [DllImport("winscard.dll", EntryPoint = "SCardControl")]
        public static extern Int32 SCardControl(
                            IntPtr hCard,
                            Int32 dwControlCode,
                            [In] ref byte SendBuff,
                            Int32 SendBuffLen,
                            [Out][In] ref byte RecvBuff,
                            Int32 RecvBuffSize,
                            out Int32 bytesReturned);

        public struct SCARD_IO_REQUEST
        {
            public int dwProtocol;
            public int cbPciLength;
        }

        public UsbReader()
        {
            sioreq.dwProtocol = (int)SCardProtocol.T1;  //Use T=1 protocol
            // 8 is the byte size of SCARD_IO_REQUEST's two 32-bit fields.
            sioreq.cbPciLength = 8;
            rioreq.cbPciLength = 8;
            rioreq.dwProtocol = (int)SCardProtocol.T1;
            sendBuffer = new byte[BUFFER_SIZE];
            receiveBuffer = new byte[BUFFER_SIZE];
            sendBufferLen = sendBuffer.Length;
            receiveBufferLen = receiveBuffer.Length;
            readerConnected = false;
        }

        public bool ConnectShare(bool reconnect)
        {
            // Without reconnect, an existing connection is reused as it is.
            if (reconnect == false && readerConnected == true)
                return true;

            // A forced reconnect lets go of the card it holds first.
            if (readerConnected == true)
                DisconnectCard();
            
            retval = (uint)WinSCard.SCardConnect(hContext,
                                    readerName,
                                    (uint)SCardShareModes.Shared,
                                    (uint)SCardProtocol.T1,
                                    ref hCard,
                                    ref protocol);

            if (retval != (uint)ErrorCodes.S_SUCCESS)
            {
                Console.WriteLine("ERROR: ConnectShare(): No reader/card found... {0:X8}", retval);
                return false;
            }

            IntPtr pReaderNames = IntPtr.Zero;

            byte[] ATR = new byte[64];
            Array.Clear(ATR, 0, ATR.Length);
            int ATRLen = ATR.Length;

            // ATRLen is passed by ref holding the 64-byte capacity and is then used as the length
            // for the debug print of the ATR.
            retval = (uint)WinSCard.SCardState(hCard, ref pReaderNames, ref protocol, ATR, ref ATRLen);

            Console.WriteLine("ConnectShare(): reader connected OK");
            HidUtils.DebugPrintBuffer(ATR, ATRLen, "ATR:");
            
            readerConnected = true;

            return true;
        }

        public bool SendToReader(Byte[] sendBuffer, Int32 sendBufferLen, Byte[] receiveBuffer, ref Int32 receiveBufferLen, bool dataForSam)
        {
            // SCardTransmit takes RecvBuffLen in as the buffer capacity and returns the received
            // length in it, so it is reset to the full size first. On failure it is set to 0 so
            // that no stale length is read.
            receiveBufferLen = receiveBuffer.Length;
            // ref sendBuffer[0] and ref receiveBuffer[0] hand the start of each array to native
            // code, so both arrays need at least one element.
            int rv = SCardTransmit(hCard, ref sioreq, ref sendBuffer[0], sendBufferLen, ref rioreq, ref receiveBuffer[0], ref receiveBufferLen);
            if (rv != (int)ErrorCodes.S_SUCCESS)
            {
                Console.WriteLine("ERROR: SCardTransmit() RV=0x{0:X4}", rv);
                receiveBufferLen = 0;
                return false;
            }

            return true;
        }

        public bool SendData(Byte[] sendBuffer, Int32 sendBufferLen, Byte[] receiveBuffer, ref Int32 receiveBufferLen, bool dataForSam, bool escape=false)
        {
            if (!escape) {
                return SendToReader(sendBuffer, sendBufferLen, receiveBuffer, ref receiveBufferLen, dataForSam);
            }

            receiveBufferLen = receiveBuffer.Length;

            Int32 lpBytesReturned;
            // Escape mode sends the bytes to the reader itself through SCardControl. The buffer
            // capacity goes in, and lpBytesReturned gives the reply length.
            Int32 retVal = SCardControl(hCard, CTL_CODE(3500), ref sendBuffer[0], sendBufferLen, ref receiveBuffer[0], receiveBufferLen, out lpBytesReturned);

            if (retVal == (int)ErrorCodes.S_SUCCESS)
            {
                receiveBufferLen = lpBytesReturned;
                return true;
            }
            else
            {
                receiveBufferLen = 0;
                Console.WriteLine("ERROR: SCardControl() RV=0x{0:X8}", retVal);
                return false;
            }
        }

        public bool DisconnectCard()
        {
            Console.WriteLine("Disconnecting card..");
            // The flag is cleared whatever retval holds, so the next ConnectShare always connects
            // afresh.
            retval = (uint)WinSCard.SCardDisconnect(hCard, (int)SCardReaderDisposition.Unpower);
            Console.WriteLine("Card disconnected: {0}", retval);
            readerConnected = false;
            return true;
        }

        public bool ResetSAM()
        {
            Console.WriteLine("Reset Sam ...");
            DisconnectCard();
            // DisconnectCard has just cleared the flag, so ConnectShare(false) makes a new
            // connection instead of returning early.
            bool connected = ConnectShare(false);
            if (!connected)
                Console.WriteLine("ERROR: SAM not connected");
            else
                Console.WriteLine("SAM reset OK");

            // The 2 second wait happens after reconnect whether or not it succeeded. The result
            // is whether the reader connected again.
            Thread.Sleep(2000);
            return connected;
        }

        /// <summary>
        /// &lt;&lt; binds tighter than |. For 3500: 0x31&lt;&lt;16 is 0x310000, and 3500&lt;&lt;2
        /// is 14000 (0x36B0), giving 0x3136B0.
        /// </summary>
        public static int CTL_CODE(int code)
        {
            return 0x31 << 16 | code << 2;
        }
    }
}
