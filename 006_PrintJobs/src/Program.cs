/*
 * A console tool that lists, inspects and cancels Windows print jobs through WMI and
 * System.Printing. Main picks a mode from the arguments: -C printer job cancels a job, -D printer
 * writes the driver name, -O printer writes True or False for whether the printer is online, and
 * any other arguments list queued documents, optionally for one printer. Listing and cancelling
 * share GetPrintJobsCollection, which maps each printer name to entries shaped document[jobId].
 * CancelPrint reads the job id back out of those brackets. Only the cancel mode sets a nonzero
 * exit code.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Printing;

namespace PrintJobs
{
    class Program
    {
        static int Main(string[] args)
        {

            int retCode = 0;
           
            // Flags match case-insensitively because the argument is upper-cased first. An
            // argument count that does not fit a flag falls through to listing, with args[0] used
            // as the printer filter.
            if ((args.Length == 3) && (args[0].ToUpper().Equals("-C")))
            {
                // A cancel that finds no job or fails exits with 1.
                retCode = CancelPrint(args[1], args[2]) ? 0 : 1;
            }
            else if ((args.Length == 2) && (args[0].ToUpper().Equals("-D")))
            {
                Console.Out.Write(GetDriverName(args[1]));
            }
            else if ((args.Length == 2) && (args[0].ToUpper().Equals("-O")))
            {
                Console.Out.Write(isPrinterPluggedIn(args[1]).ToString());
            }
            else
            {

                Dictionary<string, List<string>> queuesCollection = null;

                if (args.Length < 1)
                {
                    // A null filter lists the jobs of every printer.
                    queuesCollection = GetPrintJobsCollection(null);
                }
                else
                {
                    queuesCollection = GetPrintJobsCollection(args[0]);
                }

                // Each printer takes one line: its name and a colon, then each entry with a
                // trailing comma, e.g. P1:report[7],
                foreach (string key in queuesCollection.Keys)
                {
                    Console.Out.Write(key + ":");

                    List<string> queues = new List<string>();

                    queuesCollection.TryGetValue(key, out queues);

                    foreach (string q in queues)
                    {
                        Console.Out.Write(q + ",");
                    }

                    Console.Out.WriteLine("");

                }

                // An empty result still exits with 0. The message goes to standard error, so
                // standard output stays empty.
                if (queuesCollection.Keys.Count < 1)
                {
                    Console.Error.WriteLine("No jobs current in a queue");
                }

            }


            return retCode;
        }

        /// <summary>
        /// Scans every Win32_Printer instance and compares names case-insensitively. It returns
        /// true only when a matching printer's WorkOffline value is not "true", so an unknown name
        /// yields false. If several names match, the last one checked decides.
        /// </summary>
        public static bool isPrinterPluggedIn(string printerNm)
        {
            bool retVal = false;

            ManagementScope scope = new ManagementScope(@"\root\cimv2");
            scope.Connect();

            // Query WMI for printer data
              ObjectQuery printerQuery = new ObjectQuery("SELECT * FROM Win32_Printer");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(printerQuery);

            foreach (ManagementObject printer in searcher.Get())
            {
                // Process query results.
                if (printer["Name"].ToString().ToLower().Equals(printerNm.ToLower()))
                {
                    if (printer["WorkOffline"].ToString().ToLower().Equals("true"))
                    {
                        retVal = false;
                    }
                    else { retVal = true; }
                }
            }

            return retVal;
        }


        /// <summary>
        /// Returns the DriverName of the first printer whose name matches exactly, or an empty
        /// string when none matches.
        /// </summary>
        public static string GetDriverName(string strPrinterName)
        {
            string driverName = String.Empty;
            // WQL string literals treat backslash as an escape, so a network name like \\srv\P1
            // must become \\\\srv\\P1. Backslashes are doubled before quotes are escaped, so that
            // the backslash added in front of a quote is not doubled as well.
            if (strPrinterName.Contains(@"\"))
            {
                strPrinterName = strPrinterName.Replace(@"\", @"\\");
            }

            if (strPrinterName.Contains(@"'"))
            {
                strPrinterName = strPrinterName.Replace(@"'", @"\'");
            }
            ManagementObjectSearcher printerSearcher = new ManagementObjectSearcher(string.Format("Select * FROM Win32_Printer Where Name = '{0}'", strPrinterName));

            foreach (ManagementObject printer in printerSearcher.Get())
            {
                driverName = printer.Properties["DriverName"].Value.ToString();
                break;
            }
            return driverName;
        }

        /// <summary>
        /// Returns printer name mapped to a list of document[jobId] entries for each
        /// Win32_PrintJob. When name is non-blank, only jobs of that printer are kept, compared
        /// without regard to case. Printers with no jobs never appear as keys.
        /// </summary>
        public static Dictionary<string, List<string>> GetPrintJobsCollection(string name)
        {
            Dictionary<string, List<string>> queuesCollection = new Dictionary<string, List<string>>();

            // Query WMI for job data
            ObjectQuery jobQuery = new ObjectQuery("SELECT * FROM Win32_PrintJob");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(jobQuery);
            foreach (ManagementObject job in searcher.Get())
            {
                // job name has the format printer_name, job_id
                string jobName = job.Properties["Name"].Value.ToString();
                char[] separator = new char[1];
                separator[0] = Convert.ToChar(",");
                // Everything before the first comma is the printer name. Any space after the comma
                // stays in the id part, and CancelPrint trims it off.
                string printerName = jobName.Split(separator)[0];
                string jobDocmentName = job.Properties["Document"].Value.ToString();

                if ((name == null) || (name.Trim().Equals(""))
                     || (String.Compare(printerName, name, true) == 0))
                {
                    List<string> queues = new List<string>();

                    // TryGetValue hands back the stored list, so adding to it updates the
                    // dictionary entry in place. The new list made above is kept only for a
                    // printer's first job.
                    if (queuesCollection.ContainsKey(printerName))
                    {
                        queuesCollection.TryGetValue(printerName, out queues);
                        queues.Add(jobDocmentName + "[" + jobName.Split(separator)[1]+ "]");
                    }
                    else
                    {
                        queues.Add(jobDocmentName + "[" + jobName.Split(separator)[1] + "]");
                        queuesCollection.Add(printerName, queues);
                    }
                }
            }

            return queuesCollection;
        }

        // Cancels the first queued job of the printer whose entry contains the given job name

        public static bool CancelPrint(string printerName, string jobName)
        {
            // Jobs are filtered by printer name case-insensitively, and the dictionary key keeps
            // the casing WMI reports, so the name is taken in that casing.
            Dictionary<string, List<string>> activeQueuesCollection =
            GetPrintJobsCollection(printerName);
            foreach (string key in activeQueuesCollection.Keys)
            {
                // Afterwards printerName holds the key's casing, so the ContainsKey lookup below
                // and the PrintQueue name use the name as WMI reports it.
                if (key.Equals(printerName, StringComparison.OrdinalIgnoreCase))
                    printerName = key;
            }

            if (activeQueuesCollection.ContainsKey(printerName))
            {
                List<string> activeQueues = new List<string>();

                activeQueuesCollection.TryGetValue(printerName, out activeQueues);

                foreach (string q in activeQueues)
                {
                    // This is a case-sensitive substring test on the whole document[id] entry, so
                    // jobName can match part of the document name or the id digits. Only the first
                    // matching entry is tried, and its outcome is returned.
                    if (q.Contains(jobName))
                    {
                        // The queue is opened on the local machine's print server. Any exception
                        // from opening the queue, looking up the job or cancelling it is written
                        // to standard error and ends in false.
                        try
                        {
                            // The server, the queue and the job are released on every path.
                            using (PrintServer printServer = new PrintServer(@"\\" + Environment.MachineName))
                            using (PrintQueue printQueue = new PrintQueue(printServer, printerName))
                            {
                                int job_id;
                                // The id is read between the last '[' and the last ']', so
                                // brackets inside a document name do not disturb it: a[1].txt[42]
                                // yields 42.
                                int idStart = q.LastIndexOf('[') + 1;
                                int idLength = q.LastIndexOf(']') - idStart;
                          
                                Int32.TryParse(q.Substring(idStart, idLength).Trim(), out job_id);

                            
                                // Cancel the printer job.
                                using (PrintSystemJobInfo job = printQueue.GetJob(job_id))
                                {
                                    job.Cancel();
                                }

                                return true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine("Cancel Print Failed : " + ex.ToString());
                        }

                        return false;
                    }
                }
            }

            // Reached when the printer has no queued jobs or no entry contains jobName.
            return false;
        }

        
    }
}
