// Stand-in for System.ServiceProcess's ServiceController, which throws on Mono: the members
// 002_PortalPluginsManager calls. The one service it knows is the smart card service "SCardSvr",
// which runs while the smart card library stand-in (winscard.dll) is in the program's folder;
// any other name is a service that does not exist, as on Windows.
using System;
using System.IO;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController : IDisposable
    {
        private readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (!string.Equals(serviceName, "SCardSvr", StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("Service " + serviceName + " was not found on computer '.'.");
                return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "winscard.dll"))
                    ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public void Dispose()
        {
        }
    }
}
