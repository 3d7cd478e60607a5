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
            };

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
