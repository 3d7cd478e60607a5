using System;
using System.Collections.Generic;
using System.Text;
using PortalPluginsManager.HID;

namespace PortalPluginsManager.winscard
{
    /// <summary>
    /// One PC/SC resource manager context and at most one connected reader, over the WinSCard
    /// functions.
    /// </summary>
    public class SCardWrapper : IDisposable
    {
        private readonly SCardContextScope m_scope;
        private readonly SCardShareModes m_shareMode;
        private readonly SCardProtocol m_protocol;

        private IntPtr m_hContext = IntPtr.Zero;
        private IntPtr m_hCard = IntPtr.Zero;
        private IntPtr m_activeProtocol = IntPtr.Zero;
        private bool m_fDisposed;

        public SCardWrapper(SCardContextScope scope, SCardShareModes shareMode, SCardProtocol protocol)
        {
            m_scope = scope;
            m_shareMode = shareMode;
            m_protocol = protocol;
        }

        public bool IsConnected { get { return m_hCard != IntPtr.Zero; } }

        public bool IsDisposed { get { return m_fDisposed; } }

        /// <summary>
        /// The control code of a reader escape: CTL_CODE(FILE_DEVICE_SMARTCARD, code, 0, 0).
        /// </summary>
        public static uint CTL_CODE(int code)
        {
            return (uint)(0x31 << 16 | code << 2);
        }

        public bool EstablishContext()
        {
            if (m_hContext != IntPtr.Zero)
                return true;
            return WinSCard.SCardEstablishContext((uint)m_scope, IntPtr.Zero, IntPtr.Zero, out m_hContext) == (int)ErrorCodes.S_SUCCESS;
        }

        /// <summary>
        /// The names of the readers the service knows; empty when there are none.
        /// </summary>
        public List<string> GetReaderList()
        {
            List<string> readers = new List<string>();
            uint size = 0;
            if (WinSCard.SCardListReaders(m_hContext, null, null, ref size) != (int)ErrorCodes.S_SUCCESS || size == 0)
                return readers;

            byte[] multiString = new byte[size];
            if (WinSCard.SCardListReaders(m_hContext, null, multiString, ref size) != (int)ErrorCodes.S_SUCCESS)
                return readers;

            // The names are separated by NUL characters and the list ends with two NULs.
            foreach (string name in Encoding.ASCII.GetString(multiString, 0, (int)size).Split('\0'))
            {
                if (name.Length > 0)
                    readers.Add(name);
            }
            return readers;
        }

        public bool ConnectReader(string readerName)
        {
            if (IsConnected)
                DisconnectReader(SCardReaderDisposition.Leave);

            IntPtr hCard = IntPtr.Zero;
            int rv = WinSCard.SCardConnect(m_hContext, readerName, (uint)m_shareMode, (uint)m_protocol, ref hCard, ref m_activeProtocol);
            if (rv != (int)ErrorCodes.S_SUCCESS)
                return false;

            m_hCard = hCard;
            return true;
        }

        public bool DisconnectReader()
        {
            return DisconnectReader(SCardReaderDisposition.Leave);
        }

        public bool DisconnectReader(SCardReaderDisposition disposition)
        {
            if (!IsConnected)
                return false;

            int rv = WinSCard.SCardDisconnect(m_hCard, (int)disposition);
            m_hCard = IntPtr.Zero;
            return rv == (int)ErrorCodes.S_SUCCESS;
        }

        /// <summary>
        /// Sends an APDU to the connected card. receiveBufferLen is the room in receiveBuffer on
        /// the way in and the length of the reply on the way out.
        /// </summary>
        public bool SendToReader(byte[] sendBuffer, int sendBufferLen, byte[] receiveBuffer, ref int receiveBufferLen, bool dataForSam)
        {
            SCARD_IO_REQUEST request = new SCARD_IO_REQUEST();
            request.dwProtocol = (int)m_activeProtocol;
            request.cbPciLength = 8;
            SCARD_IO_REQUEST response = request;

            int rv = WinSCard.SCardTransmit(m_hCard, ref request, sendBuffer, sendBufferLen, ref response, receiveBuffer, ref receiveBufferLen);
            if (rv != (int)ErrorCodes.S_SUCCESS)
            {
                receiveBufferLen = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends a reader control code (an escape) with its input and returns what the reader
        /// answered.
        /// </summary>
        public bool Control(uint controlCode, byte[] inData, out byte[] outData)
        {
            byte[] buffer = new byte[512];
            uint returned;
            int rv = WinSCard.SCardControl(m_hCard, controlCode, inData, (uint)inData.Length, buffer, (uint)buffer.Length, out returned);
            outData = new byte[rv == (int)ErrorCodes.S_SUCCESS ? returned : 0];
            Array.Copy(buffer, outData, outData.Length);
            return rv == (int)ErrorCodes.S_SUCCESS;
        }

        /// <summary>
        /// Waits up to timeout ms for the reader's state to differ from currentState, and reports
        /// the state it has then, with its ATR.
        /// </summary>
        public bool GetStatusChange(int timeout, string readerName, SCStates currentState, out SCStateInfo stateInfo)
        {
            SCARD_READERSTATE readerState = new SCARD_READERSTATE();
            readerState.RdrName = readerName;
            readerState.RdrCurrState = currentState;
            readerState.ATRValue = new byte[36];

            int rv = WinSCard.SCardGetStatusChange(m_hContext, timeout, ref readerState, 1);

            stateInfo = new SCStateInfo();
            stateInfo.sReaderName = readerName;
            // The state seen now becomes the state the next call waits to change from.
            stateInfo.nCurrentState = readerState.RdrEventState & ~SCStates.Changed;
            stateInfo.nEventState = readerState.RdrEventState;
            stateInfo.ATRLength = readerState.ATRLength;
            stateInfo.vbATR = new byte[Math.Min(readerState.ATRLength, (uint)readerState.ATRValue.Length)];
            Array.Copy(readerState.ATRValue, stateInfo.vbATR, stateInfo.vbATR.Length);
            return rv == (int)ErrorCodes.S_SUCCESS;
        }

        public void Dispose()
        {
            if (m_fDisposed)
                return;

            DisconnectReader(SCardReaderDisposition.Leave);
            if (m_hContext != IntPtr.Zero)
            {
                WinSCard.SCardReleaseContext(m_hContext);
                m_hContext = IntPtr.Zero;
            }
            m_fDisposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
