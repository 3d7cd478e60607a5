using System.Collections.Generic;
using System.Management;

namespace PortalPluginsManager.Utils
{
    /// <summary>
    /// A serial port of this machine: the name it opens with and the friendly name of its device.
    /// </summary>
    public class COMPortInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Every serial port WMI reports.
        /// </summary>
        public static IEnumerable<COMPortInfo> GetCOMPortsInfo()
        {
            List<COMPortInfo> ports = new List<COMPortInfo>();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT DeviceID, Description FROM Win32_SerialPort"))
            {
                foreach (ManagementObject port in searcher.Get())
                {
                    ports.Add(new COMPortInfo { Name = port["DeviceID"].ToString(), Description = port["Description"].ToString() });
                }
            }
            return ports;
        }
    }
}
