/*
 * Mirrors one row of the Windows IP Helper TCP table that carries the owning process id, laid out
 * field by field so it can be marshalled straight from native memory. Read-only properties turn
 * the raw fields into IPAddress values, host-order port numbers, the owning process id and a
 * MIB_TCP_STATE value.
 */
using System;
using System.Drawing.Imaging;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using System.Net.NetworkInformation;
using System.Security.Policy;

namespace PortalPluginsManager.Utils
{
    public struct MIB_TCPROW_OWNER_PID
    {
        public uint state;
        public uint localAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] localPort;
        public uint remoteAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] remotePort;
        public uint owningPid;


        public uint ProcessId
        {
            get { return owningPid; }
        }

        public System.Net.IPAddress LocalAddress
        {
            get
            {
                return new System.Net.IPAddress(localAddr);
            }
        }

        public ushort LocalPort
        {
            get
            {
                // Only the first two bytes hold the port, in network byte order. Swapping them
                // lets BitConverter read host order on a little-endian machine: port 8080 is
                // stored as 0x1F,0x90, and {0x90,0x1F} is read back as 0x1F90 = 8080.
                return BitConverter.ToUInt16(new byte[2] { localPort[1], localPort[0] }, 0);
            }
        }

        public System.Net.IPAddress RemoteAddress
        {
            get
            {
                return new System.Net.IPAddress(remoteAddr);
            }
        }

        public ushort RemotePort
        {
            get
            {
                return BitConverter.ToUInt16(new byte[2] { remotePort[1], remotePort[0] }, 0);
            }
        }


        public MIB_TCP_STATE State
        {
            get
            {
                return (MIB_TCP_STATE)state;
            }
        }
    }
}
