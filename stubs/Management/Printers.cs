// Stand-in for System.Management: the WMI print classes (Win32_Printer, Win32_PrintJob), answered
// from this machine's print system, CUPS, through its client library.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace System.Management
{
    internal static partial class WmiClasses
    {
        private const string Cups = "libcups.so.2";

        [StructLayout(LayoutKind.Sequential)]
        private struct cups_dest_t { public IntPtr name, instance; public int is_default, num_options; public IntPtr options; }

        [StructLayout(LayoutKind.Sequential)]
        private struct cups_option_t { public IntPtr name, value; }

        [StructLayout(LayoutKind.Sequential)]
        private struct cups_job_t
        {
            public int id;
            public IntPtr dest, title, user, format;
            public int state, size, priority;
            public long completed_time, creation_time, processing_time;
        }

        [DllImport(Cups)] private static extern int cupsGetDests(out IntPtr dests);
        [DllImport(Cups)] private static extern void cupsFreeDests(int count, IntPtr dests);
        [DllImport(Cups)] private static extern int cupsGetJobs(out IntPtr jobs, string name, int myjobs, int whichjobs);
        [DllImport(Cups)] private static extern void cupsFreeJobs(int count, IntPtr jobs);

        /// <summary>
        /// The print queues: Name, DriverName (the queue's make and model, from its driver) and
        /// WorkOffline (true while the queue is stopped, e.g. by cupsdisable).
        /// </summary>
        private static IEnumerable<IDictionary<string, object>> Win32_Printer()
        {
            var printers = new List<IDictionary<string, object>>();
            IntPtr dests;
            int count = cupsGetDests(out dests);
            for (int i = 0; i < count; i++)
            {
                var dest = Marshal.PtrToStructure<cups_dest_t>(dests + i * Marshal.SizeOf<cups_dest_t>());
                if (dest.instance != IntPtr.Zero)
                    continue;
                var options = new Dictionary<string, string>();
                for (int o = 0; o < dest.num_options; o++)
                {
                    var option = Marshal.PtrToStructure<cups_option_t>(dest.options + o * Marshal.SizeOf<cups_option_t>());
                    options[Marshal.PtrToStringAnsi(option.name)] = Marshal.PtrToStringAnsi(option.value);
                }
                string model, state;
                options.TryGetValue("printer-make-and-model", out model);
                options.TryGetValue("printer-state", out state);
                // Each printer here has only these three properties; reading any other
                // Win32_Printer property, such as PortName, throws ManagementException, where WMI
                // supplies it.
                printers.Add(new Dictionary<string, object>
                {
                    { "Name", Marshal.PtrToStringAnsi(dest.name) },
                    { "DriverName", model ?? "" },
                    { "WorkOffline", state == "5" }
                });
            }
            cupsFreeDests(count, dests);
            return printers;
        }

        /// <summary>
        /// The jobs the queues hold (not yet completed, held ones included): Name "printer, id" and
        /// Document (the job's title).
        /// </summary>
        private static IEnumerable<IDictionary<string, object>> Win32_PrintJob()
        {
            var list = new List<IDictionary<string, object>>();
            IntPtr jobs;
            int count = cupsGetJobs(out jobs, null, 0, 0);
            for (int i = 0; i < count; i++)
            {
                var job = Marshal.PtrToStructure<cups_job_t>(jobs + i * Marshal.SizeOf<cups_job_t>());
                // A job here has only Name and Document; WMI's Win32_PrintJob also gives
                // properties such as Owner, Status and TotalPages, which throw ManagementException
                // here.
                list.Add(new Dictionary<string, object>
                {
                    { "Name", Marshal.PtrToStringAnsi(job.dest) + ", " + job.id },
                    { "Document", Marshal.PtrToStringAnsi(job.title) }
                });
            }
            cupsFreeJobs(count, jobs);
            return list;
        }
    }
}
