using System;
using System.Collections.Generic;

namespace PortalPluginsManager.Utils
{
    /// <summary>
    /// A serial port of this machine: its name ("COMn") and the friendly name of its device. The
    /// lookup is written by the MDE issue.
    /// </summary>
    public class COMPortInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public static IEnumerable<COMPortInfo> GetCOMPortsInfo()
        {
            throw new NotImplementedException();
        }
    }
}
