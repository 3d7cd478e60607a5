using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace PortalPluginsManager.winscard
{
    /// <summary>
    /// Function declarations and constant definitions for using the 
    /// Microsoft WinSCard.dll API under the .NET framework
    /// </summary>
    public class WinSCard
    {
        /// <summary>
        /// The application is willing to access the smart card in an exclusive manner.
        /// </summary>
        public const int SCARD_SHARE_EXCLUSIVE = 0x00000001;

        /// <summary>
        /// The application is willing to access the smart card in a non-exclusive manner.
        /// </summary>
        public const int SCARD_SHARE_SHARED = 0x00000002;

        /// <summary>
        /// The application demands direct control of the reader, so it is not available to other applications. 
        /// The application may send control codes using SCardControl()
        /// </summary>
        public const int SCARD_SHARE_DIRECT = 0x00000003;

        /// <summary>
        /// Use the T=0 smart card protocol. SCARD_PROTOCOL_T0
        /// </summary>
        public const int SCARD_PROTOCOL_T0 = 0x00000001;

        /// <summary>
        /// Use the T=1 smart card protocol. SCARD_PROTOCOL_T1
        /// </summary>
        public const int SCARD_PROTOCOL_T1 = 0x00000002;

        /// <summary>
        /// No active protocol.
        /// </summary>
        public const int SCARD_PROTOCOL_UNDEFINED = 0x00000000;

        /// <summary>
        /// Use with memory cards only, no protocol will be used ( Uses the direct communication API ).
        /// </summary>
        public const int SCARD_PROTOCOL_RAW = 0x00010000;

        /// <summary>
        /// Don't do anything special on close
        /// </summary>
        public const int SCARD_LEAVE_CARD = 0;

        /// <summary>
        /// Reset the card on close
        /// </summary>
        public const int SCARD_RESET_CARD = 1;

        /// <summary>
        /// Power down the card on close
        /// </summary>
        public const int SCARD_UNPOWER_CARD = 2;

        /// <summary>
        /// Eject the card on close
        /// </summary>
        public const int SCARD_EJECT_CARD = 3;

        /// <summary>
        /// Establishes the resource manager context (the scope) within which database operations are performed
        /// </summary>
        /// <param name="dwScope">Scope Area for Context</param>
        /// <param name="notUsed1">not used</param>
        /// <param name="notUsed2">not used</param>
        /// <param name="phContext">A handle that identifies the resource manager context. The resource manager context is set only after a successful call to SCardEstablishContext</param>
        /// <returns>0 if the function was successful.</returns>
        [DllImport("winscard.dll")]
        public static extern int SCardEstablishContext(uint dwScope, IntPtr notUsed1, IntPtr notUsed2, out IntPtr phContext);

        /// <summary>
        /// Closes an established resource manager context, freeing any resources allocated under that context, including releasing any cards that were reset.
        /// </summary>
        /// <param name="phContext">Handle obtained by a previous call to SCardEstablishContext. 
        /// If this value is not valid then the function will return the error SCARD_E_INVALID_HANDLE</param>
        /// <returns>0 if the function was successful.</returns>
        [DllImport("winscard.dll")]
        public static extern int SCardReleaseContext(IntPtr phContext);

        /// <summary>
        /// Establishes a connection and session between the application and the smart card
        /// </summary>
        /// <param name="hContext">A handle that identifies the resource manager context for the establishment of the connection.
        /// The hContext parameter must have been set by a previous call to the SCardEstablishContext function.</param>
        /// <param name="cReaderName">Smart Card Reader Name to connect to</param>
        /// <param name="dwShareMode">Share Mode (see SCARD_SHARE_* constants)</param>
        /// <param name="dwPrefProtocol">Preferred Protocols (see SCARD_PROTOCOL_* constants)</param>
        /// <param name="hCard">A handle that identifies the connection between the application and the smart card in the designated terminal</param>
        /// <param name="ActiveProtocol">A flag that indicates the established active protocol</param>
        /// <returns>0 if the function was successful.</returns>
        [DllImport("winscard.dll")]
        public static extern int SCardConnect(IntPtr hContext, string cReaderName, uint dwShareMode, uint dwPrefProtocol, ref System.IntPtr hCard, ref IntPtr ActiveProtocol);

        /// <summary>
        /// Terminates a connection previously opened between the calling application and a smart card in the target reader. 
        /// </summary>
        /// <param name="hCard">The reference number of the connection to the reader (returned from SCardConnect)</param>
        /// <param name="Disposition">Disposition (see constants SCARD_*_CARD)</param>
        /// <returns></returns>
        [DllImport("winscard.dll")]
        public static extern int SCardDisconnect(IntPtr hCard, int Disposition);

        /// <summary>
        /// Lists the smart card readers available in the system
        /// </summary>
        /// <param name="hContext">A handle that identifies the resource manager context.</param>
        /// <param name="mszGroups">Names of the reader groups defined to the system, as a multi-string. Use a NULL value to list all readers in the system</param>
        /// <param name="mszReaders">Multi-string that lists the card readers</param>
        /// <param name="pcchReaders">Number of characters of the smart card reader list</param>
        /// <returns></returns>
        [DllImport("winscard.dll", EntryPoint = "SCardListReadersA", CharSet = CharSet.Ansi)]
        public static extern int SCardListReaders(IntPtr hContext, byte[] mszGroups, byte[] mszReaders, ref UInt32 pcchReaders);

        /// <summary>
        /// Get the Status of a card
        /// </summary>
        /// <param name="hCard">Handle obtained by a previous call to SCardConnect</param>
        /// <param name="state">Current state of smart card, which is one or more of the following. 
        /// see >Smart Card and Reader States</param>
        /// <param name="protocol">Current protocol, if any (see SCARD_PROTOCOL_* constants)</param>
        /// <param name="ATR">Pointer to a 32-byte buffer that receives the ATR string from the currently inserted card, 
        /// if available. ATR - Answer to Reset. A tag that denotes the beginning of a block of information. 
        /// The information contained in the block is the response to a reset request by the card</param>
        /// <param name="ATRLen">Length of the ATR</param>
        /// <returns></returns>
        [DllImport("winscard.dll")]
        public static extern int SCardState(IntPtr hCard, ref IntPtr state, ref IntPtr protocol, Byte[] ATR, ref int ATRLen);

        /// <summary>
        /// Sends a service request to the smart card and expects to receive data back from the card.
        /// </summary>
        /// <param name="hCard">Reference value obtained from a previous call to SCardConnect.</param>
        /// <param name="pioSendRequest">Protocol Control Information (PCI) for the sent data.</param>
        /// <param name="SendBuff">The actual data to be sent.</param>
        /// <param name="SendBuffLen">Length of the data to be sent.</param>
        /// <param name="pioRecvRequest">Protocol Control Information (PCI) for the received data. SCARD_IO_REQUEST structure.</param>
        /// <param name="RecvBuff">Buffer for the data received</param>
        /// <param name="RecvBuffLen">Length of the received data</param>
        /// <returns></returns>
        [DllImport("winscard.dll")]
        public static extern int SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendRequest, byte[] SendBuff, int SendBuffLen, ref SCARD_IO_REQUEST pioRecvRequest, byte[] RecvBuff, ref int RecvBuffLen);

        /// <summary>
        /// Blocks execution until the current availability of the cards in a specific set of readers changes.
        /// </summary>
        /// <param name="hContext">Handle that identifies the resource manager context. This context was set up by a previous call to SCardEstablishContext</param>
        /// <param name="value_Timeout">Timeout. SCARD_INFINITE, wait until there is change</param>
        /// <param name="ReaderState">Array of SCARD_READERSTATE structures to track the card readers</param>
        /// <param name="ReaderCount">Number of structures in ReaderState</param>
        /// <returns></returns>
        [DllImport("winscard.dll", CharSet = CharSet.Unicode)]
        public static extern int SCardGetStatusChange(IntPtr hContext, int value_Timeout, ref SCARD_READERSTATE ReaderState, uint ReaderCount);

        /// <summary>
        /// Sends a reader control code, which needs a handle from SCardConnect; with
        /// SCARD_SHARE_DIRECT the connection may be opened without a card present. lpBytesReturned
        /// receives how much of lpOutBuffer was filled, so read only that many bytes back.
        /// </summary>
        [DllImport("winscard.dll")]
        internal static extern int SCardControl(IntPtr hCard, uint dwControlCode, [In] byte[] lpInBuffer, uint nInBufferSize, [Out, In] byte[] lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned);

        /// <summary>
        /// Cancels any pending SCardGetStatusChange on the same context, so a thread blocked on an
        /// infinite timeout can be released from another thread before the context is released.
        /// </summary>
        [DllImport("winscard.dll")]
        internal static extern int SCardCancel(IntPtr hContext);
    }

    /// <summary>
    /// When transmitting a service request, Protocol Control Information (PCI) is sent to indicate the protocol in which the service request is being sent. 
    /// The <code>SCARD_IO_REQUEST</code> structure is used to represent the PCI.
    /// </summary>
    public struct SCARD_IO_REQUEST
    {
        /// <summary>
        /// Protocol Identifier
        /// </summary>
        public int dwProtocol;
        /// <summary>
        /// Protocol Control Information Length
        /// </summary>
        public int cbPciLength;
    }

    /// <summary>
    /// Ordinarily, when requested, SCardGetStatusChange reports the current state of all readers regardless of whether anything has changed. 
    /// To request that this function return control only when a reader has changed, the member rgReaderStates.dwEventState should be set to SCARD_STATE_UNAWARE. 
    /// All of the bit values in rgReaderStates.dwCurrentState are ignored, save for SCARD_STATE_IGNORE which tells the function to ignore this structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SCARD_READERSTATE
    {
        /// <summary>
        /// Reader name to watch; it must match an entry from SCardListReaders exactly, or the
        /// reader is reported as unknown.
        /// </summary>
        public string RdrName;
        /// <summary>
        /// Opaque to the smart card service and passed back untouched; it is marshalled as a string
        /// here, so it cannot carry a pointer.
        /// </summary>
        public string UserData;
        /// <summary>
        /// Set this to the state last seen (usually the previous RdrEventState) before each call;
        /// the call returns once the reader's state differs from it, and Unaware makes it return at
        /// once.
        /// </summary>
        public SCStates RdrCurrState;
        /// <summary>
        /// Filled in by SCardGetStatusChange; the Changed bit is set when it differs from
        /// RdrCurrState.
        /// </summary>
        public SCStates RdrEventState;
        /// <summary>
        /// Number of valid bytes in ATRValue; bytes beyond this length are left over and should not
        /// be read.
        /// </summary>
        public uint ATRLength;

        /// <summary>
        /// Fixed inline buffer of 36 bytes so the struct layout matches the native one; the array
        /// must be exactly this size when passed in, or marshalling fails.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36, ArraySubType = UnmanagedType.U1)]
        public byte[] ATRValue;
    }

    /// <summary>
    /// Custom structure that organizes the status data retrieved from a SCARD_READERSTATE structure
    /// </summary>
    public struct SCStateInfo
    {
        /// <summary>
        /// The name of the reader
        /// </summary>
        public string sReaderName;
        /// <summary>
        /// The state (bit mapped field) of the card in the reader
        /// </summary>
        public SCStates nCurrentState;

        /// <summary>
        /// The new event state (bit mapped field) of the card in the reader
        /// </summary>
        public SCStates nEventState;

        /// <summary>
        /// The length of the answer to reset (ATR) codes
        /// </summary>
        public UInt32 ATRLength;

        /// <summary>
        /// The actual bytes of the answer to reset (ATR) codes. These bytes represent the protocol 
        /// description (Byte 1) and historical codes which could be descriptive of the card manufacturer 
        /// and the card capabilities.
        /// </summary>
        public Byte[] vbATR;
    }

    /// <summary>
    /// Smart Card Reader State bit mapped codes
    /// </summary>
    [FlagsAttribute]
    public enum SCStates
    {
        /// <summary>
        /// State unknown
        /// </summary>
        Unaware = 0,

        /// <summary>
        /// Please do not inform about any change in this reader. For this, the bit should be set in the current state.
        /// </summary>
        Ignore = 1,

        /// <summary>
        /// State has changed
        /// </summary>
        Changed = 2,

        /// <summary>
        /// Reader is unknown
        /// </summary>
        Unknown = 4,

        /// <summary>
        /// Status is unavailable
        /// </summary>
        Unavailable = 8,

        /// <summary>
        /// Card removed from reader
        /// </summary>
        Empty = 16,

        /// <summary>
        /// Card inserted
        /// </summary>
        Present = 32,

        /// <summary>
        /// ATR mataches card
        /// </summary>
        AtrMatch = 64,

        /// <summary>
        /// Reader is already communicating with smart card
        /// </summary>
        Exclusive = 128,

        /// <summary>
        /// Reader is in use, but not in a state by which other apps cannot communicate
        /// </summary>
        InUse = 256,

        /// <summary>
        /// Card is mute
        /// </summary>
        Mute = 512,

        /// <summary>
        /// Unpowered card
        /// </summary>
        Unpowered = 1024
    }

    /// <summary>
    /// Protocols for communicating with a Smart Card
    /// </summary>
    public enum SCardProtocol
    {
        /// <summary>
        /// No active protocol.
        /// </summary>
        Unset = 0x0,

        /// <summary>
        /// T=0 active protocol.
        /// </summary>
        T0 = 0x1,

        /// <summary>
        /// T=1 active protocol.
        /// </summary>
        T1 = 0x2,

        /// <summary>
        /// Raw active protocol. Used with memory type cards
        /// </summary>
        Raw = 0x10000,

        /// <summary>
        /// T=15 protocol.
        /// </summary>
        T15 = 0x8,

        /// <summary>
        /// Use the default transmission parameters for either T=0 or T=1.
        /// </summary>
        Any = SCardProtocol.T0 | SCardProtocol.T1
    }

    /// <summary>
    /// Share modes for SCardConnect (the SCARD_SHARE_* values)
    /// </summary>
    public enum SCardShareModes
    {
        Shared = WinSCard.SCARD_SHARE_SHARED
    }

    /// <summary>
    /// Return codes of the WinSCard functions
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// The function succeeded.
        /// </summary>
        S_SUCCESS = 0
    }

    /// <summary>
    /// Specific dispositions for SCardDisconnect and SCardReconnect
    /// </summary>
    public enum SCardReaderDisposition
    {
        /// <summary>
        /// Do not do anything special.
        /// </summary>
        Leave = 0,

        /// <summary>
        /// Reset the card.
        /// </summary>
        Reset = 1,

        /// <summary>
        /// Power down the card.
        /// </summary>
        Unpower = 2,

        /// <summary>
        /// Eject the card.
        /// </summary>
        Eject = 3
    }
}
