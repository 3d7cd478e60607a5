// Stand-in for the card printer SDK (Fargo.PrinterSDK): only the members 002_PortalPluginsManager
// calls. The printer is the folder printer/ of the stand-in devices (PORTAL_DEVICES, else "devices"
// beside the program); the card is a card file that moves between its subfolders as the calls say:
//   printer/hopper/       cards waiting to be fed, taken in name order
//   printer/<Station>/card  the card held at a station
//   omnikey/card          the card held at the encoder station (MIFARE): the printer's encoder is
//                         the reader stand-in, so it reads its card file
//   printer/out/          ejected cards (card-1, card-2, ...)
// The printer name must be a print queue of this machine (CUPS); no queue or no printer folder:
// the calls throw, as with a printer that is not connected.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Fargo.PrinterSDK
{
    public enum Station
    {
        Station1,
        MIFARE
    }

    public enum StationStatus
    {
        Empty,
        Occupied
    }

    public enum CurrentActivity
    {
        Idle,
        Ready,
        Dock,
        Print
    }

    /// <summary>
    /// The stand-in printer's state on disk.
    /// </summary>
    internal static class Printer
    {
        public static string Open(string printerName)
        {
            string dir = Path.Combine(Environment.GetEnvironmentVariable("PORTAL_DEVICES") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices"), "printer");
            if (string.IsNullOrEmpty(printerName) || !IsQueue(printerName))
                throw new InvalidOperationException("Printer not found: " + printerName);
            if (!Directory.Exists(dir))
                throw new InvalidOperationException("Printer not connected: " + printerName);
            return dir;
        }

        private static bool IsQueue(string printerName)
        {
            var info = new ProcessStartInfo("lpstat", "-p \"" + printerName.Replace("\"", "") + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process lpstat = Process.Start(info))
            {
                lpstat.StandardOutput.ReadToEnd();
                lpstat.StandardError.ReadToEnd();
                lpstat.WaitForExit();
                return lpstat.ExitCode == 0;
            }
        }

        public static string CardAt(string dir, Station station)
        {
            if (station == Station.MIFARE)
                return Path.Combine(Path.GetDirectoryName(dir), "omnikey", "card");
            return Path.Combine(dir, station.ToString(), "card");
        }

        /// <summary>
        /// The card inside the printer (held at a station), or null.
        /// </summary>
        public static string CardInside(string dir)
        {
            return Enum.GetValues(typeof(Station)).Cast<Station>().Select(s => CardAt(dir, s)).FirstOrDefault(File.Exists);
        }
    }

    public class Movement
    {
        private readonly string printerName;

        public Movement(string printerName) { this.printerName = printerName; }

        /// <summary>
        /// Mode 1 docks the card at the station: the card inside moves there, else the next card
        /// of the hopper is fed (an empty hopper leaves the station empty). Mode 0 ejects the card
        /// inside, if any, to out/.
        /// </summary>
        public void MoveTo(Station station, int mode)
        {
            string dir = Printer.Open(printerName);
            string card = Printer.CardInside(dir);
            if (mode == 0)
            {
                if (card != null)
                {
                    string output = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
                    File.Move(card, Path.Combine(output, "card-" + (Directory.GetFiles(output).Length + 1)));
                }
                return;
            }
            if (card == null)
            {
                string hopper = Path.Combine(dir, "hopper");
                card = Directory.Exists(hopper) ? Directory.GetFiles(hopper).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault() : null;
            }
            string target = Printer.CardAt(dir, station);
            if (card != null && card != target)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Move(card, target);
            }
        }
    }

    public class PrinterInfo
    {
        private readonly string printerName;

        public PrinterInfo(string printerName) { this.printerName = printerName; }

        public StationStatus StationStatus(Station station)
        {
            return File.Exists(Printer.CardAt(Printer.Open(printerName), station)) ? Fargo.PrinterSDK.StationStatus.Occupied : Fargo.PrinterSDK.StationStatus.Empty;
        }

        /// <summary>
        /// Idle while it holds a card at a station, Ready when no card is inside.
        /// </summary>
        public CurrentActivity CurrentActivity()
        {
            return Printer.CardInside(Printer.Open(printerName)) != null ? Fargo.PrinterSDK.CurrentActivity.Idle : Fargo.PrinterSDK.CurrentActivity.Ready;
        }
    }
}
