/*
 * Exposes a COM buffer component and a COM card writer component to .NET through imported
 * interfaces, coclass wrapper classes whose members are all extern InternalCall stubs, and an
 * event bridge. Code creates a CardBuffer or CardWriter with new, and the CoClass attribute maps
 * that to CardBufferClass or CardWriterClass. A CardBuffer instance can be passed to WriteBuffer
 * or WriteBufferOffset. Subscribing to BufferRead goes through _ICardWriterEvents_EventProvider.
 * On the first subscription it finds the connection point for _ICardWriterEvents, then advises one
 * _ICardWriterEvents_SinkHelper per handler and keeps the sinks in a list, so each can later be
 * unadvised by its cookie. When the component raises the event it calls BufferRead on a sink,
 * which forwards the CardBuffer to the handler.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace CONTACTLESSCARDLib
{
    /// <summary>
    /// Sink object handed to the COM connection point. ClassInterfaceType.None means COM reaches it
    /// only through the _ICardWriterEvents interface it implements.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _ICardWriterEvents_SinkHelper : _ICardWriterEvents
    {
        /// <summary>
        /// add_BufferRead combines exactly one handler into each new sink. That is why
        /// remove_BufferRead can find a sink by comparing this delegate with the handler passed in.
        /// </summary>
        public _ICardWriterEvents_BufferReadEventHandler m_BufferReadDelegate;
        /// <summary>
        /// Cookie returned by IConnectionPoint.Advise for this sink; Unadvise needs it to detach
        /// this sink alone. It stays zero until add_BufferRead stores the real value after Advise
        /// returns.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Called by the COM component when it raises the event. The null check matters because
        /// add_BufferRead calls Advise before assigning the delegate, so an event arriving in that
        /// window finds no handler and is dropped.
        /// </summary>
        public void BufferRead(CardBuffer a)
        {
            if (m_BufferReadDelegate != null)
                m_BufferReadDelegate(a);
        }

        /// <summary>
        /// Being internal, a sink can be constructed only by code in this assembly. Both fields
        /// start empty and are filled by add_BufferRead once Advise has succeeded.
        /// </summary>
        internal _ICardWriterEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_BufferReadDelegate = null;
        }
    }

    internal sealed partial class _ICardWriterEvents_EventProvider : _ICardWriterEvents_Event, IDisposable
    {
        /// <summary>
        /// Kept for the provider's whole lifetime, so Init can look up the connection point again
        /// after the last handler is removed and m_ConnectionPoint has been reset to null.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One sink per subscribed handler, in subscription order. It is null before the first
        /// subscription and again after the last removal or a Finalize call.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null doubles as the signal that Init must run before the next Advise; it is also the
        /// guard Finalize checks before unadvising.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point and starts a fresh sink list. It runs lazily, under the
        /// lock held by add_BufferRead, so a provider with no subscribers holds no connection
        /// point.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
            // This Guid must identify the same outgoing interface that the sink implements. If
            // the container exposes no such connection point, FindConnectionPoint throws and
            // m_ConnectionPoint stays null.
            var eventsInterfaceId = typeof(_ICardWriterEvents).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref eventsInterfaceId, out pConnectionPoint);
            m_ConnectionPoint = pConnectionPoint;
            // A new list is created on every Init. Whenever Init runs, the previous list has
            // already been set to null together with the connection point, so no registered sink
            // is lost.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Each call creates and advises its own sink, so subscribing the same handler twice gives
        /// two sinks and two callbacks per event. Locking on this serialises add, remove and
        /// Finalize, which all change the same list and connection point.
        /// </summary>
        public void add_BufferRead(_ICardWriterEvents_BufferReadEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            int cookie;
            try
            {
                if (m_ConnectionPoint == null)
                {
                    // Reached on the first subscription, and again on the first subscription after
                    // the last handler was removed.
                    Init();
                }

                var sink = new _ICardWriterEvents_SinkHelper();
                // If Advise throws, the sink never reaches the list, and the finally block still
                // releases the lock.
                m_ConnectionPoint.Advise(sink, out cookie);
                sink.m_dwCookie = cookie;
                // Delegate.Combine with a null first argument returns the handler itself, so the
                // stored delegate equals handler. remove_BufferRead relies on this equality.
                sink.m_BufferReadDelegate = (_ICardWriterEvents_BufferReadEventHandler)Delegate.Combine(sink.m_BufferReadDelegate, handler);
                // The sink is listed only after Advise succeeded, so every listed sink carries a
                // valid cookie.
                m_aEventSinkHelpers.Add(sink);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Detaches the first sink whose delegate equals handler and stops after that one match, so
        /// a handler subscribed twice needs two removals. An unknown handler, or a null list,
        /// leaves all state unchanged.
        /// </summary>
        public void remove_BufferRead(_ICardWriterEvents_BufferReadEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    // count is read once, before the loop. The loop breaks right after RemoveAt,
                    // so this stale size is never used to index the shorter list.
                    int count = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sink = (_ICardWriterEvents_SinkHelper)m_aEventSinkHelpers[index];
                            // Delegate equality compares target and method, so a new delegate
                            // built from the same method on the same object also matches.
                            if (sink.m_BufferReadDelegate != null && sink.m_BufferReadDelegate.Equals(handler))
                            {
                                // The sink leaves the list before Unadvise is called, so if
                                // Unadvise throws, the list no longer holds it.
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                                // count is the size before removal, so count <= 1 means the list
                                // is now empty. For example, with count 1, RemoveAt(0) leaves 0
                                // sinks, the connection point is released, and the next
                                // add_BufferRead calls Init again.
                                if (count <= 1)
                                {
                                    // Drops this wrapper's reference to the COM connection point.
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }

                                break;
                            }

                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Explicit interface event: subscriptions made through _ICardWriterEvents_Event are routed
        /// to the locked add and remove methods above.
        /// </summary>
        event _ICardWriterEvents_BufferReadEventHandler _ICardWriterEvents_Event.BufferRead
        {
            add { add_BufferRead(value); }
            remove { remove_BufferRead(value); }
        }

        /// <summary>
        /// Unadvises every sink still registered and releases the connection point.
        /// </summary>
        private void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            // Any exception from Unadvise or ReleaseComObject is absorbed by the empty catch. If
            // an Unadvise fails partway through the loop, the fields keep their values.
            try
            {
                if (m_ConnectionPoint != null)
                {
                    // Each remaining sink is detached with its own cookie before the connection
                    // point is released.
                    foreach (_ICardWriterEvents_SinkHelper sink in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if pContainer does not implement
        /// IConnectionPointContainer. No connection point is fetched until the first handler is
        /// added.
        /// </summary>
        public _ICardWriterEvents_EventProvider(object pContainer)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pContainer;
        }

        /// <summary>
        /// Detaches every sink through Finalize, then SuppressFinalize tells the garbage collector
        /// to skip finalization for this object.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Wrapper class for the buffer component: creating it activates the COM class with this Guid.
    /// Each extern InternalCall member is forwarded by the runtime to the component, and its DispId
    /// must equal the one on ICardBuffer.
    /// </summary>
    [ComImport]
    [Guid("DB8D97A0-A520-11D6-85C7-00609711E8AF")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class CardBufferClass : ICardBuffer, CardBuffer
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void Reset();

        /// <summary>
        /// UnmanagedType.Struct marshals the return value as a VARIANT, so it arrives as object and
        /// the caller must cast it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(2)]
        public virtual extern object GetBuffer();

        /// <summary>
        /// A ref object with UnmanagedType.Struct is passed as a VARIANT by reference, so the
        /// component can write back into the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void AddBuffer([MarshalAs(UnmanagedType.Struct)] ref object pValue, byte type);

        /// <summary>
        /// The string is marshalled as a BSTR; type is passed through unchanged as a single byte.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void AddString([MarshalAs(UnmanagedType.BStr)] string value, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void AddLong(int value, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void AddChar(byte value, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void AddShort(int value, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void AddImage([MarshalAs(UnmanagedType.Struct)] ref object pValue, byte type, byte format);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern void AddPk([MarshalAs(UnmanagedType.Struct)] ref object pPk, byte type);

        /// <summary>
        /// pType is an out byte that the component fills alongside the VARIANT result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(10)]
        public virtual extern object GetFirstElement(out byte pType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(11)]
        public virtual extern object GetNextElement(out byte pType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        public virtual extern int GetNbElem();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        public virtual extern void AddFixedSizeString([MarshalAs(UnmanagedType.BStr)] string value, int size, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(14)]
        public virtual extern object GetRawBuffer();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern void AddBSTR([MarshalAs(UnmanagedType.BStr)] string value, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        public virtual extern int SetTLVBuffer([MarshalAs(UnmanagedType.Struct)] ref object pValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        public virtual extern int GetLastError();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        public virtual extern void AddBiometricData([MarshalAs(UnmanagedType.Struct)] ref object pPk, byte type);
    }

    /// <summary>
    /// Wrapper class for the card writer. ComSourceInterfaces names _ICardWriterEvents as the
    /// outgoing interface, and its list string ends in two nulls, as that attribute's format
    /// requires. Implementing _ICardWriterEvents_Event lets code subscribe to BufferRead directly
    /// on the object.
    /// </summary>
    [ComImport]
    [Guid("DB8D97A2-A520-11D6-85C7-00609711E8AF")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComSourceInterfaces("CONTACTLESSCARDLib._ICardWriterEvents\0\0")]
    public class CardWriterClass : ICardWriter, CardWriter, _ICardWriterEvents_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern int Configure();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern int SelectCardWriter(byte type);

        /// <summary>
        /// buffer is marshalled as a COM interface pointer, so a CardBuffer created from this
        /// library can be passed as is.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern int WriteBuffer([MarshalAs(UnmanagedType.Interface)] CardBuffer buffer);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern int WriteRawBuffer([MarshalAs(UnmanagedType.Struct)] ref object pValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void ScanPlugin();

        /// <summary>
        /// Returned as a System.Array without a fixed element type, so callers must check or cast
        /// each element.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern Array GetPluginList();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(7)]
        public virtual extern string GetPluginInfo(byte pluginNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern int GetErrorCode();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern int LoadKeys();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        public virtual extern int ReadFileKeys();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(14)]
        public virtual extern object ReadBuffer(int offset, int bufferSize);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern void ResetKeys();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        public virtual extern int Autodetect();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        public virtual extern int WriteBufferOffset([MarshalAs(UnmanagedType.Interface)] CardBuffer buffer, int offset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        public virtual extern int StartListen(int offset, int nbBytesRead);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        public virtual extern void StopListen();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(20)]
        public virtual extern string GetErrorDescription(int errorCode);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        public virtual extern void SetParameter([MarshalAs(UnmanagedType.BStr)] string paramName, [MarshalAs(UnmanagedType.Struct)] ref object pParamValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(22)]
        public virtual extern object GetIDCard(int iType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        public virtual extern void ChangeKeys(short useDefaultOffset, int offsetSector, int NbSectors);

        /// <summary>
        /// bufferSize is passed by reference, so the component can write a value back into the
        /// caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(24)]
        public virtual extern object ReadMax(int offset, ref int bufferSize);

        /// <summary>
        /// ref byte reaches the component as a pointer to a byte in the caller's storage;
        /// i_buffersize is passed separately as a short.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        public virtual extern int SetKeys(ref byte i_bufferkey, short i_buffersize);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        public virtual extern void GetParameter([MarshalAs(UnmanagedType.BStr)] string paramName, [MarshalAs(UnmanagedType.Struct)] ref object pParamValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(27)]
        public virtual extern object GetEncodingDeviceList();
        /// <summary>
        /// The runtime implements this event through the ComEventInterface on
        /// _ICardWriterEvents_Event. That attribute routes add and remove to an
        /// _ICardWriterEvents_EventProvider.
        /// </summary>
        public virtual extern event _ICardWriterEvents_BufferReadEventHandler BufferRead;
    }

    /// <summary>
    /// Dual interface, reachable through both the vtable and IDispatch. Vtable slots follow
    /// declaration order, so reordering or inserting members here breaks calls into the component.
    /// </summary>
    [ComImport]
    [Guid("DB8D979F-A520-11D6-85C7-00609711E8AF")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ICardBuffer
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void Reset();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(2)]
        object GetBuffer();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void AddBuffer([MarshalAs(UnmanagedType.Struct)] ref object pValue, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void AddString([MarshalAs(UnmanagedType.BStr)] string value, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void AddLong(int value, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void AddChar(byte value, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void AddShort(int value, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void AddImage([MarshalAs(UnmanagedType.Struct)] ref object pValue, byte type, byte format);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void AddPk([MarshalAs(UnmanagedType.Struct)] ref object pPk, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(10)]
        object GetFirstElement(out byte pType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(11)]
        object GetNextElement(out byte pType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        int GetNbElem();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void AddFixedSizeString([MarshalAs(UnmanagedType.BStr)] string value, int size, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(14)]
        object GetRawBuffer();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void AddBSTR([MarshalAs(UnmanagedType.BStr)] string value, byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        int SetTLVBuffer([MarshalAs(UnmanagedType.Struct)] ref object pValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        int GetLastError();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        void AddBiometricData([MarshalAs(UnmanagedType.Struct)] ref object pPk, byte type);
    }

    /// <summary>
    /// DispIds skip 9, 10 and 13. Vtable slots follow declaration order rather than DispId, so
    /// these gaps shift no method; reordering members, however, would shift them.
    /// </summary>
    [ComImport]
    [Guid("DB8D97A1-A520-11D6-85C7-00609711E8AF")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ICardWriter
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        int Configure();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        int SelectCardWriter(byte type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        int WriteBuffer([MarshalAs(UnmanagedType.Interface)] CardBuffer buffer);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        int WriteRawBuffer([MarshalAs(UnmanagedType.Struct)] ref object pValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void ScanPlugin();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        Array GetPluginList();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(7)]
        string GetPluginInfo(byte pluginNumber);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        int GetErrorCode();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        int LoadKeys();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        int ReadFileKeys();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(14)]
        object ReadBuffer(int offset, int bufferSize);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void ResetKeys();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        int Autodetect();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        int WriteBufferOffset([MarshalAs(UnmanagedType.Interface)] CardBuffer buffer, int offset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        int StartListen(int offset, int nbBytesRead);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        void StopListen();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(20)]
        string GetErrorDescription(int errorCode);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        void SetParameter([MarshalAs(UnmanagedType.BStr)] string paramName, [MarshalAs(UnmanagedType.Struct)] ref object pParamValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(22)]
        object GetIDCard(int iType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        void ChangeKeys(short useDefaultOffset, int offsetSector, int NbSectors);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(24)]
        object ReadMax(int offset, ref int bufferSize);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        int SetKeys(ref byte i_bufferkey, short i_buffersize);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        void GetParameter([MarshalAs(UnmanagedType.BStr)] string paramName, [MarshalAs(UnmanagedType.Struct)] ref object pParamValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(27)]
        object GetEncodingDeviceList();
    }

    /// <summary>
    /// Dispatch-only interface: the component calls BufferRead through IDispatch.Invoke with DispId
    /// 1, which reaches the sink helper's BufferRead.
    /// </summary>
    [ComImport]
    [Guid("05D3AFF0-90F0-11D7-85FE-00609711E8AF")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ICardWriterEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void BufferRead([MarshalAs(UnmanagedType.Interface)] CardBuffer pBufferRead);
    }

    /// <summary>
    /// Signature of BufferRead handlers; the argument is the CardBuffer that the component passes
    /// to the sink.
    /// </summary>
    [ComVisible(false)]
    public delegate void _ICardWriterEvents_BufferReadEventHandler([MarshalAs(UnmanagedType.Interface)] CardBuffer pBufferRead);

    /// <summary>
    /// The coclass interface: creating it with new makes a CardBufferClass.
    /// </summary>
    [ComImport]
    [Guid("DB8D979F-A520-11D6-85C7-00609711E8AF")]
    [CoClass(typeof(CardBufferClass))]
    public interface CardBuffer : ICardBuffer
    {
    }

    /// <summary>
    /// The coclass interface: creating it with new makes a CardWriterClass.
    /// </summary>
    [ComImport]
    [Guid("DB8D97A1-A520-11D6-85C7-00609711E8AF")]
    [CoClass(typeof(CardWriterClass))]
    public interface CardWriter : ICardWriter, _ICardWriterEvents_Event
    {
    }

    /// <summary>
    /// Pairs the outgoing interface with the provider class, so the runtime creates an
    /// _ICardWriterEvents_EventProvider for a COM object when a handler is first added.
    /// </summary>
    [ComEventInterface(typeof(_ICardWriterEvents), typeof(_ICardWriterEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _ICardWriterEvents_Event
    {
        event _ICardWriterEvents_BufferReadEventHandler BufferRead;
    }

    /// <summary>
    /// Result codes of the card writer. GetErrorCode returns WR_OK after a successful call.
    /// </summary>
    public enum STATUS_WORD
    {
        /// <summary>
        /// Zero is the only success value; each error value below is negative when read as an int.
        /// </summary>
        WR_OK = 0,
        /// <summary>
        /// Hex values above int.MaxValue need an unchecked cast to fit the int-backed enum.
        /// </summary>
        WR_ERR_UNKNOWN_WRITER = unchecked((int)0x80040202),
        WR_ERR_CONNECT = unchecked((int)0x80040204),
        WR_ERR_NO_WRITER_SELECTED = unchecked((int)0x80040206),
        WR_ERR_BAD_VARIANT_TYPE = unchecked((int)0x80040207),
        WR_ERR_BAD_BUFFER_TYPE = unchecked((int)0x80040209),
        WR_ERR_NO_CARD = unchecked((int)0x8004020B)
    }
}
	
	#pragma warning restore 1591
