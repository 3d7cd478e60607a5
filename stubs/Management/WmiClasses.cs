// Stand-in for System.Management: the WMI classes the code queries, each answered from this
// machine by a provider that returns the class's objects as property sets.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    internal static partial class WmiClasses
    {
        public static readonly Dictionary<string, Func<IEnumerable<IDictionary<string, object>>>> Providers =
            new Dictionary<string, Func<IEnumerable<IDictionary<string, object>>>>(StringComparer.OrdinalIgnoreCase)
            {
                { "Win32_Process", Win32_Process },
                { "Win32_SerialPort", Win32_SerialPort },
                { "Win32_Printer", Win32_Printer },
                { "Win32_PrintJob", Win32_PrintJob },
            };

        /// <summary>
        /// The folder the stand-in devices use (PORTAL_DEVICES, else "devices" beside the program).
        /// </summary>
        internal static string Devices
        {
            get { return Environment.GetEnvironmentVariable("PORTAL_DEVICES") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices"); }
        }

        /// <summary>
        /// The serial ports: this machine's hardware ports (/sys/class/tty entries with a device),
        /// and the stand-in serial devices, each announced by a file in devices/ports/ holding its
        /// port path on the first line and its description on the second. DeviceID is the path
        /// the port opens with.
        /// </summary>
        private static IEnumerable<IDictionary<string, object>> Win32_SerialPort()
        {
            var ports = new List<IDictionary<string, object>>();
            if (Directory.Exists("/sys/class/tty"))
            {
                foreach (string tty in Directory.GetDirectories("/sys/class/tty").Where(t => Directory.Exists(Path.Combine(t, "device"))))
                {
                    string name = Path.GetFileName(tty);
                    string product = Path.Combine(tty, "device", "..", "product");
                    string description = File.Exists(product) ? File.ReadAllText(product).Trim() : "Communications Port";
                    ports.Add(new Dictionary<string, object> { { "DeviceID", "/dev/" + name }, { "Name", description + " (/dev/" + name + ")" }, { "Description", description } });
                }
            }
            string announced = Path.Combine(Devices, "ports");
            if (Directory.Exists(announced))
            {
                foreach (string file in Directory.GetFiles(announced))
                {
                    string[] lines = File.ReadAllLines(file);
                    if (lines.Length >= 2 && File.Exists(lines[0]))
                        ports.Add(new Dictionary<string, object> { { "DeviceID", lines[0] }, { "Name", lines[1] + " (" + lines[0] + ")" }, { "Description", lines[1] } });
                }
            }
            return ports;
        }

        /// <summary>
        /// The running processes (/proc): ProcessId, Name (the program's file name) and CommandLine.
        /// </summary>
        private static IEnumerable<IDictionary<string, object>> Win32_Process()
        {
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                uint pid;
                if (!uint.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                string[] args;
                try
                {
                    args = File.ReadAllText(Path.Combine(dir, "cmdline")).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                }
                catch (IOException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }
                yield return new Dictionary<string, object>
                {
                    { "ProcessId", pid },
                    { "Name", args.Length > 0 ? Path.GetFileName(args[0]) : "" },
                    { "CommandLine", string.Join(" ", args) }
                };
            }
        }
    }
}
