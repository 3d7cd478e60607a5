/*
 * Builds WMI connection options and uses them to open a management scope on a named machine.
 */
using System.Management;

namespace PortalPluginsManager
{
    class ProcessConnection
    {
        /// <summary>
        /// The options impersonate the caller, enable privileges and use default authentication.
        /// </summary>
        public static ConnectionOptions ProcessConnectionOptions()
        {
            ConnectionOptions options = new ConnectionOptions
            {
                Impersonation = ImpersonationLevel.Impersonate,
                Authentication = AuthenticationLevel.Default,
                EnablePrivileges = true
            };
            return options;
        }

        /// <summary>
        /// The path is two backslashes, then the machine name, then path, for example
        /// \\PC1\root\cimv2. The scope is connected before it is returned.
        /// </summary>
        public static ManagementScope ConnectionScope(string machineName, ConnectionOptions options, string path)
        {
            ManagementScope connectScope = new ManagementScope();
            connectScope.Path = new ManagementPath(@"\\" + machineName + path);
            connectScope.Options = options;
            connectScope.Connect();
            return connectScope;
        }
    }
}
