/*
 * Declares marshalling layouts for TCP tables of owner-PID rows, with enums for connection state
 * and table class.
 */
using System.Runtime.InteropServices;

namespace PortalPluginsManager.Utils
{
    public struct MIB_TCPTABLE_OWNER_PID
    {
        public uint dwNumEntries;

        /// <summary>
        /// SizeConst = 1 makes the marshaller copy only one row into table, whatever dwNumEntries
        /// holds.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = UnmanagedType.Struct)]
        public MIB_TCPROW_OWNER_PID[] table;
    }

    public struct MIB_TCP6TABLE_OWNER_PID
    {
        public uint dwNumEntries;

        /// <summary>
        /// Same single-row layout, for TCP6 rows.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = UnmanagedType.Struct)]
        public MIB_TCP6ROW_OWNER_PID[] table;
    }

    public enum MIB_TCP_STATE
    {
        /// <summary>
        /// Values start at 1; 0 names no state.
        /// </summary>
        MIB_TCP_STATE_CLOSED = 1,
        MIB_TCP_STATE_LISTEN = 2,
        MIB_TCP_STATE_SYN_SENT = 3,
        MIB_TCP_STATE_SYN_RCVD = 4,
        MIB_TCP_STATE_ESTAB = 5,
        MIB_TCP_STATE_FIN_WAIT1 = 6,
        MIB_TCP_STATE_FIN_WAIT2 = 7,
        MIB_TCP_STATE_CLOSE_WAIT = 8,
        MIB_TCP_STATE_CLOSING = 9,
        MIB_TCP_STATE_LAST_ACK = 10,
        MIB_TCP_STATE_TIME_WAIT = 11,
        MIB_TCP_STATE_DELETE_TCB = 12
    }

    public enum TCP_TABLE_CLASS
    {
        /// <summary>
        /// Implicit values 0 to 8 follow declaration order, so TCP_TABLE_OWNER_PID_ALL is 5.
        /// </summary>
        TCP_TABLE_BASIC_LISTENER,
        TCP_TABLE_BASIC_CONNECTIONS,
        TCP_TABLE_BASIC_ALL,
        TCP_TABLE_OWNER_PID_LISTENER,
        TCP_TABLE_OWNER_PID_CONNECTIONS,
        TCP_TABLE_OWNER_PID_ALL,
        TCP_TABLE_OWNER_MODULE_LISTENER,
        TCP_TABLE_OWNER_MODULE_CONNECTIONS,
        TCP_TABLE_OWNER_MODULE_ALL
    }
}
