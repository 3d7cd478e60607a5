using System;
using System.Management;

namespace PortalPluginsManager.Printing
{
    public class PrintersHelper
    {
        #region Public methods

        // Method to detect if a printer is plugged in
        public static bool isPrinterPluggedIn(String printerNm)
        {
            bool isOnline = false;

            var scope = new ManagementScope(@"\root\cimv2");
            scope.Connect();

            string printerName = "";
            // Select Printers from WMI Object Collections; the searcher, the collection and each
            // row are released after use.
            using (var searcher = new ManagementObjectSearcher(
                "SELECT * FROM Win32_Printer"))
            using (ManagementObjectCollection printers = searcher.Get())
            // There is no break, so with duplicate names the last match decides the result.
            foreach (ManagementObject printer in printers)
            using (printer)
            {
                // Reads Name without a null check, so a WMI row with no Name would throw here.
                printerName = printer["Name"].ToString().ToLower();

                // The match ignores case, so "HP Printer" and "hp printer" are the same printer.
                if (printerName.ToLower().Equals(printerNm.ToLower()))
                {
                    Console.WriteLine("Printer = " + printer["Name"]);
                    // Only WorkOffline is checked, so a printer that is unplugged but not set
                    // offline by the user still counts as online.
                    if (printer["WorkOffline"].ToString().ToLower().Equals("true"))
                    {
                        // printer is offline by user
                        isOnline = false;
                    }
                    else
                    {
                        // printer is not offline
                        isOnline = true;
                    }
                }
            }
            // Stays false when no printer name matches.
            return isOnline;
        }


        public static String GetDriverName(String strPrinterName)

        {
            String strDriverName = string.Empty;

            // WQL string literals treat backslash as an escape, so a network name such as
            // \\server\queue must have each backslash doubled to match.
            if (strPrinterName.Contains("\\"))

                strPrinterName = strPrinterName.Replace("\\", "\\\\"); //replaces \ to \\
            // Escapes single quotes so a name containing one cannot end the quoted WQL literal
            // early.
            if (strPrinterName.Contains("'"))

                strPrinterName = strPrinterName.Replace("'", "\\'");

            String query = string.Format("Select * FROM Win32_Printer Where Name = '{0}'", strPrinterName);

            // The searcher, the collection and each row are released after use.
            using (ManagementObjectSearcher mgmtSearcher = new ManagementObjectSearcher(query))

            using (ManagementObjectCollection mgmtPrintersCollection = mgmtSearcher.Get())

            foreach (ManagementObject printer in mgmtPrintersCollection)

            using (printer)
            {

                // Only the first match is used; an unknown printer leaves the result as an empty
                // string.
                strDriverName = printer.Properties["DriverName"].Value.ToString();

                break;

            }

            return strDriverName;

        }
        #endregion PublicMethods

    }
}
