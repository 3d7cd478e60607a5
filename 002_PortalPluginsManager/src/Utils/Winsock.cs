/*
 * Reads the machine's IPv4 TCP table, with the owning process of each row, through
 * GetExtendedTcpTable. One call learns the size, a second fills an unmanaged buffer, and then each
 * row is copied into a managed list.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace PortalPluginsManager.Utils
{
    public static class Winsock
    {
        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint GetExtendedTcpTable(IntPtr pTcpTable, ref int dwOutBufLen, bool sort, int ipVersion, TCP_TABLE_CLASS tblClass, uint reserved = 0);

        /// <summary>
        /// Every IPv4 TCP connection and listener of this machine, with its owning process.
        /// </summary>
        public static List<MIB_TCPROW_OWNER_PID> GetAllTCPConnections()
        {
            List<MIB_TCPROW_OWNER_PID> rows = new List<MIB_TCPROW_OWNER_PID>();
            int bufferSize = 0;

            // The first call only reports the size the table needs.
            GetExtendedTcpTable(IntPtr.Zero, ref bufferSize, true, (int)AddressFamily.InterNetwork, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL);
            IntPtr tcpTable = Marshal.AllocHGlobal(bufferSize);
            try
            {
                // A non-zero result, for example when the table grew between the two calls, gives
                // an empty list; the finally block still frees the buffer.
                if (GetExtendedTcpTable(tcpTable, ref bufferSize, true, (int)AddressFamily.InterNetwork, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL) != 0)
                    return rows;

                MIB_TCPTABLE_OWNER_PID table = (MIB_TCPTABLE_OWNER_PID)Marshal.PtrToStructure(tcpTable, typeof(MIB_TCPTABLE_OWNER_PID));
                // The rows start right after the 4-byte entry count.
                IntPtr rowPtr = (IntPtr)((long)tcpTable + Marshal.SizeOf(table.dwNumEntries));
                for (int i = 0; i < table.dwNumEntries; i++)
                {
                    MIB_TCPROW_OWNER_PID row = (MIB_TCPROW_OWNER_PID)Marshal.PtrToStructure(rowPtr, typeof(MIB_TCPROW_OWNER_PID));
                    rows.Add(row);
                    // Rows lie back to back, so each step advances by the size of one marshalled
                    // row.
                    rowPtr = (IntPtr)((long)rowPtr + Marshal.SizeOf(row));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(tcpTable);
            }
            return rows;
        }
    }
}
